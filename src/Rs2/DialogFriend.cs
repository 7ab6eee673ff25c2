/*
 * Drives a friends dialog with three top-level tabs and two sub-tabs under the request tab. It
 * fills grids from friend collections on the Account singleton and from a local recommend list.
 * Activation reads two limits from PropertyTable once, then init builds lookup maps from guiLinker
 * arrays and switches to GameFriends. The first switch chains four requests (friend list, sent
 * requests, received requests, recommendations) before the first redraw. Every SessionManager call
 * takes a callback: on success it changes Account or recommendList data and redraws through
 * updateContents, and on failure it usually reloads a list and hands the error code and retry
 * callback to requestErrorAction. pageType, subPageType, recommendList and recievedFromServer are
 * the state these methods share.
 */
using System.Collections.Generic;

namespace Rs2
{
    public class DialogFriend : DialogBase
    {
        /// <summary>
        /// Each value's integer is used as an index into guiLinker arrays (tabs, gridControllers,
        /// scrollViews, tabObjectRoots), so their order must match the order of those arrays.
        /// </summary>
        public enum FriendsTabType
        {
            GameFriends = 0,
            MessengerFriends,
            AcceeptFriends,

            /// <summary>
            /// Boundary is the number of real tabs and is used as a loop limit; init also assigns
            /// it to pageType so that the first changeTab call is never skipped by the same-tab
            /// guard.
            /// </summary>
            Boundary,
        }

        /// <summary>
        /// The sub-tabs belong to the AcceeptFriends page; their integer values index
        /// subGridControllers, subScrollViews and subTabs.
        /// </summary>
        public enum FriendsSubTabType
        {
            OtherReuqests = 0,
            MyRequests,

            Boundary,
        }

        /// <summary>
        /// Scene references; the arrays read from it are indexed by the enum values, so a shorter
        /// array throws during init or redraw.
        /// </summary>
        [UnityEngine.SerializeField] private GUIFriends guiLinker;
        /// <summary>
        /// Starts at 0 (GameFriends) before init, which is why init first sets it to Boundary.
        /// </summary>
        private FriendsTabType pageType;
        /// <summary>
        /// Each value is the parent GameObject of a tab's grid. It is filled only for tabs below
        /// AcceeptFriends, so updatePageRoots checks ContainsKey before using it.
        /// </summary>
        private Dictionary<FriendsTabType, UnityEngine.GameObject> pageRoots;
        private Dictionary<FriendsTabType, GridController> gridRoots;
        private Dictionary<FriendsTabType, UIScrollView> scrollViews;

        /// <summary>
        /// Reset to OtherReuqests every time the AcceeptFriends tab is entered.
        /// </summary>
        private FriendsSubTabType subPageType;
        private Dictionary<FriendsSubTabType, UnityEngine.GameObject> subPageRoots;
        private Dictionary<FriendsSubTabType, GridController> subGridRoots;
        private Dictionary<FriendsSubTabType, UIScrollView> subScrollViews;

        /// <summary>
        /// Set to true after the first recommend response, whether it succeeded or failed; until
        /// then entering GameFriends runs the full four-request chain instead of the single
        /// friend-list request.
        /// </summary>
        private bool recievedFromServer;
        /// <summary>
        /// Keyed by accountId. setRecommendFriends replaces the whole content, and a successful
        /// proposal removes a single entry.
        /// </summary>
        private Dictionary<ulong, Protocol.FriendAccountInfo> recommendList = new Dictionary<ulong, Protocol.FriendAccountInfo>();

        /// <summary>
        /// Both limits are loaded lazily; 0 means "not read yet", so a table value of 0 is read
        /// again on every activation.
        /// </summary>
        private int maxProposeCount;
        private int maxProposedCount;

