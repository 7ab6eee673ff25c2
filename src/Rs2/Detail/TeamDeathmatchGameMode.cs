/*
 * Team deathmatch mode allowing two to six players; other behavior comes from GameMode.
 */
namespace Rs2.Detail {
    public class TeamDeathmatchGameMode: GameMode {
        public override StageType.Value getType() {
            return StageType.Value.TeamDeathmatch;
        }

        public override int getMaxPlayerCount() {
            return 6;
        }

        public override int getMinPlayerCount() {
            return 2;
        }
    }
}
