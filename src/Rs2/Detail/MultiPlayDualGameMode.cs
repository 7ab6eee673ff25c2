/*
 * Two-sided multiplayer mode with a 120-second play limit. It spawns no extra entities and decides
 * the outcome by comparing the local player with the first hostile player.
 */
using System;
using System.Collections.Generic;

namespace Rs2.Detail {
    public class MultiPlayDualGameMode: DualGameMode {
        public override StageType.Value getType() {
            return StageType.Value.MultiPlayDual;
        }

        public override int getPlayLimitTime() {
            return 120;
        }

        public override void spawnOtherEntities(Action callback) {
            // Invokes the callback at once, so the caller continues without any entities being
            // spawned.
            callback();
        }

        public override PlayResult decidePlayResult() {
            PlayManager instance = MonoSingleton<PlayManager>.instance;
            Player player = instance.localPlayer;
            // A dead local player loses before any comparison, even if the opponent is also dead.
            if (player.isDead()) {
                return PlayResult.lose;
            }

            // Only the first hostile player found is compared. If none is found, the local player
            // wins outright.
            Player opponent = null;
            foreach (KeyValuePair<EntityId, Player> pair in MonoSingleton<PlayManager>.instance.players) {
                Player other = pair.Value;
                if (player.isHostileTo(other)) {
                    opponent = other;
                    break;
                }
            }

            if (opponent == null) {
                return PlayResult.win;
            }

            // The higher remaining HP rate wins. For example, 0.4 against 0.7 loses, and equal
            // rates draw.
            float hpRate = player.getHpRate();
            float opponentHpRate = opponent.getHpRate();
            if (hpRate > opponentHpRate) {
                return PlayResult.win;
            }

            if (hpRate < opponentHpRate) {
                return PlayResult.lose;
            }

            return PlayResult.draw;
        }
    }
}
