/*
 * Three touch zones; None, at zero, is the default value.
 */
namespace Rs2
{
	public enum BodyTouchType
	{
		None = 0,
		Lower = 1,
		Upper = 2
	}
}
