/*
 * Receives callbacks from entities and the multiplayer session during play, and looks up entities
 * by id, type or player name. When a reward arrives, the session is marked rewarded. It then
 * either finishes play through playFinished or, if the match was cancelled, returns to a lobby
 * menu. Damage, death and revival events go to currentGameMode, whose answer can end the round,
 * and to the HUD, which can pause play. All lookups read shared dictionaries: _entities and the
 * per-kind maps keyed by EntityId, and _gamePlayerMap keyed by player name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2 {
    public partial class PlayManager : MonoSingleton<PlayManager>, IEntitySpawnerEvents {

        /// <summary>
        /// After a cancelled match has been confirmed, play returns to the PvP menu in the lobby.
        /// </summary>
        private void onPvpCancelConfirmed(MessageBoxAction action) {
            // The message box action is ignored, so every way of closing the box leads to the same
            // quit.
            quit(SceneType.Lobby, SceneSubType.PvPMenu);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool pvpRewarded(PlayResult playResult, Multi.PvpReward pvpReward) {
            // The flag is set before the cancel check, so a cancelled match also counts as
            // rewarded.
            isRewarded = true;
            // On cancel, the quit waits until the player closes the message box, and true is
            // returned without asking the HUD.
            if (playResult == PlayResult.cancel) {
                string message = L10n.getText("txt_msg_pvp_cancel");
                MonoSingleton<CommonMessageBox>.instance.showOk(message, new Action<MessageBoxAction>(onPvpCancelConfirmed));
                return true;
            }
            // The result stays false when no HUD exists; otherwise it is whatever the HUD reports
            // for applying the reward.
            bool result = false;
            if (MonoSingleton<HudController>.hasInstance()) {
                HudController hud = MonoSingleton<HudController>.instance;
                result = hud.updateMultiPvPClearReward(playResult, pvpReward);
                // If play was waiting, the in-game GUI is hidden and the completion screen for the
                // current stage type is shown.
                if (isWaiting) {
                    hud.showGUI(false);
                    hud.showCompletion(MonoSingleton<SceneManager>.instance.currentStageType);
                }
            }
            // Play is finished even when there is no HUD, so a non-cancelled result always reaches
            // playFinished.
            playFinished(playResult);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void multiRaidRewarded(PlayResult raidResult, Multi.RaidReward raidReward) {
            isRewarded = true;
            // Observer mode is cleared before either branch, so it is also cleared when the raid
            // is cancelled.
            if (HudRaidController.instance != null) {
                HudRaidController.instance.unsetObserverMode();
            }
            if (raidResult != PlayResult.cancel) {
                MonoSingleton<HudController>.instance.updateMultiRaidClearReward(raidResult, raidReward);
                playFinished(raidResult);
            } else {
                // Unlike the PvP cancel, the quit to the raid party matching menu starts at once,
                // and the message box has no callback.
                quit(SceneType.Lobby, SceneSubType.RaidPartyMatchingMenu);
                string message = L10n.getText("txt_msg_multi_cancel_cant_enterplayer");
                MonoSingleton<CommonMessageBox>.instance.showOk(message, null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setLoopback(bool on) {
            // The flag is passed to every entity currently registered in _entities.
            foreach (var entity in _entities) {
                entity.Value.setLoopback(on);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void hostMigrated() {
            // From here on the local client acts as host.
            isHost = true;
            // A snapshot is walked, so the loop is unaffected if the calls below add or remove
            // entries in _entities.
            List<BaseEntity> entities = new List<BaseEntity>(_entities.Count);
            foreach (var entity in _entities) {
                entities.Add(entity.Value);
            }
            int count = entities.Count;
            for (int i = 0; i < count; i++) {
                BaseEntity baseEntity = entities[i];
                // Only AI-controlled entities are taken over; entities controlled by a player are
                // left untouched.
                if (!baseEntity.isAiControlling()) {
                    continue;
                }
                baseEntity.hostMigrated();
                if (!baseEntity.isCharacter) {
                    continue;
                }
                BaseCharacter baseCharacter = baseEntity as BaseCharacter;
                // A player has both itself and its supporter formation replaced by AI. Drones and
                // supporters get no aiReplaced call here; other characters do.
                if (baseCharacter.isPlayer) {
                    Player player = baseCharacter as Player;
                    player.aiReplaced(true);
                    player.supporterFormation.aiReplaced(true);
                } else if (!baseCharacter.isDrone && !baseCharacter.isSupporter) {
                    baseCharacter.aiReplaced(true);
                }
                // Zombies do not survive the handover. Their death is sent over the network when
                // their network component asks for sync, and they are then killed with the local
                // player as the attacker.
                if (!baseCharacter.isZombie()) {
                    continue;
                }
                if (baseCharacter.cachedCharacterNetwork.shouldSynchronize()) {
                    baseCharacter.cachedCharacterNetwork.reqSyncCharacterDeath(localPlayer);
                }
                baseCharacter.diedByAttack(localPlayer);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void playerLeft(Player player) {
            // Summonees of the leaving player that are characters kill themselves. Null or
            // non-character summonees are left alone.
            List<BaseEntity> summonees = player.summonees;
            if (summonees != null) {
                int count = summonees.Count;
                for (int i = 0; i < count; i++) {
                    BaseEntity baseEntity = summonees[i];
                    if (baseEntity != null) {
                        if (baseEntity.isCharacter) {
                            BaseCharacter baseCharacter = baseEntity as BaseCharacter;
                            baseCharacter.suicide(true);
                        }
                    }
                }
            }
            // In dual multiplayer modes, the player also kills itself and its supporters are told
            // the leader left. That path returns without calling playerDespawned.
            if (StageType.isMultiPlayDual(currentGameMode.getType())) {
                player.suicide(true);
                player.supporterFormation.leaderLeft();
                return;
            }
            playerDespawned(player);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void playerPointChanged(string playerName, int killCount, int deathCount) {
            // The counts are overwritten, not added to. A name missing from _gamePlayerMap is
            // ignored.
            GamePlayer gamePlayer = getGamePlayer(playerName);
            if (gamePlayer != null) {
                gamePlayer.killCount = killCount;
                gamePlayer.deathCount = deathCount;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void playerGoldGained(Player player, int gold) {
            // Gold is added to the player's total through increaseGold. Unknown players are
            // ignored.
            GamePlayer gamePlayer = getGamePlayer(player.name);
            if (gamePlayer != null) {
                gamePlayer.increaseGold(gold);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void grabEnabled(BaseCharacter character) {
            // A dummy local player gets no radar update.
            if (!localPlayer.isDummy) {
                localPlayer.radar.grabEnabled(character);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void grabDisabled(BaseCharacter character) {
            if (localPlayer != null && !localPlayer.isDummy) {
                localPlayer.radar.grabDisabled(character);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void characterDamaged(BaseCharacter character, int hp) {
            // A null character is dropped before reaching the game mode.
            if (character != null) {
                currentGameMode.characterDamaged(character, hp);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void characterJustDied(BaseCharacter character) {
            // The game mode decides whether this death ends the round. If it does, play finishes
            // with PlayResult.unknown, not a win or loss.
            bool endsRound = currentGameMode.characterDied(character);
            if (endsRound) {
                playFinished(PlayResult.unknown);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void characterDied(BaseCharacter character) {
            if (character == null) {
                return;
            }
            // Characters flagged to despawn after dying are removed from the entity registry here.
            if (character.shouldDespawnAfterDie) {
                entityDespawned(character);
            }
            if (character.isPlayer) {
                // For players, play pauses only when the HUD's playerDied returns true.
                if (MonoSingleton<HudController>.instance.playerDied(character)) {
                    pausePlay();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void characterRevived(BaseCharacter character) {
            // The game mode is informed before the HUD.
            currentGameMode.characterRevived(character);
            MonoSingleton<HudController>.instance.revived(character);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void bossSpawned(Npc npc) {
            MonoSingleton<HudController>.instance.setTarget(npc);
            currentGameMode.bossSpawned(npc);
            // currentBoss is set only after the HUD and the game mode have handled the new boss.
            currentBoss = npc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void bossEncountered(bool on) {
            isBossEncountered = on;
            // isBossBattle latches: ending the encounter clears isBossEncountered but leaves
            // isBossBattle true.
            if (on) {
                isBossBattle = true;
            }
            // Input event handlers are off while the encounter runs, and every entity is stood by
            // at the same time.
            MonoSingleton<InputManager>.instance.setEventHandlers(!on, false);
            standByAll(on);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void standByAll(bool on) {
            foreach (var entity in _entities) {
                entity.Value.stoodBy(on);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GamePlayer getLocalGamePlayer() {
            return getGamePlayer(localPlayer.name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GamePlayer getGamePlayer(string playerName) {
            // Returns null when the name is not in _gamePlayerMap.
            GamePlayer result = null;
            _gamePlayerMap.TryGetValue(playerName, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Player getPlayer(ulong avatarId) {
            // This is a linear scan over _players comparing avatar ids. It returns the first
            // match, or null.
            foreach (var entity in _players) {
                Player player = entity.Value;
                if (player != null) {
                    if (player.avatar.id == avatarId) {
                        return player;
                    }
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Player getPlayer(EntityId playerId) {
            Player result = null;
            _players.TryGetValue(playerId, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Npc getSupporter(EntityId npcId) {
            Npc result = null;
            _supporters.TryGetValue(npcId, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Npc getMonster(EntityId monsterId) {
            Npc result = null;
            _monsters.TryGetValue(monsterId, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity getSummonee(EntityId summoneeId) {
            BaseEntity result = null;
            _summonees.TryGetValue(summoneeId, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity getDrone(EntityId droneId) {
            BaseEntity result = null;
            _drones.TryGetValue(droneId, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity getPet(EntityId petId) {
            BaseEntity result = null;
            _pets.TryGetValue(petId, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BreakableEntity getBreakableEntity(EntityId entityId) {
            BreakableEntity result = null;
            _breakables.TryGetValue(entityId, out result);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity getEntity(EntityInfo entityInfo) {
            return getEntity(entityInfo.asEntityType, entityInfo.asEntityId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity getEntity(EntityType.Value entityType, EntityId entityId) {
            // The type selects which dictionary is searched. A type not listed here returns null,
            // as does an id missing from that dictionary.
            if (entityType == EntityType.Value.Player) {
                return getPlayer(entityId);
            }
            if (entityType == EntityType.Value.Supporter) {
                return getSupporter(entityId);
            }
            if (entityType == EntityType.Value.Monster) {
                return getMonster(entityId);
            }
            if (entityType == EntityType.Value.Summonee) {
                return getSummonee(entityId);
            }
            if (entityType == EntityType.Value.Drone) {
                return getDrone(entityId);
            }
            if (entityType == EntityType.Value.Pet) {
                return getPet(entityId);
            }
            if (entityType == EntityType.Value.BreakableEntity) {
                return getBreakableEntity(entityId);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity getAllyEntity(int index) {
            // Only the upper bound is checked, so an index at or past the end returns null instead
            // of throwing.
            if (index >= _allyEntities.Count) {
                return null;
            }
            return _allyEntities[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity getEnemyEntity(int index) {
            // Same bound rule as getAllyEntity, applied to _enemyEntities.
            if (index >= _enemyEntities.Count) {
                return null;
            }
            return _enemyEntities[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getPlayerCount() {
            // This counts entries in _gamePlayerMap, not entries in _players.
            return _gamePlayerMap.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isExists(EntityId entityId) {
            return _entities.ContainsKey(entityId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isSameTeam(string playerName) {
            GamePlayer gamePlayer = getGamePlayer(playerName);
            // A name with no GamePlayer counts as an opponent in dual modes and as a teammate in
            // every other mode. For example, an unknown name returns true outside duals.
            if (gamePlayer == null) {
                var type = currentGameMode.getType();
                if (StageType.isDuals(type)) {
                    return false;
                }
                return true;
            }
            return getLocalGamePlayer().teamType == gamePlayer.teamType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqUseItem(InventoryItem item, Action<bool> callbackFunction) {
            // When offline nothing is sent and the callback is never invoked.
            if (GameManager.instance.isOnline) {
                SessionManager.instance.useItem(Account.instance.id, item.itemId,
                    (RequestResultCode result, Action paramCallback) => {
                        ApiErr apiResult = SessionManager.getApiErr(result);
                        // A null ApiErr counts as success. Only an error that is not OK shows the
                        // HUD error and reports false.
                        if (apiResult != null && !apiResult.isOk) {
                            MonoSingleton<HudController>.instance.showApiErr(apiResult);
                            if (callbackFunction != null) {
                                callbackFunction(false);
                            }
                            return;
                        }
                        if (callbackFunction != null) {
                            callbackFunction(true);
                        }
                    }
                );
            }
        }
    }
}