        /// <summary>
        /// Cleared by closeDialogMenu, so the next activation rebuilds the dialog and fetches the
        /// lists again.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Compares the enum by value and hashes with the enum's own GetHashCode, so dictionary
        /// lookups give the same result as the default comparer.
        /// </summary>
        public class FriendsTabTypeComparer : IEqualityComparer<FriendsTabType>
        {
            public bool Equals(FriendsTabType x, FriendsTabType y)
            {
                return x == y;
            }

            public int GetHashCode(FriendsTabType obj)
            {
                return obj.GetHashCode();
            }
        }

        public class FriendsSubTabTypeComparer : IEqualityComparer<FriendsSubTabType>
        {
            public bool Equals(FriendsSubTabType x, FriendsSubTabType y)
            {
                return x == y;
            }

            public int GetHashCode(FriendsSubTabType obj)
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Subscribing here lets a proposal made in the search popup redraw the current grid. No
        /// handler is attached if the popup has no DialogFriendsSearch component.
        /// </summary>
        void Awake()
        {
            var searchPopup = guiLinker.searchPopup.GetComponent<DialogFriendsSearch>();
            if (null != searchPopup)
            {
                searchPopup.eventProposeFriend += updatePageItems;
            }
        }

        /// <summary>
        /// Resetting the flag before the base close means the next onActivateDialogMenu runs init
        /// again, which returns to the GameFriends tab.
        /// </summary>
        public override void closeDialogMenu()
        {
            initialized = false;
            base.closeDialogMenu();
        }

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            // This two-argument init is a different overload from the parameterless init defined
            // below.
            init(L10n.getText("txt_ui_friend"), gameObject);

            // The table value is a uint and is cast to int for the "count/max" labels.
            if (0 == maxProposeCount)
            {
                maxProposeCount = (int)PropertyTable.getUint32("count.max.propose.friend.count");
            }

            if (0 == maxProposedCount)
            {
                maxProposedCount = (int)PropertyTable.getUint32("count.max.proposed.friend.count");
            }

            // Repeated activations without a close in between do not refetch or change tab.
            if (!initialized)
            {
                init();
            }
        }

        /// <summary>
        /// The maps must exist before changeTab, because every request chain ends in
        /// updateContents, which reads them.
        /// </summary>
        void init()
        {
            initTabPageRoots();
            initTabGridRoots();

            // Forcing Boundary makes changeTab(GameFriends) run even when pageType is still
            // GameFriends from an earlier opening.
            pageType = FriendsTabType.Boundary;
            changeTab(FriendsTabType.GameFriends);

            initialized = true;
        }

        /// <summary>
        /// Builds the maps only once per component instance. The top-level loop stops before
        /// AcceeptFriends, so it runs for i = 0 and i = 1 only, while the sub-tab loop covers both
        /// sub-tabs.
        /// </summary>
        void initTabPageRoots()
        {
            if (null == pageRoots)
            {
                pageRoots = new Dictionary<FriendsTabType, UnityEngine.GameObject>(new FriendsTabTypeComparer());

                for (var i = 0; i < (int)FriendsTabType.AcceeptFriends; i++)
                {
                    // The page root is taken as the grid's parent object, so showing or hiding it
                    // also shows or hides the grid.
                    pageRoots.Add((FriendsTabType)i, guiLinker.gridControllers[i].gameObject.transform.parent.gameObject);
                }
            }

            if (null == subPageRoots)
            {
                subPageRoots = new Dictionary<FriendsSubTabType, UnityEngine.GameObject>(new FriendsSubTabTypeComparer());

                for (var j = 0; j < (int)FriendsSubTabType.Boundary; j++)
                {
                    subPageRoots.Add((FriendsSubTabType)j, guiLinker.subGridControllers[j].gameObject.transform.parent.gameObject);
                }
            }
        }

