/*
 * Shows event shops: a list of season event groups that are open on server time and, once one is
 * picked, a popup with that group's items and the currencies they are paid with. Picking a list
 * entry calls selectShop, which stores the group in _currentShopCode. Both the payment strip and
 * the refresh after a purchase read that field, so they show a group's data only after one has
 * been chosen. A purchase checks the event window and the held payment amount, then asks for
 * confirmation in the pay box before it sends the server request. On success the local inventory
 * amount is set from the reply and the item list is rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    public class DialogEventShop : DialogBase
    {
        #region [Inspector Setting Params]
        [SerializeField]
        private GameObject  _shopList           = null;
        [SerializeField]
        private GridController _shopListGird    = null;
        [SerializeField]
        private UIScrollView _shopListScrollView = null;

        [SerializeField]
        private GameObject  _shopPopup          = null;
        [SerializeField]
        private GridController _shopItemGird    = null;
        [SerializeField]
        private UIScrollView _shopItemScrollView = null;

        [SerializeField]
        private GridController _paymentItemGird = null;
        [SerializeField]
        private UIScrollView _paymentItemScrollView = null;

        [SerializeField]
        private GUIEventShop _guilinker         = default(GUIEventShop);
        #endregion

        /// <summary>
        /// Entries built by the last updateShopList, in grid order; it is cleared together with the
        /// grid so banner loading only reaches current entries.
        /// </summary>
        private List<EventShopListItem> _eventShopListItems = new List<EventShopListItem>();

        private Coroutine _bannerTextureCorutine = null;

        /// <summary>
        /// Starts as NONE until selectShop sets a group, so a payment refresh before that asks the
        /// table for the payment list of NONE.
        /// </summary>
        private DataCode.Value _currentShopCode = DataCode.NONE;

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            init(L10n.getText("txt_ui_eventshop"), gameObject);

            uiUpdate();

            // The inventory reply rebuilds the payment strip for whichever group is current when
            // the reply arrives.
            Singleton<Account>.instance.reqInventoryInfo(updateShopPaymentItem);
        }

        public void openEventShop()
        {
            // Shows the list and hides the popup; gevShopClose also comes here to return from a
            // popup to a freshly rebuilt list.
            _shopList.SetActive(true);

            _shopPopup.SetActive(false);

            // 타입별로 상품을 갱신한다.
            updateShopList();
        }

        private void updateShopList()
        {
            List<Protocol.SeasonEventCommonInfo> shopInfos = Singleton<Account>.instance.seasonEventShopInfo;

            // Clearing the tracking list along with the grid keeps the two the same length for
            // LoadBannerTexture.
            _eventShopListItems.Clear();
            _shopListGird.removeAllItem();

            for (int i = 0; i < shopInfos.Count; ++i)
            {
                // Only events whose window contains the current server time get an entry, so ended
                // or future events are left out of the list.
                if (isEnableEvent(shopInfos[i]) == false)
                {
                    continue;
                }

                addShopList((DataCode.Value)shopInfos[i].eventGroup);
            }

            // Layout runs once after every entry is added, and the scroll view is then reset to
            // its start.
            _shopListGird.reposition();
            _shopListScrollView.ResetPosition();

            // 이미지 로드를 수행한다.
            LoadBannerTexture();
        }

        private void updateShopItemList(DataCode.Value groupCode)
        {
            // Stored before building so the payment refresh at the end of this method, and the
            // later parameterless refresh, both use this group.
            _currentShopCode = groupCode;

            _guilinker.shopName.text = L10n.getDataCodeDesc(groupCode);

            _shopItemGird.removeAllItem();

            List<EventShopTemplate> templates = BaseDataTable<EventShopTable, EventShopTemplate, DataCode.Value>.instance.getEventGroupTemplate(groupCode);

            // Sorts the table's returned list in place by ascending slot number before the grid
            // items are created in that order.
            templates.Sort(sortByOrderNum);

            for (int i = 0; i < templates.Count; ++i)
            {
                addShopItem(templates[i]);
            }

            _shopItemGird.reposition();
            _shopItemScrollView.ResetPosition();

            // 현금을 갱신한다.
            updateShopPaymentItem();
        }

        private void updateShopPaymentItem()
        {
            List<DataCode.Value> paymentCodes = BaseDataTable<EventShopTable, EventShopTemplate, DataCode.Value>.instance.getEventShopPaymentList(_currentShopCode);

            _paymentItemGird.removeAllItem();
            for (int i = 0; i < paymentCodes.Count; ++i)
            {
                addPaymentItem(paymentCodes[i]);
            }

            _paymentItemGird.reposition();
            _paymentItemScrollView.ResetPosition();
        }

        /// <summary>
        /// Used as the callback for reqGetShopBuyInfos after a purchase, so it re-renders whatever
        /// group is current.
        /// </summary>
        private void updateShopItemList()
        {
            updateShopItemList(_currentShopCode);
        }

        private void addShopList(DataCode.Value groupCode)
        {
            GameObject listItemObj = _shopListGird.addItem();
            EventShopListItem shopListItem = listItemObj.GetComponent<EventShopListItem>();

            shopListItem.setItem(groupCode);
            // Clicking an entry switches from the list to the popup for that group.
            shopListItem.Callback = selectShop;

            _eventShopListItems.Add(shopListItem);
        }

        private void addShopItem(EventShopTemplate template)
        {
            GameObject itemObj = _shopItemGird.addItem();
            EventShopItem shopItem = itemObj.GetComponent<EventShopItem>();

            shopItem.setItem(template);
            // Each item's buy action goes through buyItem with its own template.
            shopItem.setCallback(buyItem);
        }

        private void addPaymentItem(DataCode.Value paymentCode)
        {
            GameObject itemObj = _paymentItemGird.addItem();
            EventPaymentItem paymentItem = itemObj.GetComponent<EventPaymentItem>();

            paymentItem.setItem(paymentCode);
        }

        private void LoadBannerTexture()
        {
            // Each entry loads its own banner; this method only walks the entries built by the
            // last list update.
            for (int i = 0; i < _eventShopListItems.Count; ++i)
            {
                _eventShopListItems[i].LoadTexture();
            }
        }


        private System.Collections.IEnumerator updateBannerTexture()
        {
			// Loads one banner at a time: for each entry it uses the group's localized sub
			// description as the cache key, then yields a frame at a time until the callback has
			// stored a non-null texture before it moves to the next entry.
			for (int i = 0; i < _eventShopListItems.Count; ++i)
			{
				// 스트리밍 이미지 매니저가 가져갈 파일명을 설정한다.
				string cacheKey = L10n.getDataCodeSubDesc(_eventShopListItems[i].getGroupCode());
				Texture2D bannerTexture = null;

                MonoSingleton<StreamingImageManager>.instance.GetBannerImage(
                    cacheKey,
                    (texture) =>
                    {
                        bannerTexture = texture;

                        _eventShopListItems[i].setTexture(texture);
                    }
                );

                while (bannerTexture == null)
                {
                    yield return null;
                }
            }
        }
        #region [Sort Function]
        /// <summary>
        /// Ascending by slot number: slots 1 and 3 give -1, so slot 1 comes first. Equal slots give
        /// 0, and List.Sort does not keep their original relative order.
        /// </summary>
        private int sortByOrderNum(EventShopTemplate lhv, EventShopTemplate rhv)
        {
            if (lhv.slotNumber < rhv.slotNumber)
            {
                return -1;
            }
            else if (lhv.slotNumber > rhv.slotNumber)
            {
                return 1;
            }

            return 0;
        }
        #endregion // [Sort Function]

        /// <summary>
        /// Tests the first server info whose eventGroup matches; a group with no info at all counts
        /// as closed.
        /// </summary>
        private bool isEnableEvent(DataCode.Value groupCode)
        {
            List<Protocol.SeasonEventCommonInfo> shopInfos = Singleton<Account>.instance.seasonEventShopInfo;

            for (int i = 0; i < shopInfos.Count; ++i)
            {
                if (shopInfos[i].eventGroup != (int)groupCode)
                {
                    continue;
                }

                return isEnableEvent(shopInfos[i]);
            }

            return false;
        }

        private bool isEnableEvent(Protocol.SeasonEventCommonInfo eventInfo)
        {
            // Both ends are inclusive: with an end of 12:00, a server time of exactly 12:00 still
            // counts as open.
            if (TimeManager.serverTimeUTC >= eventInfo.startDateUTC &&
                TimeManager.serverTimeUTC <= eventInfo.endDateUTC)
            {
                return true;
            }

            return false;
        }

        private void selectShop(DataCode.Value shopGroupCode)
        {
            _shopList.SetActive(false);

            _shopPopup.SetActive(true);

            // 상품 정보를 갱신한다.
            updateShopItemList(shopGroupCode);
        }

        private void buyItem(EventShopTemplate template)
        {
            // 이벤트가 종료되었는지 확인한다.
            if (isEnableEvent(template.shopGroupCode) == false)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk
                (
                    L10n.getText("txt_ui_eventshop_disable"),
                    null
                );

                return;
            }

            // This is the amount of the payment item the player holds. Holding 40 against an item
            // cost of 50 shows the not-enough message with the payment item's name.
            int cost = Singleton<Account>.instance.inventory.getItemAmount(template.paymentCode);

            if (cost < template.itemCost)
            {
                // 재화가 부족합니다.
                MonoSingleton<CommonMessageBox>.instance.showOk
                (
                    string.Format(L10n.getText("txt_ui_eventshop_notenough"), L10n.getDataCodeName(template.paymentCode)),
                    null
                );

                return;
            }

            // The pay box shows the item's name, description and amount. Only PurchaseOk sends the
            // server request; any other choice does nothing.
            MonoSingleton<CommonPayBox>.instance.purchaseItem
            (
                template.itemTargetCode,
                template.paymentCode,
                template.itemCost,
                L10n.getDataCodeName(template.itemTargetCode),
                L10n.getDataCodeDesc(template.itemTargetCode),
                (clickedType) =>
                {
                    if (PaymentMessageBoxAction.PurchaseOk == clickedType)
                    {
                        reqBuyShopItem(template);
                    }
                },
                null,
                true,
                template.itemAmount,
                L10n.getText("txt_ui_totalwar_shop_info")
            );
        }

        private void reqBuyShopItem(EventShopTemplate template)
        {
            MonoSingleton<SessionManager>.instance.buySeasonEventShopItem(
                Singleton<Account>.instance.id, 
                (int)template.shopGroupCode, 
                (int)template.shopItemCode, 
                delegate(RequestResultCode requestResultCode, Protocol.SeasonEventShopBuyResult value, System.Action retryCallback)
                {
                    // On success the player gets a message, and then the local payment amount, the
                    // post box and the shop's buy info are all refreshed.
                    if (SessionManager.isOK(requestResultCode))
                    {
                        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_post_buy_goods"), null);

                        // The reply carries the remaining payment count, which replaces the local
                        // amount. If the item is not in the inventory, nothing is changed.
                        InventoryItem paymentItem = Singleton<Account>.instance.inventory.getItem((DataCode.Value)value.paymentCode);
                       
                        if(paymentItem != null)
                        {
                            paymentItem.setAmount(value.remainCount);
                        }

                        //결제 완료 시 우편함 갱신
                        MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updatePost();

                        // 상품 정보를 갱신한다.
                        Singleton<Account>.instance.reqGetShopBuyInfos(updateShopItemList);
                    }
                    else
                    {
                        // Failures go to the session manager together with the retry callback, and
                        // the shop state stays as it was.
                        MonoSingleton<SessionManager>.instance.requestErrorAction
                        (
                            requestResultCode,
                            retryCallback
                        );
                    }
                }
            );
        }

        /// <summary>
        /// Goes back to the list and rebuilds it, so events that ended while the popup was open
        /// drop out.
        /// </summary>
        public void gevShopClose()
        {
            openEventShop();
        }

        public void gevEventDungeonShortCut()
        {
        }

        /// <summary>
        /// Holds the label that shows the chosen group's localized description.
        /// </summary>
        [System.Serializable]
        public struct GUIEventShop
        {
            public UILabel shopName;
        }
    }
}
