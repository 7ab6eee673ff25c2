/*
 * Wraps one expedition schema entry and computes an event rate from the gap between the expedition
 * level and the player's level.
 */
using System.Diagnostics;
using UnityEngine;

namespace Rs2 {
    public class ExpeditionTemplate : BaseDataTemplate<Schemas.expedition_t> {
        [DebuggerHidden]
        public ExpeditionTemplate(Schemas.expedition_t entry) : base(entry) {}

        /// <summary>
        /// Reads the same field as expeditionCode, so both properties always return the same value.
        /// </summary>
        public DataCode.Value sceneCode {
            get { return (DataCode.Value)entry.expedition_code; }
        }

        public DataCode.Value expeditionCode {
            get { return (DataCode.Value)entry.expedition_code; }
        }

        public uint expetidionClearCost {
            get { return entry.cost; }
        }

        /// <summary>
        /// Rate falls in bands as the expedition outranks the player: gap 0 or below gives 1.0, up
        /// to 10 gives 0.9, up to 20 0.7, up to 30 0.4, above 30 0.1; expedition level 35 and
        /// player 20 give gap 15 and rate 0.7.
        /// </summary>
        public float getEventRate(int playerLevel) {
            float diffLevel = entry.level - playerLevel;

            if (diffLevel <= 0.0f) {
                return 1.0f;
            } else if (diffLevel <= 10.0f) {
                return 0.9f;
            } else if (diffLevel <= 20.0f) {
                return 0.7f;
            } else if (diffLevel <= 30.0f) {
                return 0.4f;
            } else {
                return 0.1f;
            }
        }
    }
}
