using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    // 메인 HUD UI
    public partial class HudController : MonoSingleton<HudController>
    {
        /// <summary>
        /// A target is pinned only when it exists, is alive, a local player exists, and the player
        /// is hostile to it. Any other case leaves the radar target unchanged.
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

            if (p.isHostileTo(targetEntity))
            {
                p.radar.setFixedTarget(targetEntity);
            }
        }

        void setDragAttackControllerForPlayer(Player player, TeamType type, PlayerPortrait portrait)
        {
            // When both are set the texture wins, because it is checked second. When neither is
            // set, t stays null and the selector is instantiated with no portrait parent.
            Transform t = null;
            if (null != portrait.iconSprite)
            {
                t = portrait.iconSprite.transform;
            }

            if (null != portrait.iconTexture)
            {
                t = portrait.iconTexture.transform;
            }

            GameObject o = Unity.instantiate(dragTargetSelectorPrefab, t);
            _dragAttackerPlayer = o.GetComponentInChildren<DragAttackController>();
            // Every call instantiates a new selector and adds another setTargeting handler;
            // _dragAttackerPlayer only keeps the latest one.
            _dragAttackerPlayer.eventTargettingAction += setTargeting;
            _dragAttackerPlayer.setInitValues(player, type, DragAttackerType.PlayerPortrait);

            // Red team portraits sit on the right side, so the drag controller is mirrored to
            // match.
            if (type == TeamType.red)
            {
                _dragAttackerPlayer.setRightSide();
            }
        }

        IEnumerator doUpdateStates()
        {
            // Waiting one frame lets the scene finish its setup before the GUI and input handlers
            // are turned on.
            yield return null;
            showGUI(true);
            if (MonoSingleton<InputManager>.hasInstance())
            {
                MonoSingleton<InputManager>.instance.setEventHandlers(true, false);
            }

            // The tutorial stage skips the job preview and PvP UI setup.
            if (currentStageType != StageType.Value.Tutorial)
            {
                jobChangeGui.setActive(StageType.isJobPreview(currentStageType));
                if (StageType.isDuals(currentStageType))
                {
                    HudPvPController.instance.startPlayUI(StageType.isDuals(currentStageType));
                }
            }

            StartCoroutine(updatePlayTime());
        }

        IEnumerator doUpdateSupporterState()
        {
            yield return null;

            // Runs for as long as the coroutine lives and refreshes once per frame after
            // rendering.
            while (true)
            {
                yield return new WaitForEndOfFrame();

                var instance = Singleton<Account>.instance;
                IdleSupporter[] suppoters = instance.idleMgr.getSupporters(0);

                // With no supporters, the panel's visibility is left as it was.
                if (0 < suppoters.Length)
                {
                    int count = 0;
                    for (int i = 0; i < suppoters.Length; ++i)
                    {
                        // This assumes accountSupporterState has at least as many slots as there
                        // are supporters; any extra slots are not updated.
                        accountSupporterState[i].updateState(suppoters[i]);

                        if (accountSupporterState[i].isState(AccountSupporterState.StateType.SHOW))
                        {
                            ++count;
                        }
                    }

                    // The shared parent panel is shown only while at least one supporter is in the
                    // SHOW state.
                    if (0 < count)
                    {
                        accountSupporterState[0].transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        accountSupporterState[0].transform.parent.gameObject.SetActive(false);
                    }
                }
            }
        }

        IEnumerator doUpdateMultiRaidClearReward(Rs2.Multi.RaidReward.PersonalReward reward)
        {
            yield return null;
            var result = _clearResultMenu.resultTableMenu;
            result.timeObject.SetActive(true);
            var displayCount = 0;
            var checkNextClearTime = 0f;
            // Each entry waits for the previous shown reward's 0.05 s delay, using real time so
            // the sequence is unaffected by Time.timeScale. Example: a shown reward at 10.00 s
            // holds the next entry until 10.05 s.
            for (int i = 0; i < reward.BasicRewards.Length; ++i)
            {
                // NOTE: 연출이 전부 끝날때때까지 기다림.
                while (Time.realtimeSinceStartup < checkNextClearTime)
                {
                    yield return null;
                }

                // Rows are indexed by displayCount, not i, so only type 0 rewards advance to a new
                // row; other types write into the same row as the last shown reward, or row 0 if
                // none was shown yet.
                var itemContent = result.rewardList[displayCount];

                var sprite = Singleton<ResourceManager>.instance.getSpriteInAtlas(reward.BasicRewards[i].ItemAtlasName, reward.BasicRewards[i].IconId);
                Color color = Const.rankColors[0];

                var label = Singleton<Localization>.instance.getString("C0536", new object[0]);  // 전리품
                // Types 2 and 4 treat ItemName as a localization key, while types 0, 1 and 3 use
                // it as text. Any other type keeps the default loot label.
                switch (reward.BasicRewards[i].ItemType)
                {
                    case 0:
                        label = "+ " + reward.BasicRewards[i].ItemCount.ToString() + " " + reward.BasicRewards[i].ItemName;
                        break;
                    case 1:
                        label = reward.BasicRewards[i].ItemName;
                        break;
                    case 2:
                    case 4:
                        label = Singleton<Localization>.instance.getString(reward.BasicRewards[i].ItemName, new object[0]) + " " + reward.BasicRewards[i].ItemCount.ToString();
                        break;
                    case 3:
                        label = reward.BasicRewards[i].ItemName;
                        break;
                }

                // Only type 0 rewards start the 0.05 s delay and use up a row; every other type is
                // written with no delay.
                if (reward.BasicRewards[i].ItemType == 0)
                {
                    itemContent.setExtraReward(i, sprite, label, color, null, true, false, true, false);
                    checkNextClearTime = Time.realtimeSinceStartup + 0.05f;
                    ++displayCount;
                }
                else
                {
                    itemContent.setExtraReward(i, sprite, label, color, null, true, false, true, false);
                }
            }
        }

        #region 메시지 박스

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

        /// <summary>
        /// The pause is cleared whichever button was pressed; only a No answer leaves continuous
        /// battle running.
        /// </summary>
        void onStopContinuousBattleResult(MessageBoxAction value)
        {
            updatePauseState(false);
            if (value == MessageBoxAction.No)
            {
                return;
            }

            MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
            continuousBattleUI.setActive(false);
            // Auto toggle is enabled again once continuous battle has been reset.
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

        static void returnToRaidPartyMatching(MessageBoxAction actionType)
        {
            PlayManager.instance.quit(SceneType.Lobby, SceneSubType.RaidPartyMatchingMenu);
        }

        static void returnToRaidPartyMatchingAfterError(MessageBoxAction actionType)
        {
            PlayManager.instance.quit(SceneType.Lobby, SceneSubType.RaidPartyMatchingMenu);
        }
        #endregion

        IEnumerator doUpdateStageClearReward(Protocol.StageClearResultEx clearResultEx, SceneTemplate sceneTemplate, System.Action callback, ClearRank clearRank, int clearTime, bool showHiddenButton)
        {
            var instance = Singleton<Account>.instance;

            // Gold, achievements, quests and levels are applied before the result menus are built,
            // so the menus read the updated account.
            instance.increaseGold(clearResultEx.reward.gold);

            instance.achieveMgr.applyClearStage(sceneTemplate.minionCount, 1);

            instance.questMgr.addCount(QuestTargetType.StageClearCount, 1u);

            levelUpAvatar(instance, clearResultEx.reward.total_exp);

            levelUpMissionSupporters(clearResultEx);

            // The result menus must exist before the callback runs and before updateRewardNormal
            // uses _clearResultMenu.
            createResultMenus();

            yield return null;

            if (null != callback)
            {
                callback();
            }

            yield return null;

            StageDifficulty stageDifficulty = SceneCode.getDifficulty(sceneTemplate.sceneCode);
            // storeLevel runs after the reward is shown, so the level is recorded once the rewards
            // have been applied.
            _clearResultMenu.updateRewardNormal(clearResultEx.reward, stageDifficulty, clearRank, clearTime, showHiddenButton, sceneTemplate.sceneCode);

            _clearResultMenu.storeLevel();
        }

        IEnumerator doUpdateRaidClearReward(Protocol.StageClearResultEx clearResultEx, System.Action callback, ClearRank clearRank, int clearTime)
        {
            var instance = Singleton<Account>.instance;

            instance.increaseGold(clearResultEx.reward.gold);

            // Raid clears count toward the HiddenBossKillCount quest, not StageClearCount.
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

        IEnumerator doUpdateExpeditionClearReward(Protocol.StageClearResultEx clearResultEx, System.Action callback, ClearRank clearRank, int clearTime)
        {
            var instance = Singleton<Account>.instance;

            instance.increaseGold(clearResultEx.reward.gold);

            // Expedition clears reuse the raid achievement and the hidden boss quest counter.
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
