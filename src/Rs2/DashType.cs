/*
 * Three dash kinds: none at zero, combo at 1 and grab at 2.
 */
namespace Rs2
{
	public enum DashType
	{
		none = 0,
		combo = 1,
		grab = 2
	}
}
