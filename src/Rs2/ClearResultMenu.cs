/*
 * Drives the post-battle result screen. Each public updateReward* method records the stage type
 * and reward, builds the matching result panels in an inactive state, and configures the exit
 * buttons. It must run before showDialogEvent or play, because the reward routing reads
 * `_resultType`, `_itemInfo` and `_clearResult`. play fades in the dim sprite and, after half a
 * second, opens the reward dialog. That dialog or panel chains into showClearRankReport, and the
 * animation callbacks of the shown panels then reach doAfterRewardEvent or its tower and
 * multi-raid variants. doAfterRewardEvent updates quests, alerts and the cleared-stage list, then
 * either counts down to a continuous-battle retry or hands control to the tutorial. The public
 * gev* handlers are button targets that hide the screen and quit to a lobby submenu chosen by
 * stage type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;
using static Rs2.Multi.RaidReward;

namespace Rs2
{
    /// <summary>
    /// Each sub-panel is cached twice, as a GameObject and as a component, and both are filled
    /// together through GUIObject.activate by ref. A null GameObject therefore means that panel was
    /// never built for the current result, and the show methods rely on that test.
    /// </summary>
    public class ClearResultMenu : MonoBehaviour
    {
        /// <summary>
        /// Every updateReward* path hides this container. Only doAfterRewardEvent turns it back on,
        /// so the buttons appear only after the result animations finish.
        /// </summary>
        [SerializeField] private GameObject menuBtns;
        /// <summary>
        /// Holds the individual exit buttons. setBtns toggles them per stage type, and
        /// hideButtonsForTutorial overrides them.
        /// </summary>
        [SerializeField] private GUIResultBtns guiBtns;

        /// <summary>
        /// Shown only when the reward is equipment, `_isEquipable` is still true, and the inventory
        /// still holds the reward item by id.
        /// </summary>
        [SerializeField] private GameObject rewardEquipItemButton;
        /// <summary>
        /// Activated only by isRewardItemEquipable, for a non-equipment reward in an event dungeon.
        /// </summary>
        [SerializeField] private GameObject rewardEventItemButton;

        /// <summary>
        /// Parent for the reward icon when the reward is equipment; eventitemIcon is the parent
        /// used for event-dungeon rewards. Both go through the same `_inventoryItemIcon` pair.
        /// </summary>
        [SerializeField] private Transform itemIcon;
        [SerializeField] private Transform eventitemIcon;

        /// <summary>
        /// A single icon pair shared by both parents. Whichever path activates it last decides
        /// which slot shows the reward.
        /// </summary>
        private InventoryItemIcon _inventoryItemIcon;
        private GameObject _inventoryItemIconObject;
        /// <summary>
        /// Each of these GameObject/component pairs stays null unless the matching create or show
        /// method ran for this result. showClearRankReport skips the null ones, which lets it serve
        /// every stage type.
        /// </summary>
        private GameObject _clearRankReportObject;
        private ClearRankReport _clearRankReport;
        private GameObject _clearRankTowerObject;
        private ClearRankTower _clearRankTower;
        private GameObject _clearResultTotalWarObject;
        private ClearResultTotalWar _clearResultTotalWar;
        private GameObject _clearResultGuildTotalWarObject;
        private ClearResultGuildTotalWar _clearResultGuildTotalWar;
        private GameObject _expGainWindowObject;
        private ExpGainWindow _expGainWindow;
        private GameObject _expGainWindowTotalWarObject;
        private ExpGainWindowTotalWar _expGainWindowTotalWar;
        private GameObject _itemboxGotchaObject;
        private DialogItemboxGotcha _dialogItemboxGotcha;
        private GameObject _summonSupporterObject;
        private DialogSummonSupporter _dialogSummonSupporter;
        /// <summary>
        /// Parent for the multi-raid exp panel; the other panels are parented to this component's
        /// own transform.
        /// </summary>
        [SerializeField] private Transform _raidExpGainRoot;
        private GameObject _raidExpGainObject;
        private RaidExpGain _raidExpGain;
        /// <summary>
        /// Stays hidden until the daily dungeon report raises eventShowExpGain, which calls
        /// showDailyGold.
        /// </summary>
        [SerializeField] private GameObject _dailyGoldObject;
        [SerializeField] private UILabel _dailyGoldLabel;

        /// <summary>
        /// Its alpha is animated up by beginBattleReport and back down by endBattleReport.
        /// </summary>
        [SerializeField] private UISprite dimSprite;
        /// <summary>
        /// The "CountDown" clip is paused by setting its speed to 0 and resumed at speed 1, so the
        /// frozen frame is kept while the player decides.
        /// </summary>
        [SerializeField] private Animation countDownAnimation;
        /// <summary>
        /// Visible only while a retry countdown is running; it is hidden when the countdown is
        /// stopped or when it finishes.
        /// </summary>
        [SerializeField] private GameObject stopCountDownBtn;
        /// <summary>
        /// setBtns resets this label to the next-stage text on every call, and only the Tower case
        /// replaces it with the next-floor text.
        /// </summary>
        [SerializeField] private UILabel nextStageBtn;

        /// <summary>
        /// Copied from `clearResult.isRecycled`, and only in updateRewardNormal. When true,
        /// waitAndShowReward shows the dummy item box instead of the real reward.
        /// </summary>
        private bool _isAutoAssemlbled;
        /// <summary>
        /// The origin item code displayed by the dummy item box when the reward was
        /// auto-disassembled.
        /// </summary>
        private DataCode.Value _dummyItemDataCode;

        /// <summary>
        /// Defaults to Boundary in Awake. Only updateRewardNormal sets a real rank, and
        /// AddClearList stores that rank with the cleared stage.
        /// </summary>
        private ClearRank stageClearRank
        {
            get;
            set;
        }
    
        /// <summary>
        /// Only Mission and DailyDungeon results set this. Other stage types leave the Awake value,
        /// and AddClearList and the next-button checks read it.
        /// </summary>
        private DataCode.Value clearedStageCode
        {
            get;
            set;
        }
    
        /// <summary>
        /// Filled by storeLevel. updateQuestInfos and showAlertMessages walk every level between
        /// prevAvatarLevel and currAvatarLevel; if storeLevel never ran, both stay 0 and nothing is
        /// reported.
        /// </summary>
        public int prevAvatarLevel
        {
            get;
            set;
        }
    
        public int currAvatarLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Set only through setMenu. Tower, TotalWar, GuildTotalWar and MultiPlayRaid results leave
        /// it untouched, so runHiddenStageDialogEvent guards against null.
        /// </summary>
        private BaseClearResult _clearResult;
        /// <summary>
        /// The reward item that showRewardedItem uses to choose a dialog. It is set by setMenu and
        /// directly by the DailyDungeon and MultiPlayRaid paths.
        /// </summary>
        private ItemInfo _itemInfo;
        /// <summary>
        /// Selects the button layout, the reward display and the destination of every gev* handler.
        /// </summary>
        private StageType.Value _resultType;
        /// <summary>
        /// Accumulates frame time inside waitAndRetryStage. Only retryStage and gotoMultiRaidLobby
        /// reset it, so a resumed countdown continues from where it was stopped.
        /// </summary>
        private float _countDownTime;
        /// <summary>
        /// One handle is shared by the retry countdown and the multi-raid return timer.
        /// stopCountDown stops whichever one is stored here.
        /// </summary>
        private Coroutine _waitAndRetryStageCoroutine;
        /// <summary>
        /// Set from the showHiddenButton argument of updateRewardNormal. It drives the hidden-stage
        /// button and the tutorial branch of doAfterRewardEvent.
        /// </summary>
        private bool activatedHiddenStage;
        /// <summary>
        /// The inventory item taken from the item box dialog. It stays null when no item box was
        /// shown.
        /// </summary>
        private InventoryItem _rewardItem;
        private ItemTooltip _rewardItemTooltip;
        /// <summary>
        /// Computed by isRewardItemEquipable for the current reward. hideEquippedItem clears it
        /// once the item has been equipped from the tooltip.
        /// </summary>
        private bool _isEquipable;
        private GameObject tooltipObj;


        /// <summary>
        /// Clears playTryType and sets default values before any updateReward* call; the gev*
        /// handlers later set playTryType to the chosen follow-up.
        /// </summary>
        private void Awake()
        {
            MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
            clearedStageCode = DataCode.Value.Invalid;

            stageClearRank = ClearRank.Boundary;
        }

        /// <summary>
        /// Activation must come before StartCoroutine, because Unity refuses to start coroutines on
        /// an inactive GameObject. The fade-in and the 0.5 s reward timer then run concurrently on
        /// this object.
        /// </summary>
        public void play()
        {
            MonoSingleton<GameManager>.instance.updateFatigue();

            gameObject.SetActive(true);
            StartCoroutine(beginBattleReport());

            // The lobby buff list may not exist in this scene, so hasInstance is checked before
            // hiding it.
            if (MonoSingleton<BuffIconListInLobby>.hasInstance())
            {
                MonoSingleton<BuffIconListInLobby>.instance.hideList();
            }

            StartCoroutine(waitAndShowReward());
        }

        /// <summary>
        /// Public so other components can call it when a tooltip closes. It recomputes the equip
        /// button from `_isEquipable` and the live inventory, and refreshes the icon only when the
        /// item is still equipable.
        /// </summary>
        public void hideRewardItemWhenCloseTooltip()
        {
            if (_rewardItem != null)
            {
                var canEquipReward = _isEquipable && Singleton<Account>.instance.inventory.hasItem(_rewardItem.itemId);
                rewardEquipItemButton.SetActive(canEquipReward);

                if (canEquipReward)
                {
                    _inventoryItemIcon.setItemInfo(_rewardItem, true);
                }
            }
            else
            {
                rewardEquipItemButton.SetActive(false);
            }
        }

        /// <summary>
        /// Public hook that lets another component drop the dim overlay to fully transparent at
        /// once.
        /// </summary>
        public void setDimAlphaZero()
        {
            dimSprite.alpha = 0f;
        }

        /// <summary>
        /// Passed to both exp gain windows as their finish callback. It fades the dim out, and
        /// endBattleReport then runs doAfterRewardEvent.
        /// </summary>
        private void endOfBattleReport()
        {
            StartCoroutine(endBattleReport());
        }
        
        /// <summary>
        /// Animation callback of the multi-raid report. It skips quest, alert and tutorial handling
        /// and only starts the timed return to the raid lobby.
        /// </summary>
        private void doAfterRewardMultiRaid()
        {
            rewardEquipItemButton.SetActive(false);
            gotoMultiRaidLobby();
        }

        /// <summary>
        /// Tower animation callback. It marks the tower code as complete in the quest manager
        /// before running the shared after-reward path.
        /// </summary>
        private void doAfterRewardEventTower()
        {
            Singleton<Account>.instance.questMgr.towerComplete(_clearRankTower.clearTowerCode);
            doAfterRewardEvent();
        }

        /// <summary>
        /// Runs once the result animations finish: it shows the menu, updates the equip button,
        /// applies level-up quests and alerts, and records the cleared stage. It then picks exactly
        /// one follow-up: a continuous-battle retry or exit, hidden-stage tutorial setup, or
        /// advancing a running stage-clear tutorial.
        /// </summary>
        private void doAfterRewardEvent()
        {
            menuBtns.SetActive(true);

            if (_rewardItem != null)
            {
                rewardEquipItemButton.SetActive(_isEquipable && Singleton<Account>.instance.inventory.hasItem(_rewardItem.itemId));
            }
            else
            {
                rewardEquipItemButton.SetActive(false);
            }

            updateQuestInfos();
            showAlertMessages();
            AddClearList();

            // Continuous battle counts as off whenever no ContinuousBattleManager exists.
            var isContinuousBattle = false;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            if (isContinuousBattle)
            {
                SceneTemplate currentSceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(MonoSingleton<SceneManager>.instance.currentSceneCode);

                // A stop reason of 0 means the run continues. retryStage starts the three-second
                // countdown, and the return skips all tutorial handling.
                if (MonoSingleton<ContinuousBattleManager>.instance.getStopReson(currentSceneTemplate, activatedHiddenStage) == 0)
                {
                    retryStage();
                    return;
                }

                // Any nonzero stop reason ends the run. The options and playTryType are cleared,
                // the screen is hidden, and the player goes to the daily or the normal world map
                // depending on the current stage type.
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
                MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
                gameObject.SetActive(false);

                if (MonoSingleton<SceneManager>.instance.currentStageType == StageType.Value.DailyDungeon)
                {
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.DailyWorldMapMenu, false, null);
                }
                else
                {
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.WorldMapMenu, false, null);
                }
            }
            else if (activatedHiddenStage)
            {
                // A tutorial already in progress is left alone. Otherwise a stage tutorial is
                // initialised and advanced only if that initialisation actually started one.
                if (MonoSingleton<TutorialManager>.instance.isPlaying())
                {
                    return;
                }

                MonoSingleton<TutorialManager>.instance.initializeForStage();

                if (MonoSingleton<TutorialManager>.instance.isPlaying())
                {
                    MonoSingleton<TutorialManager>.instance.tryNextStep();
                }
            }
            else if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.stageClear))
            {
                MonoSingleton<TutorialManager>.instance.tryNextStep();
            }
        }

        /// <summary>
        /// Unlike retryStage, this shows no stop button and waits a fixed WaitForSeconds(3) that
        /// ignores `_countDownTime`. The animation plays alongside as a visual cue.
        /// </summary>
        private void gotoMultiRaidLobby()
        {
            _countDownTime = 0f;
            countDownAnimation["CountDown"].speed = 1;
            countDownAnimation.Play("CountDown");

            _waitAndRetryStageCoroutine = StartCoroutine(waitAndBackToMultiRaidLobby());
        }

        /// <summary>
        /// Starts a fresh countdown from zero. The stored coroutine calls retry once 3 seconds of
        /// frame time have accumulated.
        /// </summary>
        private void retryStage()
        {
            _countDownTime = 0f;
            countDownAnimation["CountDown"].speed = 1;
            countDownAnimation.Play("CountDown");

            _waitAndRetryStageCoroutine = StartCoroutine(waitAndRetryStage());
            stopCountDownBtn.SetActive(true);
        }

        /// <summary>
        /// Neither resets `_countDownTime` nor replays the clip. The frozen animation continues,
        /// and the new coroutine waits only for the remaining time; for example, stopped at 1.2 s,
        /// it retries after another 1.8 s.
        /// </summary>
        private void resumeCountDown()
        {
            countDownAnimation["CountDown"].speed = 1;
            _waitAndRetryStageCoroutine = StartCoroutine(waitAndRetryStage());
            stopCountDownBtn.SetActive(true);
        }

        /// <summary>
        /// Freezes the countdown and asks whether to stop continuous battle. Yes hides the
        /// animation, resets the options and restores screen dimming; No resumes from the frozen
        /// point.
        /// </summary>
        private void stopCountDown()
        {
            // Nothing to stop if no countdown has ever been started.
            if (_waitAndRetryStageCoroutine == null)
            {
                return;
            }

            countDownAnimation["CountDown"].speed = 0; // 0 is the stop of animation.

            StopCoroutine(_waitAndRetryStageCoroutine);

            stopCountDownBtn.SetActive(false);

            MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_stop_continuous_battle"), delegate (MessageBoxAction a_action)
            {
                switch (a_action)
                {
                    case MessageBoxAction.Yes:
                        countDownAnimation.Stop();
                        countDownAnimation.gameObject.SetActive(false);

                        MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
                        Mobile.setScreenDimmingBySettings();
                        break;

                    case MessageBoxAction.No:
                        resumeCountDown();
                        break;
                }
            });
        }

        /// <summary>
        /// A nonzero daily dungeon code for the current scene selects the daily retry; any other
        /// value falls back to the normal stage retry.
        /// </summary>
        private void retry()
        {
            DataCode.Value dailyDungeonCode = BaseDataTable<DailyDungeonTable, DailyDungeonTemplate, DataCode.Value>.instance.getDailyDungeonCode(MonoSingleton<SceneManager>.instance.currentSceneCode);

            if (dailyDungeonCode != 0)
            {
                retryDailyStage();
            }
            else
            {
                retryNormalStage();
            }
        }

        /// <summary>
        /// Reached from the countdown and from gevReTry through checkFullInvenAndRun. With
        /// continuous battle it requests the same scene again with the current options; otherwise
        /// it quits to the world map.
        /// </summary>
        private void retryNormalStage()
        {
            bool isContinuousBattle = false;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            if (isContinuousBattle)
            {
                MapConfig config = new MapConfig();
                config.sceneCode = MonoSingleton<SceneManager>.instance.currentSceneCode;

                MonoSingleton<GameManager>.instance.reqGameStartNormal(config, MonoSingleton<ContinuousBattleManager>.instance.getContinuousBattleOption());
            }
            else
            {
                MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.WorldMapMenu, false, null);
            }
        }

        /// <summary>
        /// Same decision as retryNormalStage, but it looks up the daily dungeon code again and
        /// quits to the daily world map instead.
        /// </summary>
        private void retryDailyStage()
        {
            bool isContinuousBattle = false;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            if (isContinuousBattle)
            {
                DataCode.Value dailyDungeonCode = BaseDataTable<DailyDungeonTable, DailyDungeonTemplate, DataCode.Value>.instance.getDailyDungeonCode(MonoSingleton<SceneManager>.instance.currentSceneCode);

                MonoSingleton<GameManager>.instance.reqGameStartDaily(dailyDungeonCode, MonoSingleton<ContinuousBattleManager>.instance.getContinuousBattleOption());
            }
            else
            {
                MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.DailyWorldMapMenu, false, null);
            }
        }

        /// <summary>
        /// Online, it asks the server to start the raid. Offline, it plays the first scene of the
        /// current raid template directly, which requires a template with at least one scene code.
        /// </summary>
        private void retryRaidStage()
        {
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                MonoSingleton<GameManager>.instance.reqStartRaid();
            }
            else
            {
                RaidTemplate template = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(MonoSingleton<GameManager>.instance.raidTableCode);
                MonoSingleton<GameManager>.instance.playGame(template.sceneCodeList[0], MonoSingleton<GameManager>.instance.raidUseAutoSkill, TeamType.none);
            }
        }

        /// <summary>
        /// Builds the tower panel inactive with the cleared tower's message. showRewardedItem
        /// reveals it through showClearRankReport, and its animation end runs
        /// doAfterRewardEventTower.
        /// </summary>
        private void createClearRankTower(DataCode.Value towerCode)
        {
            _clearRankTower = GUIObject.activate<ClearRankTower>(ref _clearRankTowerObject, "ClearResultTower", base.transform);
            _clearRankTower.setAnimationEvent(new GuiAnimationEventHandler.dAnimationFunc(doAfterRewardEventTower));

            _clearRankTower.setClearMessage(towerCode);
            _clearRankTowerObject.SetActive(false);
        }

        /// <summary>
        /// The panel's animation end calls showClearRankReport, which opens the total war exp
        /// window.
        /// </summary>
        private void createClearResultTotalWar(bool isWin, EndTotalwarResult result)
        {
            _clearResultTotalWar = GUIObject.activate<ClearResultTotalWar>(ref _clearResultTotalWarObject, "ClearResultTotalWar", base.transform);
            _clearResultTotalWar.setAnimationEvent(new GuiAnimationEventHandler.dAnimationFunc(showClearRankReport));

            // The gain must be computed before the local balance is overwritten. For example, a
            // local balance of 1200 and `result.coin` of 1500 shows a gain of 300, and the balance
            // then becomes 1500.
            var adventureCoinGain = result.coin - Singleton<Account>.instance.adventureCoin;

            _clearResultTotalWar.setResult(isWin, (int)adventureCoinGain);

            Singleton<Account>.instance.setAdventureCoin((uint)result.coin);

            _clearResultTotalWarObject.SetActive(false);
        }

        /// <summary>
        /// Builds the guild total war panel inactive with damage, time and rewards; its animation
        /// end runs doAfterRewardEvent directly.
        /// </summary>
        private void createClearResultGuildTotalWar(long totalDamage, int clearTime, List<ItemInfo> rewards)
        {
            _clearResultGuildTotalWar = GUIObject.activate<ClearResultGuildTotalWar>(ref _clearResultGuildTotalWarObject, "ClearResult_GuildTotalwar", base.transform);
            _clearResultGuildTotalWar.setAnimationEvent(new GuiAnimationEventHandler.dAnimationFunc(doAfterRewardEvent));
            _clearResultGuildTotalWar.setClearResult(totalDamage, clearTime, rewards);
            _clearResultGuildTotalWarObject.SetActive(false);
        }

        /// <summary>
        /// The daily dungeon and the multi-raid paths use the same "ClearRankReport" prefab, and
        /// each wires a different finish callback to it.
        /// </summary>
        private void createClearRankDailyDungeon()
        {
            _clearRankReport = GUIObject.activate<ClearRankReport>(ref _clearRankReportObject, "ClearRankReport", base.transform);
            _clearRankReport.setAnimationEvent(new GuiAnimationEventHandler.dAnimationFunc(doAfterRewardEvent));

            _clearRankReportObject.SetActive(false);
        }

        /// <summary>
        /// Uses `_clearRankReport`, so it must run after createClearRankDailyDungeon. The report
        /// raises eventShowExpGain to reveal the gold, and showDailyGoldWhenSkipPressed lets the
        /// report handle the gold itself when skipping.
        /// </summary>
        private void setDailyRewardGold(StageClearResult result)
        {
            _dailyGoldLabel.text = L10n.toIntString(result.gold);
            _clearRankReport.eventShowExpGain = showDailyGold;
            _clearRankReport.showDailyGoldWhenSkipPressed();
        }

        /// <summary>
        /// Builds the shared report prefab inactive; its animation end triggers the timed return to
        /// the raid lobby.
        /// </summary>
        private void createClearMultiPlayRaid()
        {
            _clearRankReport = GUIObject.activate<ClearRankReport>(ref _clearRankReportObject, "ClearRankReport", base.transform);
            _clearRankReport.setAnimationEvent(new GuiAnimationEventHandler.dAnimationFunc(doAfterRewardMultiRaid));

            _clearRankReportObject.SetActive(false);
        }

        /// <summary>
        /// Needs `_clearRankReport` from createClearMultiPlayRaid, because it replaces the report's
        /// eventShowExpGain. The raid exp panel stays hidden until the report raises that event,
        /// and the report's skip button is disabled.
        /// </summary>
        private void createClearMultiPlayRaidExp(PersonalReward reward)
        {
            _raidExpGain = GUIObject.activate<RaidExpGain>(ref _raidExpGainObject, "Player_RaidExpgain", _raidExpGainRoot);

            _raidExpGain.setAvatar(Singleton<Account>.instance.activeAvatar, reward);
            _raidExpGainObject.SetActive(false);

            _clearRankReport.eventShowExpGain = showRaidExpGain;
            _clearRankReport.disableSkipBtn();
        }
    
        /// <summary>
        /// Builds the window but leaves it inactive until showClearRankReport. It receives
        /// `_clearResult`, so setMenu has to run first, and the window calls endOfBattleReport when
        /// done.
        /// </summary>
        private void showExpGainWindow(StageDifficulty difficulty, ClearRank clearRank, int time)
        {
            _expGainWindow = GUIObject.activate<ExpGainWindow>(ref _expGainWindowObject, "ExpGainWindow", base.transform);
            
            _expGainWindow.setRank(difficulty, clearRank, time);
            _expGainWindow.setSupporterResult(_clearResult, _resultType, endOfBattleReport);
            _expGainWindowObject.SetActive(false);
        }

        /// <summary>
        /// Total war counterpart of showExpGainWindow. It is built inactive, and
        /// showClearRankReport both shows it and starts its exp count.
        /// </summary>
        private void showTotalWarExpGainWindow(EndTotalwarResult clearResult)
        {
            _expGainWindowTotalWar = GUIObject.activate<ExpGainWindowTotalWar>(ref _expGainWindowTotalWarObject, "ExpGainWindowTotalWar", base.transform);

            _expGainWindowTotalWar.setTotalWarResult(clearResult, _resultType, endOfBattleReport);
            _expGainWindowTotalWarObject.SetActive(false);
        }
    
        
        /// <summary>
        /// Activates whichever result panels were built for this result and are still inactive. It
        /// is reached directly from showRewardedItem, or as the callback of the total war panel and
        /// the supporter dialog.
        /// </summary>
        public void showClearRankReport()
        {
            if (_clearRankReportObject != null && !_clearRankReportObject.activeInHierarchy)
            {
                _clearRankReportObject.SetActive(true);
            }

            if (_expGainWindowObject != null && !_expGainWindowObject.activeInHierarchy)
            {
                _expGainWindowObject.SetActive(true);
            }

            // Only the total war exp window needs an explicit call to start counting when it is
            // shown.
            if (_expGainWindowTotalWarObject != null && !_expGainWindowTotalWarObject.activeInHierarchy)
            {
                _expGainWindowTotalWarObject.SetActive(true);
                _expGainWindowTotalWar.countExp();
            }

            if (_clearRankTowerObject != null && !_clearRankTowerObject.activeInHierarchy)
            {
                _clearRankTowerObject.SetActive(true);
            }
        }

        /// <summary>
        /// Event target set by setDailyRewardGold on the daily report.
        /// </summary>
        public void showDailyGold()
        {
            _dailyGoldObject.SetActive(true);
        }

        /// <summary>
        /// Event target set by createClearMultiPlayRaidExp. It does nothing if the raid exp panel
        /// was never built.
        /// </summary>
        public void showRaidExpGain()
        {
            if (_raidExpGainObject != null)
            {
                _raidExpGainObject.SetActive(true);
                _raidExpGain.setExpProgressbar();
            }
        }

        /// <summary>
        /// Public entry that reveals the total war result panel built by createClearResultTotalWar.
        /// The null check keeps it harmless for other stage types.
        /// </summary>
        public void showTotalWarClear()
        {
            if (_clearResultTotalWarObject != null && !_clearResultTotalWarObject.activeInHierarchy)
            {
                _clearResultTotalWarObject.SetActive(true);
            }
        }

        /// <summary>
        /// Public entry for the guild total war panel, guarded the same way as showTotalWarClear.
        /// </summary>
        public void showGuildTotalWarClear()
        {
            if (_clearResultGuildTotalWarObject != null && !_clearResultGuildTotalWarObject.activeInHierarchy)
            {
                _clearResultGuildTotalWarObject.SetActive(true);
            }
        }

        /// <summary>
        /// Used when the reward code is an Npc. After the supporter dialog, showClearRankReport
        /// continues the result sequence.
        /// </summary>
        private void showSummonSupporter(ItemInfo itemInfo)
        {
            _dialogSummonSupporter = GUIObject.activate<DialogSummonSupporter>(ref _summonSupporterObject, "SummonSupporter", base.transform);
            _dialogSummonSupporter.update(itemInfo.itemDataCode,false,false,false);

            _dialogSummonSupporter.setResultReward(showClearRankReport);
        }

        /// <summary>
        /// Shows the item box for equipment, consumable and prefix rewards, then copies the
        /// dialog's reward item into `_rewardItem` and computes `_isEquipable`. That last call can
        /// also set up the reward icon and event button.
        /// </summary>
        private void showItemboxGotcha(ItemInfo itemInfo)
        {
            _dialogItemboxGotcha = GUIObject.activate<DialogItemboxGotcha>(ref _itemboxGotchaObject, "ItemBoxGotcha_N", base.transform);

            bool isContinuousBattle = false;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            // Multi-raid rewards skip the equipable-member check and always pass false. Other
            // stage types pass true only outside continuous battle.
            if (_resultType == StageType.Value.MultiPlayRaid)
            {
                _dialogItemboxGotcha.doNotCheckEquipableMembers();
                _dialogItemboxGotcha.update(itemInfo, false);
            }
            else
            {
                _dialogItemboxGotcha.update(itemInfo, !isContinuousBattle);
            }

            _dialogItemboxGotcha.setClearResultMenu(this);
            rewardEquipItemButton.SetActive(false);
            _rewardItem = _dialogItemboxGotcha.rewardItem;
            _isEquipable = isRewardItemEquipable(itemInfo);
        }

        /// <summary>
        /// Applies a reward to the local account according to its code type. Gold only goes to
        /// ContentManager and leaves `_rewardItem` null. Other consumables stack onto an existing
        /// item or become a new one. Equipment is rebuilt with prefixes and options. Prefix items
        /// add scrolls.
        /// </summary>
        private void setItemInfo(ItemInfo itemInfo)
        {
            var codeType = DataCode.getCodeType(itemInfo.itemDataCode);

            if (codeType == CodeType.Value.ConsumableItem)
            {
                ConsumableItemType.Value type = ConsumableItemCode.getType(itemInfo.itemDataCode);

                if (type == ConsumableItemType.Value.Gold)
                {
                    _rewardItem = null;

                    if (MonoSingleton<ContentManager>.hasInstance())
                    {
                        MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, (uint)itemInfo.itemCount);
                    }
                }
                else
                {
                    _rewardItem = Singleton<Account>.instance.inventory.getItem(itemInfo.itemDataCode);

                    if (_rewardItem != null)
                    {
                        // An existing stack grows by the reward count, and checkAmountOver then
                        // runs on the raised amount.
                        _rewardItem.increaseAmount(itemInfo.itemCount);
                        _rewardItem.checkAmountOver();
                    }
                    else
                    {
                        var consumableTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemInfo.itemDataCode);
                        _rewardItem = new ConsumableItem(itemInfo.itemId, consumableTemplate, itemInfo.itemCount);
                        Singleton<Account>.instance.inventory.addItem(_rewardItem, false);
                    }
                }
            }
            else if (codeType == CodeType.Value.Equipment)
            {
                var equipTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemInfo.itemDataCode);

                if (equipTemplate != null)
                {
                    var equipmentItem = new EquipmentItem(itemInfo.itemId, equipTemplate, itemInfo.level, itemInfo.lockState,
                        itemInfo.getRarity(), itemInfo.revisionPoint, false);

                    // Prefix slots 0 and 1 are filled independently, each only when its code is
                    // nonzero. Options are applied only when the first option code is nonzero.
                    if (itemInfo.prefixCode1 != 0u)
                    {
                        equipmentItem.prefixSlot.attachPrefix(0, new Prefix(itemInfo.prefixCode1, itemInfo.blessed1));
                    }

                    if (itemInfo.prefixCode2 != 0u)
                    {
                        equipmentItem.prefixSlot.attachPrefix(1, new Prefix(itemInfo.prefixCode2, itemInfo.blessed2));
                    }

                    if (itemInfo.optionCode1 != 0u)
                    {
                        equipmentItem.setOptions(itemInfo);
                    }

                    _rewardItem = equipmentItem;

                    // With a uid of 0 the equipment still becomes `_rewardItem` but is not added
                    // to the inventory.
                    if (itemInfo.uid != 0ul)
                    {
                        Singleton<Account>.instance.inventory.addNewID(_rewardItem.itemId);
                        Singleton<Account>.instance.inventory.addItem(_rewardItem, true);
                    }
                }
            }
            else if (codeType == CodeType.Value.PrefixItem)
            {
                Singleton<Account>.instance.prefixInventory.dirty();

                // One scroll is added per unit, all with the same item id. For example, an
                // itemCount of 3 registers the id three times and adds three scrolls.
                for (var i = 0; i < itemInfo.itemCount; i++)
                {
                    Singleton<Account>.instance.prefixInventory.addNewId(itemInfo.itemId);
                    Singleton<Account>.instance.prefixInventory.addScroll(new PrefixData(itemInfo.itemDataCode, itemInfo.itemId, 0));
                }
            }
        }

        /// <summary>
        /// Lets an externally created tooltip register itself, so this menu refers to that tooltip.
        /// </summary>
        public void setTooltip(ItemTooltip tooltip)
        {
            _rewardItemTooltip = tooltip;
        }

        /// <summary>
        /// Does nothing without a reward item. The tooltip is centred horizontally with its y kept,
        /// shown for the local player's avatar, and wired so that equipping the item calls
        /// hideEquippedItem.
        /// </summary>
        private void showItemTooltip()
        {
            if (_rewardItem == null)
            {
                return;
            }

            _rewardItemTooltip = GUIObject.activate<ItemTooltip>(ref tooltipObj, "ItemToolTip", base.transform);

            tooltipObj.transform.localPosition = new Vector3(0f, tooltipObj.transform.localPosition.y, 0f);

            _rewardItemTooltip.display(_rewardItem, MonoSingleton<GameManager>.instance.getLocalPlayer(), MonoSingleton<GameManager>.instance.getLocalPlayer().avatar, TooltipSource.ClearResult);

            _rewardItemTooltip.doSomethingAfterEquip(hideEquippedItem);

            _rewardItemTooltip.setResultMenuDim();
            _rewardItemTooltip.setClearResultMenu(this);
        }

        /// <summary>
        /// Clearing `_isEquipable` keeps the equip button hidden in later calls to
        /// hideRewardItemWhenCloseTooltip and doAfterRewardEvent.
        /// </summary>
        public void hideEquippedItem()
        {
            if (rewardEquipItemButton.activeInHierarchy)
            {
                rewardEquipItemButton.SetActive(false);
            }

            _isEquipable = false;
        }

        /// <summary>
        /// Must run before doAfterRewardEvent for level-up quests and alerts to fire, since both
        /// read these two values.
        /// </summary>
        public void storeLevel()
        {
            Avatar activeAvatar = Singleton<Account>.instance.activeAvatar;
            prevAvatarLevel = activeAvatar.prevLevel;
            currAvatarLevel = activeAvatar.currentLevel;
        }

        /// <summary>
        /// The only path that sets the auto-disassembly flag, the hidden-stage flag, the clear rank
        /// and the cleared stage code. setMenu runs before showExpGainWindow because the window
        /// reads `_clearResult`.
        /// </summary>
        public void updateRewardNormal(StageClearResult clearResult, StageDifficulty difficulty, ClearRank clearRank, int clearTime, bool showHiddenButton, DataCode.Value sceneCode)
        {
            _isAutoAssemlbled = clearResult.isRecycled;
            _dummyItemDataCode = clearResult.originItemDataCode;

            _resultType = StageType.Value.Mission;
            activatedHiddenStage = showHiddenButton;
            stageClearRank = clearRank;
            clearedStageCode = sceneCode;

            setMenu(clearResult);
            showExpGainWindow(difficulty, clearRank, clearTime);
        }

        /// <summary>
        /// Expedition results always show the exp window with VeryHard difficulty and leave the
        /// stage code and rank at their defaults.
        /// </summary>
        public void updateRewardExpedition(StageClearResult clearResult, ClearRank clearRank, int clearTime)
        {
            _resultType = StageType.Value.ExpeditionBattle;
            setMenu(clearResult);
            showExpGainWindow(StageDifficulty.VeryHard, clearRank, clearTime);
        }

    
        /// <summary>
        /// Raid results use the same fixed VeryHard difficulty for the exp window.
        /// </summary>
        public void updateRewardRaid(StageClearResult clearResult, ClearRank clearRank, int clearTime)
        {
            _resultType = StageType.Value.Raid;

            setMenu(clearResult);
            showExpGainWindow(StageDifficulty.VeryHard, clearRank, clearTime);
        }

        /// <summary>
        /// Skips setMenu, so `_clearResult` and `_itemInfo` stay unset. showRewardedItem handles
        /// Tower by showing the tower panel directly.
        /// </summary>
        public void updateRewardTower(TowerClearResult clearResult)
        {
            _resultType = StageType.Value.Tower;

            menuBtns.SetActive(false);
            createClearRankTower(clearResult.towerDataCode);

            setBtns();
        }

        /// <summary>
        /// The result panel is built before setBtns, and the exp window is built last. Both stay
        /// hidden until their show calls.
        /// </summary>
        public void updateRewardTotalWar(bool isWin, EndTotalwarResult result)
        {
            _resultType = StageType.Value.TotalWar;

            menuBtns.SetActive(false);
            createClearResultTotalWar(isWin, result);
            setBtns();
            showTotalWarExpGainWindow(result);
        }

        /// <summary>
        /// Builds only the guild panel and the buttons; no exp window is created for this stage
        /// type.
        /// </summary>
        public void updateRewardGuildTotalWar(long totalDamage, int clearTime, List<ItemInfo> rewards)
        {
            _resultType = StageType.Value.GuildTotalWar;

            menuBtns.SetActive(false);
            createClearResultGuildTotalWar(totalDamage, clearTime, rewards);
            setBtns();
        }

        /// <summary>
        /// The order matters: setMenu stores the result and sets the buttons, the report is created
        /// next, and setDailyRewardGold needs that report.
        /// </summary>
        public void updateRewardDailyDungeon(StageClearResult result, DataCode.Value sceneCode)
        {
            _resultType = StageType.Value.DailyDungeon;
            _itemInfo = result.item;

            menuBtns.SetActive(false);
            clearedStageCode = sceneCode;

            setMenu(result);
            createClearRankDailyDungeon();
            setDailyRewardGold(result);
        }

        /// <summary>
        /// Skips setMenu, so no button layout is applied here. The report must be built before the
        /// exp panel, because the exp panel rewires the report's event.
        /// </summary>
        public void updateRewardMultiPlayRaid(PersonalReward reward)
        {
            _resultType = StageType.Value.MultiPlayRaid;
            _itemInfo = reward.item;

            menuBtns.SetActive(false);
            createClearMultiPlayRaid();
            createClearMultiPlayRaidExp(reward);
        }

        /// <summary>
        /// After building the result, it records the current scene as a cleared event dungeon,
        /// passing the scene code cast to int.
        /// </summary>
        public void updateRewardEventDungeon(StageClearResult result, ClearRank clearRank, int clearTime)
        {
            _resultType = StageType.Value.EventDungeon;
            menuBtns.SetActive(false);
            setMenu(result);
            showExpGainWindow(StageDifficulty.VeryHard, clearRank, clearTime);

            ContentHelper.Etc.setClearEventDungeon((int)MonoSingleton<SceneManager>.instance.currentSceneCode);
        }

        /// <summary>
        /// Shared by the stage types that carry a BaseClearResult. It stores the result and reward
        /// item, hides the menu until the animations end, and sets the buttons.
        /// </summary>
        private void setMenu(BaseClearResult clearResult)
        {
            _clearResult = clearResult;
            _itemInfo = clearResult.item;

            menuBtns.SetActive(false);
            setBtns();
        }

        /// <summary>
        /// When the avatar still has the Mission tutorial limits for prefix compositing, only the
        /// lobby button is left. It returns true so setBtns skips its stage-type layout.
        /// </summary>
        private bool hideButtonsForTutorial()
        {
            var hasStageLimits = ContentHelper.Avatar.hasTutorialStageLimits(StageType.Value.Mission, Rs2.Protocol.TutorialCategory.prefixComposite);

            if (!hasStageLimits)
            {
                return false;
            }

            guiBtns.lobbyBtn.SetActive(true);
            guiBtns.mapBtn.SetActive(false);
            guiBtns.retryBtn.SetActive(false);
            guiBtns.nextBtn.SetActive(false);
            guiBtns.hiddenStageBtn.SetActive(false);
            guiBtns.exitBtn.SetActive(false);

            return true;
        }
        

        private void setBtns()
        {
            nextStageBtn.text = L10n.getText("txt_ui_next_stage");

            // This early return also skips the changedBattlePower call at the end of the method.
            if (hideButtonsForTutorial())
            {
                return;
            }
            
            switch (_resultType)
            {
                case StageType.Value.Mission:
                {
                    guiBtns.lobbyBtn.SetActive(true);
                    guiBtns.exitBtn.SetActive(false);
                    guiBtns.mapBtn.SetActive(true);
                    guiBtns.retryBtn.SetActive(true);

                    // The next button appears only when the cleared stage comes before the last
                    // mission scene code.
                    bool isMissionNextStage =
                        SceneCode.isPrevScenario(clearedStageCode, BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.lastMissionScenecode);

                    guiBtns.nextBtn.SetActive(isMissionNextStage);
                    guiBtns.hiddenStageBtn.SetActive(activatedHiddenStage);
                    break;
                }

                case StageType.Value.Raid:
                    guiBtns.lobbyBtn.SetActive(true);
                    guiBtns.exitBtn.SetActive(false);
                    // In a hidden-stage raid the map button replaces retry; otherwise retry is
                    // shown and map is hidden.
                    guiBtns.mapBtn.SetActive(MonoSingleton<GameManager>.instance.isHiddenStage);
                    guiBtns.retryBtn.SetActive(!MonoSingleton<GameManager>.instance.isHiddenStage);
                    guiBtns.nextBtn.SetActive(false);
                    guiBtns.hiddenStageBtn.SetActive(false);
                    break;

                case StageType.Value.DailyDungeon:
                {
                    guiBtns.lobbyBtn.SetActive(true);
                    guiBtns.retryBtn.SetActive(true);
                    guiBtns.mapBtn.SetActive(true);
                    guiBtns.exitBtn.SetActive(false);

                    bool hasNextStage = SceneCode.hasNextStage(clearedStageCode);

                    guiBtns.nextBtn.SetActive(hasNextStage);
                    guiBtns.hiddenStageBtn.SetActive(false);
                    break;
                }

                case StageType.Value.Tower:
                    nextStageBtn.text = L10n.getText("txt_ui_next_floor");
                    guiBtns.lobbyBtn.SetActive(true);
                    guiBtns.exitBtn.SetActive(false);
                    guiBtns.mapBtn.SetActive(false);
                    guiBtns.retryBtn.SetActive(false);
                    guiBtns.nextBtn.SetActive(true);
                    // With retry hidden, the next button is moved into retry's position.
                    guiBtns.nextBtn.transform.localPosition = guiBtns.retryBtn.transform.localPosition;
                    guiBtns.hiddenStageBtn.SetActive(false);
                    break;

                case StageType.Value.TotalWar:
                case StageType.Value.GuildTotalWar:
                    guiBtns.lobbyBtn.SetActive(true);
                    guiBtns.retryBtn.SetActive(true);
                    guiBtns.mapBtn.SetActive(false);
                    guiBtns.exitBtn.SetActive(false);
                    guiBtns.nextBtn.SetActive(false);
                    guiBtns.hiddenStageBtn.SetActive(false);
                    break;

                case StageType.Value.ExpeditionBattle:
                case StageType.Value.Tutorial:
                    guiBtns.lobbyBtn.SetActive(false);
                    guiBtns.exitBtn.SetActive(true);
                    guiBtns.mapBtn.SetActive(false);
                    guiBtns.retryBtn.SetActive(false);
                    guiBtns.nextBtn.SetActive(false);
                    guiBtns.hiddenStageBtn.SetActive(false);
                    break;

                // No buttons at all; multi-raid leaves through the timed return started by
                // doAfterRewardMultiRaid.
                case StageType.Value.MultiPlayRaid:
                    guiBtns.lobbyBtn.SetActive(false);
                    guiBtns.retryBtn.SetActive(false);
                    guiBtns.mapBtn.SetActive(false);
                    guiBtns.exitBtn.SetActive(false);
                    guiBtns.nextBtn.SetActive(false);
                    guiBtns.hiddenStageBtn.SetActive(false);
                    break;

                case StageType.Value.EventDungeon:
                    guiBtns.lobbyBtn.SetActive(true);
                    guiBtns.exitBtn.SetActive(false);
                    guiBtns.mapBtn.SetActive(false);
                    guiBtns.retryBtn.SetActive(true);
                    guiBtns.nextBtn.SetActive(false);
                    guiBtns.hiddenStageBtn.SetActive(false);
                    break;
            }

            // Runs after every stage-type layout to refresh the active avatar's battle power.
            MonoSingleton<ContentManager>.instance.changedBattlePower(Singleton<Account>.instance.activeAvatar);
        }

        /// <summary>
        /// Plays the stage-end dialog and passes play as its completion callback, so the result
        /// sequence starts after the dialog.
        /// </summary>
        private void showStageEndDialogEvent()
        {
            DialogEventManager.playDialogEvent(DialogEventType.StageEnd, play);
        }

        /// <summary>
        /// For auto-disassembled rewards, it shows the origin item with a count of 0 and asks the
        /// dialog to disassemble the real reward. `_rewardItem` and `_isEquipable` are left as they
        /// were.
        /// </summary>
        private void showItemboxGotchaDummy()
        {
            bool isContinuousBattle = false;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            ItemInfo itemInfo = new ItemInfo();
            itemInfo.itemDataCode = _dummyItemDataCode;
            itemInfo.itemCount = 0;

            _dialogItemboxGotcha = GUIObject.activate<DialogItemboxGotcha>(ref _itemboxGotchaObject, "ItemBoxGotcha_N", base.transform);

            _dialogItemboxGotcha.update(itemInfo, !isContinuousBattle);
            _dialogItemboxGotcha.setClearResultMenu(this);
            _dialogItemboxGotcha.autoDisassembleReward(_clearResult.item);
        }

        /// <summary>
        /// Tower always goes straight to the tower panel. For other types the reward code type
        /// chooses the item box (equipment, consumable, prefix), the supporter dialog (Npc) or the
        /// panels directly (skill and all other types).
        /// </summary>
        private void showRewardedItem()
        {
            switch (_resultType)
            {
                case StageType.Value.Tower:
                    showClearRankReport();
                    break;
                default:
                    var itemType = DataCode.getCodeType(_itemInfo.itemDataCode);

                    switch (itemType)
                    {
                        case CodeType.Value.Equipment:
                        case CodeType.Value.ConsumableItem:
                        case CodeType.Value.PrefixItem:
                            showItemboxGotcha(_itemInfo);
                            break;
                        
                        case CodeType.Value.Skill:
                            showClearRankReport();
                            break;
                    
                        case CodeType.Value.Npc:
                            showSummonSupporter(_itemInfo);
                            break;

                        default:
                            showClearRankReport();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Needs a StageClearResult with a nonzero hiddenStage. It builds the hidden scene code
        /// from the current nation and region with index 10 + (hiddenStage - 1) at Normal
        /// difficulty. For example, hiddenStage 2 gives index 11, whose dialog group is then run.
        /// </summary>
        private void runHiddenStageDialogEvent()
        {
            if (_clearResult == null)
            {
                return;
            }

            StageClearResult stageClearResult = _clearResult as StageClearResult;

            if (stageClearResult == null)
            {
                return;
            }

            if (stageClearResult.hiddenStage == 0)
            {
                return;
            }

            DataCode.Value currentStage = MonoSingleton<SceneManager>.instance.currentSceneTemplate.sceneCode;
            DataCode.Value hiddenStageSceneCode = SceneCode.makeSceneCode(SceneCode.getNation(currentStage), SceneCode.getRegion(currentStage),
                (byte)(10 + (stageClearResult.hiddenStage - 1)), StageDifficulty.Normal);

            MonoSingleton<DialogEventManager>.instance.runTalk(
                BaseDataTable<HiddenStageTable, HiddenStageTemplate, DataCode.Value>.instance.getDialogGroupID(hiddenStageSceneCode), 
                DialogEventType.GetHiddenStage, 
                null, 
                0, 
                0f
            ); 
        }

        /// <summary>
        /// Reports each level reached in order. For example, prev 5 and curr 7 send
        /// CharacterReachLevel updates for 6 and then 7; with no gain, nothing is sent.
        /// </summary>
        private void updateQuestInfos()
        {
            int prevLv = prevAvatarLevel;
            int currLv = currAvatarLevel;

            if (currLv > prevLv)
            {
                int level = prevLv;
                int levelsGained = currLv - prevLv;
                int i = 0;
                QuestManager questMgr = Singleton<Account>.instance.questMgr;

                while (i < levelsGained)
                {
                    level++;
                    questMgr.updatedQuestInfo(new QuestUpdateInfo(QuestTargetType.CharacterReachLevel, false, (uint)level));
                    i++;
                }
            }
        }

        /// <summary>
        /// First shows contents opened at each newly reached level. The expedition and next-nation
        /// alerts then run only for scenes whose stage type byte is 0, and are skipped online for
        /// stages the avatar has already cleared.
        /// </summary>
        private void showAlertMessages()
        {
            int prevLv = prevAvatarLevel;
            int currLv = currAvatarLevel;

            if (currLv > prevLv)
            {
                int levelsGained = currLv - prevLv;

                for (int i = 0; i < levelsGained; i++)
                {
                    AlertMessage.showOpenedContentsByLevel(prevLv + i + 1);
                }
            }

            DataCode.Value currentSceneCode = MonoSingleton<SceneManager>.instance.currentSceneCode;

            if (currentSceneCode == 0)
            {
                return;
            }

            SceneTemplate currentSceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(currentSceneCode);

            if ((byte)currentSceneTemplate.stageType != 0)
            {
                return;
            }

            if (MonoSingleton<GameManager>.instance.isOnline && Singleton<Account>.instance.activeAvatar.isClearedStageBySceneCode(currentSceneCode))
            {
                return;
            }

            showOpenedExpedition(currentSceneCode);
            showOpenedNextDifficultyOrNation(currentSceneCode);
        }

        /// <summary>
        /// The alert fires only for a stage whose index is 7 and whose difficulty is Normal.
        /// </summary>
        private void showOpenedExpedition(DataCode.Value playedSceneCode)
        {
            var regionIndex = SceneCode.getIndex(playedSceneCode);
            if (regionIndex != 7)
            {
                return;
            }

            if (SceneCode.getDifficulty(playedSceneCode) != StageDifficulty.Normal)
            {
                return;
            }

            AlertMessage.showOpenedExpedition(playedSceneCode);
        }

        /// <summary>
        /// Requires the last region of its nation (region at least regionCount), an index of at
        /// least 7 and VeryHard difficulty. The alert names the next nation and is skipped when
        /// that name is empty.
        /// </summary>
        private void showOpenedNextDifficultyOrNation(DataCode.Value playedSceneCode)
        {
            StageNation nation = SceneCode.getNation(playedSceneCode);
            byte region = SceneCode.getRegion(playedSceneCode);
            byte regionCount = (byte)BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(nation);
            byte regionIndex = SceneCode.getIndex(playedSceneCode);

            if (region < regionCount)
            {
                return;
            }

            if (regionIndex < 7)
            {
                return;
            }

            StageDifficulty difficulty = SceneCode.getDifficulty(playedSceneCode);

            if (difficulty != StageDifficulty.VeryHard)
            {
                return;
            }

            string nationName = ContentHelper.WorldMap.getNationName(nation + 1);

            if (!string.IsNullOrEmpty(nationName))
            {
                AlertMessage.showTopMessage(string.Format( L10n.getText("txt_alert_next_nation_open_title"), nationName), string.Format( L10n.getText("txt_alert_next_nation_open_contents"), ContentHelper.WorldMap.getNationName(nation)), null);
            }
        }

        /// <summary>
        /// True only when the account is flagged for the survey and the active avatar's job lock
        /// state value is at least 2; gevLobby then routes Mission exits to ReviewSurvey.
        /// </summary>
        private bool canWriteCBTSurvey()
        {
            Account account = Singleton<Account>.instance;
            if (!account.shouldCBTSurvey)
            {
                return false;
            }

            if (2 > (int)account.activeAvatar.getJobLockState())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns whether the reward is equipment, with icon side effects. An equipment reward
        /// activates the icon under itemIcon, or hides an existing one when `_rewardItem` is null.
        /// An event-dungeon non-equipment reward shows the event button with the icon set to the
        /// reward count.
        /// </summary>
        private bool isRewardItemEquipable(ItemInfo itemInfo)
        {
            var itemDataCode = itemInfo.itemDataCode;

            if (DataCode.getCodeType(itemDataCode) != CodeType.Value.Equipment)
            {
                if (_resultType == StageType.Value.EventDungeon && _rewardItem != null)
                {
                    rewardEquipItemButton.SetActive(false);
                    rewardEventItemButton.SetActive(true);
                    _inventoryItemIcon = GUIObject.activate<InventoryItemIcon>(ref _inventoryItemIconObject, nameof(InventoryItemIcon), eventitemIcon);
                    _rewardItem.setAmount(_itemInfo.itemCount);
                    _inventoryItemIcon.setItemInfo(_rewardItem, true);
                }

                return false;
            }

            if (_rewardItem != null)
            {
                _inventoryItemIcon = GUIObject.activate<InventoryItemIcon>(ref _inventoryItemIconObject, nameof(InventoryItemIcon), itemIcon);
                _inventoryItemIcon.setItemInfo(_rewardItem, true);
            }
            else if (_inventoryItemIconObject != null && _inventoryItemIconObject.activeInHierarchy)
            {
                _inventoryItemIconObject.SetActive(false);
            }

            return true;
        }

        /// <summary>
        /// Raises alpha by the frame time each frame until it reaches 0.7, which takes about 0.7 s.
        /// The last step can overshoot slightly.
        /// </summary>
        private IEnumerator beginBattleReport()
        {
            dimSprite.alpha = 0f;

            while (dimSprite.alpha < 0.7f)
            {
                dimSprite.alpha += Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Fades the dim to zero or below at the same rate, then runs the shared after-reward path;
        /// it is reached through endOfBattleReport.
        /// </summary>
        private IEnumerator endBattleReport()
        {
            while (dimSprite.alpha > 0f)
            {
                dimSprite.alpha -= Time.deltaTime;
                yield return null;
            }

            doAfterRewardEvent();
        }

        /// <summary>
        /// Public entry that decides whether a stage-end dialog precedes play. Only Mission and
        /// Tutorial results with a nonzero end dialog id that the account should still see get the
        /// dialog, after a cutscene when CinemaManager exists; every other case calls play
        /// directly.
        /// </summary>
        public void showDialogEvent()
        {
            ushort endDialogId = MonoSingleton<SceneManager>.instance.currentSceneTemplate.entry.end_dialog_id;
            DataCode.Value currentSceneCode = MonoSingleton<SceneManager>.instance.currentSceneCode;

            if (endDialogId == 0)
            {
                play();
            }
            else if (_resultType != StageType.Value.Mission && _resultType != StageType.Value.Tutorial)
            {
                play();
            }
            else if (Singleton<Account>.instance.shouldShowDialogEvent(currentSceneCode))
            {
                if (!MonoSingleton<CinemaManager>.hasInstance())
                {
                    showStageEndDialogEvent();
                    return;
                }

                MonoSingleton<CinemaManager>.instance.playCutScene(delegate (object sender, CinemaDirector.CutsceneEventArgs e)
                {
                    // After the cutscene, the id must also exist in DialogGroupTable; otherwise
                    // the dialog is skipped and play runs.
                    if (endDialogId != 0 && BaseDataTable<DialogGroupTable, DialogGroupTemplate, DataCode.Value>.instance.isInTable(endDialogId))
                    {
                        showStageEndDialogEvent();
                    }
                    else
                    {
                        play();
                    }
                });
            }
            else
            {
                play();
            }
        }


        /// <summary>
        /// A fixed three-second wait, then a quit to the raid menu. It is not affected by
        /// `_countDownTime`.
        /// </summary>
        private IEnumerator waitAndBackToMultiRaidLobby()
        {
            yield return new WaitForSeconds(3);

            MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.RaidMenu, false, null);
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Time is added after each yield, so counting starts on the following frame. Once the
        /// total reaches 3 s, retry runs and the stop button is hidden.
        /// </summary>
        private IEnumerator waitAndRetryStage()
        {
            while (_countDownTime < 3)
            {
                yield return null;
                _countDownTime += Time.deltaTime;
            }

            retry();

            stopCountDownBtn.SetActive(false);
        }

        /// <summary>
        /// The half-second delay lets the dim fade start before the reward dialog opens.
        /// </summary>
        private IEnumerator waitAndShowReward()
        {
            yield return new WaitForSeconds(0.5f);

            if (_isAutoAssemlbled)
            {
                showItemboxGotchaDummy();
            }
            else
            {
                showRewardedItem();
            }
        }

        /// <summary>
        /// Records the cleared stage with its rank only when the code is nonzero, the nation is
        /// within PropertyTable.maxNationCount, the region is within the nation's region count, the
        /// index is at most 7, and the difficulty is Normal, Hard or VeryHard.
        /// </summary>
        private void AddClearList()
        {
            StageNation clearNation = SceneCode.getNation(clearedStageCode);
            byte clearRegionIndex = SceneCode.getIndex(clearedStageCode);
            byte clearRegion = SceneCode.getRegion(clearedStageCode);
            byte regionCount = (byte)BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(clearNation);
            StageDifficulty clearDifficulty = SceneCode.getDifficulty(clearedStageCode);
            if (clearedStageCode == 0)
            {
                return;
            }

            if ((byte)clearNation > PropertyTable.maxNationCount)
            {
                return;
            }

            if (regionCount < clearRegion)
            {
                return;
            }

            if (clearRegionIndex > 7)
            {
                return;
            }

            switch (clearDifficulty)
            {
                case StageDifficulty.Normal:
                case StageDifficulty.Hard:
                case StageDifficulty.VeryHard:
                    Singleton<Account>.instance.activeAvatar.addClearedStage(clearedStageCode, stageClearRank);
                    Singleton<Account>.instance.saveClearStageSceneCode(clearedStageCode);
                    break;
            }
        }

        /// <summary>
        /// Button handler for the lobby. It clears continuous battle and playTryType, then quits
        /// with a submenu that depends on the stage type. Expedition goes to the expedition menu
        /// and clears the key when one is set. Stage types not listed quit nowhere and only hide
        /// the screen.
        /// </summary>
        public void gevLobby()
        {
            gameObject.SetActive(false);
            MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
            }

            switch (_resultType)
            {
                case StageType.Value.Mission:
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, canWriteCBTSurvey() ? SceneSubType.ReviewSurvey : SceneSubType.None, false, null);
                    break;

                case StageType.Value.Raid:
                    if (MonoSingleton<GameManager>.instance.isHiddenStage)
                    {
                        MonoSingleton<GameManager>.instance.isHiddenStage = false;
                        MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.None, false, null);
                    }
                    else
                    {
                        MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
                        MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.None, false, null);
                    }
                    break;

                case StageType.Value.DailyDungeon:
                case StageType.Value.Tower:
                case StageType.Value.TotalWar:
                case StageType.Value.GuildTotalWar:
                case StageType.Value.EventDungeon:
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.None, false, null);
                    break;

                case StageType.Value.ExpeditionBattle:
                    if (Singleton<Account>.instance.activeAvatar.expeditionKey == 0)
                    {
                        MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.None, false, null);
                    }
                    else
                    {
                        Singleton<Account>.instance.activeAvatar.expeditionKey = 0;
                        MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.ExpeditionMenu, false, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Button handler that clears continuous battle state and quits to the lobby's
        /// InventoryMenu submenu.
        /// </summary>
        public void gevWorldMap()
        {
            gameObject.SetActive(false);

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
            }

            MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
            MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.InventoryMenu, false, null);
        }

        /// <summary>
        /// Button handler for retry. Mission and daily stages reset continuous battle, mark
        /// RetryStage and retry through the full-inventory check. The other types quit to their own
        /// lobby menus.
        /// </summary>
        public void gevReTry()
        {
            bool isContinuousBattle = false;

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            gameObject.SetActive(false);

            switch (_resultType)
            {
                case StageType.Value.Mission:
                    if (isContinuousBattle)
                    {
                        MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
                    }

                    MonoSingleton<GameManager>.instance.playTryType = PlayTryType.RetryStage;
                    MonoSingleton<GameManager>.instance.checkFullInvenAndRun(retryNormalStage);
                    break;

                case StageType.Value.DailyDungeon:
                    if (isContinuousBattle)
                    {
                        MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
                    }

                    MonoSingleton<GameManager>.instance.playTryType = PlayTryType.RetryStage;
                    MonoSingleton<GameManager>.instance.checkFullInvenAndRun(retryDailyStage);
                    break;

                case StageType.Value.Raid:
                    // A hidden-stage raid offers no retry; the screen is only hidden.
                    if (MonoSingleton<GameManager>.instance.isHiddenStage)
                    {
                        break;
                    }

                    RaidTemplate template = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(MonoSingleton<GameManager>.instance.raidTableCode);

                    if (template == null || template.raidCode == 0)
                    {
                        return;
                    }

                    // The ticket check runs only online. With too few tickets, Yes goes to the
                    // shop and No does nothing further.
                    if (template.ticketCount > Singleton<Account>.instance.raidTicket && MonoSingleton<GameManager>.instance.isOnline)
                    {
                        MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_raid_ticket"), delegate (MessageBoxAction a_action)
                        {
                            if (a_action == MessageBoxAction.Yes)
                            {
                                MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
                                MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.ShopMenu, false, null);
                            }
                        });
                    }
                    else
                    {
                        MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.RaidMenu, false, null);
                    }
                    break;

                // Tower retries go through the lobby tower menu with RetryFloor recorded in
                // playTryType.
                case StageType.Value.Tower:
                    MonoSingleton<GameManager>.instance.playTryType = PlayTryType.RetryFloor;
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.TowerMenu, false, null);
                    break;

                case StageType.Value.TotalWar:
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.TotalWarLobby, false, null);
                    break;

                case StageType.Value.GuildTotalWar:
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.GuildTotalWarLobby, false, null);
                    break;

                case StageType.Value.EventDungeon:
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.EventDungeon, false, null);
                    break;
            }
        }

        /// <summary>
        /// Button handler for the next stage or floor. It records NextStage or NextFloor in
        /// playTryType before quitting to the matching menu; other stage types only hide the
        /// screen.
        /// </summary>
        public void gevTryNext()
        {
            gameObject.SetActive(false);

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
            }

            switch (_resultType)
            {
                case StageType.Value.Mission:
                    MonoSingleton<GameManager>.instance.playTryType = PlayTryType.NextStage;
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.WorldMapMenu, false, null);
                    break;

                case StageType.Value.DailyDungeon:
                    MonoSingleton<GameManager>.instance.playTryType = PlayTryType.NextStage;
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.DailyWorldMapMenu, false, null);
                    break;

                case StageType.Value.Tower:
                    MonoSingleton<GameManager>.instance.playTryType = PlayTryType.NextFloor;
                    MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.TowerMenu, false, null);
                    break;
            }
        }

        /// <summary>
        /// Button handler for the hidden-stage button. It clears continuous battle state and quits
        /// to the normal world map.
        /// </summary>
        public void gevHiddenWorldMap()
        {
            gameObject.SetActive(false);

            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
            }

            MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
            MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.WorldMapMenu, false, null);
        }

        /// <summary>
        /// Button target that pauses the running countdown and opens the stop confirmation.
        /// </summary>
        public void gevStopCountDown()
        {
            stopCountDown();
        }

        /// <summary>
        /// Button target that opens the reward tooltip; it does nothing when there is no reward
        /// item.
        /// </summary>
        public void gevShowRewardItem()
        {
            showItemTooltip();
        }
    }
}
