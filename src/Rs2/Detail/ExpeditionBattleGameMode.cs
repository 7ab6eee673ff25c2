/*
 * Expedition battle mode; apart from its stage type, its overrides match the GameMode defaults.
 */
namespace Rs2.Detail
{
	public class ExpeditionBattleGameMode : GameMode
	{
		public override void bossSpawned(Npc npc)
		{
		}

		public override StageType.Value getType()
		{
			return StageType.Value.ExpeditionBattle;
		}

		public override SceneType getBaseScene()
		{
			return SceneType.Lobby;
		}
	}
}
