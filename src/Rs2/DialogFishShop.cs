/*
 * Shows the fish-category shop as a grid of items and runs each purchase from click to result.
 * Activation builds the grid and wires each row's selection event to selectedItem, which opens
 * either an equipment-selection popup or a payment box whose confirmation passes pre-checks before
 * reqBuyItem. After the server reports success, the code deducts the spent amount locally with
 * decreasePaymentMethod, refreshes the fishing-net popup and shows the received item. Popup
 * objects are cached in fields that GUIObject.activate receives by reference, and the fishing-net
 * popup is created only on the first activation.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class DialogFishShop : DialogBase
    {
        /// <summary>
        /// Payment-method values from 101 to 499 inclusive count as fish in decreasePaymentMethod;
        /// for example 101 and 499 match while 500 does not.
        /// </summary>
        private const int FishPaymentMethodMin = 101;
        private const int FishPaymentMethodMax = 499;

        [SerializeField] private GridController gridCtrlr;
        [SerializeField] private UIScrollView scrollView;
        /// <summary>
        /// Prefab name passed to loadGuiPrefab for the fishing-net popup, which is instantiated
        /// under rootFishingNet.
        /// </summary>
        [SerializeField] private String nameFishingNet;
        [SerializeField] private GameObject rootFishingNet;
        /// <summary>
        /// Stays null if the prefab fails to load, and every net refresh then does nothing.
        /// </summary>
        private FishingNetPopup fishingNetPopup;

        /// <summary>
        /// Set before the popup load, so the load and addedToShop run at most once per dialog
        /// instance, even when loading failed.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Each object and component pair is handed to GUIObject.activate, which takes the object
        /// field by reference and returns the component used afterwards.
        /// </summary>
        private GameObject _itemboxGotchaObject;
        private DialogItemboxGotcha _dialogItemboxGotcha;
        private GameObject _summonSupporterObject;
        private DialogSummonSupporter _dialogSummonSupporter;
        private GameObject _equipSelectionPopupObject;
        private EquipSelectionPopup _equipSelectionPopup;

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            init(L10n.getText("txt_ui_fish_shop"), gameObject);
            uiUpdate();

            if (!initialized)
            {
                initialized = true;

                //어망 팝업
                if (null == fishingNetPopup)
                {
                    GameObject fishingNetPopupObject = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(nameFishingNet);
                    if (null != fishingNetPopupObject)
                    {
                        Transform parent = rootFishingNet.transform;

                        GameObject fishingNetObject = Unity.instantiate(fishingNetPopupObject, parent);
                        fishingNetPopup = fishingNetObject.GetComponent<FishingNetPopup>();
                    }
                }

                if (null != fishingNetPopup)
                {
                    fishingNetPopup.addedToShop();
                }
            }

            // Rebuilt on every activation, after the one-time popup setup so that
            // updateFishingNetContents can reach the popup.
            updateContents();

            // Repositioning and the scroll reset come after the rows are added, so the layout
            // covers the new list.
            gridCtrlr.reposition();
            scrollView.ResetPosition();
        }

        /// <summary>
        /// Handler for a row's selection event. Rereads the template from the shop table by
        /// shopItemCode and classifies it by its target item's consumable type to choose the
        /// purchase flow.
        /// </summary>
        public void selectedItem(ShopItemTemplate shopItemTemp)
        {
            ConsumableItemType.Value consumableItemType;
            DataCode.Value shopItemCode;
            PaymentMethod payMethod;
            uint itemCost;

            // A null selection does nothing.
            if (shopItemTemp == null)
                return;

            shopItemCode = shopItemTemp.shopItemCode;
            payMethod = shopItemTemp.paymentMethod;
            itemCost = shopItemTemp.itemCost;

            var template = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
            consumableItemType = ConsumableItemCode.getType(template.targetItemCode);

            // Selection coupons skip the payment box. With a full equipment inventory the user
            // only gets an offer to jump to the bag tab; otherwise the selection popup handles
            // payment and reports back through equipSelectCallBack.
            if (consumableItemType == ConsumableItemType.Value.EquipSelelctionCoupon)
            {
                if (Singleton<Account>.instance.isFullEquip())
                {
                    MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_inventory"), L10n.getText("txt_ui_shorcut_to_inventory"), String.Empty, (MessageBoxAction actionType) =>
                    {
                        if (actionType == MessageBoxAction.Yes)
                        {
                            MonoSingleton<DialogMenuManager>.instance.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType,
                                                        InfoTabType.BagTab);
                        }
                    });
                }
                else
                {
                    _equipSelectionPopup = GUIObject.activate<EquipSelectionPopup>(ref _equipSelectionPopupObject, "EquipSummon_Popup", transform);
                    // Uses the table template's payment method and cost, not those of the
                    // passed-in template.
                    _equipSelectionPopup.setSelectionInfo(template.shopItemCode, template.paymentMethod, template.itemCost, equipSelectCallBack);
                }
            }
            else
            {
                // All other items go through the shared payment box. Only PurchaseOk leads
                // anywhere; Exit returns, and any other result leaves the switch with nothing
                // done.
                MonoSingleton<CommonPayBox>.instance.purchaseItem(shopItemTemp.targetItemCode, payMethod, itemCost, L10n.getDataCodeName(shopItemCode), L10n.getDataCodeDesc(shopItemCode),
                (PaymentMessageBoxAction clickedType) =>
                {
                    switch (clickedType)
                    {
                        case PaymentMessageBoxAction.Exit:
                            return;

                        case PaymentMessageBoxAction.PurchaseOk:
                            var account = Singleton<Account>.instance;
                            // Item coupons are blocked when the equipment inventory is full, with
                            // the same bag-tab shortcut offered.
                            if (consumableItemType == ConsumableItemType.Value.ItemCoupon)
                            {
                                if (Singleton<Account>.instance.isFullEquip())
                                {
                                    MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_inventory"), L10n.getText("txt_ui_shorcut_to_inventory"), String.Empty, (MessageBoxAction actionType) =>
                                    {
                                        if (actionType == MessageBoxAction.Yes)
                                        {
                                            MonoSingleton<DialogMenuManager>.instance.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType,
                                                                        InfoTabType.BagTab);
                                        }
                                    });
                                    return;
                                }
                            }

                            if (consumableItemType == ConsumableItemType.Value.Shoes)
                            {
                                var consumableItemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(template.targetItemCode);
                                int currentAmount = account.inventory.getItemAmount(template.targetItemCode);
                                // Shoes are refused once the held amount reaches the item's stack
                                // limit; with max_stack_count 99, holding 99 blocks the purchase
                                // while holding 98 lets it through.
                                if (consumableItemTemplate.entry.max_stack_count <= currentAmount)
                                {
                                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_over_maxcandy"), null);
                                    return;
                                }
                            }

                            // Raid tickets and gold are checked against their holding cap for
                            // template.itemCount first, and the request is sent only from that
                            // check's callback.
                            if (consumableItemType == ConsumableItemType.Value.RaidTicket || consumableItemType == ConsumableItemType.Value.Gold)
                            {
                                ContentHelper.Item.checkMaxAmountProperty(consumableItemType, template.itemCount, () =>
                                {
                                    reqBuyItem(shopItemCode, payMethod, itemCost);
                                });
                                return;
                            }
                            reqBuyItem(shopItemCode, payMethod, itemCost);
                            return;
                    }
                }, null, true, 0, String.Empty);
            }
        }

        /// <summary>
        /// Clears the grid and re-adds one row per fish-category template in display order,
        /// subscribing selectedItem to each row's event, then refreshes the fishing-net popup.
        /// </summary>
        private void updateContents()
        {
            var shopItemTemplates = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getShopItemTemplateByCategory(ShopCategory.Fish);
            gridCtrlr.removeAllItem();
            shopItemTemplates.Sort(sortByOrderNum);
            for (int i = 0; i < shopItemTemplates.Count; ++i)
            {
                GameObject item = gridCtrlr.addItem(false);
                var fishShopItem = item.GetComponent<FishShopItem>();
                fishShopItem.setItem(shopItemTemplates[i]);
                fishShopItem.eventSelectFishShopItem += selectedItem;
            }
            updateFishingNetContents();
        }

        /// <summary>
        /// Orders ascending by displayOrder: comparing 2 with 5 returns -1, so 2 comes first; equal
        /// values return 0.
        /// </summary>
        private int sortByOrderNum(ShopItemTemplate lhv, ShopItemTemplate rhv)
        {
            if (lhv.displayOrder < rhv.displayOrder)
                return -1;
            else if (lhv.displayOrder > rhv.displayOrder)
                return 1;
            return 0;
        }

        /// <summary>
        /// Mirrors a completed payment in local state. Currencies go through pushGameConfigToUse
        /// and shards through Account; methods matching no case fall to default with no effect.
        /// </summary>
        private void decreasePaymentMethod(PaymentMethod paymentMethod, uint amount)
        {
            switch (paymentMethod)
            {
                case PaymentMethod.SubCash:
                    {
                        MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.SubCash, amount);
                        break;
                    }

                case PaymentMethod.Cash:
                    {
                        MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, amount);
                        break;
                    }

                case PaymentMethod.Gold:
                    {
                        MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, amount);
                        break;
                    }

                case PaymentMethod.ArmorShard:
                    {
                        Singleton<Account>.instance.decreaseArmorShard(amount);
                        break;
                    }

                case PaymentMethod.WeaponShard:
                    {
                        Singleton<Account>.instance.decreaseWeaponShard(amount);
                        break;
                    }

                case PaymentMethod.AccessoryShard:
                    {
                        Singleton<Account>.instance.decreaseAccessoryShard(amount);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // Checked separately after the switch, so a fish method is still deducted here; for
            // example, a value of 150 that matches no case skips the switch and then calls
            // decreaseFish.
            if ((int)paymentMethod >= FishPaymentMethodMin && (int)paymentMethod <= FishPaymentMethodMax)
            {
                Singleton<Account>.instance.decreaseFish(paymentMethod, amount);
            }
        }

        /// <summary>
        /// Opens or reuses the ItemBoxGotcha_N dialog under this transform, gives it this dialog's
        /// UI and fills it with the received item.
        /// </summary>
        private void showItemboxGotcha(Protocol.ItemInfo itemInfo)
        {
            _dialogItemboxGotcha = GUIObject.activate<DialogItemboxGotcha>(ref _itemboxGotchaObject, "ItemBoxGotcha_N", transform);
            _dialogItemboxGotcha.gameInfoUI = getDialogUI();
            _dialogItemboxGotcha.update(itemInfo, true);
        }

        /// <summary>
        /// Opens the SummonSupporter dialog for the received item's data code.
        /// </summary>
        private void showSummonSupporter(Protocol.ItemInfo itemInfo)
        {
            _dialogSummonSupporter = GUIObject.activate<DialogSummonSupporter>(ref _summonSupporterObject, "SummonSupporter", transform);
            _dialogSummonSupporter.update(itemInfo.itemDataCode, false, false, false);
        }

        /// <summary>
        /// Does nothing when the fishing-net popup was never created.
        /// </summary>
        private void updateFishingNetContents()
        {
            if (null != fishingNetPopup)
            {
                fishingNetPopup.updateContents();
            }
        }


        /// <summary>
        /// Completion handler for the equipment-selection popup. With a null item nothing is shown
        /// or deducted; otherwise the reveal opens, the cost is deducted locally and the net popup
        /// is refreshed.
        /// </summary>
        private void equipSelectCallBack(Protocol.ItemInfo itemInfo, PaymentMethod paymentMethod, uint itemCost)
        {
            if (itemInfo == null)
                return;
            showItemboxGotcha(itemInfo);
            decreasePaymentMethod(paymentMethod, itemCost);
            updateFishingNetContents();
        }

        /// <summary>
        /// Sends a coupon purchase for the account. On success it deducts the cost, shows the
        /// summon dialog for the returned item and refreshes the net popup; otherwise it passes the
        /// error and the retry callback to SessionManager.
        /// </summary>
        private void reqBuyCoupon(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost, bool roleTypeGatcha)
        {
            MonoSingleton<SessionManager>.instance.buyCoupon(Singleton<Account>.instance.id, shopItemCode, paymentMethod, itemCost,
            (RequestResultCode requestResultCode, Protocol.ShopItemResult value, Action retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    decreasePaymentMethod(paymentMethod, itemCost);
                    showSummonSupporter(value.item);
                    updateFishingNetContents();
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            });
        }

        /// <summary>
        /// Sends the purchase for the active avatar; the local deduction happens only after the
        /// server reports success.
        /// </summary>
        private void reqBuyItem(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
        {
            var account = Singleton<Account>.instance;
            MonoSingleton<SessionManager>.instance.buyItem(account.id, account.activeAvatar.id, shopItemCode, paymentMethod, itemCost,
            (RequestResultCode requestResultCode, Protocol.ShopItemResult value, Action retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    decreasePaymentMethod(paymentMethod, itemCost);
                    updateFishingNetContents();

                    // The returned item's code type chooses the result: equipment opens the reveal
                    // and adds one to the equipment-summon quest count, NPCs open the summon
                    // dialog, and anything else goes straight into the inventory.
                    CodeType.Value CTDC = DataCode.getCodeType(value.item.itemDataCode);
                    if (CTDC == CodeType.Value.Equipment)//장비
                    {
                        showItemboxGotcha(value.item);
                        account.questMgr.addCount(QuestTargetType.SummonEquipCount, 1u);
                    }
                    else if (CTDC == CodeType.Value.Npc)//서포터
                    {
                        showSummonSupporter(value.item);
                    }
                    else
                    {
                        account.addPurchasedItemToInventory(value.item, null); //인벤토리
                    }
                }
                else
                {
                    // Failures are left to requestErrorAction together with the retry callback.
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            });
        }

    }
}
