/// <summary>
/// Two positions; TOP, at zero, is the default, and BOTTOM is 1.
/// </summary>
public enum iAdGravity
{
	TOP = 0,
	BOTTOM = 1
}
