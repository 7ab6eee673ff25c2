/*
 * Achievement kinds start at StageClear 1, and start aliases that same value.
 */
using UnityEngine;

namespace Rs2
{
	public enum PlatformAchievementType
	{
		StageClear = 1,
		ExpeditionClear,
		SupporterCount,
		GoldCount,
		LevelCount,
		start = 1
	}
}
