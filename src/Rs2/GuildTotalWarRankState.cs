/*
 * Three ranking views valued 0 to 2; Boundary is 3, the count of the views before it.
 */
using UnityEngine;

namespace Rs2
{
	public enum GuildTotalWarRankState
	{
		CoopRanking,
		WeeklyRanking,
		PrevWeeklyRanking,
		Boundary
	}
}
