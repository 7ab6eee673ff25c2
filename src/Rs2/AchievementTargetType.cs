/*
 * Byte-sized targets 1 to 10 with Boundary at 11; zero names no member.
 */
namespace Rs2
{
	public enum AchievementTargetType : byte
	{
		StageClearCount = 1,
		MinionKillCount = 2,
		BossKillCount = 3,
		CurrentLevel = 4,
		AvatarsLevelCount = 5,
		RaidClearCount = 6,
		ExpeditionClearCount = 7,
		GuildJoin = 8,
		GuildRaidClearCount = 9,
		AvatarLevel_TowerFreeKey = 10,
		Boundary = 11,
		/// <summary>
		/// Start aliases value 1, the same as StageClearCount, so Start up to Boundary spans every
		/// target.
		/// </summary>
		Start = 1
	}
}
