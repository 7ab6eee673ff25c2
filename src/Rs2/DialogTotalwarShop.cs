/*
 * Runs a shop dialog whose rows come from a static template table and whose per-row bought counts
 * come from the account's shop buy list. Opening goes through openTotalwarPopup, which resets the
 * refresh count and labels, rebuilds the grid rows in slot order, and restarts a one-second
 * countdown to the next server-day midnight. When that countdown ends, or after a purchase
 * succeeds, buy infos are re-requested and their callback reopens the dialog through the same
 * entry point. Purchases and paid refreshes each pass through a confirmation box, then a session
 * request whose callback updates the account and the labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Protocol = Rs2.Protocol;

namespace Rs2
{
    public class DialogTotalwarShop : MonoBehaviour
    {
        [SerializeField]
        private GridController gridCtrlr;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private TotalwarGUI guiLinker;

        public GUIHelpPage	guiHelpPage;

        /// <summary>
        /// Copied from the template table on the first open only and reused afterwards;
        /// updateContents sorts it in place on every rebuild.
        /// </summary>
        List<TotalwarShopTemplate> _totalwarTemplate;
        /// <summary>
        /// Row components now in the grid, in the same order as _totalwarTemplate; cleared and
        /// refilled by updateContents.
        /// </summary>
        List<TotalwarShopItem> _totalwarShopItem;

        HelpPage 	helpPage;
        /// <summary>
        /// Midnight after the current server date; the countdown stops once server time passes it.
        /// </summary>
        System.DateTime _shopRefreshTime;
        /// <summary>
        /// Refreshes used today; set from the account and reset to 0 when the account's last
        /// refresh time falls on another day.
        /// </summary>
        int _refreshcount = 0;

        /// <summary>
        /// Handle of the running countdown so it can be stopped before a restart or on close.
        /// </summary>
        Coroutine _updateCorutine = null;

        /// <summary>
        /// Optional callback from setUpdateLobby, invoked on close.
        /// </summary>
        System.Action _updateLobbyAdventureCoin = null;

        public void	openTotalwarPopup()
        {
            // Must run before shopItemUpdate, because updateContents uses the lists created here.
            initialization();

            shopItemUpdate();
        }

        void initialization()
        {
            Account account = Account.instance;

            {
                System.DateTime localtime = TimeManager.serverTime;

                // Dropping the time of day and adding one day gives the next midnight, e.g. 14:30
                // on the 5th gives 00:00 on the 6th.
                System.DateTime date = new System.DateTime(localtime.Year, localtime.Month, localtime.Day);
                _shopRefreshTime = date.AddDays(1);

                _refreshcount = account.totalwarShopRefreshCount;

                guiLinker.coin.text = account.adventureCoin.toIntString();

                // A nonzero day difference means the stored count belongs to an earlier day, so it
                // is not counted against today's limit.
                if (TimeManager.dateDiffWithServerTime(account.totalwarShopRefreshTime) != 0)
                {
                    _refreshcount = 0;
                }

                int maxrefresh = (int)PropertyTable.getUint32("count.max.totalwar.store.refresh");
                // Shows refreshes left, e.g. a maximum of 5 with 2 used shows 3.
                guiLinker.refreshButton.text = string.Format(L10n.getText("txt_ui_totalwar_shop_refresh"), (maxrefresh - _refreshcount));

                if (_totalwarTemplate == null)
                {
                    _totalwarTemplate = new List<TotalwarShopTemplate>();

                    foreach (var item in BaseDataTable<TotalwarShopTable, TotalwarShopTemplate, DataCode.Value>.instance.templates)
                    {
                        _totalwarTemplate.Add(item);
                    }
                }

                if (_totalwarShopItem == null)
                {
                    _totalwarShopItem = new List<TotalwarShopItem>();
                }
            }
        }

        void updateContents()
        {
            // Rows are rebuilt from scratch on each call, so the grid and the row list are emptied
            // together.
            gridCtrlr.removeAllItem();

            _totalwarShopItem.Clear();

            {
                // Orders rows by shopItemSlot; List.Sort is not stable, so templates with equal
                // slots may appear in either order.
                _totalwarTemplate.Sort(sortByOrderNum);
            }

            Dictionary<DataCode.Value, Protocol.ShopBuyItemInfo> shopBuyList = Account.instance.shopbuyItemList;

            for (int i = 0; i < _totalwarTemplate.Count; ++i)
            {
                GameObject gobj = gridCtrlr.addItem(false);
                TotalwarShopItem item = gobj.GetComponent<TotalwarShopItem>();

                int buyCount = 0;
                if (shopBuyList.ContainsKey(_totalwarTemplate[i].totalwarShopCode))
                {
                    Protocol.ShopBuyItemInfo itemInfo = shopBuyList[_totalwarTemplate[i].totalwarShopCode];

                    // A recorded purchase counts only when its endTime is on the current server
                    // day; otherwise the row shows 0 bought.
                    if (TimeManager.dateDiffWithServerTime(itemInfo.endTime) == 0)
                    {
                        buyCount = itemInfo.buycount;
                    }
                }

                item.setItem(_totalwarTemplate[i], buyCount);
                // Each row reports its purchase click to selectedItem, passing its template and
                // bought count.
                item.eventpurchaseItem += selectedItem;
                _totalwarShopItem.Add(item);
            }

            gridCtrlr.reposition();
        }

        /// <summary>
        /// Ascending comparer on shopItemSlot, returning -1, 0 or 1.
        /// </summary>
        int sortByOrderNum(TotalwarShopTemplate lhv, TotalwarShopTemplate rhv)
        {
            if (lhv.shopItemSlot < rhv.shopItemSlot)
                return -1;
            else if (lhv.shopItemSlot > rhv.shopItemSlot)
                return 1;
            else
                return 0;
        }

        public void selectedItem(TotalwarShopTemplate shopItemTemp, int count)
        {
            if (shopItemTemp == null)
                return;

            // Stops when the sell limit is used up, e.g. a limit of 3 with 3 bought gives 0 and no
            // pay box opens.
            if (shopItemTemp.shopItemSellCount - count <= 0)
                return;

            uint price = shopItemTemp.shopItemPrice;
            DataCode.Value value = shopItemTemp.targetItemCode;

            // Only a PurchaseOk answer sends the buy request; any other answer ends without a
            // request.
            MonoSingleton<CommonPayBox>.instance.purchaseItem(
                shopItemTemp.targetItemCode
                , PaymentMethod.AdventureCoin
                , price
                , L10n.getDataCodeName(value)
                , L10n.getDataCodeDesc(value)
                , clickedType =>
                {
                    if (clickedType == PaymentMessageBoxAction.PurchaseOk)
                    {
                        reqBuyShopItem(shopItemTemp);
                    }
                }
                , null, true, (int)shopItemTemp.shopItemAmount, L10n.getText("txt_ui_totalwar_shop_info"));
        }

        /// <summary>
        /// Waits one second, then each second shows the time left as HH:MM:SS until server time
        /// passes _shopRefreshTime.
        /// </summary>
        IEnumerator updateRefreshTimer()
        {
            WaitForSeconds t = new WaitForSeconds(1f);
            System.TimeSpan timeSpan;

            yield return t;

            System.DateTime now;

            while (true)
            {
                now = TimeManager.serverTime;

                if (now > _shopRefreshTime)
                    break;

                timeSpan = _shopRefreshTime - now;
                guiLinker.timer.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                yield return t;
            }

            // After midnight the buy infos are fetched again and the dialog reopens, which
            // computes the next midnight and starts a new countdown.
            reqShopBuyInfos();
        }

        /// <summary>
        /// Linear search of the current rows by shop code; returns null when none matches.
        /// </summary>
        private TotalwarShopItem getShopItem(DataCode.Value code)
        {
            int i = 0;

            for (; i < _totalwarShopItem.Count; ++i)
            {
                if (_totalwarShopItem[i].shopCode == code)
                    return _totalwarShopItem[i];
            }

            return null;
        }

        /// <summary>
        /// Same search as getShopItem, matched on the target item code instead.
        /// </summary>
        private TotalwarShopItem getShopItemByTarget(DataCode.Value code)
        {
            int i = 0;

            for (; i < _totalwarShopItem.Count; ++i)
            {
                if (_totalwarShopItem[i].targetCode == code)
                    return _totalwarShopItem[i];
            }

            return null;
        }

        void shopItemUpdate()
        {
            // Stopping the previous countdown first keeps a single timer running.
            if (_updateCorutine != null)
            {
                StopCoroutine(_updateCorutine);
            }
            updateContents();

            _updateCorutine = StartCoroutine(updateRefreshTimer());
        }

        /// <summary>
        /// Returns false as soon as any template has purchases counted for today; entries from
        /// other days are skipped, so it returns true only when nothing was bought today.
        /// </summary>
        bool isRefreshshop()
        {
            Dictionary<DataCode.Value, Protocol.ShopBuyItemInfo> shopBuyList = Account.instance.shopbuyItemList;

            for (int i = 0; i < _totalwarTemplate.Count; ++i)
            {
                if(shopBuyList.ContainsKey(_totalwarTemplate[i].totalwarShopCode) == true)
                {
                    Protocol.ShopBuyItemInfo itemInfo = shopBuyList[_totalwarTemplate[i].totalwarShopCode];

                    if (TimeManager.dateDiffWithServerTime(itemInfo.endTime) != 0)
                    {
                        continue;
                    }

                    int buyCount = itemInfo.buycount;

                    if (buyCount > 0)
                    {
                        return false;
                    }                    
                }
            }

            return true;
        }

        void reqBuyShopItem(TotalwarShopTemplate shopItemTemp)
        {
            // On success the row is set to the server's buycount, buy infos are re-fetched so the
            // dialog reopens, and the coin label is lowered by the returned adventureCoin amount.
            MonoSingleton<SessionManager>.instance.buyTotalwarShopItem(Account.instance.id, shopItemTemp.totalwarShopCode, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    TotalwarShopItem itemCtrlr = getShopItem(shopItemTemp.totalwarShopCode);
                    // With no matching row, none of the success updates run.
                    if( itemCtrlr != null )
                    {
                        itemCtrlr.setItem(shopItemTemp, (int)value.buycount);

                        reqShopBuyInfos();

                        guiLinker.coin.text = Account.instance.decreaseAdventurCoin((uint)value.adventureCoin).ToString();
                    }
                }
                else
                {
                    // On failure the session's error handling receives the retry callback.
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }

            });
        }

        void reqRefreshShopItem(bool subcash, uint sumcost, uint sumsubcost)
        {
            PaymentMethod method = subcash ? PaymentMethod.SubCash : PaymentMethod.Cash;

            MonoSingleton<SessionManager>.instance.refreshTotalwarShop(Account.instance.id, method, (requestResultCode, value, retryCallback) =>
           {
               if (SessionManager.isOK(requestResultCode))
               {
                   Account acc = Account.instance;
                   // The server result becomes the new used count, and the refresh time is stamped
                   // now so initialization counts it for today.
                   short tempRefresh = (short)value.result;
                   acc.totalwarShopRefreshCount = tempRefresh;
                   _refreshcount = tempRefresh;
                   acc.totalwarShopRefreshTime = TimeManager.serverTimeUTC.ToLocalTime();

                   // Rebuilds only the rows after the buy infos arrive; the countdown keeps
                   // running.
                   acc.reqGetShopBuyInfos(updateContents);
                   
                   int maxRefreshCount = (int)PropertyTable.getUint32("count.max.totalwar.store.refresh");
                   guiLinker.refreshButton.text = string.Format(L10n.getText("txt_ui_totalwar_shop_refresh"), (maxRefreshCount - _refreshcount));

                   ConsumableItemType.Value type = subcash ? ConsumableItemType.Value.SubCash : ConsumableItemType.Value.Cash;
                   uint cost = subcash ? sumsubcost : sumcost;
                   // Reports the cost in the currency that was chosen, matching the price shown in
                   // the box.
                   MonoSingleton<ContentManager>.instance.pushGameConfigToUse(type, cost);
               }
               else
               {
                   MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
               }
           });
        }

        void reqShopBuyInfos()
        {
            // openTotalwarPopup is the callback, so each fetch fully reinitializes the dialog.
            Account.instance.reqGetShopBuyInfos(openTotalwarPopup);
        }

        public void	gevRefresh()
        {
            int maxrefresh = (int)PropertyTable.getUint32("count.max.totalwar.store.refresh");

            // At the daily limit the button does nothing and no message is shown.
            if (_refreshcount >= maxrefresh)
            {
                return;
            }

            // A paid refresh is offered only when isRefreshshop returns false, that is when
            // something was bought today; otherwise a message box is shown.
            if (false == isRefreshshop())
            {
                int subprice = (int)PropertyTable.getUint32("cost.totalwar.shop.refresh.subcash");
                int price = (int)PropertyTable.getUint32("cost.totalwar.shop.refresh.cash");

                int nowCount = maxrefresh - _refreshcount;

                // Cost doubles for each refresh already used today, e.g. a base of 10 with 2 used
                // gives 10 × 2² = 40.
                uint sumsubcost = (uint)(subprice * Mathf.Pow(2, _refreshcount));
                uint sumcost = (uint)(price * Mathf.Pow(2, _refreshcount));
                // If the cash cost comes out as 0, both costs fall back to their base prices.
                if(sumcost == 0)
                {
                    sumsubcost = (uint)subprice;
                    sumcost = (uint)price;
                }

                MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.SubCash, sumsubcost, PaymentMethod.Cash, sumcost
                    , L10n.getText("txt_ui_refresh")
                    , string.Format(L10n.getText("txt_msg_totalwar_shop_refreshitem"), nowCount, maxrefresh)
                    , action =>
                    {
                        if (action != PaymentMessageBoxAction.Exit)
                        {
                            // UsePaymentType1 selects the sub-cash payment and any other non-exit
                            // choice selects cash, which matches the order of the two methods
                            // passed above.
                            reqRefreshShopItem(action == PaymentMessageBoxAction.UsePaymentType1, sumcost, sumsubcost);
                        }
                    }, null, L10n.getText("txt_msg_totalwar_shop_refreshtime")
                    );
            }
            else
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_totalwar_shop_cant_refesh"));
            }
        }

        public void gevClose()
        {
            // Stops the countdown so it does not keep running or refetch while the dialog is
            // hidden.
            if(_updateCorutine != null)
            {
                StopCoroutine(_updateCorutine);
            }

            if (_updateLobbyAdventureCoin != null)
            {
                _updateLobbyAdventureCoin();
            }

            this.gameObject.SetActive(false);
        }

        public void gevHelpPage()
        {
            // The first call loads the prefab, adds it under addRoot and initializes it at page 0;
            // later calls reuse that instance, reset it to page 0 and show it.
            if (helpPage == null)
            {
                GameObject helpPagePrefab = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(guiHelpPage.prefabName);
                GameObject helpPageObject = NGUITools.AddChild(guiHelpPage.addRoot, helpPagePrefab);

                if (null != helpPageObject)
                {
                    helpPage = helpPageObject.GetComponent<HelpPage>();
                    helpPage.initialize(Protocol.TutorialCategory.totalWarShop, 0);
                }
                return;
            }

            helpPage.setStartPage(0);
            helpPage.gameObject.SetActive(true);
            return;
        }

        public void setUpdateLobby(System.Action updateLobby)
        {
            // Replaces any earlier callback; gevClose invokes it when the dialog closes.
            _updateLobbyAdventureCoin = updateLobby;
        }
    }
}
