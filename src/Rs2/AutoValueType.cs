/*
 * Ten content kinds numbered 0 to 9; Boundary at 10 equals their count.
 */
namespace Rs2
{
	public enum AutoValueType
	{
		Scenario = 0,
		HiddenStage = 1,
		Raid = 2,
		PvP = 3,
		Expedition = 4,
		Tower = 5,
		Impregnability = 6,
		DailyDungeon = 7,
		GuildTotalWar = 8,
		EventDungeon = 9,
		Boundary = 10
	}
}
