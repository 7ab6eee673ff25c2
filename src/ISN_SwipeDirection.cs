/// <summary>
/// Four swipe directions numbered 0 to 3; Up, at zero, is the default.
/// </summary>
public enum ISN_SwipeDirection
{
	Up = 0,
	Down = 1,
	Left = 2,
	Right = 3
}
