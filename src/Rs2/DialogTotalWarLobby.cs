/*
 * Runs the lobby dialog for the total war mode. On activation it loads the parties TotalWarParty1
 * through TotalWarParty3 into icon slots under the stand transforms, and fills a ten-entry
 * challenger grid from the cached target list, fetching that list from the server if it is absent.
 * It also shows the coin, ticket, daily charge and refresh counters. A one-second coroutine resets
 * the daily counters when the server day changes. Deactivation saves a changed party and stops
 * both coroutines, and closing releases the group.
 */
using System;
using System.Collections;

using Rs2.Protocol;


using UnityEngine;

namespace Rs2
{
    public class DialogTotalWarLobby : DialogBase
    {
        [SerializeField]
        private TotalLobbyUIInfo guiLinker;

        /// <summary>
        /// One anchor per team icon; its length sizes both icon arrays in Awake, and setTeamIcons
        /// indexes icons by party number, so it needs an entry for every party from TotalWarParty1
        /// to TotalWarParty3.
        /// </summary>
        [SerializeField]
        private Transform[] _teamStand;        

        [SerializeField]
        private UIScrollView _scrollView;

        [SerializeField]
        private GridController _gridController;

        [SerializeField]
        private TotalWarChallengerPopup totalWarChallengerPopup;

        public GameObject prefabConsumableItemsPopup;

        private Account             _account;
        /// <summary>
        /// Parallel to _teamStand by index; each object slot is filled through a ref argument of
        /// GUIObject.activate, and the matching component lands in _teamIcons.
        /// </summary>
        private GameObject[]        _teamIconObjects;
        private TotalWarTeamIcon[]  _teamIcons;

        private SupporterManager _supporterManager;
        
        private GameObject _totalWarShopObject;
        private DialogTotalwarShop _dialogTotalWarShop;

        private GameObject shopConsumableItemsPopupObject;
        private ShopConsumableItemsPopup shopConsumableItemsPopup;

        /// <summary>
        /// Handles are kept so onDeactivateDialogMenu can stop the loops; null means no loop is
        /// held.
        /// </summary>
        private Coroutine _updateTotalWarTargetListCoroutine;
        private Coroutine _checkTotalWarTimeCoroutine;

        /// <summary>
        /// Caches the singletons and sizes the icon arrays, which setTeamIcons writes into later
        /// when the party request calls back.
        /// </summary>
        void Awake()
        {
            _account            = Account.instance;
            _supporterManager   = SupporterManager.instance;

            int count           = _teamStand.Length;
            _teamIcons          = new TotalWarTeamIcon[count];
            _teamIconObjects    = new GameObject[count];
        }

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            init(L10n.getText("txt_ui_totalwar_lobby_title"), gameObject);

            // 팀파티 불러오기
            _supporterManager.reqGetTotalWarParty(setTeamIcons);
            
            // The target list is cached in SupporterManager, so the server is asked only when it
            // is null; in that case reqGetTargetList starts the grid coroutine itself after the
            // reply, otherwise the cached list is drawn at once.
            if (shouldReqTargetList())
                reqGetTargetList();
            else
                _updateTotalWarTargetListCoroutine = StartCoroutine(updateTotalWarTargetList());

            _checkTotalWarTimeCoroutine         = StartCoroutine(checkTotalWarTime());

            updateAdventureCoin();
            // Both daily counters are reset before display if their last-use timestamp falls on a
            // different server day than today.
            updateTotalWarCharge();
            updateTotalWarTicket();
            updateRefreshCount();
            
            totalWarChallengerPopup.gameObject.SetActive(false);

            // The help page opens automatically only on the first visit; the stored flag stops it
            // from reopening.
            if (!Settings.isDisplayedHelpPage(TutorialCategory.totalWar))
            {
                gevShowHelp();
                Settings.setDisplayedHelpPage(TutorialCategory.totalWar, true);
            }
        }

