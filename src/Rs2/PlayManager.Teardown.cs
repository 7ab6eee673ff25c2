/*
 * Tears down a play session and reports its outcome. removeEntity takes one entity out of the
 * manager's per-kind maps, the common `_entities` map and the ally and enemy collections, then
 * despawns it. readyToQuit shuts down the HUD and play GUI and then destroys all entities through
 * destroyAllEntities and destroyEntities. The remaining helpers stop NPC AI, reset character
 * animation and network state, kill the remaining entities on a win or a loss, and toggle bullet
 * time. sendClearMessage sends the stage clear to the server according to the stage type and runs
 * the caller's callback once the reward has been handled.
 */
using System.Collections.Generic;
using Ionic.Zlib;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
    public partial class PlayManager : MonoSingleton<PlayManager>, IEntitySpawnerEvents
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void removeEntity(BaseEntity entity)
        {
            if (entity.isPlayer)
            {
                if (entity == localPlayer)
                    return;

                _players.Remove(entity.entityId);
            }
            else if (entity.isSupporter)
            {
                _supporters.Remove(entity.entityId);
            }
            else if (entity.isMonster)
            {
                _monsters.Remove(entity.entityId);
            }
            else if (entity.isSummonee)
            {
                _summonees.Remove(entity.entityId);
            }
            else if (entity.isDrone)
            {
                _drones.Remove(entity.entityId);
            }
            else if (entity.isPet)
            {
                _pets.Remove(entity.entityId);
            }
            else if (entity.isBreakable)
            {
                _breakables.Remove(entity.entityId);
            }

            // The common map and both side collections are cleared for every entity, including one
            // that matched none of the kind flags. The ally and enemy collections are searched by
            // reference, not by id.
            _entities.Remove(entity.entityId);

            _allyEntities.Remove(entity);
            _enemyEntities.Remove(entity);

            // despawned runs only after the entity has left all of the manager's collections.
            entity.despawned();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void readyToQuit()
        {
            if (this._isReadiedToQuit)
                return;
            
            this._isReadiedToQuit = true;

            MonoSingleton<HudController>.instance.stopBossEncounter();

            // This is the same call that enableBulletTime(false) makes, so quitting also leaves
            // bullet time.
            continuePlay();

            // The local player, the targeting object and the play GUI are handled only when the
            // play state is ordered after Waiting. A session that quits while still waiting skips
            // this block.
            if (this._playState > PlayState.Waiting)
            {
                if (localPlayer != null)
                {
                    localPlayer.resetBuff(true);
                    localPlayer.gameObject.SetActive(false);
                }

                TargetManager.instance.gameObject.SetActive(false);

                hidePlayGui();
            }

            // The HUD is shut down in every play state, and its coroutines are stopped before its
            // root is deactivated.
            var hud = MonoSingleton<HudController>.instance;
            hud.StopAllCoroutines();
            hud.hudRoot.SetActive(false);
            hud.showGUI(false);
            hud.hideSubHUD();

            // Entities are destroyed after the GUI that refers to them is hidden. Finished is set
            // as the last step.
            destroyAllEntities();

            this._playState = PlayState.Finished;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void hidePlayGui()
        {
            MonoSingleton<ForwardIndicator>.instance.activate(null);
            MonoSingleton<TargetIndicator>.instance.activate(false);

            if (localPlayer != null && !localPlayer.isDummy)
            {
                localPlayer.cachedPlayerFx.enableComboRangeEffect(false);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void resetAnimationAndNetwork()
        {
            foreach (KeyValuePair<EntityId, BaseEntity> entry in _entities)
            {
                BaseEntity entity = entry.Value;
                if (entity.isCharacter)
                {
                    BaseCharacter character = entity as BaseCharacter;
                    character.cachedCharacterAnimation.resetSkillState();
                    character.cachedCharacterNetwork.despawned();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void stopAliveNpcThinking()
        {
            foreach (KeyValuePair<EntityId, BaseEntity> entry in _entities)
            {
                var entity = entry.Value;
                if (entity == null)
                    continue;
                if (entity.isNpc == false)
                    continue;
                if (entity.isDead() == true)
                    continue;

                var npc = entity as Npc;
                npc.cachedNpcAI.deactivate();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void killAliveEnemies()
        {
            if (currentGameMode.shouldKillAlivedEntities() == false)
                return;
            if (this._playResult == PlayResult.draw)
                return;

            // Living entities that are not breakable are gathered first into a list sized to the
            // entity count. The kill loop then works over that list rather than over the
            // dictionary being enumerated.
            var deadEntity = new List<BaseEntity>(this._entities.Count);

            foreach (KeyValuePair<EntityId, BaseEntity> entry in this._entities)
            {
                var entity = entry.Value;

                if (entity.isDead())
                    continue;
                if (entity.isBreakable)
                    continue;

                deadEntity.Add(entity);
            }

            var count = deadEntity.Count;
            for (int i = 0; i < count; ++i)
            {
                var entity = deadEntity[i];
                // With a win, an entity for which isHostileTo returns true is killed. Any other
                // result that reaches this point inverts the test, so entities that are not
                // hostile to the local player are killed instead.
                var isHostile = this._playResult == PlayResult.win ?
                    localPlayer.isHostileTo(entity) : // You won -> Kill hostile entity
                    !localPlayer.isHostileTo(entity); // You lose -> Kill friendly entity

                if (isHostile == false)
                    continue;

                localPlayer.kill(entity, true);
            }

            deadEntity.Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void destroyAllEntities()
        {
            this.destroyEntities(_entities);
            this._players.Clear();
            this._supporters.Clear();
            this._monsters.Clear();
            this._summonees.Clear();
            this._drones.Clear();
            this._pets.Clear();
            this._breakables.Clear();
            this._entities.Clear();
            this._gamePlayerMap.Clear();
            this._blueTeamMembers.Clear();
            this._redTeamMembers.Clear();
            this._coopMembers.Clear();
            this._allyEntities.Clear();
            this._enemyEntities.Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void destroyEntities<T>(Dictionary<EntityId, T> entities) where T : BaseEntity
        {
            var guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.waiting, false);
            var resourceManager = MonoSingleton<ResourceManager>.instance;
            foreach (var entry in entities)
            {
                // The value is already typed as T, so this check only skips null entries.
                var entity = entry.Value as T;
                if (entity == null)
                    continue;
                resourceManager.unloadEntity(entity, false);
            }

            resourceManager.unloadUnusedAssets(() =>
            {
                // The waiting controller shows nothing (null) while asset bundles are unusable.
                if (guiWaiting != null) guiWaiting.stop();
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void enableBulletTime(bool on)
        {
            if (on)
            {
                TimeManager.setBulletTime();
            }
            else
            {
                continuePlay();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void sendClearMessage(StageType.Value type, System.Action callback)
        {
            if (isHost == false)
            {
                callback();
                return;
            }

            var gamePlayer = getLocalGamePlayer();
            var account = Account.instance;
            var avatar = account.activeAvatar;
            // The account's active avatar is preferred, and the local game player's avatar is used
            // when there is none.
            if (avatar == null)
            {
                avatar = gamePlayer.player.avatar;
            }
            var comboCount = ComboCounter.instance.maxComboCount;
            var overkillCount = OverkillCounter.instance.overkillCount;
            var goldGained = gamePlayer.gainedGold;
            // isMultiPlay is true only when a ContinuousBattleManager exists and reports a
            // continuous battle. Only the mission and daily dungeon requests send it.
            var isMultiPlay = false;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isMultiPlay = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            var scene = MonoSingleton<SceneManager>.instance.currentSceneTemplate;

            if (type == StageType.Value.Mission)
            {
                // The mission request sends the local player's avatar id, while the other requests
                // send the avatar chosen above. The difficulty is derived from the scene code and
                // narrowed to a byte.
                MonoSingleton<SessionManager>.instance.clearStage(
                    account.id,
                    localPlayer.avatar.id,
                    scene.sceneCode,
                    (byte)SceneCode.getDifficulty(scene.sceneCode),
                    goldGained,
                    comboCount,
                    overkillCount,
                    this._clearTime,
                    isMultiPlay,
                    false,
                    (code, result, action) =>
                    {
                        if (!SessionManager.isOK(code))
                        {
                            MonoSingleton<SessionManager>.instance.requestErrorAction(code, action);
                            return;
                        }
                        // The rewards the server computed are applied and shown; a hidden stage it
                        // opened joins the avatar's (an open one is kept).
                        bool hiddenStage = avatar.hasActiveHiddenStage ? true : avatar.checkAndAddHiddenStage(result.reward, scene.sceneCode);
                        // Mission, expedition and event clears pass both the rank derived from
                        // `_clearTime` and the raw time. Tower and daily dungeon clears pass
                        // neither.
                        MonoSingleton<HudController>.instance.updateStageClearReward(result, scene, callback, scene.getClearRank(this._clearTime), this._clearTime, hiddenStage);
                    });
            }
            else if (type == StageType.Value.ExpeditionBattle)
            {
                // An expedition battle in a hidden stage goes through clearHidden. Its response is
                // neither checked nor used, and the callback runs for any code.
                if (MonoSingleton<GameManager>.instance.isHiddenStage)
                {
                    MonoSingleton<SessionManager>.instance.clearHidden(
                        account.id,
                        avatar.id,
                        scene.sceneCode,
                        comboCount,
                        overkillCount,
                        this._clearTime,
                        (code, result, action) =>
                        {
                            callback();
                        });
                }
                else
                {
                    // A normal expedition battle also sends the avatar's expedition key and event
                    // number.
                    MonoSingleton<SessionManager>.instance.clearExpeditionEventBattle(
                        account.id,
                        avatar.expeditionKey,
                        avatar.eventNumber,
                        avatar.id,
                        scene.sceneCode,
                        goldGained, comboCount,
                        overkillCount,
                        this._clearTime,
                        (code, r, action) =>
                        {
                            if (!SessionManager.isOK(code))
                            {
                                MonoSingleton<SessionManager>.instance.requestErrorAction(code, action);
                                return;
                            }
                            MonoSingleton<HudController>.instance.updateExpeditionClearReward(r, callback, scene.getClearRank(this._clearTime), this._clearTime);
                        });
                }
            }
            else if (StageType.isMultiPlayDual(type))
            {
                // Dual and raid multiplay stages send nothing and finish at once.
                callback();
            }
            else if (StageType.isMultiPlayRaid(type))
            {
                callback();
            }
            else if (type == StageType.Value.Tower)
            {
                // The tower clear identifies the tower by the game manager's current tower code
                // instead of the scene code.
                MonoSingleton<SessionManager>.instance.clearTowerScene(
                    account.id,
                    avatar.id,
                    MonoSingleton<GameManager>.instance.currentTowerCode,
                    this._clearTime,
                    (code, result, action) =>
                    {
                        if (!SessionManager.isOK(code))
                        {
                            MonoSingleton<SessionManager>.instance.requestErrorAction(code, action);
                            return;
                        }
                        MonoSingleton<HudController>.instance.updateTowerReward(result, callback);
                    });
            }
            else if (type == StageType.Value.DailyDungeon)
            {
                // Server time is compared with the recorded start of the daily battle.
                var nowDateTime = TimeManager.serverTime;
                var startTime = MonoSingleton<GameManager>.instance.dailyBattleStart;
                // Only the day of the month is compared. A run started on the 5th and cleared on
                // the 5th of the next month passes. One started at 23:59 and cleared at 00:01 does
                // not. When the days differ, an OK box is shown that leaves for the daily dungeon
                // menu, and the callback is not invoked on this path.
                if (startTime.Day != nowDateTime.Day)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(
                        L10n.getText("txt_msg_daily_dungeon_change_day"),
                        onQuitToDailyMenuMessageBox);
                    return;
                }

                var dungeonCode = scene.sceneCode;
                // The request carries the daily dungeon code found from the scene code, while the
                // difficulty byte is still taken from the scene code itself.
                var dailyDungeonCode = BaseDataTable<DailyDungeonTable, DailyDungeonTemplate, DataCode.Value>.instance.getDailyDungeonCode(dungeonCode);

                MonoSingleton<SessionManager>.instance.clearDailyDungeon(
                    account.id,
                    avatar.id,
                    dailyDungeonCode,
                    (byte)SceneCode.getDifficulty(dungeonCode),
                    goldGained,
                    comboCount,
                    overkillCount,
                    this._clearTime,
                    isMultiPlay,
                    false,
                    (code, result, action) =>
                    {
                        if (!SessionManager.isOK(code))
                        {
                            MonoSingleton<SessionManager>.instance.requestErrorAction(code, action);
                            return;
                        }
                        MonoSingleton<HudController>.instance.updateDailyDungeonReward(result, scene, callback);
                    });
            }
            else if (type == StageType.Value.EventDungeon)
            {
                // The event dungeon template is looked up by scene code, and its event group code
                // is sent as an int.
                var eventDungeonTemp = BaseDataTable<EventDungeonTable, EventDungeonTemplate, DataCode.Value>.instance.getEventDungeonBySceneCode(scene.sceneCode);
                MonoSingleton<SessionManager>.instance.clearEventStage(
                account.id,
                avatar.id,
                scene.sceneCode,
                comboCount,
                overkillCount,
                this._clearTime,
                (int)eventDungeonTemp.eventGroupCode,
                (code, result, action) =>
                {
                    if (!SessionManager.isOK(code))
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(code, action);
                        return;
                    }
                    MonoSingleton<HudController>.instance.updateEventDungeonReward(result, callback, scene.getClearRank(this._clearTime), this._clearTime);
                });
            }
        }
    }
}
