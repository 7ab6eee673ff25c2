/*
 * Semi is 1 and Fully is 2, so zero names no member.
 */
namespace Rs2
{
	public enum AutoMode
	{
		Semi = 1,
		Fully = 2
	}
}
