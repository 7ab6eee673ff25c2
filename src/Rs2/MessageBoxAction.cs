/*
 * Message box results: Ok 0, Yes 1, No 2, Another 3.
 */
namespace Rs2
{
	public enum MessageBoxAction
	{
		Ok,
		Yes,
		No,
		Another
	}
}