        public override void onDeactivateDialogMenu()
        {
            base.onDeactivateDialogMenu();

            // The party is sent to the server only when it changed, with no completion callback.
            if (_supporterManager.isTotalWarPartyChanged())
                _supporterManager.reqSaveTotalWarParty(null);

            // Clearing each handle after stopping keeps a later deactivation from stopping a stale
            // coroutine.
            if (_checkTotalWarTimeCoroutine != null)
            {
                StopCoroutine(_checkTotalWarTimeCoroutine);
                _checkTotalWarTimeCoroutine = null;
            }

            if (_updateTotalWarTargetListCoroutine != null)
            {
                StopCoroutine(_updateTotalWarTargetListCoroutine);
                _updateTotalWarTargetListCoroutine = null;
            }
        }

        public override void closeDialogMenu()
        {
            base.closeDialogMenu();
            // Releasing the group happens on close, after the base close, and not on every
            // deactivation.
            _supporterManager.releaseTotalWarGroup();
        }

        public void open()
        {
            guiLinker.accountName.text = Account.instance.accountNick;
        }

        public void updateAdventureCoin()
        {
            guiLinker.adventureCoin.text = _account.adventureCoin.toIntString();
        }

        public void updateTotalWarTicket()
        {
            guiLinker.totalWarTicketCount.text = _account.totalwarTicket.toIntString();
        }

        /// <summary>
        /// A refresh made on an earlier server day no longer counts, so the used count drops to 0
        /// before display; with a maximum of 5 and 2 used today, the text gets 3 and 5.
        /// </summary>
        public void updateRefreshCount()
        {
            DateTime refreshDate = TimeManager.toServerLocalTime(_account.totalwarRefreshTime).Date;
            if (!refreshDate.Equals(TimeManager.serverTime.Date))
                _account.totalwarRefreshCount = 0;

            guiLinker.totalWarRefreshCount.text = string.Format(
                L10n.getText("txt_ui_totalwar_refresh_count_2"),
                PropertyTable.totalWarMaxRefreshCount - _account.totalwarRefreshCount,
                PropertyTable.totalWarMaxRefreshCount);
        }

        /// <summary>
        /// The daily charge count refills to 10 when the last ticket use was on another server day;
        /// the display always uses 10 as the denominator, so 7 remaining shows "7/10".
        /// </summary>
        public void updateTotalWarCharge()
        {
            DateTime chargeDate = TimeManager.toServerLocalTime(_account.totalwarTicketUseTime).Date;
            if (!chargeDate.Equals(TimeManager.serverTime.Date))
            {
                _account.totalwarTicketChargeCount = 10;
            }

            guiLinker.totalWarChargeCount.text = string.Format(
                "{0}/{1}",
                _account.totalwarTicketChargeCount,
                10);
        }

