/*
 * Drives a summon shop dialog with four tabs: normal and legendary equipment, supporter cards and
 * pets. It switches between them through open(), which tears down the previous tab's spawned icons
 * and rebuilds the current one from the account's cached shop lists. Every buy goes the same way:
 * an icon's purchase event opens a pay box, then purchaseItem checks the balance, purchaseDecided
 * picks the server request by shop category, and the success callback deducts currency locally,
 * shows a result popup and often reopens the tab. Equipment prices and names follow a level made
 * from a step value, kept in step with a slider and up/down buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ServerResponse = Rs2.Protocol;

namespace Rs2
{
    public class DialogSummonShop : DialogBase
    {
#pragma warning disable 649
        /// <summary>
        /// Scroll view and grid that hold the equipment icons; updateSummonEquip empties the grid,
        /// refills it and repositions both on each rebuild.
        /// </summary>
        [SerializeField]
        private UIScrollView equipScrollview;
        [SerializeField]
        private GridController equipGridController;

        /// <summary>
        /// The slider's value is the fraction _equipmentStep / _maxEquipmentLevelInCatalog, so 0
        /// maps to step 0 and 1 to the top step.
        /// </summary>
        [SerializeField]
        private ItemTooltipLevelSlider levelSlider;
        [SerializeField]
        private UILabel levelLabel;

        /// <summary>
        /// Per-tab UI holders, each with a fixed set of slots or labels; supporter and pet entries
        /// go into these slots and not into a grid.
        /// </summary>
        [SerializeField]
        private GUISupporterShop guiSupporterShop;
        [SerializeField]
        private GUISummonShop guiSummonShop;
        [SerializeField]
        private GUISummonPet guiSummonPet;
#pragma warning restore 649

        /// <summary>
        /// Prefab placed into each supporter slot; the clone must carry a ShopItemIcon component.
        /// </summary>
        public GameObject supporterPrefab;
        /// <summary>
        /// Root objects of the three panels; open() makes exactly one of them active for the
        /// selected tab.
        /// </summary>
        public GameObject supporterShopObject;
        public GameObject equipShopObject;
        public GameObject petSummonObject;
        /// <summary>
        /// Prefab placed into each pet slot; the clone must carry a ShopPetItem component.
        /// </summary>
        public GameObject petItemPrefab;

        /// <summary>
        /// Holds at least four entries, indexed by tab position; Awake moves entries 2 and 3 and
        /// hides entry 1 when pets are off.
        /// </summary>
        [SerializeField]
        private GameObject[] tabButtons;

        [SerializeField]
        private GameObject reflectingShardObjects;

        private int _equipmentStep = 0; // 장비 레벨은 5 단위 계산
        /// <summary>
        /// Set by the level buttons just before they write the slider value, so the next
        /// gevSetLevel call keeps the step the button chose and only clears the flag.
        /// </summary>
        private bool _setLevelByBtn = false;

        /// <summary>
        /// Handle of the running updateTimeLimitedItems coroutine, started only on the supporter
        /// tab and stopped at the start of each open().
        /// </summary>
        private Coroutine _updateTimeItems;

        //pop-ups
        private GameObject _itemboxGotchaObject;
        private DialogItemboxGotcha _dialogItemboxGotcha;
        private GameObject _summonSupporterObject;
        private DialogSummonSupporter _dialogSummonSupporter;
        private GameObject _summonSupporterX10Object;
        private DialogSummonSupporterX10 _dialogSummonSupporterX10;
        private GameObject _summonPetObject;
        private SummonPet _summonPetPopup;

        /// <summary>
        /// Scratch list reused on every timer tick, so removing expired icons needs no new list
        /// each half second.
        /// </summary>
        private List<int> _timeLimitedItemIndicesToRemove = new List<int>();

        /// <summary>
        /// Entries for the tab now shown; getShopList hands back the account's own list, so this
        /// can point at shared data and not at a copy.
        /// </summary>
        private List<ServerResponse.ShopItemInfo> _shopList = new List<ServerResponse.ShopItemInfo>();
        /// <summary>
        /// Supporter and pet objects spawned into slots; open() destroys each one before the next
        /// rebuild.
        /// </summary>
        private List<GameObject> _curShopObjectList = new List<GameObject>();
        private SummonShopType _summonShopType;
        private EquipShopCategory _equipCategory;

        /// <summary>
        /// Equipment icons made on the last rebuild, so a level change can update them in place
        /// without rebuilding the grid.
        /// </summary>
        private List<EquipShopItemIcon> _equipmentItems = new List<EquipShopItemIcon>();
        /// <summary>
        /// Icons that still need timer updates (cooldown, sale window or discount);
        /// updateTimeLimitedItems drops an icon once its update call returns true.
        /// </summary>
        private List<ShopItemIcon> _timelimitedItems = new List<ShopItemIcon>();
        /// <summary>
        /// Icons whose template has a cooldown; checkItemisFree searches only this list, so an item
        /// that is not in it never counts as free.
        /// </summary>
        private List<ShopItemIcon> _freeItems = new List<ShopItemIcon>();
        /// <summary>
        /// Highest step the level controls allow, found by integer division; a maxAvatarLevel of
        /// 100, for example, gives 20 steps, the top one being level 100.
        /// </summary>
        private int _maxEquipmentLevelInCatalog;

        private string summonShopBannerURL;
        private string summonPetBannerURL;

        private void Awake()
        {
            // Integer division drops any remainder, so for a cap that is not a multiple of 5 (say
            // 98) the top step is 19 and its level is 95.
            _maxEquipmentLevelInCatalog = PropertyTable.maxAvatarLevel / 5;

            // With pet content turned off, the tabs after index 1 each move one slot to the left
            // and tab 1 is hidden. The gap left by tab 1 closes and no empty slot remains
            // at the end.
            if (!PropertyTable.enablePetContent)
            {
                // Moved from the last tab backward, so each position is read before it is
                // overwritten: tab 3 takes tab 2's old spot before tab 2 takes tab 1's.
                tabButtons[3].transform.localPosition = tabButtons[2].transform.localPosition;
                tabButtons[2].transform.localPosition = tabButtons[1].transform.localPosition;
                tabButtons[1].SetActive(false);
            }
        }

        /// <summary>
        /// Runs each time the menu comes up: sets the title, starts the equipment step from the
        /// active avatar's level and builds the banner paths before loading them.
        /// </summary>
        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            init(L10n.getText("txt_ui_summon"), gameObject);
            uiUpdate();

            // Integer division puts the avatar's level on a step; level 23 gives step 4, which
            // shows as Lv20, and levels 0 to 4 give step 0, which shows as Lv1.
            setEquipmentLevel(Singleton<Account>.instance.activeAvatar.currentLevel / 5);

            // Slider value is set after setEquipmentLevel has stored the step; with step 4 and 20
            // steps in all it becomes 0.2.
            levelSlider.levelSlider.value = (float)_equipmentStep / (float)_maxEquipmentLevelInCatalog;

            // Paths are relative to a Resources folder; setBannerTexture reads them, so they must
            // be built before it runs.
            summonShopBannerURL = "BannerImgs/" + PropertyTable.getValue("summonshop.bannerurl");
            summonPetBannerURL = "BannerImgs/" + PropertyTable.getValue("summonshop.bannerurl.pet");

            setBannerTexture();
        }

        public override void onDeactivateDialogMenu()
        {
            base.onDeactivateDialogMenu();
            // Dropping the equipment icons means a later level change does not reach icons from a
            // closed session.
            _equipmentItems.Clear();
        }

        /// <summary>
        /// Passing the stored type rebuilds the tab the player left; the same result as
        /// open(SummonShopType.Remain).
        /// </summary>
        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();
            open(_summonShopType);
        }

        /// <summary>
        /// Rebuilds one tab. Remain keeps the current type, which is how purchase callbacks and
        /// equipment category changes refresh the tab without changing it. Spawned objects and
        /// timer lists are cleared first, so each rebuild starts from nothing.
        /// </summary>
        public void open(SummonShopType type)
        {
            // Stopping the old coroutine before the lists are cleared keeps it from ticking over
            // icons that are about to be destroyed.
            if (_updateTimeItems != null)
            {
                StopCoroutine(_updateTimeItems);
            }

            for (int i = 0; i < _curShopObjectList.Count; i++)
            {
                Destroy(_curShopObjectList[i]);
            }

            _freeItems.Clear();
            _timelimitedItems.Clear();

            // Remain only refreshes; any other value also becomes the tab that later Remain calls
            // rebuild.
            if (type != SummonShopType.Remain)
            {
                _summonShopType = type;
            }

            switch (_summonShopType)
            {
            // Normal and legendary share one equipment panel; getShopList and getPrice tell them
            // apart through _summonShopType.
            case SummonShopType.Legendary:
            case SummonShopType.Normal:
                supporterShopObject.SetActive(false);
                equipShopObject.SetActive(true);
                petSummonObject.SetActive(false);
                updateSummonEquip();
                break;
            case SummonShopType.Supporter:
                supporterShopObject.SetActive(true);
                equipShopObject.SetActive(false);
                petSummonObject.SetActive(false);
                updateSummonSupporter();
                break;
            case SummonShopType.Pet:
                supporterShopObject.SetActive(false);
                equipShopObject.SetActive(false);
                petSummonObject.SetActive(true);
                updateSummonPet();
                break;
            }

            updateTab();
        }


        /// <summary>
        /// Uses the enum's integer value as the toggle index, so toggle order has to match the
        /// SummonShopType order for the tabs used here.
        /// </summary>
        private void updateTab()
        {
            guiSummonShop.toggle[(int)_summonShopType].value = true;
        }

        /// <summary>
        /// Fills the fixed supporter slots in order. Slots past the end of the list are hidden, and
        /// entries past the last slot are not shown, so 3 entries in 5 slots leaves slots 3 and 4
        /// hidden.
        /// </summary>
        private void updateSummonSupporter()
        {
            _shopList = getShopList();

            for (int i = 0; i < guiSupporterShop.shopItemList.Length; i++)
            {
                if (_shopList.Count <= i)
                {
                    guiSupporterShop.shopItemList[i].SetActive(false);
                    continue;
                }

                addSupporterItem(guiSupporterShop.shopItemList[i], _shopList[i]);
            }

            // The timer coroutine starts only after every icon is built, so its first tick already
            // sees the full time-limited list.
            _updateTimeItems = StartCoroutine(updateTimeLimitedItems());
        }

        /// <summary>
        /// Equipment entries all go into one growing grid, so every entry is shown, in the order
        /// getSortedShopItemList gives.
        /// </summary>
        private void updateSummonEquip()
        {
            equipGridController.removeAllItem();
            _equipmentItems.Clear();
            _shopList = getSortedShopItemList();

            for (int i = 0; i < _shopList.Count; i++)
            {
                addEquipItem(_shopList[i]);
            }

            equipGridController.reposition();
            equipScrollview.ResetPosition();
        }

        /// <summary>
        /// The shard balance label is set first so it is current before the pet slots are filled.
        /// </summary>
        private void updateSummonPet()
        {
            guiSummonPet.rShardAmount.text = L10n.toIntString(Singleton<Account>.instance.reflectingShard);

            _shopList = getShopList();
            // Same slot rule as the supporter tab: extra slots are hidden and entries beyond the
            // slot count are dropped.
            for (int i = 0; i < guiSummonPet.petItems.Length; i++)
            {
                if (_shopList.Count <= i)
                {
                    guiSummonPet.petItems[i].SetActive(false);
                    continue;
                }

                addPetItem(guiSummonPet.petItems[i], _shopList[i]);
            }
        }

        /// <summary>
        /// Each banner loads only while its texture is still null, so reopening the menu does not
        /// reload a texture that is already set.
        /// </summary>
        private void setBannerTexture()
        {
            if (guiSupporterShop.bannerImage.mainTexture == null)
            {
                // Resources.Load returns null when no asset is at that path, which leaves the
                // texture empty and lets the next activation try again.
                var bannerTexture = Resources.Load<Texture2D>(summonShopBannerURL);
                guiSupporterShop.bannerImage.mainTexture = bannerTexture;
            }

            if (guiSummonPet.bannerImage.mainTexture == null)
            {
                var bannerTexturePet = Resources.Load<Texture2D>(summonPetBannerURL);
                guiSummonPet.bannerImage.mainTexture = bannerTexturePet;
            }
        }

        /// <summary>
        /// Downloads a banner over WWW for the supporter or pet tab and applies it when done; other
        /// types leave the url empty and the coroutine ends without a request.
        /// </summary>
        private IEnumerator loadBannerImage(SummonShopType type)
        {
            string url = string.Empty;

            if (type == SummonShopType.Supporter)
            {
                url = summonShopBannerURL;
            }
            else if (type == SummonShopType.Pet)
            {
                url = summonPetBannerURL;
            }

            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }

            WWW www = new WWW(url);
            yield return www;

            // The type is checked again after the download, so the texture goes to the image of
            // the type asked for at the start.
            if (type == SummonShopType.Supporter)
            {
                guiSupporterShop.bannerImage.mainTexture = www.textureNonReadable;
            }
            else if (type == SummonShopType.Pet)
            {
                guiSummonPet.bannerImage.mainTexture = www.textureNonReadable;
            }
        }

        /// <summary>
        /// Icons are set up at the current level and category, which is why setEquipmentLevel must
        /// have run before the first equipment rebuild.
        /// </summary>
        private void addEquipItem(ServerResponse.ShopItemInfo shopItemInfo)
        {
            GameObject iconObject = equipGridController.addItem(false);
            EquipShopItemIcon equipShopItemIcon = iconObject.GetComponent<EquipShopItemIcon>();

            equipShopItemIcon.updateShopItem(shopItemInfo, getEquipmentLevel(), _equipCategory);
            equipShopItemIcon.eventPurchasePopup += purchaseItemPopup;

            _equipmentItems.Add(equipShopItemIcon);
        }

        private void addSupporterItem(GameObject slotObject, ServerResponse.ShopItemInfo shopItemInfo)
        {
            slotObject.SetActive(true);

            // One server time is read and passed to both the icon and the timer check, so both
            // work from the same moment.
            DateTime serverTimeUTC = TimeManager.serverTimeUTC;
            Transform slotTransform = slotObject.transform;
            GameObject iconObject = Unity.instantiate(supporterPrefab, slotTransform);
            ShopItemIcon shopItemIcon = iconObject.GetComponent<ShopItemIcon>();

            shopItemIcon.updateShopItem(shopItemInfo, serverTimeUTC);
            shopItemIcon.eventPurchasePopup += purchaseItemPopup;

            // Template flags decide which timer lists get the icon: any cooldown, time window or
            // discount adds it to the time-limited list, and a cooldown also adds it to the free
            // list.
            ShopItemTemplate shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemInfo.shopItemDataCode);

            if (shopItemTemplate.hasCooltime || shopItemInfo.hasStartEndTime || shopItemInfo.hasDiscount)
            {
                // Called once now so the icon shows its time state at once, not half a second
                // later at the coroutine's first tick.
                shopItemIcon.needUpdateShopItemTime(serverTimeUTC);

                _timelimitedItems.Add(shopItemIcon);
            }

            if (shopItemTemplate.hasCooltime)
            {
                _freeItems.Add(shopItemIcon);
            }

            _curShopObjectList.Add(iconObject);
        }

        /// <summary>
        /// Pet slots register no timer, so pet icons are never updated by updateTimeLimitedItems.
        /// </summary>
        private void addPetItem(GameObject slotObject, ServerResponse.ShopItemInfo shopItemInfo)
        {
            slotObject.SetActive(true);

            DateTime serverTimeUTC = TimeManager.serverTimeUTC;
            Transform slotTransform = slotObject.transform;
            GameObject petItemObject = Unity.instantiate(petItemPrefab, slotTransform);
            ShopPetItem shopPetItem = petItemObject.GetComponent<ShopPetItem>();

            shopPetItem.updateShopItem(shopItemInfo, serverTimeUTC);

            shopPetItem.eventPurchasePopup += purchaseItemPopup;

            _curShopObjectList.Add(petItemObject);
        }


        /// <summary>
        /// Purchase handler with discount data, used by supporter and pet icons. Consumable targets
        /// first go through a max-amount check, and the pay box opens only from that check's
        /// callback; all other targets open it straight away.
        /// </summary>
        private void purchaseItemPopup(DataCode.Value shopItemCode, bool hasDiscount, int ratio)
        {
            ShopItemTemplate shopTemp = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);

            if (DataCode.getCodeType(shopTemp.targetItemCode) != CodeType.Value.ConsumableItem)
            {
                showPurchaseItemPopup(shopTemp, hasDiscount, ratio);
                return;
            }

            ContentHelper.Item.checkMaxAmountProperty(ConsumableItemCode.getType(shopTemp.targetItemCode), shopTemp.itemCount, () =>
            {
                showPurchaseItemPopup(shopTemp, hasDiscount, ratio);
            });
        }

        /// <summary>
        /// Opens the pay box for supporter and pet items. A two-currency choice is offered only
        /// when the template has a second payment method and the item is not free right now;
        /// otherwise one price is shown, zeroed when the free cooldown is ready. After the box is
        /// open, the extra panel for the category is shown.
        /// </summary>
        private void showPurchaseItemPopup(ShopItemTemplate shopItemTemplate, bool hasDiscount, int ratio)
        {
            DataCode.Value shopItemCode = shopItemTemplate.shopItemCode;
            string dataCodeName = L10n.getDataCodeName(shopItemCode);
            string dataCodeDesc = L10n.getDataCodeDesc(shopItemCode);
            CommonPayBox commonBox = MonoSingleton<CommonPayBox>.instance;

            if (shopItemTemplate.hasSubPaymentMethod && !checkItemisFree(shopItemCode))
            {
                uint num = shopItemTemplate.itemCost;
                uint num2 = shopItemTemplate.itemCost2;

                if (hasDiscount)
                {
                    // Discount in whole units, rounded down: a cost of 300 with ratio 20 gives
                    // 30000 * 80 / 10000 = 240, and a cost of 7 with ratio 15 gives 5.95, floored
                    // to 5.
                    num = (uint)Mathf.FloorToInt((float)(shopItemTemplate.itemCost * 100u) * (100 - ratio) / 10000f);
                    num2 = (uint)Mathf.FloorToInt((float)(shopItemTemplate.itemCost2 * 100u) * (100 - ratio) / 10000f);
                }

                // The pressed choice sends the matching method and price to purchaseItem, so the
                // price checked and sent is the one shown to the player.
                commonBox.multiplePurchaseItem(shopItemTemplate.targetItemCode, shopItemTemplate.paymentMethod, num, shopItemTemplate.paymentMethod2, num2,
                    dataCodeName, dataCodeDesc, (result) =>
                    {
                        if (result == PaymentMessageBoxAction.UsePaymentType1)
                        {
                            purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, num);
                        }
                        else if (result == PaymentMessageBoxAction.UsePaymentType2)
                        {
                            purchaseItem(shopItemCode, shopItemTemplate.paymentMethod2, num2);
                        }
                    },
                    null);
            }
            else
            {
                uint num = shopItemTemplate.itemCost;

                if (hasDiscount)
                {
                    num = (uint)Mathf.FloorToInt((float)(shopItemTemplate.itemCost * 100u) * (100 - ratio) / 10000f);
                }

                // A ready free item costs 0 whatever the discount above, so the balance check and
                // the request both run with 0.
                if (checkItemisFree(shopItemCode))
                {
                    num = 0u;
                }

                commonBox.purchaseItem(shopItemTemplate.targetItemCode, shopItemTemplate.paymentMethod, num,
                    dataCodeName, dataCodeDesc,
                    result =>
                    {
                        if (result == PaymentMessageBoxAction.PurchaseOk)
                        {
                            purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, num);
                        }
                    },
                    null, !checkItemisFree(shopItemCode), 0, string.Empty);
            }

            // Supporter coupons show a mileage panel: premium when paid with anything other than
            // gold, normal for gold. The ten-pack coupon always shows premium.
            if (shopItemTemplate.shopCategoty == ShopCategory.Supporter)
            {
                var consumableType = ConsumableItemCode.getType(shopItemTemplate.targetItemCode);
                if (consumableType == ConsumableItemType.Value.ItemCoupon)
                {
                    bool isPremium = shopItemTemplate.paymentMethod != PaymentMethod.Gold;
                    if (isPremium)
                    {
                        commonBox.showMileageMenu(PropertyTable.premiumMileageReward, true);
                    }
                    else
                    {
                        commonBox.showMileageMenu(PropertyTable.normalMileageReward, false);
                    }
                }
                else if (consumableType == ConsumableItemType.Value.ItemCoupon10)
                {
                    commonBox.showMileageMenu(PropertyTable.premiumMileageReward, true);
                }
            }
            else if (shopItemTemplate.shopCategoty == ShopCategory.ManaShard)
            {
                commonBox.showManashardMenu();
            }
        }

        /// <summary>
        /// Purchase handler without discount data; the price comes from the current equipment level
        /// and category and not from the template cost.
        /// </summary>
        private void purchaseItemPopup(DataCode.Value shopItemCode)
        {
            ShopItemTemplate shopTemp = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
            showPurchaseItemPopup(shopTemp);
        }


        private void showPurchaseItemPopup(ShopItemTemplate shopItemTemplate)
        {
            DataCode.Value shopItemCode = shopItemTemplate.shopItemCode;
            int dialogMenuLevel = getEquipmentLevel();
            // The localized name is used as a format string with the level as its first argument,
            // so the name can show the level the item will be made at.
            string dataCodeName = string.Format(L10n.getDataCodeName(shopItemCode), dialogMenuLevel);
            string dataCodeDesc = L10n.getDataCodeDesc(shopItemCode);
            CommonPayBox commonBox = MonoSingleton<CommonPayBox>.instance;
            // Price is read once here and reused in the callback, so a level change while the box
            // is open does not change the amount charged.
            uint cost = getPrice();

            commonBox.purchaseItem(shopItemTemplate.targetItemCode, shopItemTemplate.paymentMethod, cost, dataCodeName, dataCodeDesc,
                result => { if (result == PaymentMessageBoxAction.PurchaseOk) { purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, cost); } },
                null, true, 0, string.Empty);

            if (_summonShopType == SummonShopType.Legendary)
            {
                commonBox.showManashardMenu();
            }
        }

        /// <summary>
        /// Any tab other than Normal is priced from the shard columns; this path is meant for the
        /// two equipment tabs.
        /// </summary>
        private uint getPrice()
        {
            if (_summonShopType == SummonShopType.Normal)
            {
                return getNormalPrice();
            }
            else
            {
                return getLegendPrice();
            }
        }

        /// <summary>
        /// Gold price for the current level and category from the equipment price table. It returns
        /// 0 when the level has no template or the category has no case, for example level 35 with
        /// no row for 35.
        /// </summary>
        private uint getNormalPrice()
        {
            int num = getEquipmentLevel();
            EquipShopPriceTemplate template = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(num);
            if (template != null)
            {
                EquipShopCategory equipCategory = _equipCategory;
                switch (equipCategory)
                {
                    case EquipShopCategory.Weapon:
                        return (uint)template.goldWeapon;
                    case EquipShopCategory.SubWeapon:
                        return (uint)template.goldSubweapon;
                    case EquipShopCategory.Defence:
                        return (uint)template.goldGear;
                    case EquipShopCategory.Accessory:
                        return (uint)template.goldAccessary;
                }
            }

            return 0u;
        }

        /// <summary>
        /// Shard price from the same row as the normal price, in the shard columns, with the same 0
        /// result for a missing row or an unmatched category.
        /// </summary>
        private uint getLegendPrice()
        {
            int num = getEquipmentLevel();
            EquipShopPriceTemplate template = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(num);
            if (template != null)
            {
                EquipShopCategory equipCategory = _equipCategory;

                switch (equipCategory)
                {
                    case EquipShopCategory.Weapon:
                        return (uint)template.shardWeapon;
                    case EquipShopCategory.SubWeapon:
                        return (uint)template.shardSubweapon;
                    case EquipShopCategory.Defence:
                        return (uint)template.shardGear;
                    case EquipShopCategory.Accessory:
                        return (uint)template.shardAccessary;
                }
            }

            return 0u;
        }


        /// <summary>
        /// A failed balance check ends the purchase here, and checkPrice has already shown the
        /// not-enough message, so no request goes out.
        /// </summary>
        private void purchaseItem(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
        {
            if (!checkPrice(paymentMethod, itemCost))
            {
                return;
            }

            purchaseDecided(shopItemCode, paymentMethod, itemCost);
        }

        /// <summary>
        /// Returns the account's balance check; on false it also shows the not-enough message for
        /// that payment method.
        /// </summary>
        private bool checkPrice(PaymentMethod paymentMethod, uint itemCost)
        {
            Account instance = Singleton<Account>.instance;
            bool flag = instance.hasEnoughPayment(paymentMethod, itemCost);

            if (!flag)
            {
                instance.notEnoughPaymentMessage(paymentMethod, null);
            }

            return flag;
        }

        /// <summary>
        /// Sends the purchase request for the item's shop category. Supporter coupons split into
        /// free, paid and ten-pack; equipment and pets first check for inventory space; other
        /// categories send nothing.
        /// </summary>
        private void purchaseDecided(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
        {
            ShopItemTemplate shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
            if (shopItemTemplate.shopCategoty == ShopCategory.Supporter)
            {
                ConsumableItemType.Value type = ConsumableItemCode.getType(shopItemTemplate.targetItemCode);
                bool roleTypeGatcha = false;
                if (type == ConsumableItemType.Value.ItemCoupon)
                {
                    roleTypeGatcha = false;
                    // A coupon whose target is one of the three role-specific summon cards is
                    // marked as a role-type summon for the result popup.
                    if (shopItemTemplate.targetItemCode == PropertyTable.summonCardTanker
                        || shopItemTemplate.targetItemCode == PropertyTable.summonCardDealer
                        || shopItemTemplate.targetItemCode == PropertyTable.summonCardSupporter)
                    {
                        roleTypeGatcha = true;
                    }

                    // The free check runs again here, so a cooldown that ran out while the pay box
                    // was open falls back to the paid request.
                    if (checkItemisFree(shopItemCode))
                    {
                        reqBuyFreeCoupon(shopItemCode, paymentMethod, roleTypeGatcha);
                    }
                    else
                    {
                        reqBuyCoupon(shopItemCode, paymentMethod, itemCost, roleTypeGatcha);
                    }
                }
                else if (type == ConsumableItemType.Value.ItemCoupon10)
                {
                    reqBuy10Coupon(shopItemCode, paymentMethod, itemCost);
                }
            }
            else if (shopItemTemplate.shopCategoty == ShopCategory.Equipment)
            {
                // With a full equipment inventory no request goes out; the player is offered a
                // shortcut to the inventory bag tab.
                if (Singleton<Account>.instance.isFullEquip())
                {
                    CommonMessageBox commonMessage = MonoSingleton<CommonMessageBox>.instance;
                    commonMessage.showYesNo(L10n.getText("txt_msg_not_enough_inventory"),
                        L10n.getText("txt_ui_shorcut_to_inventory"),
                        string.Empty, (result) =>
                        {
                            if (result == MessageBoxAction.Yes)
                            {
                                MonoSingleton<DialogMenuManager>.instance.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
                            }
                        });
                    return;
                }

                // Level is narrowed to ushort; levels here are a step times 5 or 1, well within
                // that range.
                reqBuyEquipment(shopItemCode, paymentMethod, (ushort)getEquipmentLevel(), itemCost);
            }
            else if (shopItemTemplate.shopCategoty == ShopCategory.Pet)
            {
                if (Singleton<Account>.instance.petInventory.isFull()) // 펫 인벤토리가 가득차 있을때
                {
                    CommonMessageBox commonMessage = MonoSingleton<CommonMessageBox>.instance;
                    commonMessage.showYesNo(L10n.getText("txt_msg_not_enough_pet_inventory"),
                        L10n.getText("txt_ui_shorcut_to_pet_inventory"),
                        string.Empty, (result) =>
                        {
                            if (result == MessageBoxAction.Yes)
                            {
                                MonoSingleton<DialogMenuManager>.instance.openPetManagement(null);
                            }
                        });
                    return;
                }

                // Pet summons always ask for a count of 1.
                reqSummonPet(shopItemCode, paymentMethod, 1, itemCost);
            }
        }

        /// <summary>
        /// On success the local balance is reduced by the price sent and the item comes up in the
        /// item box popup; on failure the session manager handles the error with the retry
        /// callback.
        /// </summary>
        private void reqBuyEquipment(DataCode.Value shopItemCode, PaymentMethod paymentMethod, ushort level, uint itemCost)
        {
            MonoSingleton<SessionManager>.instance.buyEquipment(Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id, shopItemCode, paymentMethod, level, itemCost, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    usePaymentMethod(paymentMethod, itemCost);
                    showItemboxGotcha(value.item);
                    return;
                }

                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            });
        }

        /// <summary>
        /// Free coupon request: nothing is deducted locally. On success the result popup opens
        /// (premium for Cash and SubCash), the new received time is stored so the cooldown
        /// restarts, and the tab is rebuilt.
        /// </summary>
        private void reqBuyFreeCoupon(DataCode.Value shopItemCode, PaymentMethod paymentMethod, bool roleTypeGatcha)
        {
            MonoSingleton<SessionManager>.instance.buyFreeCoupon(
                Singleton<Account>.instance.id,
                shopItemCode,
                (requestResultCode, resultValue, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        if (paymentMethod == PaymentMethod.Gold)
                        {
                            // Free pulls pass false for the last argument of showSummonSupporter,
                            // which paid Cash and SubCash pulls set to true.
                            showSummonSupporter(resultValue, false, roleTypeGatcha, shopItemCode, false);
                        }
                        else if (paymentMethod == PaymentMethod.Cash)
                        {
                            showSummonSupporter(resultValue, true, roleTypeGatcha, shopItemCode, false);
                        }
                        else if (paymentMethod == PaymentMethod.SubCash)
                        {
                            showSummonSupporter(resultValue, true, roleTypeGatcha, shopItemCode, false);
                        }

                        // The shop code and time come from the server result, not from the request
                        // arguments.
                        Singleton<Account>.instance.updateShopBonusReceivedTime((DataCode.Value)resultValue.shopItemCode, resultValue.recvTime);
                        checkItemisFreeAndRefreshShopMenu((DataCode.Value)resultValue.shopItemCode);
                    }
                    else
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
        }

        /// <summary>
        /// Paid single-coupon request, also passed to the result dialog as its buy-again callback.
        /// On success the price is deducted locally, the popup opens (premium for Cash and
        /// SubCash), and the tab is rebuilt so counters and the free state show the new balance.
        /// </summary>
        private void reqBuyCoupon(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost, bool roleTypeGatcha)
        {
            MonoSingleton<SessionManager>.instance.buyCoupon(Singleton<Account>.instance.id, shopItemCode, paymentMethod, itemCost, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    usePaymentMethod(paymentMethod, itemCost);

                    if (paymentMethod == PaymentMethod.Gold)
                    {
                        showSummonSupporter(value, false, roleTypeGatcha, shopItemCode, false);
                    }
                    else if (paymentMethod == PaymentMethod.Cash)
                    {
                        showSummonSupporter(value, true, roleTypeGatcha, shopItemCode, true);
                    }
                    else if (paymentMethod == PaymentMethod.SubCash)
                    {
                        showSummonSupporter(value, true, roleTypeGatcha, shopItemCode, true);
                    }

                    checkItemisFreeAndRefreshShopMenu((DataCode.Value)value.shopItemCode);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }

            });
        }

        /// <summary>
        /// Ten-pack request, also passed to the ten-card dialog as its buy-again callback. Only
        /// Cash and SubCash are deducted locally; other methods change no local balance here.
        /// </summary>
        private void reqBuy10Coupon(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
        {
            MonoSingleton<SessionManager>.instance.buy10Coupon(Singleton<Account>.instance.id, shopItemCode, paymentMethod, itemCost, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    if (paymentMethod == PaymentMethod.Cash || paymentMethod == PaymentMethod.SubCash)
                    {
                        usePaymentMethod(paymentMethod, itemCost);
                    }

                    showSummonSupporterX10(value, true);
                    checkItemisFreeAndRefreshShopMenu(shopItemCode);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }

            });
        }

        /// <summary>
        /// Pet summon request. On success the price is deducted, the shard label is refreshed when
        /// shards paid, and the returned pet with its passive skills is added to the pet inventory
        /// before the summon animation plays.
        /// </summary>
        private void reqSummonPet(DataCode.Value shopItemCode, PaymentMethod paymentMethod, ushort level, uint itemCost)
        {
            Account instance = Singleton<Account>.instance;
            MonoSingleton<SessionManager>.instance.buyPet(instance.id, instance.activeAvatar.id, shopItemCode, paymentMethod, itemCost, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    usePaymentMethod(paymentMethod, itemCost);

                    if (paymentMethod == PaymentMethod.ReflectingShard)
                    {
                        guiSummonPet.rShardAmount.text = L10n.toIntString(Singleton<Account>.instance.reflectingShard);
                    }

                    ServerResponse.PetInfo info = value.info;
                    PetData petData = new PetData(info);
                    petData.setPassiveSkills(value.skills);
                    Singleton<Account>.instance.petInventory.addPet(petData, true);
                    showPetSummoning(petData);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Shows the single-summon result and feeds the mileage counters. Premium pulls add to
        /// premium mileage and normal pulls to normal mileage, each taking the server's reward
        /// flag, and the dialog gets checkMileage to claim the reward later.
        /// </summary>
        public void showSummonSupporter(ServerResponse.ShopItemResult itemResult, bool isPremium, bool roleTypeGatcha, DataCode.Value shopcode, bool consecutionSummon)
        {
            _dialogSummonSupporter = GUIObject.activate<DialogSummonSupporter>(ref _summonSupporterObject, "SummonSupporter_Shop", transform);
            _dialogSummonSupporter.setShopcode(shopcode);
            _dialogSummonSupporter.setBuyCoupon(new DialogSummonSupporter.CallbackEventBuyCoupon(reqBuyCoupon));
            _dialogSummonSupporter.setPremium(isPremium);
            _dialogSummonSupporter.update(itemResult.item.itemDataCode, roleTypeGatcha, consecutionSummon, true);

            if (isPremium)
            {
                Singleton<Account>.instance.addPremiumMileage();
                Singleton<Account>.instance.setHasPremiumMileageReward(itemResult.hasMileageReward);
            }
            else
            {
                Singleton<Account>.instance.addNormalMileage();
                Singleton<Account>.instance.setHasNormalMileageReward(itemResult.hasMileageReward);
            }

            _dialogSummonSupporter.setCheckMileageFunc(new DialogSummonSupporter.CallbackEventCheckMileage(checkMileage));
        }

        /// <summary>
        /// Shows the ten-card result. A ten-pack always counts as premium mileage with its own x10
        /// increment and takes the server's reward flag.
        /// </summary>
        public void showSummonSupporterX10(ServerResponse.Shop10CardResult result, bool consecutionSummon)
        {
            _dialogSummonSupporterX10 = GUIObject.activate<DialogSummonSupporterX10>(ref _summonSupporterX10Object, "SummonSupporterX10", transform);
            _dialogSummonSupporterX10.setBuyCoupon(new DialogSummonSupporterX10.CallbackEventBuyCoupon(reqBuy10Coupon));
            _dialogSummonSupporterX10.update(result.cards, consecutionSummon);

            Singleton<Account>.instance.addPremiumMileagex10();
            Singleton<Account>.instance.setHasPremiumMileageReward(result.hasMileageReward);

            _dialogSummonSupporterX10.setCheckMileageFunc(new DialogSummonSupporterX10.CallbackEventCheckMileage(checkMileage));
        }

        /// <summary>
        /// Runs from a summon result dialog. When the matching reward flag is set, it resets that
        /// mileage track, tells the player the reward was sent by post, and refreshes the post
        /// indicator; with no flag it does nothing.
        /// </summary>
        private void checkMileage(bool isPremium)
        {
            if (isPremium)
            {
                if (Singleton<Account>.instance.hasPremiumMileageReward)
                {
                    Singleton<Account>.instance.resetPremiumMileagePoint();
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getDataCodeName(PropertyTable.premiumMileageReward) + "\n" + L10n.getText("txt_msg_post_send_reward"), null);
                    MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updatePost();
                }
            }
            else
            {
                if (Singleton<Account>.instance.hasNormalMileageReward)
                {
                    Singleton<Account>.instance.resetNormalMileagePoint();
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getDataCodeName(PropertyTable.normalMileageReward) + "\n" + L10n.getText("txt_msg_post_send_reward"), null);
                    MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updatePost();
                }
            }
        }


        /// <summary>
        /// Deducts a confirmed price from the client's copy of the balance. Gold and the two cash
        /// types go through the content manager; the four shard types are decreased on the account;
        /// any other method is left unchanged.
        /// </summary>
        private void usePaymentMethod(PaymentMethod paymentMethod, uint amount)
        {
            switch (paymentMethod)
            {
                case PaymentMethod.Gold:
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, amount);
                    break;
                case PaymentMethod.Cash:
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, amount);
                    break;
                case PaymentMethod.SubCash:
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.SubCash, amount);
                    break;


                case PaymentMethod.WeaponShard:
                    Singleton<Account>.instance.decreaseWeaponShard(amount);
                    break;
                case PaymentMethod.ArmorShard:
                    Singleton<Account>.instance.decreaseArmorShard(amount);
                    break;
                case PaymentMethod.AccessoryShard:
                    Singleton<Account>.instance.decreaseAccessoryShard(amount);
                    break;
                case PaymentMethod.ReflectingShard:
                    Singleton<Account>.instance.decreaseReflectingShard(amount);
                    break;
            }
        }

        /// <summary>
        /// Refreshes whatever tab is shown by rebuilding it; the item code passed in is not used in
        /// the rebuild.
        /// </summary>
        private void checkItemisFreeAndRefreshShopMenu(DataCode.Value itemCode)
        {
            open(SummonShopType.Remain);
        }

        /// <summary>
        /// The popup object is created on first use and kept in the ref field, so later purchases
        /// reuse it.
        /// </summary>
        public void showItemboxGotcha(ServerResponse.ItemInfo itemInfo)
        {
            _dialogItemboxGotcha = GUIObject.activate<DialogItemboxGotcha>(ref _itemboxGotchaObject, "ItemBoxGotcha_N", transform);
            _dialogItemboxGotcha.gameInfoUI = getDialogUI();
            _dialogItemboxGotcha.update(itemInfo, true);
        }

        private void showPetSummoning(PetData petData)
        {
            _summonPetPopup = GUIObject.activate<SummonPet>(ref _summonPetObject, "SummonPet", transform);
            _summonPetPopup.update(petData);
        }

        /// <summary>
        /// Returns the account's list for the current tab, taking the equipment category into
        /// account for the two equipment tabs. The list is the account's own instance, so changes
        /// made to it later show up in the account too.
        /// </summary>
        private List<ServerResponse.ShopItemInfo> getShopList()
        {
            List<ServerResponse.ShopItemInfo> tempList = new List<ServerResponse.ShopItemInfo>();
            switch (_summonShopType)
            {
            case SummonShopType.Supporter:
                tempList = Singleton<Account>.instance.supporterList;
                break;
            case SummonShopType.Normal:
                tempList = Singleton<Account>.instance.normalEquipmentList[_equipCategory];
                break;
            case SummonShopType.Legendary:
                tempList = Singleton<Account>.instance.legendaryEquipmentList[_equipCategory];
                break;
            case SummonShopType.Pet:
                tempList = Singleton<Account>.instance.petItemList;
                break;
            }

            return tempList;
        }

        /// <summary>
        /// Takes the first icon with a matching code and returns whether its free cooldown is
        /// ready. Codes not found, including every item when the free list is empty, count as not
        /// free.
        /// </summary>
        private bool checkItemisFree(DataCode.Value itemCode)
        {
            for (int i = 0, iCount = _freeItems.Count; i < iCount; ++i)
            {
                if (_freeItems[i].thisItemCode == itemCode)
                {
                    return _freeItems[i].isFreeItemReady;
                }
            }

            return false;
        }

        /// <summary>
        /// Orders equipment entries by template display order plus an offset. Weapon and sub-weapon
        /// items that do not fit the active avatar's weapon type get 20 added, so an unfit item
        /// with order 1 (21) sorts after a fitting one with order 3 (3).
        /// </summary>
        private List<ServerResponse.ShopItemInfo> getSortedShopItemList()
        {
            List<ServerResponse.ShopItemInfo> shopList = getShopList();
            List<ServerResponse.ShopItemInfo> sortedList = new List<ServerResponse.ShopItemInfo>();

            for (int i = 0, iCount = shopList.Count; i < iCount; i++)
            {
                var shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopList[i].shopItemDataCode);

                // Order values are written onto the entries themselves, which are the account's
                // shared objects, so the byte casts take effect on those shared records.
                shopList[i].display_order = (byte)shopItemTemplate.displayOrder;

                if (_equipCategory == EquipShopCategory.Weapon || _equipCategory == EquipShopCategory.SubWeapon)
                {
                    var itemEquipType = ShopItemCode.getEquipType(shopList[i].shopItemDataCode);
                    var avatarEquipType = EquipType.Value.Invalid;

                    switch (_equipCategory)
                    {
                        case EquipShopCategory.Weapon:
                            avatarEquipType = Singleton<Account>.instance.activeAvatar.mainWeaponEquipType;
                            break;
                        case EquipShopCategory.SubWeapon:
                            avatarEquipType = Singleton<Account>.instance.activeAvatar.subWeaponEquipType;
                            break;
                    }

                    shopList[i].displayOrderOffet = (byte)(itemEquipType == avatarEquipType ? 0 : 20);
                }

                sortedList.Add(shopList[i]);
            }

            // Sorting a new list leaves the account's list in its stored order while the display
            // gets the sorted copy.
            sortedList.Sort(sortItems);

            return sortedList;

        }

        /// <summary>
        /// Ascending by order plus offset; ties fall back to the shop item code, so two entries
        /// that both come to 5 are ordered by code.
        /// </summary>
        private int sortItems(ServerResponse.ShopItemInfo lhs, ServerResponse.ShopItemInfo rhs)
        {
            if (lhs.display_order + lhs.displayOrderOffet > rhs.display_order + rhs.displayOrderOffet)
            {
                return 1;
            }

            return lhs.display_order + lhs.displayOrderOffet < rhs.display_order + rhs.displayOrderOffet ? -1 : sortTargetItemCode(lhs.shopItemDataCode, rhs.shopItemDataCode);
        }

        private int sortTargetItemCode(DataCode.Value lhs, DataCode.Value rhs)
        {
            if (lhs > rhs)
            {
                return 1;
            }

            return lhs < rhs ? -1 : 0;
        }

        /// <summary>
        /// Stores the step, updates the label with the level it makes (step 6 gives "Lv30"), and
        /// moves every existing equipment icon to that level.
        /// </summary>
        private void setEquipmentLevel(int step)
        {
            _equipmentStep = step;
            int level = getEquipmentLevel();
            levelLabel.text = "Lv" + level;
            syncItemsLevel(level);
        }

        /// <summary>
        /// Icons are updated in place with the current category; this has effect only for icons
        /// kept from the last equipment rebuild.
        /// </summary>
        private void syncItemsLevel(int level)
        {
            for (int i = 0, iCount = _equipmentItems.Count; i < iCount; i++)
            {
                _equipmentItems[i].setItemInfoByLevel(level, _equipCategory);
            }
        }

        /// <summary>
        /// Step 0 maps to level 1, not 0, so the lowest choice is a real level; any other step is
        /// five levels, for example step 7 is level 35.
        /// </summary>
        private int getEquipmentLevel()
        {
            if (_equipmentStep == 0)
            {
                return 1;
            }
            else
            {
                return _equipmentStep * 5;
            }
        }

        /// <summary>
        /// Loops while the coroutine runs, ticking every half second on server time. Each icon
        /// updates its own timer, and icons whose update returns true leave the list so later ticks
        /// skip them.
        /// </summary>
        private IEnumerator updateTimeLimitedItems()
        {
            int i;
            int iCount;
            DateTime now;
            // One wait object is made once and yielded on every pass.
            WaitForSeconds wait = new WaitForSeconds(0.5f);

            while (true)
            {
                now = TimeManager.serverTimeUTC;

                _timeLimitedItemIndicesToRemove.Clear();

                iCount = _timelimitedItems.Count;
                for (i = 0; i < iCount; ++i)
                {
                    if (_timelimitedItems[i].needUpdateShopItemTime(now))
                    {
                        _timeLimitedItemIndicesToRemove.Add(i);
                    }
                }

                // Indices are removed from the highest down, so each removal leaves the lower
                // indices valid; for indices 1 and 3, removing 1 first would shift the old 3 to 2.
                for (i = _timeLimitedItemIndicesToRemove.Count - 1; i >= 0; i--)
                {
                    _timelimitedItems.RemoveAt(_timeLimitedItemIndicesToRemove[i]);
                }

                yield return wait;
            }
        }

        /// <summary>
        /// A new category only takes effect through a rebuild, so the list and prices for it load
        /// through open(Remain).
        /// </summary>
        private void changeEquipCategory(EquipShopCategory category)
        {
            if (_equipCategory != category)
            {
                _equipCategory = category;
                open(SummonShopType.Remain);
            }
        }

        /// <summary>
        /// Selecting the tab already shown does nothing, so its spawned icons and timers stay as
        /// they are.
        /// </summary>
        private void changeShopCategory(SummonShopType type)
        {
            if (_summonShopType != type)
            {
                open(type);
            }
        }

        /// <summary>
        /// Slider handler: rounds the slider fraction to the nearest step, for example 0.33 times
        /// 20 steps gives 6.6, rounded to 7 (level 35). After a button press the flag skips this so
        /// the button's step stays.
        /// </summary>
        public void gevSetLevel()
        {
            if (!_setLevelByBtn)
            {
                int level = Mathf.RoundToInt(levelSlider.levelSlider.value * _maxEquipmentLevelInCatalog);
                setEquipmentLevel(level);
            }

            _setLevelByBtn = false;
        }

        /// <summary>
        /// Does nothing at the top step; otherwise it raises the step and moves the slider to
        /// match, setting the flag first so the slider handler does not round the value again.
        /// </summary>
        public void gevLevelUp()
        {
            if (_equipmentStep >= _maxEquipmentLevelInCatalog)
            {
                return;
            }

            setEquipmentLevel(_equipmentStep + 1);
            _setLevelByBtn = true;
            levelSlider.levelSlider.value = (float)_equipmentStep / (float)_maxEquipmentLevelInCatalog;
        }

        /// <summary>
        /// Does nothing at step 0 (level 1); otherwise it lowers the step and moves the slider with
        /// the same flag handling as level up.
        /// </summary>
        public void gevLevelDown()
        {
            if (_equipmentStep < 1)
            {
                return;
            }

            setEquipmentLevel(_equipmentStep - 1);
            _setLevelByBtn = true;
            levelSlider.levelSlider.value = (float)_equipmentStep / (float)_maxEquipmentLevelInCatalog;
        }

        public void gevTabSupporter()
        {
            changeShopCategory(SummonShopType.Supporter);
        }

        public void gevTabLegendEquip()
        {
            changeShopCategory(SummonShopType.Legendary);
        }

        public void gevTabNormalEquip()
        {
            changeShopCategory(SummonShopType.Normal);
        }

        public void gevTabPet()
        {
            changeShopCategory(SummonShopType.Pet);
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

        public void gevAddReflectingShard()
        {
            MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Item);
        }

        public void gevHelpPage()
        {
            openHelpPage(Rs2.Protocol.TutorialCategory.summonShop, 0);
        }
    }
}
