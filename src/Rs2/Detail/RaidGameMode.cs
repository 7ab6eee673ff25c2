/*
 * Raid mode that returns to the lobby scene and overrides bossSpawned with an empty body.
 */
namespace Rs2.Detail {
    /// <summary>
    ///     레이드전 전용.
    /// </summary>
    public class RaidGameMode: GameMode {
        public override void bossSpawned(Npc npc) {
        }

        public override StageType.Value getType() {
            return StageType.Value.Raid;
        }

        public override SceneType getBaseScene() {
            return SceneType.Lobby;
        }
    }
}