        /// <summary>
        /// Also called after each swap to redraw the icons from the manager's current parties.
        /// </summary>
        private void setTeamIcons()
        {
            int index = 0;
            int count = _teamStand.Length;
            foreach (var targetTransform in _teamStand)
            {
                // This check always passes, since index walks _teamStand itself and count is its
                // length.
                if (index < count)
                {
                    _teamIcons[index] = GUIObject.activate<TotalWarTeamIcon>(
                        ref _teamIconObjects[index],
                        "TotalWarTeamIcon",
                        targetTransform);
                }
                index++;
            }

            PartyType partyType = PartyType.TotalWarParty1;
            while (partyType <= PartyType.TotalWarParty3)
            {
                // TotalWarParty1 maps to index 0 and each following enum value to the next index,
                // matching the stand order.
                int teamIndex = (int)partyType - (int)PartyType.TotalWarParty1;
                RaidParty party = _supporterManager.getTotalWarParty(partyType);
                _teamIcons[teamIndex].setAvatars(partyType, party);
                partyType++;
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch, yielding one frame between clearing and refilling, then
        /// resets the scroll so the first entry shows.
        /// </summary>
        private IEnumerator updateTotalWarTargetList()
        {
            _gridController.removeAllItem();
            yield return null;

            // 돌아가며 리스트에 넣기
            for (int i = 0; i < 10; i++)
            {
                // Indexes 0 to 9 are used, so a non-null target list must hold at least ten
                // entries.
                addChallengerItem(i);
            }

            _scrollView.ResetPosition();
        }

        /// <summary>
        /// Both the grid click and the icon's own callback lead to selectChallenger with the icon's
        /// index.
        /// </summary>
        private void addChallengerItem(int index)
        {
            GameObject challengerIconObj    = _gridController.addItem(true);
            GridItemClick itemClick         = challengerIconObj.GetComponent<GridItemClick>();
            itemClick.eventClicked         += selectChallenger;

            TotalWarChallengerIcon icon     = challengerIconObj.GetComponent<TotalWarChallengerIcon>();
            icon.selectChallenger           = selectChallenger;
            icon.setChallengerInfo(index);

            // A missing list or a null slot falls back to a bot name derived from the index.
            if (_supporterManager.totalWarTargetList != null && _supporterManager.totalWarTargetList[index] != null)
                icon.setChallengerName(_supporterManager.totalWarTargetList[index]);
            else
                icon.setChallengerBotName((byte)index);
        }

        /// <summary>
        /// The popup is shown only after the enemy team request calls back, so it opens with that
        /// team already loaded.
        /// </summary>
        private void selectChallenger(int index)
        {
            _supporterManager.reqGetEnemyTeamTotalwar(index, () =>
            {
                totalWarChallengerPopup.gameObject.SetActive(true);
                totalWarChallengerPopup.setTotalWarLobby(this);
                totalWarChallengerPopup.setChallenger(index);
            });
        }

        /// <summary>
        /// Polls once per second for as long as the dialog stays active; each check repeats the day
        /// comparison and calls the matching update method to reset and redraw.
        /// </summary>
        private IEnumerator checkTotalWarTime()
        {
            var wait = new WaitForSeconds(1f);

            while (true)
            {
                yield return wait;

                DateTime ticketUseTime = TimeManager.toServerLocalTime(_account.totalwarTicketUseTime).Date;
                if (!ticketUseTime.Equals(TimeManager.serverTime.Date))
                {
                    updateTotalWarCharge();
                }

                DateTime refreshTime = TimeManager.toServerLocalTime(_account.totalwarRefreshTime).Date;
                if (!refreshTime.Equals(TimeManager.serverTime.Date))
                {
                    updateRefreshCount();
                }

            }
        }

        // 받아올 타게팅 리스트가 남은게 있는 지
        private bool shouldReqTargetList()
        {
            // A list is fetched once and then reused until it is replaced by a refresh.
            if (_supporterManager.totalWarTargetList == null)
                return true;

            return false;
        }

        #region UI Events

        /// <summary>
        /// 팀 편집 버튼 입력을 처리한다.
        /// </summary>
        public void gevEditTotalWarParty()
        {
            // Does nothing when no menu manager exists.
            if (!MonoSingleton<DialogMenuManager>.hasInstance())
                return;

            // The editor always opens on the first party.
            MonoSingleton<DialogMenuManager>.instance.openTotalWarEditParty(PartyType.TotalWarParty1);
        }

        public void gevOpenTotalWarShop()
        {
            _dialogTotalWarShop = GUIObject.activate<DialogTotalwarShop>(ref _totalWarShopObject, "DialogTotalwarShop(Popup)", transform);

            _dialogTotalWarShop.openTotalwarPopup();
            // The callback lets the shop redraw the lobby's coin display after a purchase.
            _dialogTotalWarShop.setUpdateLobby(() => { updateAdventureCoin(); });
        }

        /// <summary>
        /// 새로고침 버튼 처리
        /// </summary>
        public void gevRefreshChallengerList()
        {
            // 새로고침 횟수 없는 경우 남은 횟수 없음 팝업 출력
            if (_account.hasEnoughTotalWarRefreschCount() == false)
            {
                CommonMessageBox.instance.showOk(L10n.getText("txt_msg_totalwar_refresh_count_empty"), null);
                // Stops before any cost is shown when no refreshes remain.
                return;
            }

            // 새로고침 비용 슬라이드 횟수 적용
            uint cost = (uint)(PropertyTable.totalWarMatchingRefreshCost * (_account.totalwarRefreshCount + 1));
            // The gold cost rises with each refresh used today: with a base cost of 100 and 2
            // refreshes used, it is 100 * (2 + 1) = 300.
            string titleText = string.Format(L10n.getText("txt_msg_totalwar_refresh_popup_2"),
                PropertyTable.totalWarMaxRefreshCount - _account.totalwarRefreshCount,
                PropertyTable.totalWarMaxRefreshCount);
            CommonPayBox.instance.purchaseTextOnly(PaymentMethod.Gold, cost, L10n.getText("txt_ui_totalwar_refresh"), titleText,
                actionType =>
                {
                    // The server is called only on PurchaseOk; any other action leaves the list
                    // unchanged.
                    if (actionType == PaymentMessageBoxAction.PurchaseOk)
                        reqRefreshTargetList();
                }, null);
        }

        public void gevSwapTeam1Team2()
        {
            // The grid is not touched; only the team icons are redrawn after the swap.
            _supporterManager.swapTotalWarParty(PartyType.TotalWarParty1, PartyType.TotalWarParty2);
            setTeamIcons();
        }

        public void gevSwapTeam2Team3()
        {
            _supporterManager.swapTotalWarParty(PartyType.TotalWarParty2, PartyType.TotalWarParty3);
            setTeamIcons();
        }

        /// <summary>
        /// 도움말 버튼 처리
        /// </summary>
        public void gevShowHelp()
        {
            openHelpPage(TutorialCategory.totalWar);
        }

        #endregion

        #region Request

        /// <summary>
        /// 타게팅 리스트 요청
        /// </summary>
        private void reqGetTargetList()
        {
            // On failure, the result code and retry callback go to the session manager's error
            // handler and nothing else changes; on success, the list is stored and the grid
            // coroutine starts, replacing the held handle.
            MonoSingleton<SessionManager>.instance.getTargetList(
                Account.instance.id,
                (requestResultCode, value, retryCallback) =>
                {
                    if (!SessionManager.isOK(requestResultCode))
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        return;
                    }

                    _supporterManager.setTargetList(value.totalwarList);
                    _updateTotalWarTargetListCoroutine = StartCoroutine(updateTotalWarTargetList());
                });
        }

        /// <summary>
        /// After a successful reply, the list is stored and redrawn and the gold cost is pushed,
        /// then the used count is rebuilt from the server's remaining count: with a maximum of 5
        /// and 3 remaining, the count becomes 2.
        /// </summary>
        private void reqRefreshTargetList()
        {
            MonoSingleton<SessionManager>.instance.refreshTargetList(
                Account.instance.id,
                (requestResultCode, value, retryCallback) =>
                {
                    if (!SessionManager.isOK(requestResultCode))
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        return;
                    }

                    // 타게팅 리스트 갱신
                    _supporterManager.setTargetList(value.list);
                    _updateTotalWarTargetListCoroutine = StartCoroutine(updateTotalWarTargetList());

                    // 프리미엄 결제 재화 사용
                    ContentManager.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, (uint)value.cost);

                    // 새로고침 횟수 갱신
                    _account.totalwarRefreshCount = PropertyTable.totalWarMaxRefreshCount - value.remainCount;
                    // Stamping the refresh time makes the day checks treat this refresh as
                    // today's, so updateRefreshCount keeps the new count instead of resetting it.
                    _account.totalwarRefreshTime = TimeManager.serverTimeUTC.ToLocalTime();
                    
                    // 새로고침 횟수 UI 갱신
                    updateRefreshCount();
                });
        }

        #endregion
    }
}