        /// <summary>
        /// Uses the same index limits as initTabPageRoots, pairing each tab with the grid and
        /// scroll view at the same array index.
        /// </summary>
        void initTabGridRoots()
        {
            if (null == gridRoots)
            {
                gridRoots = new Dictionary<FriendsTabType, GridController>(new FriendsTabTypeComparer());
                scrollViews = new Dictionary<FriendsTabType, UIScrollView>(new FriendsTabTypeComparer());

                for (var i = 0; i < (int)FriendsTabType.AcceeptFriends; i++)
                {
                    gridRoots.Add((FriendsTabType)i, guiLinker.gridControllers[i]);
                    scrollViews.Add((FriendsTabType)i, guiLinker.scrollViews[i]);
                }
            }

            if (null == subGridRoots)
            {
                subGridRoots = new Dictionary<FriendsSubTabType, GridController>(new FriendsSubTabTypeComparer());
                subScrollViews = new Dictionary<FriendsSubTabType, UIScrollView>(new FriendsSubTabTypeComparer());

                for (int j = 0; j < (int)FriendsSubTabType.Boundary; j++)
                {
                    subGridRoots.Add((FriendsSubTabType)j, guiLinker.subGridControllers[j]);
                    subScrollViews.Add((FriendsSubTabType)j, guiLinker.subScrollViews[j]);
                }
            }

            // The recommend grid stays hidden until the first redraw, where updateRecommendFriends
            // turns it back on.
            guiLinker.gridRecommend.gameObject.SetActive(false);
        }

        /// <summary>
        /// The guard prevents a repeated tab click from sending a request again. MessengerFriends
        /// only records the tab here and sends no request and does no redraw; the other two tabs
        /// redraw from a request callback.
        /// </summary>
        void changeTab(FriendsTabType target)
        {
            if (pageType == target)
            {
                return;
            }

            pageType = target;

            if (FriendsTabType.GameFriends == pageType)
            {
                // Before the first recommend response, the full chain runs. After it, only the
                // friend list is reloaded and then redrawn.
                if (!recievedFromServer)
                {
                    reqFriendList_Init();
                }
                else
                {
                    reqFriendList();
                }
            }
            else if (FriendsTabType.AcceeptFriends == pageType)
            {
                // Entering the request page always starts on received requests, loaded without
                // forcing.
                subPageType = FriendsSubTabType.OtherReuqests;
                reqFriendRequestedList(false);
            }
        }

        /// <summary>
        /// Each sub-tab loads its own list, and that request's callback redraws the dialog. The
        /// guard does not check pageType.
        /// </summary>
        void changeSubTab(FriendsSubTabType target)
        {
            if (subPageType == target)
            {
                return;
            }

            subPageType = target;

            if (FriendsSubTabType.OtherReuqests == target)
            {
                reqFriendRequestedList(false);
            }
            else if (FriendsSubTabType.MyRequests == target)
            {
                reqFriendRequestListByMe(false);
            }
            else
            {
                // Reached only when target is Boundary, which redraws without sending a request.
                updateContents();
            }
        }

        /// <summary>
        /// This is the redraw entry point used by almost every request callback. The recommend grid
        /// is rebuilt on every call, whatever tab is open.
        /// </summary>
        void updateContents()
        {
            uiUpdate();

            updateTabButtons();
            updateRecommendFriends();
            updatePageRoots();
            updatePageItems();
            updateFriendsCount();
        }

        void updateTabButtons()
        {
            var tabs = guiLinker.tabs;
            for (var i = 0; i < tabs.Length; i++)
            {
                // Only the button whose index equals the current tab value is set on. For example,
                // pageType AcceeptFriends (2) sets tabs[2] and clears the others.
                tabs[i].Set((int)pageType == i);
            }

            var subTabs = guiLinker.subTabs;
            for (var j = 0; j < subTabs.Length; j++)
            {
                subTabs[j].Set((int)subPageType == j);
            }


            var me = Singleton<Account>.instance;


            // The flag on tab 0 follows whether cash points can still be sent to friends. Tab 2
            // and sub-tab 0 both follow the pending-request flag.
            guiLinker.tabNewFlags[0].SetActive(me.sendableFatigueToFriends);
            guiLinker.tabNewFlags[2].SetActive(me.hasFriendReqeust);
            guiLinker.subTabNewFlag[0].SetActive(me.hasFriendReqeust);
        }

