/*
 * PVPScoreboard starts at 1, so Boundary is 2 and no member has the value 0.
 */
namespace Rs2
{
	public enum LeaderboardType
	{
		PVPScoreboard = 1,
		Boundary
	}
}
