/*
 * none is 0, and Costume and Player follow as 1 and 2.
 */
namespace Rs2
{
	public enum CloseupCameraType
	{
		none = 0,
		Costume,
		Player
	}
}
