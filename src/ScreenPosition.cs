/// <summary>
/// Nine positions laid out row by row, so value = row * 3 + column; Right is 1 * 3 + 2 = 5.
/// </summary>
public enum ScreenPosition
{
	UpperLeft = 0,
	UpperMiddle = 1,
	UpperRight = 2,
	Left = 3,
	Middle = 4,
	Right = 5,
	LowerLeft = 6,
	LowerMiddle = 7,
	LowerRight = 8
}
