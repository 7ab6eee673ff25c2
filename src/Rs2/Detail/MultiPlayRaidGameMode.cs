/*
 * Party raid mode for two to five players with a 600-second limit. decidePlayResult checks three
 * things in order: last-wave completion, the time limit, and whether play can continue.
 * characterDied reuses canContinueToPlay, so a player death can end the match. Bots are ignored
 * when judging a win after the final wave.
 */
using System.Collections.Generic;

namespace Rs2.Detail {
    /// <summary>
    ///     자동 마을(파티) 전용.
    /// </summary>
    public class MultiPlayRaidGameMode: GameMode {
        public override bool characterDied(BaseCharacter character) {
            // Only a player death that leaves no way to continue reports true; non-player deaths
            // always report false.
            if (character.isPlayer) {
                return !canContinueToPlay();
            }

            return false;
        }

        public override StageType.Value getType() {
            return StageType.Value.MultiPlayRaid;
        }

        public override int getPlayLimitTime() {
            return 600;
        }

        public override int getMaxPlayerCount() {
            return 5;
        }

        public override int getMinPlayerCount() {
            return 2;
        }

        public override PlayResult decidePlayResult() {
            PlayManager instance = MonoSingleton<PlayManager>.instance;
            if (instance.lastWave.isCompleted) {
                if (isAnyRealPlayerAlive()) {
                    return PlayResult.win;
                }

                return PlayResult.lose;
            }

            // Reached only while the last wave is unfinished, so running out of time counts as a
            // loss.
            if (instance.getPlayTime() >= getPlayLimitTime()) {
                return PlayResult.lose;
            }

            if (canContinueToPlay()) {
                return PlayResult.unknown;
            }

            return PlayResult.lose;
        }

        /// <summary>
        /// Play continues if any of these hold: the local player should not decide, any player is
        /// alive, more than one real player remains, or the client is not in observer mode.
        /// </summary>
        private bool canContinueToPlay() {
            PlayManager instance = MonoSingleton<PlayManager>.instance;
            Player localPlayer = instance.localPlayer;
            if (!localPlayer.shouldDecide()) {
                return true;
            }

            if (!isAllPlayerDied()) {
                return true;
            }

            if (MonoSingleton<Rs2.Multi.MultiPlayManager>.instance.realPlayerCount > 1) {
                return true;
            }

            return !instance.isObserverMode;
        }

        private bool isAllPlayerDied() {
            foreach (KeyValuePair<EntityId, Player> current in MonoSingleton<PlayManager>.instance.players) {
                Player value = current.Value;
                if (!value.isDead()) {
                    return false;
                }
            }

            return true;
        }

        private bool isAnyRealPlayerAlive() {
            foreach (KeyValuePair<EntityId, Player> current in MonoSingleton<PlayManager>.instance.players) {
                Player value = current.Value;
                if (value.cachedCharacterNetwork.isBot) {
                    continue;
                }

                if (!value.isDead()) {
                    return true;
                }
            }

            return false;
        }
    }
}
