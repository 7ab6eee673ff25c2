/*
 * Maps a stage type to a new instance of its matching GameMode subclass. Types without a case
 * return null, so callers must handle that result.
 */
namespace Rs2
{
	public static class GameModeFactory
	{
	    /// <summary>
	    /// Each call builds a new mode, so state such as DualGameMode's opponent info is not shared
	    /// between stages.
	    /// </summary>
	    public static GameMode createGameMode(StageType.Value type)
	    {
		    switch (type)
		    {
			    case StageType.Value.Raid:
				    return new Detail.RaidGameMode();
			    case StageType.Value.DailyDungeon:
				    return new Detail.DailyDungeonMode();
			    case StageType.Value.Tutorial:
				    return new Detail.TutorialGameMode();
			    case StageType.Value.Mission:
				    return new Detail.MissionGameMode();
			    case StageType.Value.ExpeditionBattle:
				    return new Detail.ExpeditionBattleGameMode();
			    case StageType.Value.EventDungeon:
				    return new Detail.EventDungeonGameMode();
			    case StageType.Value.TeamDeathmatch:
				    return new Detail.TeamDeathmatchGameMode();
			    case StageType.Value.WaveDefense:
				    return new Detail.WaveDefenseGameMode();
			    case StageType.Value.TotalWar:
				    return new Detail.TotalWarGameMode();
			    case StageType.Value.GuildTotalWar:
				    return new Detail.GuildTotalWarGameMode();
			    // DualGameMode needs setPvpPlayer before it spawns the opponent.
			    case StageType.Value.Dual:
				    return new Detail.DualGameMode();
			    case StageType.Value.MultiPlayDual:
				    return new Detail.MultiPlayDualGameMode();
			    case StageType.Value.MultiPlayFriendly:
				    return new Detail.MultiPlayFriendlyGameMode();
			    case StageType.Value.MultiPlayRaid:
				    return new Detail.MultiPlayRaidGameMode();
			    case StageType.Value.Tower:
				    return new Detail.TowerGameMode();
			    case StageType.Value.JobExperience:
				    return new Detail.JobExperienceGameMode();
			    // Unlisted stage types yield null rather than a default mode.
			    default:
				    return null;
		    }
		}
	}
}
