/*
 * Screen anchor for a tutorial popup: center, edges or corners; None is 0.
 */
namespace Rs2
{
	public enum TutorialPopupPositionType
	{
		None = 0,

		Center,
		Top,
		Bottom,
		Left,
		Right,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}
}
