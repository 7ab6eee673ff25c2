/*
 * Two types, 0 and 1; Boundary at 2 equals their count.
 */
namespace Rs2
{
	public enum AutoType
	{
		Skill = 0,
		Move = 1,
		Boundary = 2
	}
}
