/*
 * Three layouts numbered 0 to 2; Lobby, at zero, is the default.
 */
namespace Rs2
{
	public enum BuffIconListPosition
	{
		Lobby = 0,
		WorldMap = 1,
		AlignLeft = 2
	}
}
