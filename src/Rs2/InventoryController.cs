/*
 * Drives the inventory tab of an equipment dialog. It sorts the account's items into five tabs,
 * filters equipment by whether the current avatar can wear it and by grade, orders it through a
 * chain of comparers, and fills a grid over coroutines. The avatar, character slot, tooltip
 * controller and info-tab callback must be set through the setters before openInventory runs.
 * openInventory requests inventory data and builds the tabs when the reply arrives. Tab, filter,
 * removal and equip handlers end in updateInventory, which stops any refresh already running
 * before it starts a new one. Auto-equip picks the best item for each slot locally, then either
 * sends that set to the server or, when offline, equips it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Rs2.Protocol;

namespace Rs2
{
    public partial class InventoryController : MonoBehaviour
    {
        /// <summary>
        /// Callback that switches the dialog to the bag info tab. activateBagTab and
        /// clickedEmptySlot invoke it directly, so it must be set before any character slot is
        /// clicked.
        /// </summary>
        private DialogEquipment.dSelectInfoTab _selectInfoTab;

        [SerializeField] private DialogBundle dialogBundle;

        [SerializeField] private GUIInventoryTab guiLinker;

        [SerializeField] private UILabel itemsCount;

        [SerializeField] private UILabel emptyItemLabel;

        [SerializeField] private GridController _gridController;

        [SerializeField] private AutoEquipRulesPopup autoEquipRulesPopup;

        [SerializeField] private GameObject[] hideMythContent;

        private AvatarBase _currentAvatar;

        private CharacterSlot _characterSlot;

        private ToolTipController _tooltipControiller;

        /// <summary>
        /// Grade filter for the equipment tabs. checkGrade treats Invalid as "all grades", and
        /// update() reads it as an index into the per-grade counts.
        /// </summary>
        private ItemGrade.Value _filterGrade;

        /// <summary>
        /// Currently selected tab. It keys _itemSlotList and decides which items update() keeps and
        /// which comparer branches apply.
        /// </summary>
        private InventoryTabType _tabType;

        private bool _isSubWeapon;

        /// <summary>
        /// "Can equip" toggle. When it is on, the equipment tabs hide items the current avatar
        /// cannot wear, and the empty label switches to the "no equipable item" wording.
        /// gevCanEquipItem flips it, and clickedEmptySlot forces it on.
        /// </summary>
        private bool _isFilterType;

        /// <summary>
        /// Slot lists keyed by tab. update() clears them and refills only the current tab's list,
        /// so after a refresh only _itemSlotList[_tabType] holds entries.
        /// </summary>
        private MultiSortedDictionary<InventoryTabType, ItemSlot> _itemSlotList = new MultiSortedDictionary<InventoryTabType, ItemSlot>(System.Collections.Generic.Comparer<InventoryTabType>.Default);

        /// <summary>
        /// Battle power recorded in gevAutoEquip before equipping; showAutoEquipResult subtracts it
        /// to show the change.
        /// </summary>
        private int _beforeBattlePower;

        /// <summary>
        /// Auto-equip rule flags, loaded from Settings in openInventory and handed to the rules
        /// popup. getRecommandedSetItems reads LockInventoryItem and LockEquipmentSlot through the
        /// indexer, which throws KeyNotFoundException if either key is missing.
        /// </summary>
        private Dictionary<AutoEquipRules, bool> _autoEquipRules = new Dictionary<AutoEquipRules, bool>();

        /// <summary>
        /// Handles of the running refresh and grid-fill coroutines. updateInventory keeps them so
        /// it can stop an earlier pass before starting another; otherwise two passes could reuse
        /// and append grid cells at the same time.
        /// </summary>
        private Coroutine _updateCoroutine;

        private Coroutine _createItemsCoroutine;

        /// <summary>
        /// True only while the equip-equipment tutorial plays. In that case update() lists a single
        /// generated item and setFocusSlot shows a plain tooltip.
        /// </summary>
        private bool isPlayingTutorial
        {
            get
            {
                return MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(Rs2.Protocol.TutorialCategory.equipEquipment);
            }
        }

        /// <summary>
        /// Fills one grade label per grade value from Invalid to Mythic, using the grade's integer
        /// value as the index. A grade whose index falls past the end of the label array is skipped
        /// rather than throwing.
        /// </summary>
        private void Awake()
        {
            for (ItemGrade.Value gradeValue = ItemGrade.Value.Invalid; gradeValue <= ItemGrade.Value.Mythic; gradeValue++)
            {
                if ((int)gradeValue < guiLinker.gradeLabels.Length)
                {
                    guiLinker.gradeLabels[(int)gradeValue].text = ItemGrade.getText(gradeValue);
                }
            }
        }

        /// <summary>
        /// Runs each time the panel is disabled. The inventory's new-item keys are what update()
        /// uses to set isNew and what updateTabsForNewItem uses to light the tab symbols on the
        /// next refresh.
        /// </summary>
        private void OnDisable()
        {
            Singleton<Account>.instance.inventory.removeNewItemKeys();
        }

        public void setCurrentAvatar(AvatarBase avatar)
        {
            _currentAvatar = avatar;
        }

        /// <summary>
        /// Wires the character slot's clicks: a filled slot opens the bag tab, and an empty slot
        /// jumps to the matching tab with the can-equip filter on.
        /// </summary>
        public void setCharacterSlot(CharacterSlot slot)
        {
            _characterSlot = slot;
            _characterSlot.clickFilledSlot = new CharacterSlot.dClickFilledSlot(activateBagTab);
            _characterSlot.clickEmptySlot = new CharacterSlot.dClickEmptySlot(clickedEmptySlot);
        }

        public void setTooltipController(ToolTipController tooltip)
        {
            _tooltipControiller = tooltip;
        }

        public void setSelectInfoTab(DialogEquipment.dSelectInfoTab selectInfoTab)
        {
            _selectInfoTab = selectInfoTab;
        }

        /// <summary>
        /// The request is asynchronous. The this != null check uses Unity's overloaded ==, which
        /// reports a destroyed MonoBehaviour as null, so a panel destroyed before the reply is not
        /// initialized. The auto-equip rules are loaded right away, without waiting for the reply.
        /// </summary>
        public void openInventory()
        {
            Singleton<Account>.instance.reqInventoryInfoEnterInventory(delegate
            {
                if (this != null)
                {
                    initInventory();
                }
            });
            Settings.getAutoEquipRules(ref _autoEquipRules);
        }

        /// <summary>
        /// updateNewItems runs before updateTabsForNewItem so the tab symbols reflect the refreshed
        /// keys. initTab ends in updateInventory, and the tooltip controller must already be set
        /// because it is dereferenced here.
        /// </summary>
        public void initInventory()
        {
            Singleton<Account>.instance.inventory.updateNewItems();
            updateTabsForNewItem();
            initTab();
            _tooltipControiller.setTargetController(this);
        }

        public void slotUpdate(bool shouldUpdateAvatar)
        {
            updateInventory(shouldUpdateAvatar);
        }

        public void createItem(ItemInfo item)
        {
            Singleton<Account>.instance.inventory.createItem(item, false);
        }

        /// <summary>
        /// Looks the id up in the slot lists built by the last refresh, tab by tab from MainWeapon
        /// to Consumable, and stops at the first hit. An id without a listed slot leaves the
        /// inventory untouched and skips the refresh.
        /// </summary>
        public void removeItem(ulong itemId)
        {
            Predicate<ItemSlot> match = (ItemSlot item) => item.itemInfo.itemId == itemId;
            ItemSlot itemSlot = null;
            for (InventoryTabType inventoryTabType = InventoryTabType.MainWeapon; inventoryTabType <= InventoryTabType.Consumable; inventoryTabType++)
            {
                itemSlot = _itemSlotList[inventoryTabType].Find(match);
                if (itemSlot != null)
                {
                    break;
                }
            }

            if (itemSlot != null)
            {
                Singleton<Account>.instance.inventory.removeItem(itemSlot.itemInfo);
                updateInventory();
            }
        }

        /// <summary>
        /// Hands the bulk removal to the inventory, then rebuilds the current tab.
        /// </summary>
        public void removeEquipmentsByGrade(List<ItemGrade.Value> targetList)
        {
            Singleton<Account>.instance.inventory.removeEquipmentsByGrade(targetList);
            updateInventory();
        }

        /// <summary>
        /// The single refresh point. While the panel is inactive, it only redraws the character
        /// slot (and the avatar if asked) and leaves the grid alone. While active, it also redraws
        /// the filter label, closes the filter popup, stops any refresh or grid fill in progress,
        /// updates the new-item tab symbols and starts a fresh update pass. The active path calls
        /// _characterSlot without a null check, so setCharacterSlot must have run.
        /// </summary>
        public void updateInventory(bool shouldUpdateAvatar = false)
        {
            if (!gameObject.activeSelf)
            {
                if (_characterSlot != null)
                {
                    _characterSlot.updateSlot();
                    if (shouldUpdateAvatar)
                    {
                        infoUpdate();
                    }
                }

                return;
            }

            // Shows the selected grade's name in its grade color on the filter button.
            guiLinker.filterLabel.text = Colors.makeColorNGUIText(ItemGrade.getText(_filterGrade), Colors.getGradeColor(_filterGrade));
            guiLinker.filterPopup.SetActive(false);

            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
                _updateCoroutine = null;
            }

            if (_createItemsCoroutine != null)
            {
                StopCoroutine(_createItemsCoroutine);
                _createItemsCoroutine = null;
            }

            updateTabsForNewItem();
            // The filter flag is computed now from the current tab and passed into the coroutine,
            // so a tab change made later gets its own pass.
            _updateCoroutine = StartCoroutine(update(isApplyFilterType()));

            if (shouldUpdateAvatar)
            {
                infoUpdate();
            }
            else
            {
                _characterSlot.updateSlot();
            }
        }

        /// <summary>
        /// The current power is read before the asynchronous representative-supporter check, and
        /// the callback uses that captured value. For example, 1200 before and 1350 now shows +150.
        /// </summary>
        public void showAutoEquipResult()
        {
            int currentBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_currentAvatar);
            Singleton<Account>.instance.checkUpdateRepresentativeSupporter(_currentAvatar, delegate
            {
                AlertMessage.showCombatPower(currentBattlePower - _beforeBattlePower);
            });
        }

        /// <summary>
        /// Sets the tab toggles so only DefenceGear is on, then selects the tab. If DefenceGear is
        /// already current, UpdateByCategory skips the refresh.
        /// </summary>
        public void selectDefenceTab()
        {
            for (InventoryTabType inventoryTabType = InventoryTabType.MainWeapon; inventoryTabType <= InventoryTabType.Consumable; inventoryTabType++)
            {
                guiLinker.categoryTabs[(int)inventoryTabType].Set(inventoryTabType == InventoryTabType.DefenceGear, true);
            }

            gevCategoryDefence();
        }

        private void infoUpdate()
        {
            _characterSlot.apply(_currentAvatar, true, true);
        }

        /// <summary>
        /// Ignores a repeat click on the current tab unless forcedRefresh is set. clickedEmptySlot
        /// forces it so the filter change takes effect even on the same tab.
        /// </summary>
        private void UpdateByCategory(InventoryTabType type, bool forcedRefresh = false)
        {
            if (_tabType == type && !forcedRefresh)
            {
                return;
            }

            _tabType = type;
            updateInventory();
        }

        /// <summary>
        /// Relies on the enum order MainWeapon through Accessory for the equipment tabs. Only these
        /// tabs get the can-equip filter, the grade counts, the filter controls and the full
        /// comparer chain.
        /// </summary>
        private bool isApplyFilterType()
        {
            return _tabType >= InventoryTabType.MainWeapon && _tabType <= InventoryTabType.Accessory;
        }

        private IEnumerator update(bool isFilter)
        {
            // Shows the filter controls only on equipment tabs, then waits one frame before the
            // rebuild.
            guiLinker.controls.SetActive(isFilter);
            yield return null;

            _itemSlotList.Clear();
            // Resets the scroll view and disables it while cells are trimmed and the list is
            // rebuilt. It is re-enabled and reset again at the end of this pass.
            guiLinker.scrollView.Press(true);
            guiLinker.scrollView.ResetPosition();
            guiLinker.scrollView.enabled = false;

            Inventory inventory = Singleton<Account>.instance.inventory;
            InventoryItem[] items = ((!isPlayingTutorial) ? inventory.getItems() : addItemForTutorial());
            InventoryItem item = null;
            // Index 0 counts every equipment item that passes the can-equip filter, and each other
            // index counts one grade through (int)grade. Grade values cast to int must therefore
            // stay below 6.
            int[] gradeCounts = new int[6];
            for (int i = 0; i < items.Length; i++)
            {
                item = items[i];
                if (getItemCategorize(item) != _tabType)
                {
                    continue;
                }

                // Counting happens before the grade check, so the filter popup shows totals for
                // every grade while only the selected grade gets slots. For example, with 3 Normal
                // and 2 Legend items under a Legend filter, index 0 is 5, Normal is 3, Legend is
                // 2, and two slots are built.
                if (isFilter)
                {
                    if (!((EquipmentItem)item).canEquip(_currentAvatar) && _isFilterType)
                    {
                        continue;
                    }

                    gradeCounts[0]++;
                    gradeCounts[(int)(item as EquipmentItem).grade]++;
                    if (!checkGrade(item as EquipmentItem))
                    {
                        continue;
                    }
                }

                ItemSlot itemSlot = new ItemSlot();
                itemSlot.itemInfo = item;
                _itemSlotList[_tabType].Add(itemSlot);
                // Marks the item new from the inventory's key set; the sort below puts new items
                // first.
                item.isNew = inventory.isNewItemKey(item.itemId);
            }

            for (ItemGrade.Value gradeValue = ItemGrade.Value.Invalid; gradeValue <= ItemGrade.Value.Mythic; gradeValue++)
            {
                if ((int)gradeValue < guiLinker.gradeCounts.Length)
                {
                    guiLinker.gradeCounts[(int)gradeValue].text = gradeCounts[(int)gradeValue].ToString();
                }
            }

            guiLinker.filterCount.text = gradeCounts[(int)_filterGrade].ToString();
            // Sorts with the comparer chain starting at sortEquipments.
            _itemSlotList[_tabType].Sort(sortEquipments);

            int equipSlotCount = inventory.getEquipSlotCount();
            // The header shows the item count of the whole inventory against the equipment slot
            // capacity, not just the current tab.
            itemsCount.text = string.Format("{0}/{1}", inventory.getItemCount(), equipSlotCount);

            int uiLinkCount = _gridController.getItemCount();
            int inventoryItemCount = _itemSlotList[_tabType].Count;
            // Removes surplus grid cells from the end so the grid holds no more cells than slots;
            // the remaining cells are reused by addItem. For example, 25 cells and 12 slots
            // removes indexes 24 down to 12.
            for (int j = uiLinkCount; j > inventoryItemCount; j--)
            {
                _gridController.removeAt(j - 1);
            }

            // An empty tab only gets the empty-label text. Otherwise the grid fill starts as a
            // separate coroutine that keeps running after this pass ends.
            if (_itemSlotList[_tabType] == null || inventoryItemCount <= 0)
            {
                emptyItemLabel.text = showEmptyItemLabel(isFilter);
            }
            else
            {
                emptyItemLabel.text = string.Empty;
                _createItemsCoroutine = StartCoroutine(createItems());
            }

            guiLinker.scrollView.enabled = true;
            guiLinker.scrollView.ResetPosition();
        }

        /// <summary>
        /// Fills cells in sorted order, so a grid index equals the slot's list index, which
        /// setFocusSlot relies on. The grid size is captured once: lower indexes reuse existing
        /// cells and higher ones append new cells. Every 10 items it repositions and yields a
        /// frame; for example, 23 slots yield after items 10 and 20, and a final reposition covers
        /// the last 3.
        /// </summary>
        private IEnumerator createItems()
        {
            List<ItemSlot> itemSlots = _itemSlotList[_tabType];
            int gridItemCount = _gridController.getItemCount();
            int count = itemSlots.Count;
            for (int i = 0; i < count; i++)
            {
                ItemSlot itemSlot = itemSlots[i];
                itemSlot.rootObject = addItem(itemSlot.itemInfo, i, gridItemCount);
                if ((i + 1) % 10 == 0)
                {
                    _gridController.reposition();
                    yield return null;
                }
            }

            _gridController.reposition();
        }

        /// <summary>
        /// On equipment tabs, the "no equipable item" wording is used only when the filter applies
        /// and the can-equip toggle is on; otherwise the generic "no item" text is used with the
        /// tab's name. Consumable has its own text, and any other tab value gives an empty string.
        /// </summary>
        private string showEmptyItemLabel(bool isFilter)
        {
            string emptyText = string.Empty;
            switch (_tabType)
            {
                case InventoryTabType.MainWeapon:
                    emptyText = ((!isFilter || !_isFilterType) ? string.Format(L10n.getText("txt_ui_inevntory_no_item"), L10n.getText("txt_ui_weapon")) : string.Format(L10n.getText("txt_ui_inventory_no_equipable_item"), L10n.getText("txt_ui_weapon")));
                    break;
                case InventoryTabType.SubWeapon:
                    emptyText = ((!isFilter || !_isFilterType) ? string.Format(L10n.getText("txt_ui_inevntory_no_item"), L10n.getText("txt_ui_sub_weapon")) : string.Format(L10n.getText("txt_ui_inventory_no_equipable_item"), L10n.getText("txt_ui_sub_weapon")));
                    break;
                case InventoryTabType.DefenceGear:
                    emptyText = ((!isFilter || !_isFilterType) ? string.Format(L10n.getText("txt_ui_inevntory_no_item"), L10n.getText("txt_ui_defense_gear")) : string.Format(L10n.getText("txt_ui_inventory_no_equipable_item"), L10n.getText("txt_ui_defense_gear")));
                    break;
                case InventoryTabType.Accessory:
                    emptyText = ((!isFilter || !_isFilterType) ? string.Format(L10n.getText("txt_ui_inevntory_no_item"), L10n.getText("txt_ui_accessories")) : string.Format(L10n.getText("txt_ui_inventory_no_equipable_item"), L10n.getText("txt_ui_accessories")));
                    break;
                case InventoryTabType.Consumable:
                    emptyText = L10n.getText("txt_ui_inventory_no_consumable_item");
                    break;
            }

            return emptyText;
        }

        /// <summary>
        /// New items come first. Two new items tie, and two old items also tie on the Consumable
        /// tab. For equipment, the chain then orders by: can equip, level not above the avatar's,
        /// battle power, CheckLevel, higher level, higher grade, higher attack or defense point.
        /// List.Sort is not stable, so tied items may change order between refreshes.
        /// </summary>
        private int sortEquipments(ItemSlot lhs, ItemSlot rhs)
        {
            if (lhs.itemInfo.isNew && rhs.itemInfo.isNew)
            {
                return 0;
            }

            if (lhs.itemInfo.isNew && !rhs.itemInfo.isNew)
            {
                return -1;
            }

            if (!lhs.itemInfo.isNew && rhs.itemInfo.isNew)
            {
                return 1;
            }

            if (!isApplyFilterType())
            {
                return 0;
            }

            EquipmentItem lhsItem = lhs.itemInfo as EquipmentItem;
            EquipmentItem rhsItem = rhs.itemInfo as EquipmentItem;
            return compareCanEquip(lhsItem, rhsItem);
        }

        /// <summary>
        /// Items the avatar can wear sort ahead of those it cannot.
        /// </summary>
        private int compareCanEquip(EquipmentItem lhsItem, EquipmentItem rhsItem)
        {
            if (lhsItem.canEquip(_currentAvatar) && !rhsItem.canEquip(_currentAvatar))
            {
                return -1;
            }

            if (!lhsItem.canEquip(_currentAvatar) && rhsItem.canEquip(_currentAvatar))
            {
                return 1;
            }

            return compareNeedLevel(lhsItem, rhsItem);
        }

        /// <summary>
        /// Items at or below the avatar's level sort first. For example, at avatar level 30, a
        /// level-28 item goes ahead of a level-35 one.
        /// </summary>
        private int compareNeedLevel(EquipmentItem lhsItem, EquipmentItem rhsItem)
        {
            int currentLevel = _currentAvatar.currentLevel;
            if (lhsItem.level > currentLevel && rhsItem.level <= currentLevel)
            {
                return 1;
            }

            if (lhsItem.level <= currentLevel && rhsItem.level > currentLevel)
            {
                return -1;
            }

            return compareBattlePower(lhsItem, rhsItem);
        }

        /// <summary>
        /// A positive result from compareEquipmentBattlePower puts lhs first, a negative one puts
        /// it after, and zero falls through to the next comparer.
        /// </summary>
        private int compareBattlePower(EquipmentItem lhsItem, EquipmentItem rhsItem)
        {
            BaseCharacter loadedCharacter = _characterSlot.showWindowAvatar.loadedCharacter;
            int result = _currentAvatar.compareEquipmentBattlePower(loadedCharacter, lhsItem, rhsItem);
            if (result > 0)
            {
                return -1;
            }

            return (result >= 0) ? compareEquipableLevel(lhsItem, rhsItem) : 1;
        }

        /// <summary>
        /// Items passing CheckLevel for the avatar's level sort ahead of those that fail it.
        /// </summary>
        private int compareEquipableLevel(EquipmentItem lhsItem, EquipmentItem rhsItem)
        {
            int level = _currentAvatar.currentLevel;
            if (lhsItem.CheckLevel(level) && !rhsItem.CheckLevel(level))
            {
                return -1;
            }

            if (!lhsItem.CheckLevel(level) && rhsItem.CheckLevel(level))
            {
                return 1;
            }

            return compareLevel(lhsItem, rhsItem);
        }

        /// <summary>
        /// Higher level first. For example, lhs 35 and rhs 40 give a difference of 5, so the result
        /// is 1 and lhs goes after.
        /// </summary>
        private int compareLevel(EquipmentItem lhsItem, EquipmentItem rhsItem)
        {
            int levelDiff = rhsItem.level - lhsItem.level;
            if (levelDiff > 0)
            {
                return 1;
            }

            return (levelDiff < 0) ? (-1) : compareGrade(lhsItem, rhsItem);
        }

        /// <summary>
        /// Subtracts the grade enum values, so a higher grade value sorts first; equal grades go to
        /// comparePoint.
        /// </summary>
        private int compareGrade(EquipmentItem lhsItem, EquipmentItem rhsItem)
        {
            int gradeDiff = rhsItem.grade - lhsItem.grade;
            if (gradeDiff > 0)
            {
                return 1;
            }

            return (gradeDiff < 0) ? (-1) : comparePoint(lhsItem, rhsItem);
        }

        /// <summary>
        /// Weapon tabs compare attack points and other tabs compare defense points. Both come from
        /// the item template using the item's enchant, level and grade. The higher value goes
        /// first, and equal values tie.
        /// </summary>
        private int comparePoint(EquipmentItem lhsItem, EquipmentItem rhsItem)
        {
            int pointDiff = 0;
            pointDiff = ((_tabType != InventoryTabType.MainWeapon && _tabType != InventoryTabType.SubWeapon) ? (rhsItem.itemTemplate.getDefensePoint(rhsItem.enchant, rhsItem.level, rhsItem.grade) - lhsItem.itemTemplate.getDefensePoint(lhsItem.enchant, lhsItem.level, lhsItem.grade)) : (rhsItem.itemTemplate.getAttackPoint(rhsItem.enchant, rhsItem.level, rhsItem.grade) - lhsItem.itemTemplate.getAttackPoint(lhsItem.enchant, lhsItem.level, lhsItem.grade)));

            if (pointDiff > 0)
            {
                return 1;
            }

            return (pointDiff < 0) ? (-1) : 0;
        }

        private bool checkGrade(EquipmentItem item)
        {
            if (_filterGrade == ItemGrade.Value.Invalid)
            {
                return true;
            }

            return _filterGrade == item.grade;
        }

        /// <summary>
        /// Scans the whole inventory, not just the current tab, and marks each tab holding an item
        /// with a new key. The flag array has five entries indexed by tab value, so newSymbol must
        /// not be longer than five.
        /// </summary>
        private void updateTabsForNewItem()
        {
            Inventory inventory = Singleton<Account>.instance.inventory;
            InventoryItem[] items = inventory.getItems();
            bool[] tabHasNewItem = new bool[5];
            foreach (InventoryItem inventoryItem in items)
            {
                if (inventory.isNewItemKey(inventoryItem.itemId))
                {
                    InventoryTabType tabType = getItemCategorize(inventoryItem);
                    tabHasNewItem[(int)tabType] = true;
                }
            }

            for (int i = 0; i < guiLinker.newSymbol.Length; i++)
            {
                guiLinker.newSymbol[i].SetActive(tabHasNewItem[i]);
            }
        }

        /// <summary>
        /// Weapons go to SubWeapon unless their equip slot is MainWeapon. Gear goes to DefenceGear
        /// and accessories to Accessory. Consumables go to Consumable. Any other code type, or an
        /// equipment part that matches none of these, falls back to MainWeapon.
        /// </summary>
        private InventoryTabType getItemCategorize(InventoryItem item)
        {
            InventoryTabType result = InventoryTabType.MainWeapon;
            switch (DataCode.getCodeType(item.itemCode))
            {
                case CodeType.Value.Equipment:
                    if (EquipPart.isWeapon(EquipCode.getEquipPart(item.itemCode)))
                    {
                        result = InventoryTabType.SubWeapon;
                        if (((EquipmentItem)item).getEquipSlot() == EquipSlot.Value.MainWeapon)
                        {
                            result = InventoryTabType.MainWeapon;
                        }
                    }
                    else if (EquipPart.isGear(EquipCode.getEquipPart(item.itemCode)))
                    {
                        result = InventoryTabType.DefenceGear;
                    }
                    else if (EquipPart.isAccessories(EquipCode.getEquipPart(item.itemCode)))
                    {
                        result = InventoryTabType.Accessory;
                    }

                    break;
                case CodeType.Value.ConsumableItem:
                    result = InventoryTabType.Consumable;
                    break;
            }

            return result;
        }

        /// <summary>
        /// A cell below the grid count is reused. A new cell subscribes the click handler once when
        /// it is created, so reused cells do not collect duplicate handlers. Equipment icons also
        /// get equip info checked against the avatar and the loaded character.
        /// </summary>
        private GameObject addItem(InventoryItem item, int index, int gridItemCount)
        {
            GameObject itemObject = null;
            if (index < gridItemCount)
            {
                itemObject = _gridController.getItemObject(index);
            }
            else
            {
                itemObject = _gridController.addItem(false);
                GridItemClick gridItemClick = itemObject.GetComponent<GridItemClick>();
                gridItemClick.eventClicked += eventItemClick;
            }

            NormalItemSlot itemSlot = itemObject.GetComponentInChildren<NormalItemSlot>();
            itemSlot.setItemIcon();
            itemSlot.inventoryItemIcon.setItemInfo(item, true);
            itemSlot.selectEffect.gameObject.SetActive(false);
            if (DataCode.getCodeType(item.itemCode) == CodeType.Value.Equipment)
            {
                BaseCharacter loadedCharacter = _characterSlot.showWindowAvatar.loadedCharacter;
                itemSlot.inventoryItemIcon.checkEquipInfo(item, _currentAvatar, loadedCharacter);
            }

            return itemObject;
        }

        /// <summary>
        /// invenSlot is both the list index and the grid index. After highlighting the cell, it
        /// picks the tooltip. Non-equipment items get a single tooltip with no slot. An invalid
        /// equip slot gets only the highlight. The tutorial shows a single tooltip. A non-ring item
        /// is compared with the worn item when one exists and the avatar can equip the new one;
        /// otherwise it gets a single tooltip.
        /// </summary>
        private void setFocusSlot(int invenSlot)
        {
            GameObject slotObject = _itemSlotList[_tabType][invenSlot].rootObject;
            NormalItemSlot itemSlot = slotObject.GetComponentInChildren<NormalItemSlot>();
            GameObject selectEffect = itemSlot.selectEffect.gameObject;
            if (selectEffect != null)
            {
                UISprite selectSprite = selectEffect.GetComponent<UISprite>();
                selectSprite.enabled = true;
            }

            InventoryItem item = _itemSlotList[_tabType][invenSlot].itemInfo;
            if (item == null)
            {
                return;
            }

            BaseCharacter loadedCharacter = _characterSlot.showWindowAvatar.loadedCharacter;
            CodeType.Value codeType = DataCode.getCodeType(item.itemCode);
            if (codeType != CodeType.Value.Equipment)
            {
                _tooltipControiller.displaySingle(EquipSlot.Value.Invalid, item, TooltipSource.Inventory, loadedCharacter, _currentAvatar, true, true, false);
                return;
            }

            EquipmentItem equipmentItem = item as EquipmentItem;
            EquipSlot.Value equipSlot = equipmentItem.getEquipSlot();
            if (!EquipSlot.isValid(equipSlot))
            {
                return;
            }

            if (isPlayingTutorial)
            {
                _tooltipControiller.displaySingle(equipSlot, item, TooltipSource.Inventory, loadedCharacter, _currentAvatar, true, true, false);
                return;
            }

            if (equipSlot != EquipSlot.Value.LeftRing)
            {
                EquipmentItem equippedItem = _currentAvatar.getEquippedItem(equipSlot);
                if (equippedItem == null || !equipmentItem.canEquip(_currentAvatar))
                {
                    _tooltipControiller.displaySingle(equipSlot, item, TooltipSource.Inventory, loadedCharacter, _currentAvatar, true, true, false);
                }
                else
                {
                    _tooltipControiller.displayCompare(equipSlot, equippedItem, item, loadedCharacter, _currentAvatar, true, false);
                }

                return;
            }

            // Rings report LeftRing as their slot. With no ring worn, the tooltip is single. With
            // the right slot empty, the comparison targets RightRing. Otherwise it compares
            // against the left ring, and the last flag is set when compareRingsBattlePower is
            // negative.
            EquipmentItem leftRing = _currentAvatar.getEquippedItem(EquipSlot.Value.LeftRing);
            EquipmentItem rightRing = _currentAvatar.getEquippedItem(EquipSlot.Value.RightRing);
            if (leftRing == null && rightRing == null)
            {
                _tooltipControiller.displaySingle(equipSlot, item, TooltipSource.Inventory, loadedCharacter, _currentAvatar, true, true, false);
                return;
            }

            if (rightRing == null)
            {
                equipSlot = EquipSlot.Value.RightRing;
                _tooltipControiller.displayCompare(equipSlot, rightRing, item, loadedCharacter, _currentAvatar, true, false);
                return;
            }

            if (_currentAvatar.compareRingsBattlePower(loadedCharacter, equipmentItem) < 0)
            {
                _tooltipControiller.displayCompare(equipSlot, leftRing, item, loadedCharacter, _currentAvatar, true, true);
            }
            else
            {
                _tooltipControiller.displayCompare(equipSlot, leftRing, item, loadedCharacter, _currentAvatar, true, false);
            }
        }

        /// <summary>
        /// Syncs each tab toggle and the filter toggle to the stored state, then refreshes.
        /// </summary>
        private void initTab()
        {
            InventoryTabType inventoryTabType = InventoryTabType.MainWeapon;
            while (inventoryTabType <= InventoryTabType.Consumable)
            {
                guiLinker.categoryTabs[(int)inventoryTabType].Set(inventoryTabType == _tabType, true);
                inventoryTabType++;
            }

            guiLinker.filterObject.Set(_isFilterType, true);
            updateInventory();
        }

        /// <summary>
        /// Choosing the grade already selected only closes the popup. A new grade refreshes, and
        /// updateInventory closes the popup as part of that.
        /// </summary>
        private void setGradeFilter(ItemGrade.Value grade)
        {
            if (_filterGrade != grade)
            {
                _filterGrade = grade;
                updateInventory();
            }
            else
            {
                guiLinker.filterPopup.SetActive(false);
            }
        }

        private void eventItemClick(int index)
        {
            setFocusSlot(index);
        }

        private void activateBagTab()
        {
            _selectInfoTab(InfoTabType.BagTab);
        }

        /// <summary>
        /// When the panel is not active in the hierarchy, it first switches the dialog to the bag
        /// tab. Then it forces the can-equip filter on, selects the tab's toggle and refreshes even
        /// if that tab is already current.
        /// </summary>
        private void clickedEmptySlot(InventoryTabType tabType)
        {
            if (!gameObject.activeInHierarchy)
            {
                _selectInfoTab(InfoTabType.BagTab);
            }

            _isFilterType = true;
            guiLinker.filterObject.Set(_isFilterType, true);
            guiLinker.categoryTabs[(int)tabType].value = true;
            UpdateByCategory(tabType, forcedRefresh: true);
        }

        /// <summary>
        /// Indexes 8 and 9 hold the left and right ring picks. If the worn left ring ended up
        /// recommended for the right slot, or the worn right ring for the left, the two picks are
        /// swapped so each worn ring stays where it is. For example, worn L=A and picks [8]=C,
        /// [9]=A become [8]=A, [9]=C.
        /// </summary>
        private void swapRings(ref EquipmentItem[] recommandedSet, EquipmentItem leftRing, EquipmentItem rightRing)
        {
            if ((leftRing != null && recommandedSet[9] == leftRing) || (rightRing != null && recommandedSet[8] == rightRing))
            {
                EquipmentItem leftSlotItem = recommandedSet[8];
                recommandedSet[8] = recommandedSet[9];
                recommandedSet[9] = leftSlotItem;
            }
        }

        /// <summary>
        /// Starts from what the avatar wears in slots 0 to 9. Each inventory item the avatar can
        /// equip and whose level passes competes for its own slot. Items locked under
        /// LockInventoryItem are skipped, and so is a slot whose current pick is locked under
        /// LockEquipmentSlot. A challenger replaces the pick when its battle-power comparison is
        /// positive.
        /// </summary>
        private EquipmentItem[] getRecommandedSetItems()
        {
            AvatarBase currentAvatar = _currentAvatar;
            BaseCharacter loadedCharacter = _characterSlot.showWindowAvatar.loadedCharacter;
            EquipmentItem[] recommandedSet = new EquipmentItem[10];
            for (EquipSlot.Value slot = EquipSlot.Value.MainWeapon; (int)slot < recommandedSet.Length; slot++)
            {
                recommandedSet[(int)slot] = currentAvatar.getEquippedItem(slot);
            }

            // Ring candidates start with the worn rings. Every eligible inventory ring is added,
            // and the candidates then compete for the right slot after the main loop.
            List<EquipmentItem> ringCandidates = new List<EquipmentItem>();
            EquipmentItem leftRing = recommandedSet[8];
            if (leftRing != null)
            {
                ringCandidates.Add(leftRing);
            }

            EquipmentItem rightRing = recommandedSet[9];
            if (rightRing != null)
            {
                ringCandidates.Add(rightRing);
            }

            InventoryItem[] items = Singleton<Account>.instance.inventory.getItems();
            for (int i = 0; i < items.Length; i++)
            {
                EquipmentItem equipmentItem = items[i] as EquipmentItem;
                if (equipmentItem == null)
                {
                    continue;
                }

                if (_autoEquipRules[AutoEquipRules.LockInventoryItem] && equipmentItem.lockState == LockState.Lock)
                {
                    continue;
                }

                if (!equipmentItem.canEquip(currentAvatar) || !equipmentItem.CheckLevel(_currentAvatar.currentLevel))
                {
                    continue;
                }

                EquipSlot.Value equipSlot = equipmentItem.getEquipSlot();
                if (equipSlot == EquipSlot.Value.LeftRing)
                {
                    // A ring still competes for index 8 below and also joins the right-slot pool.
                    ringCandidates.Add(equipmentItem);
                }

                EquipmentItem chosenItem = recommandedSet[(int)equipSlot];
                if (_autoEquipRules[AutoEquipRules.LockEquipmentSlot] && chosenItem != null && chosenItem.lockState == LockState.Lock)
                {
                    continue;
                }

                if (chosenItem == null || currentAvatar.compareEquipmentBattlePower(loadedCharacter, equipmentItem, chosenItem, equipSlot) > 0)
                {
                    recommandedSet[(int)equipSlot] = equipmentItem;
                }
            }

            // Every candidate except the chosen left ring is compared against the current right
            // pick. For example, with worn L=A and inventory rings C and D where C wins the left
            // slot, A first fills the empty right slot, then D replaces A if it compares higher.
            foreach (EquipmentItem ring in ringCandidates)
            {
                if (ring == recommandedSet[8])
                {
                    continue;
                }

                EquipmentItem chosenRightRing = recommandedSet[9];
                if (_autoEquipRules[AutoEquipRules.LockEquipmentSlot] && chosenRightRing != null && chosenRightRing.lockState == LockState.Lock)
                {
                    continue;
                }

                if (chosenRightRing == null || currentAvatar.compareEquipmentBattlePower(loadedCharacter, ring, chosenRightRing, EquipSlot.Value.RightRing) > 0)
                {
                    recommandedSet[9] = ring;
                }
            }

            swapRings(ref recommandedSet, leftRing, rightRing);

            // Online, a slot whose pick is the item already worn is set to null, so the request
            // lists only changes.
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                for (EquipSlot.Value slot = EquipSlot.Value.MainWeapon; (int)slot < recommandedSet.Length; slot++)
                {
                    EquipmentItem equippedItem = currentAvatar.getEquippedItem(slot);
                    if (equippedItem != null && recommandedSet[(int)slot].itemId == equippedItem.itemId)
                    {
                        recommandedSet[(int)slot] = null;
                    }
                }
            }

            return recommandedSet;
        }

        /// <summary>
        /// Builds the single tutorial item from the tutorial's first input code, with item id 0.
        /// </summary>
        private InventoryItem[] addItemForTutorial()
        {
            DataCode.Value itemCode = MonoSingleton<ContentManager>.instance.getGetFirstInputDataCode(Rs2.Protocol.TutorialCategory.prefixAttach);
            List<InventoryItem> items = new List<InventoryItem>();
            EquipTemplate template = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
            items.Add(new EquipmentItem(0uL, template, 1, 0, 1, 0, false));
            return items.ToArray();
        }

        /// <summary>
        /// UI tab handlers. Each selects a tab, and re-selecting the current tab does nothing.
        /// </summary>
        public void gevCategoryWeapon()
        {
            UpdateByCategory(InventoryTabType.MainWeapon);
        }

        public void gevCategorySubwaepon()
        {
            UpdateByCategory(InventoryTabType.SubWeapon);
        }

        public void gevCategoryDefence()
        {
            UpdateByCategory(InventoryTabType.DefenceGear);
        }

        public void gevCategoryAccessories()
        {
            UpdateByCategory(InventoryTabType.Accessory);
        }

        public void gevCategoryCosummerable()
        {
            UpdateByCategory(InventoryTabType.Consumable);
        }

        /// <summary>
        /// Flips the can-equip filter and refreshes. On the Consumable tab the list is unaffected,
        /// because the filter applies only to equipment tabs.
        /// </summary>
        public void gevCanEquipItem()
        {
            _isFilterType = !_isFilterType;
            updateInventory();
        }

        /// <summary>
        /// Toggles the grade filter popup open or closed.
        /// </summary>
        public void gevOpenFilterPopup()
        {
            guiLinker.filterPopup.SetActive(!guiLinker.filterPopup.activeSelf);
        }

        public void gevFilterTotal()
        {
            setGradeFilter(ItemGrade.Value.Invalid);
        }

        public void gevFilterNormal()
        {
            setGradeFilter(ItemGrade.Value.Normal);
        }

        public void gevFilterMasterpiece()
        {
            setGradeFilter(ItemGrade.Value.Masterpiece);
        }

        public void gevFilterArtifact()
        {
            setGradeFilter(ItemGrade.Value.Artifact);
        }

        public void gevFilterLegend()
        {
            setGradeFilter(ItemGrade.Value.Legend);
        }

        public void gevFilterMythic()
        {
            setGradeFilter(ItemGrade.Value.Mythic);
        }

        /// <summary>
        /// When the bundle dialog closes, it is hidden and initInventory re-runs, refreshing
        /// new-item keys, tab symbols and the list.
        /// </summary>
        public void gevOpenSellBundle()
        {
            dialogBundle.open(delegate
            {
                dialogBundle.gameObject.SetActive(false);
                initInventory();
            });
        }

        /// <summary>
        /// Opens the same bundle dialog with the same close handling as the sell button.
        /// </summary>
        public void gevOpenDisAssembleBundle()
        {
            dialogBundle.open(delegate
            {
                dialogBundle.gameObject.SetActive(false);
                initInventory();
            });
        }

        /// <summary>
        /// The popup receives the same dictionary instance that getRecommandedSetItems reads.
        /// </summary>
        public void gevOpenAutoEquipRulesPopup()
        {
            autoEquipRulesPopup.open(_autoEquipRules, delegate
            {
                autoEquipRulesPopup.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The set is computed and the "before" power recorded before anything is equipped. Online,
        /// non-player avatars use the supporter request and players the regular one, and each
        /// callback refreshes and shows the power change. Offline, it equips every non-null pick
        /// directly, refreshes with an avatar redraw and advances the equip tutorial if it is
        /// playing.
        /// </summary>
        public void gevAutoEquip()
        {
            EquipmentItem[] recommandedSetItems = getRecommandedSetItems();
            _beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_currentAvatar);
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                if (DataCode.getCodeType(_currentAvatar.dataCode) != CodeType.Value.Player)
                {
                    Singleton<EquipController>.instance.reqAutoEquipSupporter(this, _currentAvatar, recommandedSetItems, doAfterAutoEquipSupporter);
                }
                else
                {
                    Singleton<EquipController>.instance.reqAutoEquip(this, _currentAvatar, recommandedSetItems, doAfterAutoEquip);
                }

                return;
            }

            AvatarBase currentAvatar = _currentAvatar;
            if (currentAvatar == null)
            {
                return;
            }

            for (EquipSlot.Value slot = EquipSlot.Value.MainWeapon; (int)slot < recommandedSetItems.Length; slot++)
            {
                if (recommandedSetItems[(int)slot] != null)
                {
                    currentAvatar.equip(recommandedSetItems[(int)slot], slot, Singleton<Account>.instance.inventory, true);
                }
            }

            updateInventory(shouldUpdateAvatar: true);

            if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(Rs2.Protocol.TutorialCategory.equipEquipment))
            {
                MonoSingleton<TutorialManager>.instance.tryNextStep();
            }
        }

        /// <summary>
        /// Stops with a message when the expansion count equals the maximum. Otherwise the cost is
        /// the ratio times the next expansion number; for example, a ratio of 50 after 2 expansions
        /// costs 150. The expansion request is sent only when the purchase is confirmed.
        /// </summary>
        public void gevBuyInvenSlot()
        {
            Account instance = Singleton<Account>.instance;
            if (instance.equipExpansionItemCount == PropertyTable.equiExpandMaxCount)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_extension_max"), null);
                return;
            }

            uint expandCost = PropertyTable.costEquipExpandRatio * (instance.equipExpansionItemCount + 1u);
            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Cash, expandCost, L10n.getText("txt_ui_purchase_bag_extention"), L10n.getText("txt_ui_bag_extension"), delegate(PaymentMessageBoxAction clickedType)
            {
                if (clickedType == PaymentMessageBoxAction.PurchaseOk)
                {
                    MonoSingleton<ContentManager>.instance.expandEquipmentInvnetory(this, expandCost);
                }
            }, null);
        }

        /// <summary>
        /// Finds the equipment dialog in the scene by type and starts its equip-equipment help
        /// tutorial.
        /// </summary>
        public void gevHelpTutorial_Bag()
        {
            DialogEquipment dialogEquipment = UnityEngine.Object.FindObjectOfType<DialogEquipment>();
            dialogEquipment.helpTutorial_EquipEquipment();
        }

        /// <summary>
        /// Tutorial hook that focuses slot 0, which is the single generated item while the tutorial
        /// plays.
        /// </summary>
        public void gevTutorialItemClick_1()
        {
            setFocusSlot(0);
        }

        /// <summary>
        /// Player auto-equip completion: refreshes with an avatar redraw, then shows the power
        /// change.
        /// </summary>
        private void doAfterAutoEquip()
        {
            slotUpdate(shouldUpdateAvatar: true);
            showAutoEquipResult();
        }

        /// <summary>
        /// Supporter auto-equip completion: refreshes only the slot, without the avatar redraw,
        /// then shows the power change.
        /// </summary>
        private void doAfterAutoEquipSupporter()
        {
            slotUpdate(shouldUpdateAvatar: false);
            showAutoEquipResult();
        }
    }
}