        void updatePageRoots()
        {
            for (var i = 0; i < (int)FriendsTabType.Boundary; i++)
            {
                // Needed because pageRoots has no AcceeptFriends entry, so that tab's page is
                // switched only through tabObjectRoots.
                if (pageRoots.ContainsKey((FriendsTabType)i))
                {
                    pageRoots[(FriendsTabType)i].SetActive((int)pageType == i);
                }

                // tabObjectRoots entries may be left null, and those are skipped.
                if (null != guiLinker.tabObjectRoots[i])
                {
                    guiLinker.tabObjectRoots[i].SetActive((int)pageType == i);
                }
            }

            // Sub-page roots are toggled by subPageType even while another top-level tab is
            // showing.
            for (var i = 0; i < (int)FriendsSubTabType.Boundary; i++)
            {
                subPageRoots[(FriendsSubTabType)i].SetActive((int)subPageType == i);
            }
        }

        /// <summary>
        /// Rebuilds the grid of the current page from Account data. The messenger tab returns
        /// before its grid is touched.
        /// </summary>
        void updatePageItems()
        {
            if (FriendsTabType.MessengerFriends == pageType)
            {
                return;
            }

            GridController gridCtrl = null;
            UIScrollView scrollView = null;

            Dictionary<ulong, Protocol.FriendAccountInfo> data = null;
            // GameFriends lists Account.friends in its own grid.
            if (FriendsTabType.GameFriends == pageType)
            {
                data = Singleton<Account>.instance.friends;
                gridCtrl = gridRoots[pageType];
                scrollView = scrollViews[pageType];
            }
            else if (FriendsTabType.AcceeptFriends == pageType)
            {
                // On the request page the collection and grid follow the sub-tab. For example,
                // MyRequests shows requestFriendsByMe in subGridRoots[MyRequests].
                if (FriendsSubTabType.OtherReuqests == subPageType)
                {
                    data = Singleton<Account>.instance.requestedFriends;
                }
                else if (FriendsSubTabType.MyRequests == subPageType)
                {
                    data = Singleton<Account>.instance.requestFriendsByMe;
                }

                gridCtrl = subGridRoots[subPageType];
                scrollView = subScrollViews[subPageType];
            }

            // gridCtrl stays null only when pageType is Boundary.
            if (null == gridCtrl)
            {
                return;
            }

            // The grid is cleared before the data checks, so a null or empty collection leaves an
            // empty grid rather than stale rows.
            gridCtrl.removeAllItem();

            if (null == data)
            {
                return;
            }

            // Layout and scroll reset run only when rows were added.
            if (0 < data.Count)
            {
                foreach (var pair in data)
                {
                    var item = createItem(gridCtrl);
                    setFriendItemData(item, pair.Value);
                }

                gridCtrl.reposition();
                scrollView.ResetPosition();
            }
        }

        /// <summary>
        /// Rebuilds the recommend grid from recommendList, showing the grid first even when the
        /// list is empty.
        /// </summary>
        void updateRecommendFriends()
        {
            var gridCtrl = guiLinker.gridRecommend;
            gridCtrl.gameObject.SetActive(true);
            gridCtrl.removeAllItem();

            if (null == recommendList)
            {
                return;
            }

            if (0 < recommendList.Count)
            {
                foreach (var pair in recommendList)
                {
                    var item = createItem(gridCtrl);
                    setFriendItemData(item, pair.Value);
                }
                gridCtrl.reposition();
                guiLinker.scrollViewRecommend.ResetPosition();
            }
        }

        /// <summary>
        /// id로 추천 목록에서 친구 정보를 얻는다.
        /// </summary>
        /// <returns>The recommended friend.</returns>
        /// <param name="id">Identifier.</param>
        Protocol.FriendAccountInfo getRecommendedFriend(ulong id)
        {
            // A missing id returns null instead of throwing; reqProposeFriend relies on this
            // lookup before it removes the entry.
            if (!recommendList.ContainsKey(id))
            {
                return null;
            }
            return recommendList[id];
        }

