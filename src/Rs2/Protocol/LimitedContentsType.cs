/*
 * Byte codes for limited content kinds PvP, Raid and TotalWar, with NONE 0 and Boundary 4.
 */
namespace Rs2.Protocol
{
	public enum LimitedContentsType : byte
	{
		NONE = 0,
		PvP,
		Raid,
        TotalWar,
		Boundary,
	}
}
