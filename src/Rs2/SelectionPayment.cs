/*
 * Payment modes for a selection: free, single pay or multiple pay; Free is 0.
 */
namespace Rs2
{
	public enum SelectionPayment
	{
		Free,
		SinglePay,
		MultiplePay
	}
}