        /// <summary>
        /// id로 추천 목록에서 친구를 제거한다.
        /// </summary>
        /// <param name="id">Identifier.</param>
        void removeRecommendedFriend(ulong id)
        {
            // Removing an id that is not present does nothing.
            if (!recommendList.ContainsKey(id))
            {
                return;
            }
            recommendList.Remove(id);
        }

        /// <summary>
        /// Adds one row and wires all of its button events to this dialog's request methods, so
        /// every action in a row comes back here. The handlers are attached once for each created
        /// row.
        /// </summary>
        UnityEngine.GameObject createItem(GridController gridCtrl)
        {
            var item = gridCtrl.addItem(false);
            var script = item.GetComponent<DialogFriendsItem>();
            script.eventFriendDetail += reqFriendDetail;
            script.eventProposeFriend += reqProposeFriend;
            script.eventAcceptFriend += reqAcceptProposal;
            script.eventRejectFriend += reqRejectProposal;
            script.eventWithdrawFriend += reqWithdrawRequest;
            script.eventSendFatigue += reqSendFatigueToSingle;
            script.eventFriendlyMatch += reqFriendlyMatch;
            script.eventDeleteFriend += reqDeleteFriend;
            return item;
        }

        /// <summary>
        /// Requires the row to carry a DialogFriendsItem component; setData fills the row from the
        /// account info.
        /// </summary>
        void setFriendItemData(UnityEngine.GameObject item, Protocol.FriendAccountInfo info)
        {
            var ddItem = item.GetComponent<DialogFriendsItem>();
            ddItem.setData(info);
        }

        /// <summary>
        /// Shows the friend count against the table maximum, which is read on every call.
        /// </summary>
        void updateFriendsCount()
        {
            var me = Singleton<Account>.instance;

            guiLinker.friendsCount.text = string.Format("{0}/{1}", me.friends.Count, PropertyTable.getUint32("count.max.friend.count"));
            // 0 here is OtherReuqests. The received-request count is shown over maxProposeCount
            // and the sent-request count over maxProposedCount; for example, 3 received with a
            // limit of 30 gives "3/30".
            if (0 == subPageType)
            {
                guiLinker.requestedFriendsCount.text = string.Format("{0}/{1}", me.requestedFriends.Count, maxProposeCount);
            }
            else if (FriendsSubTabType.MyRequests == subPageType)
            {
                guiLinker.requestedFriendsCount.text = string.Format("{0}/{1}", me.requestFriendsByMe.Count, maxProposedCount);
            }
        }

        /// <summary>
        /// Clears first, so a null list leaves recommendations empty.
        /// </summary>
        void setRecommendFriends(List<Protocol.FriendAccountInfo> list)
        {
            recommendList.Clear();

            if (null == list)
            {
                return;
            }

            // Forward shuffle of the caller's list in place: each position i swaps with a random
            // index r from i up to Count - 1, since the int Range upper bound is exclusive. For a
            // 3-item list, i = 0 draws r from 0 to 2.
            for (int i = 0; i < list.Count; i++)
            {
                var tmp = list[i];
                int r = UnityEngine.Random.Range(i, list.Count);
                list[i] = list[r];
                list[r] = tmp;
            }

            for (int i = 0; i < list.Count; i++)
            {
                var info = list[i];
                // Null entries are skipped, and a duplicate accountId keeps the later entry.
                if (null == info)
                {
                    continue;
                }
                recommendList[info.accountId] = info;
            }
        }

