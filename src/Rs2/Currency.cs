/*
 * Three currencies numbered 1 to 3, with Unknown at zero and boundary at 4.
 */
namespace Rs2
{
	public enum Currency
	{
		Unknown = 0,
		USD = 1,
		KRW = 2,
		JPY = 3,
		boundary = 4
	}
}
