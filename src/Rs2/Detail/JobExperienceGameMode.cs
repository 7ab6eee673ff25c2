/*
 * Game mode for job experience stages that reports its own stage type and disallows reviving.
 */
namespace Rs2.Detail {
    /// <summary>
    ///     거점맵 도전 전용.
    /// </summary>
    public class JobExperienceGameMode: GameMode {
        public override StageType.Value getType() {
            return StageType.Value.JobExperience;
        }

        public override bool canRevive() {
            return false;
        }
    }
}
