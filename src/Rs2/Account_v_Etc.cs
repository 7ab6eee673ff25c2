/*
 * Tracks the account's adventure coin against a ceiling from PropertyTable, decides whether the
 * daily sales popup should open and which shop item it shows, and applies finished in-app
 * purchases. shouldOpenSalesPopup rebuilds the salesPopups dictionary through setSalesPopupList,
 * then asks getSalesPopup for each slot. getSalesPopup keeps a per-day order for each slot in
 * Settings and, when a slot has no valid code, makes a weighted random pick. That pick needs
 * setSalesPopupDisplayWeight to write ranges onto the shared templates and into _totalWeight
 * before the random draw. addPurchasedItemsToInventory branches on the product's item code:
 * package group, cash or costume.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Rs2.Protocol;
using Newtonsoft.Json;

namespace Rs2
{
    public partial class Account
    {
        /// <summary>
        /// True while refreshes used stay below the maximum: with a maximum of 3, a used count of 2
        /// gives 1 &gt; 0 and returns true, and a used count of 3 returns false.
        /// </summary>
        public bool hasEnoughTotalWarRefreschCount()
        {
            return (PropertyTable.totalWarMaxRefreshCount - totalwarRefreshCount) > 0;
        }
        #region 모험단 코인
        /// <summary>
        /// The check is inclusive, so a balance that exactly equals n is enough.
        /// </summary>
        public bool hasEnoughAdventurCoin(uint n)
        {
            return (adventureCoin >= n);
        }

        /// <summary>
        /// The value is clamped to the ceiling: with a ceiling of 100, setting 150 stores 100.
        /// </summary>
        public void setAdventureCoin(uint n)
        {
            adventureCoin = n;

            if (adventureCoin > PropertyTable.countMaxAdventureCoin)
                adventureCoin = PropertyTable.countMaxAdventureCoin;
        }

        public void increaseAdventureCoin(uint n)
        {

            // Reaching or passing the ceiling stores the ceiling itself: 90 coins plus 20 with a
            // ceiling of 100 gives 100, not 110.
            if (adventureCoin + n >= PropertyTable.countMaxAdventureCoin)
            {
                adventureCoin = PropertyTable.countMaxAdventureCoin;
                return;
            }

            adventureCoin += n;
        }

        /// <summary>
        /// A short balance is floored to zero rather than refused, so callers must check
        /// hasEnoughAdventurCoin first if a shortfall matters: 5 coins minus 8 returns 0. The new
        /// balance is returned in both cases.
        /// </summary>
        public uint decreaseAdventurCoin(uint n)
        {
            if (hasEnoughAdventurCoin(n) == false)
            {
                adventureCoin = 0;
                return adventureCoin;
            }

            adventureCoin -= n;
            return adventureCoin;
        }
        #endregion 모험단 코인



        /// <summary>
        /// Returns false until the stageEnter_2 tutorial is played and the Settings flag is on.
        /// Otherwise it rebuilds salesPopups as a side effect on every call, then reports true at
        /// the first slot whose code is valid.
        /// </summary>
        public bool shouldOpenSalesPopup()
        {
            if(isPlayedTutorial(TutorialCategory.stageEnter_2))
            {
                if (Settings.getOpenSalesPopupFlag())
                {
                    setSalesPopupList();
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            int count = getSalesPopupsCount();
            if (count <= 0)                
                return false;

            // At most maxSalesPopup slots are checked, and fewer when fewer candidates exist: with
            // a maximum of 3 and 2 candidates, only slots 0 and 1 are checked.
            int maxCount = (int)PropertyTable.maxSalesPopup;

            if (count < maxCount)
                maxCount = count;

            for (int i = 0; i < maxCount; i++)
            {
                DataCode.Value dataCode = getSalesPopup(i);

                if (DataCode.isValid(dataCode))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Slot orders are keyed by the server date as a short date string. The first call on a new
        /// date resets the slot's stored order to Invalid, so yesterday's choice is not reused.
        /// </summary>
        public DataCode.Value getSalesPopup(int index)
        {
            DateTime now = TimeManager.serverTime;
            DateTime date = now.Date;
            string todayString = date.ToShortDateString();

            if (Settings.hasSalesPopupOrderToday(index, todayString) == false)
            {
                Settings.setSalesPopupOrderToday(index, todayString);
                Settings.setSalesPopupOrder(index, DataCode.Value.Invalid);
            }

            DataCode.Value retValue = Settings.getSalesPopupOrder(index);

            // An empty slot gets a fresh weighted draw from the current salesPopups.
            if (DataCode.isValid(retValue) == false)
            {
                retValue = getSalesPopupItemCode();
            }

            // A code already marked seen today makes the slot count as empty, so
            // shouldOpenSalesPopup moves on to the next slot.
            if (Settings.hasSeenSalesPopupToday(retValue, todayString))
            {
                return DataCode.Value.Invalid;
            }

            return retValue;
        }

        /// <summary>
        /// Does nothing when the code is absent.
        /// </summary>
        public void removeItemFromSalesPopup(DataCode.Value popupCode)
        {
            if(salesPopups.ContainsKey(popupCode))
            {
                salesPopups.Remove(popupCode);
            }
        }

        public int getSalesPopupsCount()
        {
            return salesPopups.Count;
        }


        /// <summary>
        /// Rebuilds salesPopups in three passes: it adds templates for Event shop items the account
        /// has, keeping the first template for each code; it drops items that are off sale or sold
        /// out; and it drops returner items for accounts outside the returner group.
        /// </summary>
        private void setSalesPopupList()
        {
            salesPopups.Clear();

            IEnumerator<SalesPopupTemplate> salesPopTemplatesEnumerator = BaseDataTable<SalesPopupTable, SalesPopupTemplate, DataCode.Value>.instance.templates.GetEnumerator();

            while(salesPopTemplatesEnumerator.MoveNext())
            {
                //ShopItemInfo item 체크
                if (hasItem(ShopCategory.Event, salesPopTemplatesEnumerator.Current.shopItemCode) == false)
                    continue;

                if (salesPopups.ContainsKey(salesPopTemplatesEnumerator.Current.shopItemCode) == false)
                {
                    salesPopups.Add(salesPopTemplatesEnumerator.Current.shopItemCode, salesPopTemplatesEnumerator.Current);
                }
            }

            List<ShopItemInfo> shopItemInfoList = shopItemList[ShopCategory.Event];
            int itemCount = shopItemInfoList.Count;

            for (int i = 0; i < itemCount; i++)
            {
                DataCode.Value itemCode = shopItemInfoList[i].shopItemDataCode;

                // Availability is judged against server UTC time.
                if (shopItemInfoList[i].isOnShop(TimeManager.serverTimeUTC) == false)
                {
                    if (salesPopups.ContainsKey(itemCode))
                    {
                        salesPopups.Remove(itemCode);
                    }
                }

                // Only items with a buy limit that have a recorded purchase count at or above that
                // limit get past these checks. With a limit of 3, a count of 3 goes on, while a
                // count of 2 skips the item.
                if (shopItemInfoList[i].buylimit <= 0)
                    continue;

                if (shopbuyItemList.ContainsKey(itemCode) == false)
                    continue;

                if (shopbuyItemList[itemCode].buycount < shopItemInfoList[i].buylimit)
                    continue;

                // A single-purchase item that is already bought is removed, and its Settings entry
                // is handed to checkSoldOutSalesPopupAndReset.
                if (shopItemInfoList[i].buylimit == 1)
                {
                    if (salesPopups.ContainsKey(itemCode))
                    {
                        salesPopups.Remove(itemCode);
                        Settings.checkSoldOutSalesPopupAndReset(itemCode);
                    }
                    continue;
                }

                // The earlier checks already ensure the key exists here, so the count is read from
                // the record. Removal happens only when limit minus count is exactly zero: with a
                // limit of 5, a count of 5 removes the entry.
                int curBuyCount = shopbuyItemList.ContainsKey(itemCode) ? Singleton<Account>.instance.shopbuyItemList[itemCode].buycount : 0;

                if (shopItemInfoList[i].buylimit - curBuyCount == 0)
                {
                    if (salesPopups.ContainsKey(itemCode))
                    {
                        salesPopups.Remove(itemCode);
                        Settings.checkSoldOutSalesPopupAndReset(itemCode);
                    }
                }
            }

            // Returner-display items stay only when attendanceGroup equals the returner group
            // code.
            if (PropertyTable.codeGroupReturner != attendanceGroup)
            {
                removeReturnerItemFromSalesPopup();
            }
        }

        /// <summary>
        /// Codes whose shop template has the Returner display type are gathered first and removed
        /// afterwards.
        /// </summary>
        private void removeReturnerItemFromSalesPopup()
        {
            Dictionary<DataCode.Value, SalesPopupTemplate>.Enumerator enumerator = salesPopups.GetEnumerator();

            SalesPopupTemplate temp;
            KeyValuePair<DataCode.Value, SalesPopupTemplate> salesPopTemplatesEnumerator;

            ShopItemTemplate shopItem;

            List<DataCode.Value> returnerCodes = new List<DataCode.Value>();

            while (enumerator.MoveNext())
            {
                salesPopTemplatesEnumerator = enumerator.Current;

                temp = salesPopTemplatesEnumerator.Value;

                shopItem = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(temp.shopItemCode);

                if(shopItem.displayInShop == ShopDisplayType.Returner)
                {
                    returnerCodes.Add(temp.shopItemCode);
                }
            }

            // Removal waits until the enumeration ends, since a Dictionary cannot change while its
            // enumerator is live.
            for (int i = 0; i < returnerCodes.Count; i++)
            {
                salesPopups.Remove(returnerCodes[i]);
            }
        }

        /// <summary>
        /// Lays the non-zero weights end to end so that one random number picks one template.
        /// Weights of 3, 0 and 5 give ranges 0–3 and 3–8, the zero-weight template is skipped, and
        /// _totalWeight ends at 8.
        /// </summary>
        private void setSalesPopupDisplayWeight()
        {
            Dictionary<DataCode.Value, SalesPopupTemplate>.Enumerator enumerator = salesPopups.GetEnumerator();

            SalesPopupTemplate temp;
            KeyValuePair<DataCode.Value, SalesPopupTemplate> salesPopTemplatesEnumerator;

            _totalWeight = 0;

            while(enumerator.MoveNext())
            {
                salesPopTemplatesEnumerator = enumerator.Current;

                temp = salesPopTemplatesEnumerator.Value;

                if(temp.displayWeight == 0)
                {
                    continue;
                }
                temp.minRange = _totalWeight;

                _totalWeight += temp.displayWeight;

                temp.maxRange = _totalWeight;
            }
        }

        private DataCode.Value getSalesPopupItemCode()
        {
            // The weights must be refreshed first, because the ranges and _totalWeight depend on
            // the current salesPopups contents.
            setSalesPopupDisplayWeight();

            // The integer overload of Range excludes its maximum, so with a total of 8, r falls in
            // 0 to 7.
            int r = UnityEngine.Random.Range(0, _totalWeight);

            Dictionary<DataCode.Value, SalesPopupTemplate>.Enumerator enumerator = salesPopups.GetEnumerator();

            SalesPopupTemplate temp;
            KeyValuePair<DataCode.Value, SalesPopupTemplate> salesPopTemplatesEnumerator;

            while (enumerator.MoveNext())
            {
                salesPopTemplatesEnumerator = enumerator.Current;

                temp = salesPopTemplatesEnumerator.Value;

                // The first template whose stored range matches r, judged by isInRange, wins.
                if (temp.isInRange(r))
                {
                    return temp.shopItemCode;
                }
            }

            // Invalid is returned when no template's range holds r, for example when every weight
            // is zero.
            return DataCode.Value.Invalid;
        }
        #region 상점.

        public void addPurchasedItemToInventory(ItemInfo item, Action action = null)
        {
            // The item goes into the inventory, then the success message is shown, and the action
            // runs after the box is confirmed.
            inventory.createItem(item, false);
            MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_shop_purchase_succeed"), (MessageBoxAction ret) =>
            {
                if(action != null)
                {
                    action();
                }
            });
        }

        /// <summary>
        /// Applies a completed store product identified by productId. An unknown productId does
        /// nothing.
        /// </summary>
        public void addPurchasedItemsToInventory(string productId)
        {
            IapTemplate pItem = BaseDataTable<IapTable, IapTemplate, string>.instance.getTemplate(productId);

            if (pItem == null)
                return;

            // Package purchases show a message, refresh the post and shop state, mark the item as
            // seen in the sales popup today, and may expand fatigue.
            if (DataCode.getCodeType(pItem.itemCode) == CodeType.Value.PackageGroup)
            {
                ShopItemTemplate shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getShopItemTemplateByTargetcode(pItem.itemCode);

                if (shopItemTemplate != null)
                {
                    // The adventure and level-up packages reload buy information before the open
                    // shop dialog refreshes its counts.
                    if (shopItemTemplate.shopItemCode == PropertyTable.adventurePackage || shopItemTemplate.shopItemCode == PropertyTable.levelupPackage)
                    {
                        Singleton<Account>.instance.reqGetShopBuyInfos(() =>
                        {
                            DialogShop dialog = MonoSingleton<DialogMenuManager>.instance.dialogShop;

                            if (dialog != null)
                            {
                                dialog.refreshBuyItemCountAfterPurchasePackage();
                            }
                        });

                        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_attainment_completion_package"), null);
                    }
                    else
                    {
                        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_post_buy_goods"), null);
                    }
                }

                // Everything after this line needs the dialog manager, so without one only the
                // message above is shown.
                if (MonoSingleton<DialogMenuManager>.hasInstance() == false)
                    return;

                DialogMenuManager dmm = MonoSingleton<DialogMenuManager>.instance;

                dmm.gameInfoUI.updatePost();

                // The season bundle check runs only when a SquareManager exists.
                if (MonoSingleton<SquareManager>.hasInstance())
                {
                    seasonBundleController.checkSeasonBundleUpdateTime(true, null);
                }

                ShopItemTemplate sitem = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getShopItemTemplateByProductID(productId);

                DataCode.Value targetItemCode = sitem.shopItemCode;
                DateTime now = TimeManager.serverTime;
                DateTime date = now.Date;

                // Marking the item seen today makes getSalesPopup return Invalid for it for the
                // rest of the date.
                Settings.setSeenSalesPopupToday(targetItemCode, date.ToShortDateString());

                reqShopBonusInfo(null);

                // The fatigue-expansion package takes its group from the low 24 bits of the target
                // code, so 0x05000012 gives group 0x12. Only the first package template in that
                // group adds its count, and then the fatigue update is requested.
                if ((int)sitem.shopItemCode == PropertyTable.expandMaxFatigueShopcode)
                {
                    List<PackageTemplate> packageTemplates = BaseDataTable<PackageTable, PackageTemplate, DataCode.Value>.instance.getAll();

                    int group = (int)sitem.targetItemCode & 0xFFFFFF;

                    int k = 0;
                    while (k < packageTemplates.Count)
                    {
                        if (packageTemplates[k].group != group)
                        {
                            k++;
                            continue;
                        }

                        Singleton<Account>.instance.addExpandFatigueCount(packageTemplates[k].packageItemCount);

                        MonoSingleton<GameManager>.instance.reqUpdateFatigue();

                        break;
                    }
                }

                // When the shop menu is open, refreshing it ends the work, and the later steps are
                // skipped.
                if (dmm.dialogShop != null && dmm.currnetMenu == SceneSubType.ShopMenu)
                {
                    dmm.dialogShop.refreshBuyItemCountAfterPurchasePackage();
                    return;
                }

                if (dmm.dialogSalesPopup != null && dmm.currnetMenu == SceneSubType.SalesPopupMenu)
                {
                    dmm.dialogSalesPopup.closeDialogMenu();
                }

                List<ShopItemInfo> eventItemList = Singleton<Account>.instance.shopItemList[ShopCategory.Event];
                int eventItemCount = eventItemList.Count;

                // One buy-info request is sent if any Event item has a buy limit, and the method
                // returns after the first match.
                for (int m = 0; m < eventItemCount; m++)
                {
                    if (eventItemList[m].buylimit <= 0)
                        continue;

                    Singleton<Account>.instance.reqGetShopBuyInfos(null);
                    return;
                }
            }
            // 충전 다운 체크.
            else if (pItem.itemCode == PropertyTable.cashCode)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_shop_purchase_succeed"), null);

                MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Cash, pItem.itemCount);

                reqShopBonusInfo(null);

                int i = 0;
                int itemCount;

                List<ShopItemInfo> shopInfoItemList = Singleton<Account>.instance.shopItemList[ShopCategory.Cash];
                itemCount = shopInfoItemList.Count;

                // The same single-request pattern applies to the Cash category, and the callback
                // updates whichever of the sales popup, shop or post menu is current.
                while (i < itemCount)
                {
                    if (shopInfoItemList[i].buylimit <= 0)
                    {
                        i++;
                        continue;
                    }

                    Singleton<Account>.instance.reqGetShopBuyInfos(() =>
                    {
                        DialogMenuManager menuManager = MonoSingleton<DialogMenuManager>.instance;
                        if (menuManager.currnetMenu == SceneSubType.SalesPopupMenu)
                        {
                            DialogSalesPopup salesPopupDial = menuManager.dialogSalesPopup;
                            if(salesPopupDial != null)
                            {
                                salesPopupDial.closeDialogMenu();
                            }
                        }
                        else if (menuManager.currnetMenu == SceneSubType.ShopMenu)
                        {
                            DialogShop dialog = menuManager.dialogShop;

                            if (dialog != null)
                            {
                                dialog.refreshBuyItemCountAfterPurchasePackage();
                            }
                        }
                        else if (menuManager.currnetMenu == SceneSubType.PostMenu)
                        {
                            menuManager.gameInfoUI.updatePost();
                        }
                    });
                    return;
                }
            }
            else if (DataCode.getCodeType(pItem.itemCode) == CodeType.Value.Costume)
            {
                ItemInfo item = new ItemInfo(pItem.itemCode, 1);
            
                Singleton<Account>.instance.addPurchasedItemToInventory(item, () =>
                {
                });
            }
        }
        #endregion 상점
    }
}
