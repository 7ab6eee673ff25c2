/*
 * Arrow directions for tutorial hints, with None as 0 for no arrow.
 */
namespace Rs2
{
	public enum TutorialArrowType
	{
		None = 0,
		Up,	// ⇧
		Down,	// ⇩
		Left,	// ⇦
		Right,	// ⇨
	}
}
