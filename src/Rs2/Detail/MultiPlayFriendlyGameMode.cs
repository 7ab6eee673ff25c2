/*
 * Same rules as the dual mode; only the reported stage type differs.
 */
namespace Rs2.Detail {
    public class MultiPlayFriendlyGameMode: MultiPlayDualGameMode {
        public override StageType.Value getType() {
            return StageType.Value.MultiPlayFriendly;
        }
    }
}
