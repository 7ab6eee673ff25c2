using System.Collections.Generic;
using UnityEngine;
using ServerResponse = Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// Raid equipment shop: the raid equipment lists of Account, one per category, priced in raid
    /// coins for the level the shop was opened with. A bought item opens the item box result
    /// popup after the server confirms.
    /// </summary>
    public class DialogRaidShop : DialogBase
    {
#pragma warning disable 649
        [SerializeField]
        private UIScrollView equipScrollview;
        [SerializeField]
        private GridController equipGridController;
        [SerializeField]
        private UILabel levelLabel;
#pragma warning restore 649

        private int _level = 1;
        private EquipType.Value _weaponType = EquipType.Value.Invalid;
        private EquipShopCategory _equipCategory = EquipShopCategory.Weapon;


        //pop-ups
        private GameObject _itemboxGotchaObject;
        private DialogItemboxGotcha _dialogItemboxGotcha;

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            init(L10n.getText("txt_ui_raid_shop"), gameObject);
            uiUpdate();
        }


        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();
            updateEquipList();
        }

        /// <summary>
        /// Shows the weapon list at the given level. Weapons of the given equip type are listed
        /// before the others.
        /// </summary>
        public void open(int level, EquipType.Value weaponType)
        {
            _level = level;
            _weaponType = weaponType;
            _equipCategory = EquipShopCategory.Weapon;

            levelLabel.text = "Lv" + _level;
            updateEquipList();
        }

        private void updateEquipList()
        {
            equipGridController.removeAllItem();

            List<ServerResponse.ShopItemInfo> shopList = getSortedShopItemList();
            for (int i = 0; i < shopList.Count; i++)
            {
                addEquipItem(shopList[i]);
            }

            // The grid is laid out once after all icons are added, and the scroll view then goes
            // back to the top.
            equipGridController.reposition();
            equipScrollview.ResetPosition();
        }

        private void addEquipItem(ServerResponse.ShopItemInfo shopItemInfo)
        {
            GameObject itemObject = equipGridController.addItem(false);
            EquipShopItemIcon equipShopItemIcon = itemObject.GetComponent<EquipShopItemIcon>();

            equipShopItemIcon.updateShopItem(shopItemInfo, _level, _equipCategory);
            equipShopItemIcon.eventPurchasePopup += purchaseItemPopup;
        }

        /// <summary>
        /// Sorts a copy of Account's list by display order; in the weapon category, weapons that
        /// don't match the shop's weapon type get an offset of 20 so they come after the matching
        /// ones.
        /// </summary>
        private List<ServerResponse.ShopItemInfo> getSortedShopItemList()
        {
            List<ServerResponse.ShopItemInfo> shopList = Singleton<Account>.instance.raidEquipmentList[_equipCategory];
            List<ServerResponse.ShopItemInfo> sortedList = new List<ServerResponse.ShopItemInfo>();

            for (int i = 0, iCount = shopList.Count; i < iCount; i++)
            {
                var shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopList[i].shopItemDataCode);
                shopList[i].display_order = (byte)shopItemTemplate.displayOrder;

                if (_equipCategory == EquipShopCategory.Weapon)
                {
                    var itemEquipType = ShopItemCode.getEquipType(shopList[i].shopItemDataCode);
                    shopList[i].displayOrderOffet = (byte)(itemEquipType == _weaponType ? 0 : 20);
                }
                else
                {
                    shopList[i].displayOrderOffet = 0;
                }

                sortedList.Add(shopList[i]);
            }

            sortedList.Sort(sortItems);

            return sortedList;
        }

        /// <summary>
        /// Ascending by display order plus offset; ties fall back to the shop item code.
        /// </summary>
        private int sortItems(ServerResponse.ShopItemInfo lhs, ServerResponse.ShopItemInfo rhs)
        {
            int lhsOrder = lhs.display_order + lhs.displayOrderOffet;
            int rhsOrder = rhs.display_order + rhs.displayOrderOffet;
            if (lhsOrder != rhsOrder)
            {
                return lhsOrder > rhsOrder ? 1 : -1;
            }

            return lhs.shopItemDataCode.CompareTo(rhs.shopItemDataCode);
        }

        private void purchaseItemPopup(DataCode.Value shopItemCode)
        {
            ShopItemTemplate shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
            // The item name is a format string whose placeholder is the shop's level.
            string dataCodeName = string.Format(L10n.getDataCodeName(shopItemCode), _level);
            string dataCodeDesc = L10n.getDataCodeDesc(shopItemCode);
            // The cost is fixed when the popup opens.
            uint cost = getRaidPrice();

            MonoSingleton<CommonPayBox>.instance.purchaseItem(shopItemTemplate.targetItemCode, shopItemTemplate.paymentMethod, cost, dataCodeName, dataCodeDesc,
                result => { if (result == PaymentMessageBoxAction.PurchaseOk) { purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, cost); } },
                null, true, 0, string.Empty);
        }

        /// <summary>
        /// Raid coin price of the current category from the price row of the shop's level; 0 when
        /// no row exists.
        /// </summary>
        private uint getRaidPrice()
        {
            EquipShopPriceTemplate template = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(_level);
            if (template != null)
            {
                switch (_equipCategory)
                {
                    case EquipShopCategory.Weapon:
                        return template.raidWeapon;
                    case EquipShopCategory.SubWeapon:
                        return template.raidSubweapon;
                    case EquipShopCategory.Defence:
                        return template.raidGear;
                    case EquipShopCategory.Accessory:
                        return template.raidAccessary;
                }
            }

            return 0u;
        }

        /// <summary>
        /// The local balance and the bag are checked before any request is sent.
        /// </summary>
        private void purchaseItem(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
        {
            Account account = Singleton<Account>.instance;
            if (!account.hasEnoughPayment(paymentMethod, itemCost))
            {
                account.notEnoughPaymentMessage(paymentMethod, null);
                return;
            }

            if (account.isFullEquip())
            {
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_inventory"),
                    L10n.getText("txt_ui_shorcut_to_inventory"),
                    string.Empty, (result) =>
                    {
                        if (result == MessageBoxAction.Yes)
                        {
                            MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
                        }
                    });
                return;
            }

            reqBuyEquipment(shopItemCode, paymentMethod, (ushort)_level, itemCost);
        }

        private void reqBuyEquipment(DataCode.Value shopItemCode, PaymentMethod paymentMethod, ushort level, uint itemCost)
        {
            MonoSingleton<SessionManager>.instance.buyEquipment(Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id, shopItemCode, paymentMethod, level, itemCost, (requestResultCode, value, retryCallback) =>
            {
                // The coins are taken off locally only after the server confirms.
                if (SessionManager.isOK(requestResultCode))
                {
                    Singleton<Account>.instance.decreaseRaidCoin(itemCost);
                    showItemboxGotcha(value.item);
                    return;
                }

                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            });
        }

        private void showItemboxGotcha(ServerResponse.ItemInfo itemInfo)
        {
            _dialogItemboxGotcha = GUIObject.activate<DialogItemboxGotcha>(ref _itemboxGotchaObject, "ItemBoxGotcha_N", transform);
            _dialogItemboxGotcha.gameInfoUI = getDialogUI();
            _dialogItemboxGotcha.update(itemInfo, true);
        }

        private void changeEquipCategory(EquipShopCategory category)
        {
            if (_equipCategory != category)
            {
                _equipCategory = category;
                updateEquipList();
            }
        }

        public void gevEquipCategoryWeapon()
        {
            changeEquipCategory(EquipShopCategory.Weapon);
        }

        public void gevEquipCategorySubWeapon()
        {
            changeEquipCategory(EquipShopCategory.SubWeapon);
        }

        public void gevEquipCategoryDefence()
        {
            changeEquipCategory(EquipShopCategory.Defence);
        }

        public void gevEquipCategoryAccessory()
        {
            changeEquipCategory(EquipShopCategory.Accessory);
        }
    }
}
