/*
 * Runs a quest popup with two modes: a button list with NPC shortcuts, new/cleared flags and a
 * refresh countdown, and a tabbed list of in-progress quests and season bundles. OnEnable puts the
 * popup back in button-list mode, starts the countdown coroutine when online, and draws the flags
 * through updateContents. gevOpenQuestsInProgress switches to the list mode. updateScrollItems
 * then filters and sorts the quests into processingQuestList, and changeQuestTab builds grid rows
 * from it. Pressing a row stores currQuestCode and _isBundleSelected, and
 * gevQuestItemButtonPressed reads both to send a retire, clear or bundle-complete request. Each
 * ack updates the shared QuestManager or bundle controller first and then redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;


namespace Rs2
{
    /// <summary>
    /// Public gev methods are the entry points called from outside; everything else is private
    /// selection state plus request/ack pairs that talk to SessionManager.
    /// </summary>
    public class DialogQuestMiniPopup : MonoBehaviour
    {
        [SerializeField]
        private GUIQuestMiniButtonList guiButtonList;

        [SerializeField]
        private GUIQuestMiniQuestList guiQuestList;

        [SerializeField]
        private GameObject prefabRewardPopup;


        /// <summary>
        /// Quests left after filtering and sorting in updateScrollItems; changeQuestTab filters
        /// this list per tab without asking QuestManager again.
        /// </summary>
        private List<QuestInfo> processingQuestList = new List<QuestInfo>();
        /// <summary>
        /// Display mode; updateContents shows the quest list root for any value other than
        /// ButtonList.
        /// </summary>
        private QuestMiniPopupType currType;
        /// <summary>
        /// Code of the selected row, either a quest or a season bundle; Invalid means nothing is
        /// selected, and the request methods all send this value.
        /// </summary>
        private DataCode.Value currQuestCode;
        /// <summary>
        /// Kept across rebuilds so updateScrollItems redraws the same tab the user last chose.
        /// </summary>
        private QuestTabType _curQuestTabType;
        /// <summary>
        /// Tells whether currQuestCode holds a bundle code rather than a quest code.
        /// </summary>
        private bool _isBundleSelected;
        /// <summary>
        /// Handle of the running countdown loop, kept so a restart can stop the previous loop
        /// first.
        /// </summary>
        private Coroutine updateTimeAndRefreshCoroutine;



        private void Awake()
        {
            // Starting label only; setButtonState and setBundleButton overwrite it whenever a
            // selection is shown.
            guiQuestList.stateButtonLabel.text = L10n.getText("txt_ui_shortcut");
            _curQuestTabType = QuestTabType.TownQuest;
        }

        private void OnEnable()
        {
            // Every enable starts in button-list mode, whatever mode the popup was in when it was
            // disabled.
            currType = QuestMiniPopupType.ButtonList;

            guiButtonList.rootObject.SetActive(true);
            // Hides the selection buttons, because nothing has been picked in this session of the
            // popup.
            guiQuestList.stateButton.SetActive(false);
            guiQuestList.shortcutButton.SetActive(false);

            // The countdown and the season bundle check run only online; offline, the flags are
            // drawn from whatever QuestManager already holds.
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                startUpdateTimeAndRefresh();
                Singleton<Account>.instance.seasonBundleController.checkSeasonBundleUpdateTime(false, null);
            }

            updateContents();
        }

        private void updateContents()
        {
            QuestManager questMgr;

            // Shows the list root for any mode other than ButtonList, so gevOpenQuestsInProgress
            // toggling currType is enough to open or close it.
            guiQuestList.rootObject.SetActive(false == (currType == QuestMiniPopupType.ButtonList));

            // The list is rebuilt only in list mode, but the flags below are refreshed in both
            // modes.
            if (currType == QuestMiniPopupType.EthirQuestList)
            {
                updateScrollItems();
            }

            questMgr = Singleton<Account>.instance.questMgr;

            // Each flag object is optional and checked on its own.
            if (null != guiButtonList.townNewFlag)
            {
                bool isCleared = questMgr.hasClearQuest(QuestType.TownQuest);
                // The flag shows when a new town quest exists or a town quest is cleared, and a
                // clear takes precedence for the sprite. For example, a new quest with nothing
                // cleared shows "C_N", while any cleared quest shows "N_EVO".
                guiButtonList.townNewFlag.SetActive(questMgr.hasNewTownQuest ? true : isCleared);
                guiButtonList.townNewFlag.GetComponent<UISprite>().spriteName = !isCleared ? "C_N" : "N_EVO";
            }

            if (null != guiButtonList.jobChangeNewFlag)
            {
                // A clear in any of the three job quest types counts for the single job change
                // flag.
                bool isCleared = questMgr.hasClearQuest(QuestType.JobQuest1)
                                 || questMgr.hasClearQuest(QuestType.JobQuest2)
                                 || questMgr.hasClearQuest(QuestType.JobQuest3);
                guiButtonList.jobChangeNewFlag.SetActive(questMgr.hasJobChangeQuest ? true : isCleared);
                guiButtonList.jobChangeNewFlag.GetComponent<UISprite>().spriteName = !isCleared ? "C_N" : "N_EVO";
            }

            if (null != guiButtonList.eventNewFlag)
            {
                // Driven only by the season bundle controller; event quests themselves don't
                // affect this flag.
                guiButtonList.eventNewFlag.SetActive(Singleton<Account>.instance.seasonBundleController.hasNewSeasonBundle);
                guiButtonList.eventNewFlag.GetComponent<UISprite>().spriteName = "N_EVO";
            }

            if (null != guiButtonList.challengeNewFlag)
            {
                bool isCleared = false;
                isCleared = questMgr.hasClearQuest(QuestType.ChallengeQuest);
                // Shows only when a challenge quest is cleared; there is no "new" check for
                // challenges.
                guiButtonList.challengeNewFlag.SetActive(isCleared);
                guiButtonList.challengeNewFlag.GetComponent<UISprite>().spriteName = "N_EVO";
            }
        }

        /// <summary>
        /// Adds a grid row for a quest and subscribes questItemPressed, so pressing the row reports
        /// its code and enable flag back here.
        /// </summary>
        private void addItemToScroll(QuestInfo qInfo)
        {
            GameObject go = guiQuestList.gridCtrl.addItem(false);
            DialogQuestListItem item = go.GetComponent<DialogQuestListItem>();
            item.setItem(qInfo);
            item.questItemPressed += new DialogQuestListItem.ItemPressedDelegate(questItemPressed);
        }

        /// <summary>
        /// Same as addItemToScroll, but the row reports through bundleItemPressed, which marks the
        /// selection as a bundle.
        /// </summary>
        private void addBundleItemToScroll(SeasonBundleInfo eInfo)
        {
            GameObject go = guiQuestList.gridCtrl.addItem(false);
            DialogQuestListItem item = go.GetComponent<DialogQuestListItem>();
            go.name = string.Format("{0}", go.name);
            item.setItem(eInfo);
            item.bundleItemPressed += new DialogQuestListItem.ItemPressedDelegate(bundleItemPressed);
        }

        /// <summary>
        /// Shows the state button for currQuestCode, using its label and sprite to say what
        /// pressing it will do. With no quest info or enable false, it clears the selection
        /// instead.
        /// </summary>
        private void setButtonState(bool enable)
        {
            QuestInfo qInfo;
            QuestState state;
            UISprite bgSprite;
            UILabel labelButton;
            UIButton button;

            qInfo = Singleton<Account>.instance.questMgr.getQuestInfo(currQuestCode);

            // Hidden first and turned on again only in the HasReward case below.
            guiQuestList.receiveButton.SetActive(false);

            // Resetting to Invalid before selectedEffect makes every row drop its highlight.
            if (null == qInfo || !enable)
            {
                guiQuestList.stateButton.SetActive(false);
                guiQuestList.shortcutButton.SetActive(false);
                currQuestCode = DataCode.Value.Invalid;
                selectedEffect();
                return;
            }

            state = qInfo.questState;

            guiQuestList.stateButton.SetActive(true);

            // The shortcut needs both an accepted quest and a shortcut target, because
            // gevOpenShortCut acts on the quest's shortcutType.
            if (state == QuestState.Accepted && ShortCutType.None != qInfo.shortcutType)
            {
                guiQuestList.shortcutButton.SetActive(true);
            }
            else
            {
                guiQuestList.shortcutButton.SetActive(false);
            }

            bgSprite = guiQuestList.stateButtonSprite;
            labelButton = guiQuestList.stateButtonLabel;

            button = bgSprite.gameObject.GetComponent<UIButton>();
            // Re-enabled every time because an earlier selection may have left it disabled.
            button.isEnabled = true;

            selectedEffect();

            switch (state)
            {
                case QuestState.Default:
                    bgSprite.spriteName = "REN_Main_BTN2";
                    labelButton.text = L10n.getText("txt_ui_accept");
                    break;
                case QuestState.Accepted:
                    // An accepted town quest can't be given up: the button is disabled with a
                    // progress label. Other accepted quests offer give-up, which
                    // gevQuestItemButtonPressed turns into a retire confirmation.
                    if ((int)QuestType.TownQuest == qInfo.questType)
                    {
                        bgSprite.spriteName = "REN_Main_BTN4";
                        labelButton.text = L10n.getText("txt_ui_progress");
                        button.isEnabled = false;
                    }
                    else
                    {
                        bgSprite.spriteName = "REN_Main_BTN2";
                        labelButton.text = L10n.getText("txt_ui_give_up");
                    }
                    break;
                case QuestState.HasReward:
                    bgSprite.spriteName = "REN_Main_BTN1";
                    guiQuestList.receiveButton.SetActive(true);
                    labelButton.text = L10n.getText("txt_ui_receive");
                    break;
                case QuestState.Cleared:
                    bgSprite.spriteName = "REN_Main_BTN4";
                    labelButton.text = L10n.getText("txt_ui_complete");
                    button.isEnabled = false;
                    break;
            }

            // Copies the chosen sprite into the UIButton so its idle state matches the sprite set
            // above.
            button.normalSprite = bgSprite.spriteName;
        }
        /// <summary>
        /// Bundle rows always show receive, with no state check, since only uncleared bundles are
        /// listed.
        /// </summary>
        private void setBundleButton()
        {
            UISprite bgSprite = guiQuestList.stateButtonSprite;

            guiQuestList.stateButton.SetActive(true);
            guiQuestList.shortcutButton.SetActive(false);
            guiQuestList.receiveButton.SetActive(true);
            UILabel labelButton = guiQuestList.stateButtonLabel;
            bgSprite.spriteName = "REN_Main_BTN1";
            labelButton.text = L10n.getText("txt_ui_receive");

            UIButton button = bgSprite.gameObject.GetComponent<UIButton>();
            button.normalSprite = bgSprite.spriteName;
            button.isEnabled = true;

            selectedEffect();
        }

        /// <summary>
        /// Passes the current code to every row so each row decides its own highlight.
        /// GetComponentsInChildren without includeInactive skips inactive rows.
        /// </summary>
        private void selectedEffect()
        {
            DialogQuestListItem[] items = guiQuestList.gridCtrl.GetComponentsInChildren<DialogQuestListItem>();

            foreach (DialogQuestListItem item in items)
            {
                if (item != null)
                {
                    item.selectItem(currQuestCode);
                }
            }
        }

        /// <summary>
        /// Rebuilds processingQuestList from QuestManager and redraws the remembered tab; it also
        /// serves as the fallback whenever a selection turns out to be invalid.
        /// </summary>
        private void updateScrollItems()
        {
            processingQuestList.Clear();

            foreach (QuestInfo info in Singleton<Account>.instance.questMgr.questList)
            {
                if (null == info)
                {
                    continue;
                }

                // Keeps only Accepted and HasReward quests, so Default and Cleared quests never
                // reach any tab.
                if (info.questState != QuestState.Accepted && info.questState != QuestState.HasReward)
                {
                    continue;
                }

                // Drops event quests whose end time is at or before the server's UTC time.
                if ((int)QuestType.EventQuest == info.questType && info.endTime.ToUniversalTime() <= TimeManager.serverTimeUTC)
                {
                    continue;
                }

                // Skips quests whose target content is limited in this game state.
                if (true == MonoSingleton<GameManager>.instance.isLimitedContents((QuestTargetType)(info.targetType)))
                {
                    continue;
                }

                processingQuestList.Add(info);
            }

            // Sorts before the tab filter, so each tab keeps the same relative order.
            processingQuestList.Sort(compareQuestState);

            changeQuestTab(_curQuestTabType);
        }

        /// <summary>
        /// Maps Accepted to -1 so accepted quests come before any state with a value of at least
        /// zero. Other states compare by their enum value. List.Sort is unstable, so quests in the
        /// same state have no guaranteed order.
        /// </summary>
        private int compareQuestState(QuestInfo ls, QuestInfo rs)
        {
            int a = (int)ls.questState;
            int b = (int)rs.questState;

            if (a == (int)QuestState.Accepted)
            {
                a = -1;
            }

            if (b == (int)QuestState.Accepted)
            {
                b = -1;
            }

            if (a > b)
            {
                return 1;
            }
            else if (a < b)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Rebuilds the grid for one tab: quests first, then on the event tab the uncleared season
        /// bundles.
        /// </summary>
        private void changeQuestTab(QuestTabType type)
        {
            int i;
            List<SeasonBundleInfo> eventInfoList;

            // Clears the grid on every call, so rows never pile up across tab switches.
            guiQuestList.gridCtrl.removeAllItem();

            // Must be set before the loop, because isCompareTabType reads the field rather than a
            // parameter.
            _curQuestTabType = type;

            for (i = 0; i < processingQuestList.Count; i++)
            {
                if (isCompareTabType((QuestType)(processingQuestList[i].questType)))
                {
                    // The challenge tab also hides quests flagged isCleared, even when their state
                    // passed the filter in updateScrollItems.
                    if (type == QuestTabType.ChallengeQuest)
                    {
                        if (processingQuestList[i].isCleared)
                        {
                            continue;
                        }
                    }
                    addItemToScroll(processingQuestList[i]);
                }
            }

            // Bundles come from the season bundle controller, not from processingQuestList, so
            // they appear on this tab without any quest filtering.
            if (type == QuestTabType.EventQuest)
            {
                eventInfoList = Singleton<Account>.instance.seasonBundleController.seasonBundleList;

                for (i = 0; i < eventInfoList.Count; i++)
                {
                    if (true == eventInfoList[i].isCleared)
                    {
                        continue;
                    }
                    addBundleItemToScroll(eventInfoList[i]);
                }
            }

            guiQuestList.gridCtrl.reposition();
            guiQuestList.scrollView.ResetPosition();

            // The action buttons hide after every rebuild; pressing a row shows them again.
            guiQuestList.shortcutButton.SetActive(false);
            guiQuestList.stateButton.SetActive(false);
        }

        /// <summary>
        /// Maps a quest type to the tab it belongs to: the three job types share JobQuest, and each
        /// other listed type has its own tab. Types not listed here return false and never appear.
        /// </summary>
        private bool isCompareTabType(QuestType type)
        {
            switch (type)
            {
                case QuestType.TownQuest:
                    switch (_curQuestTabType)
                    {
                        case QuestTabType.TownQuest:
                            {
                                return true;
                            }
                        case QuestTabType.JobQuest:
                        case QuestTabType.ChallengeQuest:
                        case QuestTabType.EventQuest:
                        default:
                            break;
                    }
                    break;
                case QuestType.ChallengeQuest:
                    switch (_curQuestTabType)
                    {
                        case QuestTabType.ChallengeQuest:
                            {
                                return true;
                            }
                        case QuestTabType.TownQuest:
                        case QuestTabType.JobQuest:
                        case QuestTabType.EventQuest:
                        default:
                            break;
                    }
                    break;
                case QuestType.JobQuest1:
                case QuestType.JobQuest2:
                case QuestType.JobQuest3:
                    switch (_curQuestTabType)
                    {
                        case QuestTabType.JobQuest:
                            {
                                return true;
                            }
                        case QuestTabType.TownQuest:
                        case QuestTabType.ChallengeQuest:
                        case QuestTabType.EventQuest:
                        default:
                            break;
                    }
                    break;
                case QuestType.EventQuest:
                    switch (_curQuestTabType)
                    {
                        case QuestTabType.EventQuest:
                            {
                                return true;
                            }
                        case QuestTabType.TownQuest:
                        case QuestTabType.ChallengeQuest:
                        case QuestTabType.JobQuest:
                        default:
                            break;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Callback for the quest list reload: it restarts the countdown for the new nextUpdateTime
        /// and then redraws the flags.
        /// </summary>
        private void updateTimeAndContents()
        {
            startUpdateTimeAndRefresh();
            updateContents();
        }

        /// <summary>
        /// Stops the previous loop so that at most one countdown runs per popup.
        /// </summary>
        private void startUpdateTimeAndRefresh()
        {
            if (null != updateTimeAndRefreshCoroutine)
            {
                StopCoroutine(updateTimeAndRefreshCoroutine);
                updateTimeAndRefreshCoroutine = null;
            }

            updateTimeAndRefreshCoroutine = StartCoroutine(updateTimeAndRefresh());
        }

        /// <summary>
        /// Polls every 0.25 s until the time left turns negative, then requests the quest list
        /// once. Its callback starts a fresh loop. Unity stops the loop when the object is
        /// deactivated, and OnEnable starts it again.
        /// </summary>
        private IEnumerator updateTimeAndRefresh()
        {
            WaitForSeconds wait;
            TimeSpan restTime;

            // One WaitForSeconds instance is reused for every tick.
            wait = new WaitForSeconds(0.25f);

            while (true)
            {
                restTime = Singleton<Account>.instance.questMgr.nextUpdateTime - TimeManager.serverTime;

                if (false == updateTimeDisplay(restTime))
                {
                    break;
                }

                yield return wait;
            }

            Singleton<Account>.instance.questMgr.reqQuestList(updateTimeAndContents, true);
        }

        /// <summary>
        /// Returns false once the time is past, so the coroutine knows to request a refresh.
        /// Otherwise it shows the Minutes component, which is 0 to 59 and excludes whole hours. For
        /// example, 45 min gives a fill of 0.75, and 1 h 15 min shows 15 with a fill of 0.25.
        /// </summary>
        private bool updateTimeDisplay(TimeSpan rt)
        {
            if (rt.Ticks < 0)
            {
                guiButtonList.timerGuage.fillAmount = 0f;
                guiButtonList.restTime.text = String.Format(L10n.getText("txt_ui_timetype_min"), 0);
                return false;
            }

            // Under one minute left, min is 0, so the gauge empties but the loop keeps running
            // until the ticks turn negative.
            int min = rt.Minutes;

            float per = min / 60f;
            guiButtonList.timerGuage.fillAmount = per;
            guiButtonList.restTime.text = String.Format(L10n.getText("txt_ui_timetype_min"), min);

            return true;
        }

        /// <summary>
        /// Hides the popup first, so it closes even when there is no SquareManager to walk to the
        /// NPC.
        /// </summary>
        private void goToNpc(SquareEventType eventType)
        {
            base.gameObject.SetActive(false);

            if (!MonoSingleton<SquareManager>.hasInstance())
            {
                return;
            }

            MonoSingleton<SquareManager>.instance.tryToGoToEventNpc(eventType);
        }

        /// <summary>
        /// Invalid is never valid. Event quests also need local quest info and an end time still in
        /// the future. Every other type is accepted without checking local info.
        /// </summary>
        private bool isValidQuest(DataCode.Value questCode)
        {
            switch (questCode)
            {
                case DataCode.Value.Invalid:
                    {
                        return false;
                    }

                default:
                    {
                        QuestTemplate template = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate(questCode);

                        if (template.entry.quest_type == (int)QuestType.EventQuest)
                        {
                            QuestInfo info = Singleton<Account>.instance.questMgr.getQuestInfo(questCode);

                            if (null != info)
                            {
                                if (TimeManager.serverTimeUTC >= info.endTime.ToUniversalTime())
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// A valid quest becomes the selection. An invalid one, such as an event quest that has
        /// just expired, triggers a list rebuild that drops it.
        /// </summary>
        private void questItemPressed(DataCode.Value questCode, bool enable)
        {
            if (isValidQuest(questCode))
            {
                _isBundleSelected = false;
                currQuestCode = questCode;
                setButtonState(enable);
            }
            else
            {
                updateScrollItems();
            }
        }

        /// <summary>
        /// The bundle code is stored in the same field as quest codes. gevQuestItemButtonPressed
        /// sends it as a bundle because the event tab is active and a bundle is selected.
        /// </summary>
        private void bundleItemPressed(DataCode.Value questCode, bool enable)
        {
            _isBundleSelected = true;
            currQuestCode = questCode;
            setBundleButton();
        }

        /// <summary>
        /// Places the reward popup as a sibling under this popup's parent and hands it the callback
        /// to run later.
        /// </summary>
        private void openRewardPopup(DataCode.Value questCode, List<ItemInfo> rewardList, Action closeTimeCallback)
        {
            Transform parentTransform = base.gameObject.transform.parent;
            GameObject go = Unity.instantiate(prefabRewardPopup, parentTransform);

            DialogQuestRewardPopup popup = go.GetComponent<DialogQuestRewardPopup>();
            popup.initialize(questCode, rewardList, closeTimeCallback);
        }

        /// <summary>
        /// Sends the selected code; ackRetireQuest applies the result.
        /// </summary>
        private void reqRetireQuest()
        {
            Account account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.retireQuest(account.id, account.activeAvatar.id, currQuestCode,
                (requestResultCode, value, retryCallback) =>
                {
                    ackRetireQuest(requestResultCode, value, retryCallback);
                });
        }

        private void ackRetireQuest(RequestResultCode requestResultCode, QuestBaseResult value, Action retryCallback)
        {
            // On failure it runs the session's error handling with the retry callback, then
            // re-fetches the quest to bring local state back in line.
            if (false == SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                reqRefreshQuestInfo();
                return;
            }

            // Success updates QuestManager first, so the following redraw and the cleared
            // selection reflect the retirement.
            Singleton<Account>.instance.questMgr.retiredQuest(value.questDataCode);
            updateContents();
            setButtonState(false);
        }

        /// <summary>
        /// Claims the reward for the selected HasReward quest; ackClearQuest applies the result and
        /// opens the reward popup.
        /// </summary>
        private void reqClearQuest()
        {
            Account account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.clearQuest(account.id, account.activeAvatar.id, currQuestCode,
                (requestResultCode, value, retryCallback) =>
                {
                    ackClearQuest(requestResultCode, value, retryCallback);
                });
        }

        /// <summary>
        /// On failure it handles errors like ackRetireQuest. On success it records the reward,
        /// opens the reward popup, redraws the flags, clears the selection and refreshes the
        /// square's new flags.
        /// </summary>
        private void ackClearQuest(RequestResultCode requestResultCode, QuestClearResult value, Action retryCallback)
        {
            if (false == SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                reqRefreshQuestInfo();
                return;
            }

            Account account = Singleton<Account>.instance;
            account.questMgr.rewardedQuest(value);

            QuestTemplate template = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate(value.questDataCode);
            QuestType questType = (QuestType)template.entry.quest_type;

            if (null == template)
            {
                return;
            }

            // Job quests of all three types get a callback that shows the job change alert for
            // their type. Any other quest gets a callback that credits cash points from the reward
            // list.
            if (questType == QuestType.JobQuest1)
            {
                openRewardPopup(value.questDataCode, value.reward_list, () =>
                AlertMessage.showJobChangeQuestClear(questType));
            }
            else if (questType == QuestType.JobQuest2)
            {
                openRewardPopup(value.questDataCode, value.reward_list, () =>
                AlertMessage.showJobChangeQuestClear(questType));
            }
            else if (questType == QuestType.JobQuest3)
            {
                openRewardPopup(value.questDataCode, value.reward_list, () =>
                AlertMessage.showJobChangeQuestClear(questType));
            }
            else
            {
                openRewardPopup(value.questDataCode, value.reward_list, () =>
                {
                    account.rewardCashPoints(value.reward_list);
                });
            }
            // Runs right after the popup is created, not when the popup's callback fires.
            updateContents();
            setButtonState(false);
            MonoSingleton<SquareManager>.instance.updateQuestNewFlags(null);
        }

        /// <summary>
        /// Resyncs the selected quest after a failed request. Job quests just rebuild from local
        /// data, and town quests reload the whole list and then rebuild. Every other type fetches
        /// that single quest from the server.
        /// </summary>
        private void reqRefreshQuestInfo()
        {
            QuestTemplate template = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate(currQuestCode);
            QuestType questType = (QuestType)template.entry.quest_type;
            Account account;

            if (questType == QuestType.JobQuest1)
            {
                updateScrollItems();
                return;
            }
            if (questType == QuestType.JobQuest2)
            {
                updateScrollItems();
                return;
            }
            if (questType == QuestType.JobQuest3)
            {
                updateScrollItems();
                return;
            }
            if (questType == QuestType.TownQuest)
            {
                account = Singleton<Account>.instance;
                account.questMgr.reqQuestList(updateScrollItems, true);
                return;
            }


            account = Singleton<Account>.instance;
            MonoSingleton<SessionManager>.instance.getQuest(account.id, account.activeAvatar.id, currQuestCode,
                (requestResultCode, value, retryCallback) =>
                {
                    ackRefreshQuestInfo(requestResultCode, value, retryCallback);
                }, true);
        }

        /// <summary>
        /// Stores the fetched quest; updateContents rebuilds the list only if the popup is in list
        /// mode.
        /// </summary>
        private void ackRefreshQuestInfo(RequestResultCode requestResultCode, QuestData value, Action retryCallback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            Singleton<Account>.instance.questMgr.updateQuest(value);

            updateContents();
        }

        /// <summary>
        /// Sends currQuestCode as the bundle code; this is only reached when _isBundleSelected is
        /// set on the event tab.
        /// </summary>
        private void reqSeasonBundelComplete()
        {
            Account account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.completeSeasonBundle(account.id, currQuestCode,
                (rc, value, retryCallback) =>
                {
                    ackSeasonBundelComplete(rc, value, retryCallback);
                });
        }

        /// <summary>
        /// After a successful completion it reloads the bundle list before rebuilding, so the
        /// completed bundle, now cleared, drops out of the event tab.
        /// </summary>
        private void ackSeasonBundelComplete(RequestResultCode requestResultCode, PublicResult value, Action retryCallback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            Singleton<Account>.instance.seasonBundleController.reqSeasonBundleList(() => { updateScrollItems(); });
        }

        /// <summary>
        /// Hides only the list root and leaves currType as it is, so the next updateContents shows
        /// the list again.
        /// </summary>
        public void gevCloseQuestList()
        {
            guiQuestList.rootObject.SetActive(false);
        }

        /// <summary>
        /// Deactivating the whole object also stops the countdown coroutine.
        /// </summary>
        public void gevCloseButtonList()
        {
            base.gameObject.SetActive(false);
        }

        public void gevDailyQuest()
        {
            goToNpc(SquareEventType.DailyQuest);
        }

        public void gevEventQuest()
        {
            goToNpc(SquareEventType.EventQuest);
        }

        public void gevJobChangeQuest()
        {
            goToNpc(SquareEventType.JobChangeQuest);
        }

        public void gevChallengeQuest()
        {
            goToNpc(SquareEventType.ChallengeQuest);
        }

        /// <summary>
        /// Toggles between the two modes; offline it shows a message and keeps the current mode.
        /// </summary>
        public void gevOpenQuestsInProgress()
        {
            if (!(MonoSingleton<GameManager>.instance.isOnline))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"), null);
                return;
            }

            if (currType == QuestMiniPopupType.EthirQuestList)
            {
                currType = QuestMiniPopupType.ButtonList;
            }
            else
            {
                currType = QuestMiniPopupType.EthirQuestList;
            }

            updateContents();
        }

        /// <summary>
        /// On the event tab the button completes the selected season bundle. Otherwise it
        /// acts on the quest's state: Cleared does nothing, Accepted asks before giving up, and
        /// HasReward claims the reward.
        /// </summary>
        public void gevQuestItemButtonPressed()
        {
            // The bundle case is checked first because currQuestCode then holds a bundle code,
            // which isValidQuest would look up as a quest.
            if (_curQuestTabType == QuestTabType.EventQuest && _isBundleSelected)
            {
                reqSeasonBundelComplete();
                return;
            }

            // The selection may have expired since it was pressed, so the list is rebuilt instead
            // of sending a request.
            if (!(isValidQuest(currQuestCode)))
            {
                updateScrollItems();
                return;
            }


            QuestInfo info = Singleton<Account>.instance.questMgr.getQuestInfo(currQuestCode);

            if (info.questState == QuestState.Cleared)
            {
                return;
            }

            if (info.questState == QuestState.Accepted)
            {
                // The retire request is sent only when the confirmation is answered Yes; any other
                // answer does nothing.
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_ui_quest_confirm_retire"),
                                                                   (value) =>
                                                                   {
                                                                       if (value == MessageBoxAction.Yes)
                                                                       {
                                                                           reqRetireQuest();
                                                                       }

                                                                   });
                return;
            }
            // The Default state reaches no branch, so pressing the button does nothing for it
            // here.
            if (info.questState == QuestState.HasReward)
            {
                reqClearQuest();
            }
        }

        public void gevTabTownQuest()
        {
            changeQuestTab(QuestTabType.TownQuest);
        }
        public void gevTabChallengeQuest()
        {
            changeQuestTab(QuestTabType.ChallengeQuest);
        }

        public void gevTabEventQuest()
        {
            changeQuestTab(QuestTabType.EventQuest);
        }

        public void gevTabJopQuest()
        {
            changeQuestTab(QuestTabType.JobQuest);
        }

        /// <summary>
        /// Closes the popup first, then opens the menu that matches the selected quest's shortcut
        /// type; unmatched types only close the popup.
        /// </summary>
        public void gevOpenShortCut()
        {
            gevCloseButtonList();

            QuestInfo info = Singleton<Account>.instance.questMgr.getQuestInfo(currQuestCode);

            ShortCutType type = info.shortcutType;

            switch (type)
            {
                case ShortCutType.WorldMap:
                    MonoSingleton<DialogMenuManager>.instance.openWorldMap(StageType.Value.Mission);
                    break;
                case ShortCutType.Supporter:
                    MonoSingleton<DialogMenuManager>.instance.openSupporter(Singleton<SupporterManager>.instance.selectedNormalPartyType);
                    break;
                case ShortCutType.Expedition:
                    MonoSingleton<DialogMenuManager>.instance.openExpedition();
                    break;
                case ShortCutType.Raid:
                    MonoSingleton<DialogMenuManager>.instance.openRaid();
                    break;
                case ShortCutType.Dual:

                    MonoSingleton<DialogMenuManager>.instance.openPvPMenu();
                    break;
                case ShortCutType.Tower:
                    MonoSingleton<DialogMenuManager>.instance.openFiveTowerMenu();
                    break;
                case ShortCutType.DailyDungeon:
                    {
                        MonoSingleton<DialogMenuManager>.instance.openDailyDungeonsMenu();
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
