/*
 * Two reward menu tabs; Boundary is 2, the count of the tabs before it.
 */
using UnityEngine;

namespace Rs2
{
	public enum GuildTotalWarRewardMenuState
	{
		CooperationReward,
		CompetitionReward,
		Boundary
	}
}
