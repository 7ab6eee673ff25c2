/*
 * Tutorial categories as bytes, numbered in order from None 0 to supporterExpExChange 39 with
 * Boundary at 40; towerReset 58, totalWar 59 and subCashPoint 60 lie past Boundary, so any range
 * bounded by Boundary leaves them out.
 */
namespace Rs2.Protocol
{
	public enum TutorialCategory : byte
	{
		None = 0,
		Basic,
		registerSupperters,
		stageEnter,
		stageClear,
		equipEquipment,
		equipEnchant,
		stageEnter_2,
		prefixComposite,
		prefixAttach,
		normalSkill,
		transformSkill,
		bonfire,
		hiddenStageAndParty,
		tower,
		arena,
		jobChangeQuest,
		jobChange,
		expedition,
		raid,
		supporterEvolve,
		townQuest,
		challengeQuest,
		totalWarShop,
		mythItem,
		guildTotalwar,
		guildShop,
		guildHall,
		guildHistory,
		guildInfo,
		guildSearch,
		Relationship,
		roulette,
		petManagement,
		summonShop,
		petGrowthEvolution,
		petGrowthMixing,
		petGrowthSkill,
		supporterExpMovement,
		supporterExpExChange,
		Boundary,

		towerReset = 58,
		totalWar = 59,

		subCashPoint = 60,
	}
}
