/*
 * Game mode reporting the mission stage type; all other behavior comes from GameMode.
 */
namespace Rs2.Detail {
    /// <summary>
    ///     미션플레이 전용.
    /// </summary>
    public class MissionGameMode: GameMode {
        public override StageType.Value getType() {
            return StageType.Value.Mission;
        }
    }
}