        /// <summary>
        /// A null result reloads the friend list instead. Otherwise it stamps the server's send
        /// time on every friend id the server reports and redraws the current grid.
        /// </summary>
        void setResultSendFatigueToAll(Protocol.FriendSendCashPointAll result)
        {
            if (null == result)
            {
                reqRefreshFriendList();
                return;
            }

            var account = Singleton<Account>.instance;

            var set = new HashSet<ulong>();
            foreach (var id in result.sendedFriend)
            {
                set.Add(id);
            }

            // Only the ids listed in sendedFriend get the new time; other friends keep their
            // previous sendTime.
            account.updateFriendsSendFatigueTime(result.sendTime, set);
            updatePageItems();

            var message = string.Format(L10n.getText("txt_msg_friends_fatigue_all_receive"), result.point, L10n.getText("txt_ui_cash_points"));
            // The quest count and the cash point push run only when the box reports Ok.
            MonoSingleton<CommonMessageBox>.instance.showOk(message, (clickedType) =>
            {
                if (MessageBoxAction.Ok == clickedType)
                {
                    account.questMgr.addCount(QuestTargetType.SendFriendGiftCount, (uint)result.point);
                    MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.CashPoint, (uint)result.point);
                }
            });
        }

        //------------- REQUESTS ---------------------------

        void reqFriendList_Init()
        {
            // First link of the initial chain: friend list, then sent requests (forced), then
            // received requests (not forced), then recommendations, whose callback makes the
            // single redraw.
            Singleton<Account>.instance.reqFriendList(reqFriendRequestListByMe_Init);   // 전체 친구 리스트
        }

        void reqFriendRequestListByMe_Init()
        {
            // The boolean is the same force flag that reqFriendRequestListByMe passes on.
            Singleton<Account>.instance.reqFriendRequestListByMe(reqFriendRequestedList_Init, true);    // 내가 요청을 보낸 리스트
        }

        void reqFriendRequestedList_Init()
        {
            Singleton<Account>.instance.reqFriendRequestedList(reqRecommendFriends, false);
        }

        /// <summary>
        /// The following wrappers each reload one Account list and then call updateContents.
        /// </summary>
        void reqFriendList()
        {
            Singleton<Account>.instance.reqFriendList(updateContents);
        }

        void reqFriendRequestListByMe(bool force)
        {
            Singleton<Account>.instance.reqFriendRequestListByMe(updateContents, force);
        }

        void reqFriendRequestedList(bool force)
        {
            Singleton<Account>.instance.reqFriendRequestedList(updateContents, force);
        }

        void reqRefreshFriendList()
        {
            Singleton<Account>.instance.reqRefreshFriendList(updateContents);
        }

        // 친구 추천 리스트 요청
        void reqRecommendFriends()
        {
            // Last link of the initial chain. On success it replaces the recommendations and
            // redraws. On failure it reloads the friend list, which redraws through its own
            // callback, and passes the error on.
            MonoSingleton<SessionManager>.instance.getRecommandFriends(Singleton<Account>.instance.id,
                                                                     (requestResultCode, value, retryCallback) =>
                                                                     {
                if (SessionManager.isOK(requestResultCode))
                {
                    setRecommendFriends(value.list);
                    updateContents();
                }
                else
                {
                    reqRefreshFriendList();
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
                // Set on both paths, so a failed recommend request still switches later
                // GameFriends visits to the single-request path.
                recievedFromServer = true;
            });
        }

        // 피로도 전체 보내기
        public void gevSendAll()
        {
            // Does nothing without friends. A friend counts as already sent while less than 24
            // hours have passed since its sendTime.
            var me = Singleton<Account>.instance;

            if (0 >= me.friends.Count)
            {
                return;
            }

            var sendedCount = 0;
            var friends = me.friends;
            var expTime = new System.TimeSpan(24, 0, 0);

            foreach (var pair in friends)
            {
                var info = pair.Value;
                if (!DateTimeUtil.isPassedMoreTime(info.sendTime, expTime))
                {
                    sendedCount++;
                }
            }

            // For example, with 5 friends of which 2 were sent within 24 hours, sendedCount is 2,
            // so the confirmation box appears; with all 5 sent, only the notice appears.
            if (friends.Count == sendedCount)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(
                    string.Format(L10n.getText("txt_msg_friends_sended_all_fatigue"), L10n.getText("txt_ui_cash_points")));
            }
            else
            {
                MonoSingleton<CommonMessageBox>.instance.showYesNo(
                    string.Format(L10n.getText("txt_msg_friends_send_fatigue_all"), 1, L10n.getText("txt_ui_cash_points"))
                    , (clickedType) =>
                    {
                        if (MessageBoxAction.Yes == clickedType)
                        {
                            reqSendFatigueToAll();
                        }
                    }
                );
            }
        }

