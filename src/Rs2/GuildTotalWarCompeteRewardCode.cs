/*
 * Builds a GuildTotalWarCompeteReward data code by adding an index to that code type's minimum
 * code.
 */
using System.Diagnostics;
using UnityEngine.Assertions;

namespace Rs2 {
    public static class GuildTotalWarCompeteRewardCode {
        [DebuggerHidden]
        public static DataCode.Value makeCode(int index) {
            // Index 0 gives the minimum code itself and index 3 gives minimum + 3; no range check
            // is applied.
            return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.GuildTotalWarCompeteReward) +
                                    index);
        }
    }
}
