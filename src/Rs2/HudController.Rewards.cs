/*
 * Applies battle rewards to the shared account singleton and shows them in the clear result menu.
 * It also holds HUD helpers for portrait drag targeting, a delayed HUD start and message box
 * answers. Each reward entry point either works at once or starts a coroutine. The coroutines
 * change account state first (gold, quests, achievements, avatar and supporter levels), call
 * createResultMenus, wait a frame, run the caller's callback, wait another frame and only then
 * fill _clearResultMenu and call storeLevel. createResultMenus runs before every use of
 * _clearResultMenu here, so the menu exists by the time it is filled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    // 메인 HUD UI
    public partial class HudController : MonoSingleton<HudController>
    {
        /// <summary>
        /// Sets the local player's radar fixed target, but only for a live, hostile entity. A null
        /// or dead target, or a missing local player, leaves the radar unchanged. This is the
        /// handler that setDragAttackControllerForPlayer subscribes to the drag controller's
        /// targeting event.
        /// </summary>
        public void setTargeting(BaseEntity targetEntity)
        {
            if (null == targetEntity)
            {
                return;
            }

            if (targetEntity.isDead())
            {
                return;
            }

            Player p = PlayManager.instance.localPlayer;
            if (null == p)
            {
                return;
            }

            // Targets the local player is not hostile to are ignored, so they never become the
            // radar's fixed target.
            if (p.isHostileTo(targetEntity))
            {
                p.radar.setFixedTarget(targetEntity);
            }
        }

        /// <summary>
        /// Spawns a drag target selector under the portrait's icon and keeps its
        /// DragAttackController in _dragAttackerPlayer, so a finished drag from the portrait
        /// reaches setTargeting.
        /// </summary>
        void setDragAttackControllerForPlayer(Player player, TeamType type, PlayerPortrait portrait)
        {
            Transform t = null;
            if (null != portrait.iconSprite)
            {
                t = portrait.iconSprite.transform;
            }

            // When both an icon sprite and an icon texture are set, the texture's transform wins
            // because it is checked second; with neither set, t stays null.
            if (null != portrait.iconTexture)
            {
                t = portrait.iconTexture.transform;
            }

            GameObject o = Unity.instantiate(dragTargetSelectorPrefab, t);
            // Only the first DragAttackController found among the spawned object's children is
            // kept, and each call replaces the field.
            _dragAttackerPlayer = o.GetComponentInChildren<DragAttackController>();
            _dragAttackerPlayer.eventTargettingAction += setTargeting;
            _dragAttackerPlayer.setInitValues(player, type, DragAttackerType.PlayerPortrait);

            // Only the red team's controller is moved to the right side; every other team keeps
            // the controller's default side.
            if (type == TeamType.red)
            {
                _dragAttackerPlayer.setRightSide();
            }
        }

        IEnumerator doUpdateStates()
        {
            // Waiting one frame means the GUI and input handlers are enabled in the frame after
            // the coroutine starts, not at the moment it is started.
            yield return null;
            showGUI(true);
            if (MonoSingleton<InputManager>.hasInstance())
            {
                MonoSingleton<InputManager>.instance.setEventHandlers(true, false);
            }

            // Tutorial stages skip both the job change GUI and the PvP play UI.
            if (currentStageType != StageType.Value.Tutorial)
            {
                jobChangeGui.setActive(StageType.isJobPreview(currentStageType));
                if (StageType.isDuals(currentStageType))
                {
                    // Inside this branch isDuals is already true, so startPlayUI always receives
                    // true here.
                    HudPvPController.instance.startPlayUI(StageType.isDuals(currentStageType));
                }
            }

            // The play time coroutine starts last, after the GUI is shown and the stage-specific
            // UI is set.
            StartCoroutine(updatePlayTime());
        }

        #region 메시지 박스

        /// <summary>
        /// Both quit handlers act only on Yes; any other answer closes the box without quitting.
        /// </summary>
        void onQuitConfirmed(MessageBoxAction action)
        {
            if (action == MessageBoxAction.Yes)
            {
                quitClicked();
            }
        }

        void onQuitConfirmedFromMenu(MessageBoxAction action)
        {
            if (action == MessageBoxAction.Yes)
            {
                quitClicked();
            }
        }

        static void ignoreRequestResult1(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        void onStopContinuousBattleResult(MessageBoxAction value)
        {
            // Unpausing happens before the answer is checked, so a No answer also resumes play
            // while keeping continuous battle on.
            updatePauseState(false);
            if (value == MessageBoxAction.No)
            {
                return;
            }

            // On Yes, continuous battle is switched off: its option is reset, its UI hidden, the
            // auto toggle enabled again, the account flag set, and screen dimming restored from
            // settings.
            MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
            continuousBattleUI.setActive(false);
            this.autoToggle.enabled = true;
            Singleton<Account>.instance.wasContinuousBattleActivated = true;
            Mobile.setScreenDimmingBySettings();
        }

        static void ignoreRequestResult2(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        static void ignoreRequestResult3(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        static void ignoreRequestResult4(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        static void ignoreRequestResult5(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        static void ignoreRequestResult6(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        static void ignoreRequestResult7(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        static void ignoreRequestResult8(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        static void ignoreRequestResult9(RequestResultCode requestResultCode, object value, object retryCallback)
        {
        }

        /// <summary>
        /// The answer is ignored; any button leaves to the lobby's raid party matching menu.
        /// </summary>
        static void returnToRaidPartyMatching(MessageBoxAction actionType)
        {
            PlayManager.instance.quit(SceneType.Lobby, SceneSubType.RaidPartyMatchingMenu);
        }

        /// <summary>
        /// Same destination as returnToRaidPartyMatching, used when the box follows an error.
        /// </summary>
        static void returnToRaidPartyMatchingAfterError(MessageBoxAction actionType)
        {
            PlayManager.instance.quit(SceneType.Lobby, SceneSubType.RaidPartyMatchingMenu);
        }
        #endregion

        /// <summary>
        /// Applies a mission clear's rewards to the account, then calls back and fills the result
        /// menu with them.
        /// </summary>
        public void updateStageClearReward(Protocol.StageClearResultEx clearResultEx, SceneTemplate sceneTemplate, System.Action callback, ClearRank clearRank, int clearTime, bool showHiddenButton)
        {
            // StartCoroutine runs the coroutine up to its first yield at once, so gold, quests,
            // achievements and levels are already applied when this returns. The callback comes
            // one frame later and the menu fill one frame after that.
            StartCoroutine(doUpdateStageClearReward(clearResultEx, sceneTemplate, callback, clearRank, clearTime, showHiddenButton));
        }

        /// <summary>
        /// Applies a total war's end (the supporters' experience, the adventure coins) to the
        /// account and shows it in the result menu.
        /// </summary>
        public void updateTotalWarReward(bool isWin, Protocol.EndTotalwarResult result)
        {
            // Unlike the coroutine paths, this runs in one frame with no callback and ends by
            // showing the TotalWar completion.
            createResultMenus();
            levelUpTotalWarSupporters(Singleton<Account>.instance, result);
            _clearResultMenu.updateRewardTotalWar(isWin, result);
            showCompletion(StageType.Value.TotalWar);
        }

        /// <summary>
        /// Applies a guild total war battle's rewards to the account and shows them in the result
        /// menu with the damage and the play time.
        /// </summary>
        public void updateGuildTotalWarReward(long totalDamage, int clearTime, List<Protocol.ItemInfo> rewards)
        {
            createResultMenus();
            // rewards must not be null. Each item is added to the account before the same list is
            // passed to the menu.
            rewards.ForEach(ContentHelper.Item.addItemInfo);
            _clearResultMenu.updateRewardGuildTotalWar(totalDamage, clearTime, rewards);
            showCompletion(StageType.Value.GuildTotalWar);
        }

        /// <summary>
        /// Applies a daily dungeon clear's rewards to the account, then calls back and fills the
        /// result menu with them.
        /// </summary>
        public void updateDailyDungeonReward(Protocol.StageClearResult result, SceneTemplate sceneTemplate, System.Action callback)
        {
            StartCoroutine(doUpdateDailyDungeonReward(result, sceneTemplate, callback));
        }

        /// <summary>
        /// Marks the cleared tower floor on the account, then calls back and fills the result
        /// menu with it.
        /// </summary>
        public void updateTowerReward(Protocol.TowerClearResult result, System.Action callback)
        {
            // Everything happens in this frame. The floor is recorded, the callback runs, and then
            // the menu is filled, with no frame waits between the steps.
            Singleton<Account>.instance.clearedTowersManager.addClearFloor(result.towerDataCode);
            createResultMenus();
            if (null != callback)
            {
                callback();
            }
            _clearResultMenu.updateRewardTower(result);
        }

        /// <summary>
        /// Applies an event dungeon clear's rewards to the account, then calls back and fills the
        /// result menu with them.
        /// </summary>
        public void updateEventDungeonReward(Protocol.StageClearResultEx clearResultEx, System.Action callback, ClearRank clearRank, int clearTime)
        {
            StartCoroutine(doUpdateEventDungeonReward(clearResultEx, callback, clearRank, clearTime));
        }

        /// <summary>
        /// Event dungeon clears add only gold and avatar experience; no quest, achievement or
        /// supporter update happens here.
        /// </summary>
        IEnumerator doUpdateEventDungeonReward(Protocol.StageClearResultEx clearResultEx, System.Action callback, ClearRank clearRank, int clearTime)
        {
            var instance = Singleton<Account>.instance;

            instance.increaseGold(clearResultEx.reward.gold);

            levelUpAvatar(instance, clearResultEx.reward.total_exp);

            createResultMenus();

            // The frame between createResultMenus and the callback gives the new menus a frame
            // before the caller continues.
            yield return null;

            if (null != callback)
            {
                callback();
            }

            // A second frame passes after the callback before the menu is filled, so whatever the
            // callback changes is in place first.
            yield return null;

            _clearResultMenu.updateRewardEventDungeon(clearResultEx.reward, clearRank, clearTime);

            // storeLevel runs only after the menu has been filled with this clear's reward.
            _clearResultMenu.storeLevel();
        }

        /// <summary>
        /// Applies an expedition event battle's rewards to the account, then calls back and fills
        /// the result menu with them.
        /// </summary>
        public void updateExpeditionClearReward(Protocol.StageClearResultEx clearResultEx, System.Action callback, ClearRank clearRank, int clearTime)
        {
            StartCoroutine(doUpdateExpeditionClearReward(clearResultEx, callback, clearRank, clearTime));
        }

        /// <summary>
        /// Daily dungeon clears add gold, one DailyDungeonClearCount quest step and avatar
        /// experience, with no achievement or supporter update.
        /// </summary>
        IEnumerator doUpdateDailyDungeonReward(Protocol.StageClearResult result, SceneTemplate sceneTemplate, System.Action callback)
        {
            var instance = Singleton<Account>.instance;

            instance.increaseGold(result.gold);

            instance.questMgr.addCount(QuestTargetType.DailyDungeonClearCount, 1u);

            levelUpAvatar(instance, result.total_exp);

            createResultMenus();

            yield return null;

            if (null != callback)
            {
                callback();
            }

            yield return null;

            _clearResultMenu.updateRewardDailyDungeon(result, sceneTemplate.sceneCode);

            _clearResultMenu.storeLevel();
        }

        /// <summary>
        /// Stage clears add gold, apply the stage clear achievement with the scene's minion count
        /// and a count of 1, add one StageClearCount quest step, and level up both the avatar and
        /// the mission supporters.
        /// </summary>
        IEnumerator doUpdateStageClearReward(Protocol.StageClearResultEx clearResultEx, SceneTemplate sceneTemplate, System.Action callback, ClearRank clearRank, int clearTime, bool showHiddenButton)
        {
            var instance = Singleton<Account>.instance;

            instance.increaseGold(clearResultEx.reward.gold);

            instance.achieveMgr.applyClearStage(sceneTemplate.minionCount, 1);

            instance.questMgr.addCount(QuestTargetType.StageClearCount, 1u);

            levelUpAvatar(instance, clearResultEx.reward.total_exp);

            levelUpMissionSupporters(clearResultEx);

            createResultMenus();

            yield return null;

            if (null != callback)
            {
                callback();
            }

            yield return null;

            // The difficulty shown in the menu is derived from the scene code, not passed in by
            // the caller.
            StageDifficulty stageDifficulty = SceneCode.getDifficulty(sceneTemplate.sceneCode);
            _clearResultMenu.updateRewardNormal(clearResultEx.reward, stageDifficulty, clearRank, clearTime, showHiddenButton, sceneTemplate.sceneCode);

            _clearResultMenu.storeLevel();
        }

        /// <summary>
        /// Raid clears add one HiddenBossKillCount quest step and the raid clear achievement, and
        /// level up the hidden raid supporters.
        /// </summary>
        IEnumerator doUpdateRaidClearReward(Protocol.StageClearResultEx clearResultEx, System.Action callback, ClearRank clearRank, int clearTime)
        {
            var instance = Singleton<Account>.instance;

            instance.increaseGold(clearResultEx.reward.gold);

            instance.questMgr.addCount(QuestTargetType.HiddenBossKillCount, 1u);

            instance.achieveMgr.applyClearRaid();

            levelUpAvatar(instance, clearResultEx.reward.total_exp);

            levelUpHiddenRaidSupporters(clearResultEx);

            createResultMenus();

            yield return null;

            if (null != callback)
            {
                callback();
            }

            yield return null;

            _clearResultMenu.updateRewardRaid(clearResultEx.reward, clearRank, clearTime);

            _clearResultMenu.storeLevel();
        }

        /// <summary>
        /// Expedition clears keep the same account bookkeeping as raids, with the achievement
        /// applied before the quest count. They level the expedition supporters instead and fill
        /// the menu through updateRewardExpedition.
        /// </summary>
        IEnumerator doUpdateExpeditionClearReward(Protocol.StageClearResultEx clearResultEx, System.Action callback, ClearRank clearRank, int clearTime)
        {
            var instance = Singleton<Account>.instance;

            instance.increaseGold(clearResultEx.reward.gold);

            instance.achieveMgr.applyClearRaid();

            instance.questMgr.addCount(QuestTargetType.HiddenBossKillCount, 1u);

            levelUpAvatar(instance, clearResultEx.reward.total_exp);

            levelUpExpeditionRaidSupporters(clearResultEx);

            createResultMenus();

            yield return null;

            if (null != callback)
            {
                callback();
            }

            yield return null;

            _clearResultMenu.updateRewardExpedition(clearResultEx.reward, clearRank, clearTime);

            _clearResultMenu.storeLevel();
        }
    }
}