        /// <summary>
        /// On success the server result goes to setResultSendFatigueToAll; on failure the friend
        /// list is reloaded and the error is passed on.
        /// </summary>
        void reqSendFatigueToAll()
        {
            MonoSingleton<SessionManager>.instance.sendCashPointToAllFriends(Singleton<Account>.instance.id,
                                                                           (requestResultCode, value, retryCallback) =>
                                                                           {
                if (SessionManager.isOK(requestResultCode))
                {
                    setResultSendFatigueToAll(value);
                }
                else
                {
                    reqRefreshFriendList();
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// On success the info is read from the received list and added to the friends list, then
        /// the dialog redraws. On failure the friend list is reloaded.
        /// </summary>
        void reqAcceptProposal(ulong id)
        {
            var account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.acceptFriendRequest(account.id, id,
                                                                     (requestResultCode, value, retryCallback) =>
                                                                     {
                if (SessionManager.isOK(requestResultCode))
                {
                    var info = account.getRequestedFriend(id);
                    account.addFriend(info);
                    updateContents();
                }
                else
                {
                    reqRefreshFriendList();
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// On success the id is removed from both the received and the sent lists. On failure only
        /// the received list is force-reloaded.
        /// </summary>
        void reqRejectProposal(ulong id)
        {
            var account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.rejectFriendRequest(account.id, id,
                                                                     (requestResultCode, value, retryCallback) =>
                                                                     {
                if (SessionManager.isOK(requestResultCode))
                {
                    account.removeRequestedFriend(id);
                    account.removeFriendRequestByMe(id);
                    updateContents();
                }
                else
                {
                    reqFriendRequestedList(true);
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Mirrors reqRejectProposal, but on failure it force-reloads the sent list.
        /// </summary>
        void reqWithdrawRequest(ulong id)
        {
            var account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.requestFriendCancel(account.id, id,
                                                                     (requestResultCode, value, retryCallback) =>
                                                                     {
                if (SessionManager.isOK(requestResultCode))
                {
                    account.removeFriendRequestByMe(id);
                    account.removeRequestedFriend(id);
                    updateContents();
                }
                else
                {
                    reqFriendRequestListByMe(true);
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Unlike reqRecommendFriends, this redraws only the recommend grid, leaves the friend list
        /// alone on failure and does not change recievedFromServer.
        /// </summary>
        void reqRefreshRecommendList()
        {
            MonoSingleton<SessionManager>.instance.getRecommandFriends(Singleton<Account>.instance.id,
                                                                     (requestResultCode, value, retryCallback) =>
                                                                     {
                if (SessionManager.isOK(requestResultCode))
                {
                    setRecommendFriends(value.list);
                    updateRecommendFriends();
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// On success the sent-request list gains the recommended entry, which is then removed from
        /// recommendList.
        /// </summary>
        void reqProposeFriend(ulong id)
        {
            var account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.requestFriend(account.id, id,
                                                               (requestResultCode, value, retryCallback) =>
                                                               {
                if (SessionManager.isOK(requestResultCode))
                {
                    // The lookup must come before removeRecommendedFriend. For an id that is not
                    // in recommendList, null is passed on.
                    var info = getRecommendedFriend(id);
                    account.addFriendRequestListByMe(info);
                    removeRecommendedFriend(id);
                    updateContents();
                    updateRecommendFriends();
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Opens the profile on success. On failure it reloads the friend list and only logs the
        /// error; retryCallback is not used.
        /// </summary>
        void reqFriendDetail(ulong id)
        {
            MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(id,
                                                                            (requestResultCode, userInfo, retryCallback) =>
                                                                            {
                if (SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<DialogMenuManager>.instance.openUserInfo(userInfo);
                }
                else
                {
                    reqRefreshFriendList();
                    MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
                }
            });
        }

        /// <summary>
        /// The id is copied into friendId for the callback closure. On success that one friend gets
        /// the server's send time, the grid redraws, and the quest count and cash points are
        /// applied at once without a message box.
        /// </summary>
        void reqSendFatigueToSingle(ulong id, System.Action<System.DateTime> callback)
        {
            var friendId = id;
            MonoSingleton<SessionManager>.instance.sendCashPointToFriend(Singleton<Account>.instance.id, friendId,
                                                                       (requestResultCode, value, retryCallback) =>
                                                                       {
                if (SessionManager.isOK(requestResultCode))
                {
                    var account = Singleton<Account>.instance;
                    account.updateFriendsSendFatigueTime(value.sendTime, new HashSet<ulong>() { friendId });
                    updateContents();

                    // send receipt count add
                    account.questMgr.addCount(QuestTargetType.SendFriendGiftCount, (uint)value.point);
                    MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.CashPoint, (uint)value.point);

                    // The row that started the send can pass a callback to receive the new send
                    // time; null is allowed.
                    if (null != callback)
                    {
                        callback(value.sendTime);
                    }
                }
                else
                {
                    reqRefreshFriendList();
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        // 같이 플레이 요청 // 구현 연기
        void reqFriendlyMatch(ulong id)
        {
            MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("{0}", L10n.getText("txt_msg_will_add_function")));
        }

        /// <summary>
        /// On success the friend is removed from Account and the dialog redraws. On failure the
        /// friend list is reloaded and the error is passed on.
        /// </summary>
        void reqDeleteFriend(ulong id)
        {
            var avatarId = id;

            MonoSingleton<SessionManager>.instance.deleteFriend(Singleton<Account>.instance.id, avatarId,
                                                              (requestResultCode, value, retryCallback) =>
                                                              {
                if (SessionManager.isOK(requestResultCode))
                {
                    Singleton<Account>.instance.removeFriend(avatarId);
                    updateContents();
                }
                else
                {
                    reqRefreshFriendList();
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        //------------- GUI EVENT --------------------------

        public void gevTabGameFriends()
        {
            // Tab button handlers; clicking the tab that is already open does nothing because of
            // the guard in changeTab.
            changeTab(FriendsTabType.GameFriends);
        }

        public void gevTabMessengerFriends()
        {
            changeTab(FriendsTabType.MessengerFriends);
            // The enum formats as its name, so the box shows "[ MessengerFriends ]" followed by
            // the localized text.
            MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("[ {0} ] {1}", pageType, L10n.getText("txt_msg_will_add_function")));
        }

        public void gevTabAcceepFriends()
        {
            changeTab(FriendsTabType.AcceeptFriends);
        }

        /// <summary>
        /// Sub-tab handlers; each loads the chosen list even if the request page is not the current
        /// tab.
        /// </summary>
        public void gevSubTabOtherReuqests()
        {
            changeSubTab(FriendsSubTabType.OtherReuqests);
        }

        public void gevSubTabMyRequests()
        {
            changeSubTab(FriendsSubTabType.MyRequests);
        }

        // 친구 검색
        public void gevSearchFriends()
        {
            // Shows the popup and then calls its OnEnable directly.
            guiLinker.searchPopup.SetActive(true);

            var script = guiLinker.searchPopup.GetComponent<DialogFriendsSearch>();
            if (null != script)
            {
                script.OnEnable();
            }
        }

        /// <summary>
        /// Refresh reloads only the recommendations; the friend and request lists are not
        /// refetched.
        /// </summary>
        public void gevRefresh()
        {
            reqRefreshRecommendList();
        }
    }
}
