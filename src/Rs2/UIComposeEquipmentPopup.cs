/*
 * Drives a popup where the player picks two equipment items one grade below a target grade and
 * asks the server to combine them into one item of that target grade. setComposeGrade resets the
 * selection and calls updateContents, which rebuilds the filtered and sorted candidate grid, the
 * shard requirements, the gold cost, both material slots and the result preview. A candidate is
 * chosen through a tooltip: OnRegisteration stores its id in _currItemId and highlights both
 * slots, and the next slot press moves it in through insertMatItem. tryComposeEquipment checks
 * locks, gold and shards before it sends the request. A successful reply updates the inventory,
 * plays an animation and then shows the new item's tooltip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// _firstItem and _secondItem hold the two chosen materials, and every refresh helper reads
    /// them, so they must be set before those helpers run.
    /// </summary>
    public class UIComposeEquipmentPopup : MonoBehaviour
    {
        /// <summary>
        /// Widget references wired in the inspector. matItems is indexed 0 and 1 for the first and
        /// second material slots. tabs must follow TabType order, because updateContents turns on
        /// the tab whose index equals (int)_tabType.
        /// </summary>
        [Serializable]
        private struct GUIComposeEquipmentPopup
        {
            public UILabel title;
            public UIMaterialItem[] matItems;
            public UIResultItem resultItem;
            public UIManaShardItem[] matShards;
            public UIToggle[] tabs;
            public UISprite spriteSortOrder;
            public UIScrollView scrollView;
            public GridController grid;
            public UILabel costInComposeBtn;
            public GameObject animRoot;
            public Animation animation;
            public string animationName;
            public ToolTipController tooltipController;
        }

        public delegate void OnCloseTimeCallback();
        public delegate void OnPreventBackButton(bool value);

        /// <summary>
        /// The order matters: tab index 0 is Weapon and 3 is Accessory. Boundary has no case in
        /// updateItemList's switch, so under it the category filter would let every equipment item
        /// of the right grade through.
        /// </summary>
        private enum TabType
        {
            Weapon,
            Armor,
            SubWeapon,
            Accessory,
            Boundary
        }

        /// <summary>
        /// One material slot. It holds the icon, the button that takes presses, a "selected"
        /// highlight shown while a candidate waits to be placed, and a close button that is shown
        /// only while the slot holds an item.
        /// </summary>
        [Serializable]
        private struct UIMaterialItem
        {
            public InventoryItemIcon item;
            public UIButton pressButton;
            public GameObject selected;
            public GameObject closeBtn;

            /// <summary>
            /// Null empties the slot. Otherwise the icon is shown, any pending highlight is
            /// dropped, and the press and close controls are enabled so the player can release or
            /// remove the material.
            /// </summary>
            public void setItem(InventoryItem inventoryItem)
            {
                if (null == inventoryItem)
                {
                    removeItem();
                    return;
                }

                item.gameObject.SetActive(true);
                item.setItemInfo(inventoryItem, true);

                setSelectable(false);

                pressButton.enabled = true;
                closeBtn.SetActive(true);
            }

            public void setSelectable(bool value)
            {
                selected.SetActive(value);
            }

            /// <summary>
            /// Disables pressing, so an empty slot ignores taps unless OnRegisteration enables it
            /// again for placement. The icon is reset before it is hidden.
            /// </summary>
            private void removeItem()
            {
                pressButton.enabled = false;

                closeBtn.SetActive(false);

                item.setEmptyIconInfo();
                setSelectable(false);

                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Result preview widgets: the target grade frame, a question mark shown until the type is
        /// known, the type icon and the level text.
        /// </summary>
        [Serializable]
        private struct UIResultItem
        {
            public UISprite resultGrade;
            public GameObject questionMark;
            public UISprite itemType;
            public UILabel itemLevel;
        }

        [Serializable]
        private struct UIManaShardItem
        {
            public ConsumableItemType.ManaShardType shardType;
            public UILabel amount;

            /// <summary>
            /// Maps the shard type to its consumable code, with any unlisted type falling back to
            /// the weapon shard code, then writes "required/held". The NGUI colour tag
            /// [FF0000]...[-] turns the text red when the held amount is short. For example, 30
            /// required with 12 held shows a red "30/12", while 30 required with 50 held shows a
            /// plain "30/50".
            /// </summary>
            public void updateAmount(int requiredAmount)
            {
                DataCode.Value consumeItemCode;

                switch (shardType)
                {
                    case ConsumableItemType.ManaShardType.ArmorManaShard:
                        {
                            consumeItemCode = PropertyTable.armorShardCode;
                            break;
                        }
                    case ConsumableItemType.ManaShardType.AccessoryManaShard:
                        {
                            consumeItemCode = PropertyTable.accessoryShardCode;
                            break;
                        }
                    case ConsumableItemType.ManaShardType.WeaponManaShard:
                    default:
                        {
                            consumeItemCode = PropertyTable.weaponShardCode;
                            break;
                        }
                }

                int amountItem = Account.instance.inventory.getConsumeItemAmount(consumeItemCode);

                if (amountItem < requiredAmount)
                {
                    amount.text = string.Format("[FF0000]{0}/{1}[-]", L10n.toIntString(requiredAmount), L10n.toIntString(amountItem));
                }
                else
                {
                    amount.text = string.Format("{0}/{1}", L10n.toIntString(requiredAmount), L10n.toIntString(amountItem));
                }
            }
        }

        [SerializeField]
        private GUIComposeEquipmentPopup guiLink;

        /// <summary>
        /// Target grade of the result. Candidates are items exactly one grade below it, and both
        /// gold and shard prices are chosen by this grade.
        /// </summary>
        private ItemGrade.Value _grade;        
        private TabType _tabType;

        private List<InventoryItem> _itemList = new List<InventoryItem>();

        private InventoryItem _firstItem;
        private InventoryItem _secondItem;
        private InventoryItem _resultItem;

        /// <summary>
        /// Sets the level direction in sortOrder: false lists higher levels first and true lists
        /// lower levels first. It also turns the sort arrow sprite by 180 degrees.
        /// </summary>
        private bool _ascendingGrade;

        private GameObject _itemTooltipObject;
        private ItemTooltip _itemTooltip;

        /// <summary>
        /// Id of a candidate accepted by OnRegisteration that is waiting for a slot press. 0 means
        /// nothing is pending, and the slot handlers test this before treating a press as a
        /// release.
        /// </summary>
        private UInt64 _currItemId;

        /// <summary>
        /// Set when a tooltip opens and cleared by its register or remove callbacks. OnCloseTooltip
        /// therefore refreshes the slots and grid only when the tooltip was dismissed without an
        /// action.
        /// </summary>
        private bool shouldUpdate;

        /// <summary>
        /// Enchant level an item must have reached to be used as a material. It is read in
        /// setComposeGrade and also decides which items sort first.
        /// </summary>
        private int maxEquipEnchant;

        private GUIDepthObject guiDepthObject;

        private DialogGameInfoUI _gameInfoUI;

        /// <summary>
        /// Local copies of the result animation settings, filled from guiLink on the first
        /// OnEnable. animTime caches the clip length so playEffectCoroutine knows how long to wait.
        /// </summary>
        private GameObject animRoot;
        private Animation animation;
        private string animName;
        private float animTime;

        /// <summary>
        /// Raised when the popup closes, from either gevClose or the depth object's close event.
        /// </summary>
        public OnCloseTimeCallback onCloseTimeCallback;
        /// <summary>
        /// Receives true when a successful compose starts its animation and false once the result
        /// tooltip is shown, so the owner can block back navigation in between.
        /// </summary>
        public OnPreventBackButton onPreventBackButton;

        /// <summary>
        /// Each field is filled only while it is still unset, so later enables keep the earlier
        /// values. Reading animation[animName].length needs the animation and its named clip to
        /// exist. The close event is installed only if the GUIDepthObject has none, so an event set
        /// elsewhere is kept.
        /// </summary>
        private void OnEnable()
        {
            if(null == animRoot)
            {
                animRoot = guiLink.animRoot;
            }

            if(string.IsNullOrEmpty(animName))
            {
                animName = guiLink.animationName;
            }

            if (null == animation)
            {
                animation = guiLink.animation;
            }

            // A length of zero counts as not yet read, so a clip of zero length would be looked up
            // again on every enable.
            if(0f == animTime)
            {
                animTime = animation[animName].length;
            }

            if(null == guiDepthObject)
            {
                guiDepthObject = gameObject.GetComponent<GUIDepthObject>();
            }

            if (null != guiDepthObject)
            {
                if (null == guiDepthObject.closeEvent)
                {
                    // Uses the same order as gevClose: the callback runs before the popup is
                    // hidden.
                    guiDepthObject.closeEvent = () =>
                    {
                        if (onCloseTimeCallback != null)
                        {
                            onCloseTimeCallback();
                        }

                        gameObject.SetActive(false);
                    };
                }
            }
        }

        /// <summary>
        /// The stored UI is refreshed after a successful compose to show the new gold amount, so it
        /// must be set before any compose completes.
        /// </summary>
        public void setGameInfoUI(DialogGameInfoUI gameInfoUI)
        {
            _gameInfoUI = gameInfoUI;
        }
        
        /// <summary>
        /// Entry point. It resets to the weapon tab, descending order and empty slots.
        /// SetActive(true) triggers OnEnable, which prepares the animation fields before
        /// updateContents draws anything.
        /// </summary>
        public void setComposeGrade(ItemGrade.Value targetGrade)
        {
            _grade = targetGrade;

            // Read on each open, so the enchant threshold and the sort rule follow the current
            // table.
            maxEquipEnchant = ItemEnhanceCostRate.getMaxEnhanceLevel(); 

            _tabType = TabType.Weapon;

            _firstItem = null;
            _secondItem = null;

            _ascendingGrade = false;

            gameObject.SetActive(true);

            updateContents();
        }

        private void updateContents()
        {
            // Puts the grade name, in that grade's colour, in front of the localized title.
            guiLink.title.text = string.Format("{0} {1}", Colors.makeColorNGUIText(ItemGrade.getText(_grade), Colors.getGradeColor(_grade)), L10n.getText("txt_ui_compose_equipment"));

            // Passes true so the scroll view goes back to its start, because the whole contents
            // changed.
            updateScrollList(true);

            updateMaterialShardsAndCost();

            updateMaterialItem(0, _firstItem);
            updateMaterialItem(1, _secondItem);

            updateResultItem();

            // Marks only the tab that matches _tabType, which relies on tabs being ordered like
            // TabType.
            for (int i = 0; i < guiLink.tabs.Length; ++i )
                guiLink.tabs[i].Set(i == (int)_tabType, true);
        }

        /// <summary>
        /// Index 0 is the first slot and 1 the second. Passing null empties the slot through
        /// setItem.
        /// </summary>
        private void updateMaterialItem(int index, InventoryItem item)
        {
            guiLink.matItems[index].setItem(item);
        }

        /// <summary>
        /// The grade frame sprite name is built by appending the grade's integer value; a grade
        /// with value 4 uses C_ItemGrade04. With both slots empty the level text is cleared.
        /// Otherwise the level comes from getResultLevelString, and updateItemType chooses between
        /// the question mark and a type icon.
        /// </summary>
        private void updateResultItem()
        {
            guiLink.resultItem.resultGrade.spriteName = "C_ItemGrade0"+(int)_grade;

            if (_firstItem == null && _secondItem == null)
            {
                guiLink.resultItem.questionMark.SetActive(true);
                guiLink.resultItem.itemLevel.text = string.Empty;

                updateItemType();
                return;
            }

            guiLink.resultItem.itemLevel.text = getResultLevelString();

            updateItemType();
        }

        /// <summary>
        /// The preview shows the lower of the two material levels, or the level of the only
        /// material placed. For example, levels 40 and 35 give "Lv 35", and a lone level-40 item
        /// gives "Lv 40".
        /// </summary>
        private string getResultLevelString()
        {
            if (_firstItem == null && _secondItem == null)
            {
                return string.Empty;
            }

            if (_firstItem == null)
            {
                return string.Format("Lv {0}", ((EquipmentItem)_secondItem).level);
            }
            else if (_secondItem == null)
            {
                return string.Format("Lv {0}", ((EquipmentItem)_firstItem).level);
            }
            else
            {
                int lvValue1 = ((EquipmentItem)_firstItem).level, lvValue2 = ((EquipmentItem)_secondItem).level;

                return string.Format("Lv {0}", (lvValue1 < lvValue2 ? lvValue1 : lvValue2));
            }
        }

        /// <summary>
        /// The result type counts as known only when both materials are present and share one equip
        /// type. One empty slot, or two different types, keeps the question mark. The icon then
        /// comes from the main-weapon or sub-weapon base icon helpers, or else from the enum name
        /// itself, so armor and accessory sprites must be named after their EquipType values.
        /// </summary>
        private void updateItemType()
        {
            EquipType.Value typeA = EquipType.Value.Invalid, typeB = EquipType.Value.Invalid;

            bool partly = false;

            if (_firstItem != null)
            {
                typeA = ((EquipmentItem)_firstItem).equipType;
            }

            if (_secondItem != null)
            {
                typeB = ((EquipmentItem)_secondItem).equipType;
            }

            if (typeA != EquipType.Value.Invalid && typeB != EquipType.Value.Invalid && typeA == typeB)
            {
                partly = true;
            }

            if (!partly)
            {
                guiLink.resultItem.questionMark.SetActive(true);
                guiLink.resultItem.itemType.gameObject.SetActive(false);
            }
            else
            {
                guiLink.resultItem.questionMark.SetActive(false);
                guiLink.resultItem.itemType.gameObject.SetActive(true);

                if (EquipType.isMainWeapon(typeA))
                {
                    guiLink.resultItem.itemType.spriteName = EquipType.mainWeaponBaseIcon(typeA);
                }
                else if (EquipType.isSubWeapon(typeA))
                {
                    guiLink.resultItem.itemType.spriteName = EquipType.subWeaponBaseIcon(typeA);
                }
                else
                {
                    guiLink.resultItem.itemType.spriteName = typeA.ToString();
                }
            }
        }

        /// <summary>
        /// Returns the shards this one material adds for the given shard type, or 0 when the item
        /// is null or belongs to another category. Weapon shards apply to anything that is neither
        /// gear nor accessory, armor shards to gear, and accessory shards to accessories. The row
        /// is looked up by item level, and the column is chosen by target grade; grades other than
        /// Legend, Artifact and Masterpiece cost nothing.
        /// </summary>
        private int getManaShardAmount(InventoryItem item, ConsumableItemType.ManaShardType shardType)
        {
            if (null == item)
            {
                return 0;
            }

            EquipTemplate itemTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(item.itemCode);

            switch (shardType)
            {
                case ConsumableItemType.ManaShardType.WeaponManaShard:
                    {
                        if (itemTemplate.isGear || itemTemplate.isAccessary)
                        {
                            return 0;
                        }
                        break;
                    }
                case ConsumableItemType.ManaShardType.ArmorManaShard:
                    {
                        if (!itemTemplate.isGear)
                        {
                            return 0;
                        }
                        break;
                    }
                case ConsumableItemType.ManaShardType.AccessoryManaShard:
                    {
                        if (!itemTemplate.isAccessary)
                        {
                            return 0;
                        }
                        break;
                    }
                default:
                    {
                        return 0;
                    }
            }

            EquipmentItem tempItem = (EquipmentItem)item;

            // Each material is priced at its own level, unlike getComposePrice, which uses the
            // lower of the two levels.
            EquipShopPriceTemplate priceTemplate = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(tempItem.level);

            if (_grade == ItemGrade.Value.Legend)
            {
                return (int)priceTemplate.shardLegendCompose;
            }
            else if (_grade == ItemGrade.Value.Artifact)
            {
                return (int)priceTemplate.shardRelicCompose;
            }
            else if (_grade == ItemGrade.Value.Masterpiece)
            {
                return (int)priceTemplate.shardMasterCompose;
            }

            return 0;
        }

        /// <summary>
        /// The gold cost is 0 until both slots are filled. It is looked up at the lower of the two
        /// levels and chosen by target grade, so levels 50 and 42 read the level-42 row. Grades
        /// other than Legend, Artifact and Masterpiece give 0.
        /// </summary>
        private int getComposePrice()
        {
            int price = 0;

            if (_firstItem == null || _secondItem == null)
            {
                return price;
            }

            EquipmentItem tempItemData1 = (EquipmentItem)_firstItem, tempItemData2 = (EquipmentItem)_secondItem;


            int level;

            // With equal levels this takes the second item's level, which is the same value.
            if (tempItemData1.level >= tempItemData2.level)
            {
                level = tempItemData2.level;
            }
            else
            {
                level = tempItemData1.level;
            }

            EquipShopPriceTemplate priceTemplate = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(level);

            if (_grade == ItemGrade.Value.Legend)
            {
                price = (int)priceTemplate.priceLegendCompose;
            }
            else if (_grade == ItemGrade.Value.Artifact)
            {
                price = (int)priceTemplate.priceRelicCompose;
            }
            else if (_grade == ItemGrade.Value.Masterpiece)
            {
                price = (int)priceTemplate.priceMasterCompose;
            }

            return price;
        }

        /// <summary>
        /// For each shard label, adds both materials' amounts for that label's type. A weapon
        /// paired with an armor piece therefore shows nonzero needs on both the weapon and the
        /// armor labels. The compose button shows the gold price, which stays 0 while a slot is
        /// empty.
        /// </summary>
        private void updateMaterialShardsAndCost()
        {
            UIManaShardItem[] shards;

            int i, length;

            ConsumableItemType.ManaShardType shardType;
            int amount;

            shards = guiLink.matShards;
            length = shards.Length;
            

            for (i = 0; i < length; ++i)
            {
                shardType = shards[i].shardType;
                amount = 0;

                amount += getManaShardAmount(_firstItem, shardType);
                amount += getManaShardAmount(_secondItem, shardType);

                shards[i].updateAmount(amount);
            }

            guiLink.costInComposeBtn.text = L10n.toIntString(getComposePrice());
        }

        /// <summary>
        /// Rebuilds the candidate list, then the grid cells. reposition resets the scroll view;
        /// slot changes pass false so the view stays where it is. The sort arrow is then turned to
        /// match _ascendingGrade.
        /// </summary>
        private void updateScrollList(bool reposition)
        {
            updateItemList();

            updateItems();

            if (reposition)
            {
                guiLink.scrollView.ResetPosition();
            }

            guiLink.grid.reposition();

            guiLink.spriteSortOrder.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, _ascendingGrade ? 180 : 0));
        }

        /// <summary>
        /// Collects candidates from the whole inventory. It keeps equipment-coded items that have a
        /// template, are exactly one grade below the target, match the current tab and are not
        /// already in a slot. The list is rebuilt from scratch on each call, so grid indexes refer
        /// to the latest order.
        /// </summary>
        private void updateItemList()
        {
            InventoryItem[] inventoryItems = Account.instance.inventory.getItems();

            // This relies on ItemGrade values being consecutive: for a target with value 4, the
            // filter keeps grade value 3.
            ItemGrade.Value grade = (ItemGrade.Value)((int)_grade - 1);

            int i, itemsLength;

            InventoryItem tempInventoryItem;
            UInt64 currMaterialItemId;

            DataCode.Value itemCode;
            EquipTemplate itemTemplate;

            _itemList.Clear();

            itemsLength = inventoryItems.Length;

            for (i = 0; i < itemsLength; ++i)
            {
                tempInventoryItem = inventoryItems[i];

                itemCode = tempInventoryItem.itemCode;

                if (DataCode.getCodeType(itemCode) != CodeType.Value.Equipment)
                    continue;

                itemTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);

                if(null == itemTemplate)
                {
                    continue;
                }

                if (itemTemplate.itemGrade != grade)
                {
                    continue;
                }

                switch (_tabType)
                {
                    case TabType.Weapon:
                        {
                            if (!itemTemplate.isMainWeapon)
                            {
                                continue;
                            }
                            break;
                        }
                    case TabType.SubWeapon:
                        {
                            if (!itemTemplate.isSubWeapon)
                            {
                                continue;
                            }
                            break;
                        }
                    case TabType.Armor:
                        {
                            if (!itemTemplate.isGear)
                            {
                                continue;
                            }
                            break;
                        }
                    case TabType.Accessory:
                        {
                            if (!itemTemplate.isAccessary)
                            {
                                continue;
                            }
                            break;
                        }
                }

                // Leaving out placed materials stops one item from being chosen for both slots.
                if (null != _firstItem)
                {
                    currMaterialItemId = tempInventoryItem.itemId;

                    if (_firstItem.itemId == currMaterialItemId)
                    {
                        continue;
                    }
                }

                if (null != _secondItem)
                {
                    currMaterialItemId = tempInventoryItem.itemId;

                    if (_secondItem.itemId == currMaterialItemId)
                    {
                        continue;
                    }
                }

                _itemList.Add(tempInventoryItem);
            }

            //sorting
            _itemList.Sort(sortOrder);
        }

        /// <summary>
        /// Items already at maxEquipEnchant come before those below it. Within each group items are
        /// ordered by level, highest first unless _ascendingGrade is set. For example, in
        /// descending order with levels 30 and 45, the result is 45 - 30 = 15, which puts the
        /// level-45 item first. Equal levels compare as 0, and List.Sort is unstable, so such items
        /// may swap places between refreshes.
        /// </summary>
        private int sortOrder(InventoryItem lhv, InventoryItem rhv)
        {
            EquipmentItem lhvEquipments = (EquipmentItem)lhv;
            EquipmentItem rhvEquipments = (EquipmentItem)rhv;

            int enchant1 = lhvEquipments.enchant;
            int enchant2 = rhvEquipments.enchant;

            if (enchant1 == maxEquipEnchant && enchant2 != maxEquipEnchant)
            {
                return -1;
            }
            else if (enchant1 != maxEquipEnchant && enchant2 == maxEquipEnchant)
            {
                return 1;
            }

            int level1 = lhvEquipments.level;
            int level2 = rhvEquipments.level;

            if (level1 == level2)
            {
                return 0;
            }

            if (!_ascendingGrade)
            {
                return level2 - level1;
            }
            else
            {
                return level1 - level2;
            }
        }

        /// <summary>
        /// Reuses grid cells. Cells past the list length are hidden, existing cells are shown again
        /// and refilled, and new cells are created only when the list grows past the grid's count.
        /// The click handler is attached only when a cell is created, so reused cells are not
        /// subscribed again.
        /// </summary>
        private void updateItems()
        {
            // MaterialItem 삭제
            GridController gridController = guiLink.grid;
            GameObject itemGameObject;
            int gridSize = gridController.getItemCount();
            int contentsSize;
            int deleteSize = gridSize - _itemList.Count;
            NormalItemSlot slotObject;

            // Walks the surplus cells at the end of the grid. With 10 cells and 7 items,
            // deleteSize is 3 and indexes 7, 8 and 9 are hidden. A deleteSize of zero or less runs
            // no iterations.
            for (int i = deleteSize - 1, index; i >= 0; --i)
            {
                index = gridSize - 1 - i;
                itemGameObject = gridController.getItemObject(index);

                itemGameObject.SetActive(false);
            }

            // MaterialItem 설정
            contentsSize = _itemList.Count;
            for (int i = 0; i < contentsSize; ++i)
            {
                if (i < gridSize)
                {
                    itemGameObject = gridController.getItemObject(i);

                    itemGameObject.SetActive(true);
                }
                else
                {
                    itemGameObject = gridController.addItem(false);

                    GridItemClick gridItemEvent = itemGameObject.GetComponent<GridItemClick>();
                    gridItemEvent.eventClicked += new GridItemClick.CallbackDelegate(OnItemClicked);
                }

                slotObject = itemGameObject.GetComponentInChildren<NormalItemSlot>();
                slotObject.setItemIcon();
                slotObject.inventoryItemIcon.setComposeEquipmentItemInfo(_itemList[i], maxEquipEnchant);
                // Clears any highlight left from an earlier click, since OnItemClicked turns it
                // on.
                slotObject.selectEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Flips the level order and scrolls back to the top.
        /// </summary>
        private void toggleSortOrder()
        {
            _ascendingGrade = !_ascendingGrade;

            updateScrollList(true);
        }

        /// <summary>
        /// Ignores presses on the tab already shown, which avoids a needless rebuild and scroll
        /// reset.
        /// </summary>
        private void changeTab(TabType targetType)
        {
            if (_tabType != targetType)
            {
                _tabType = targetType;

                updateScrollList(true);
            }
        }       

        /// <summary>
        /// Sets shouldUpdate before opening, so closing without registering or removing still
        /// refreshes the view. The option picks the tooltip mode: registration from the grid,
        /// release from a filled slot, or result after a compose. The same three callbacks are
        /// passed in every mode.
        /// </summary>
        private void showItemTooltip(InventoryItem inventoryItem, ItemComposeOption option)
        {
            EquipmentItem equipmentItem;

            shouldUpdate = true;

            equipmentItem = (EquipmentItem)inventoryItem;

            guiLink.tooltipController.displayCompose(inventoryItem, equipmentItem.getEquipSlot(), TooltipSource.EquipCompose, option, OnRegisteration, OnRemoveMaterial, OnCloseTooltip);
        }

        /// <summary>
        /// Accepts only indexes 0 and 1; any other index returns without changes. The grid rebuild
        /// keeps the scroll position and lets the removed item show up again as a candidate.
        /// </summary>
        private void removeMatItem(int index)
        {
            switch (index)
            {
                case 0:
                    {
                        _firstItem = null;
                        break;
                    }
                case 1:
                    {
                        _secondItem = null;
                        break;
                    }
                default:
                    {
                        return;
                    }
            }

            updateMaterialItem(index, null);

            updateScrollList(false);
        }

        /// <summary>
        /// Finds the pending _currItemId in the current candidate list and places it in the given
        /// slot; 0 means the first slot and any other value the second. If the id is no longer in
        /// the list, the slot becomes empty. The pending id and both highlights are then cleared so
        /// later presses act as normal slot presses, and the press buttons stay enabled only for
        /// filled slots.
        /// </summary>
        private void insertMatItem(int index)
        {
            InventoryItem temp_inventoryItem;

            int i;
            int arrLength;

            temp_inventoryItem = null;

            i = 0;
            arrLength = _itemList.Count;

            while (i < arrLength)
            {
                if (_itemList[i].itemId == _currItemId)
                {
                    temp_inventoryItem = _itemList[i];
                    break;
                }

                ++i;
            }

            _currItemId = 0;

            guiLink.matItems[0].selected.SetActive(false);
            guiLink.matItems[1].selected.SetActive(false);

            if (0 == index)
            {
                _firstItem = temp_inventoryItem;

                updateMaterialItem(0, _firstItem);
            }
            else
            {
                _secondItem = temp_inventoryItem;

                updateMaterialItem(1, _secondItem);
            }

            // Placing into a slot can replace an earlier material there. That earlier item then
            // shows up again in the grid once the list is rebuilt.
            guiLink.matItems[0].pressButton.enabled = (null == _firstItem) ? false : true;

            guiLink.matItems[1].pressButton.enabled = (null == _secondItem) ? false : true;

            updateMaterialShardsAndCost();

            updateScrollList(false);
        }

        /// <summary>
        /// Accepts only ids in the current candidate list whose enchant has reached
        /// maxEquipEnchant. A lower enchant shows a message box and returns false, while an id not
        /// in the list fails without a message.
        /// </summary>
        private bool enableCompose(UInt64 itemId)
        {
            EquipmentItem equipmentItem;
            InventoryItem inventoryItem;

            int i;
            
            int length;

            i = 0;
            inventoryItem = null;
            length = _itemList.Count;

            while (i < length)
            {
                if (_itemList[i].itemId == itemId)
                {
                    inventoryItem = _itemList[i];
                    break;
                }
                ++i;
            }

            if (null == inventoryItem)
            {
                return false;
            }

            equipmentItem = (EquipmentItem)inventoryItem;

            if (maxEquipEnchant > equipmentItem.enchant)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cannot_compose_equipment_by_enchant"));

                return false;
            }

            return true;
        }        

        #region Event        

        /// <summary>
        /// index is the grid cell index, and it matches _itemList because updateItems fills cells
        /// in list order.
        /// </summary>
        private void OnItemClicked(int index)
        {
            GameObject itemGameObject = guiLink.grid.getItemObject(index);

            //Check Selected Effect
            if (null != itemGameObject)
            {
                NormalItemSlot slotObject = itemGameObject.GetComponent<NormalItemSlot>();

                if (null != slotObject)
                {
                    slotObject.selectEffect.SetActive(true);
                }
            }

            showItemTooltip(_itemList[index], ItemComposeOption.Registeration);
        }

        /// <summary>
        /// Does not place the item yet. It stores the id and enables and highlights both slots, so
        /// the player's next slot press chooses where it goes through insertMatItem. Clearing
        /// shouldUpdate stops the tooltip close from redrawing the slots, which would drop those
        /// highlights.
        /// </summary>
        private void OnRegisteration(UInt64 itemId)
        {
            if (!enableCompose(itemId))
            {
                return;
            }

            shouldUpdate = false;

            _currItemId = itemId;

            guiLink.matItems[0].pressButton.enabled = true;
            guiLink.matItems[1].pressButton.enabled = true;

            guiLink.matItems[0].selected.SetActive(true);
            guiLink.matItems[1].selected.SetActive(true);
        }

        /// <summary>
        /// Clears whichever slot holds the id, checking the first slot before the second. Shards,
        /// cost and the result preview are redrawn in every case, but the grid is rebuilt only when
        /// something was removed.
        /// </summary>
        private void OnRemoveMaterial(UInt64 itemId)
        {
            bool removed = false;

            shouldUpdate = false;

            if (_firstItem != null && _firstItem.itemId == itemId)
            {
                _firstItem = null;

                updateMaterialItem(0, _firstItem);

                removed = true;
            }
            else if (_secondItem != null && _secondItem.itemId == itemId)
            {
                _secondItem = null;

                updateMaterialItem(1, _secondItem);

                removed = true;
            }

            updateMaterialShardsAndCost();

            updateResultItem();

            if (!removed)
            {
                return;
            }

            updateScrollList(false);
        }

        /// <summary>
        /// Runs only when the tooltip closed without a register or remove. It redraws both slots,
        /// which also clears any highlight, and rebuilds the grid, which clears the select effect
        /// set by OnItemClicked.
        /// </summary>
        private void OnCloseTooltip()
        {
            if (!shouldUpdate)
            {
                return;
            }

            shouldUpdate = false;

            updateMaterialItem(0, _firstItem);

            updateMaterialItem(1, _secondItem);

            updateScrollList(false);
        }

        /// <summary>
        /// A missing listener is allowed; the call is then skipped.
        /// </summary>
        private void preventBackButton(bool value)
        {
            if(null == onPreventBackButton)
            {
                return;
            }

            onPreventBackButton(value);
        }

        /// <summary>
        /// Needs both slots filled, then checks in order: neither material is locked, there is
        /// enough gold for getComposePrice, and there are enough weapon, armor and accessory
        /// shards. The first check that fails shows its message and stops, so each press shows at
        /// most one message. Shard totals follow the same per-material rule as the labels.
        /// </summary>
        private void tryComposeEquipment()
        {
            Account currAccount;

            int armorShardAmount, weaponShardAmount, accessoryShardAmount;

            if( null == _firstItem || null == _secondItem )
            {
                return;
            }

            currAccount = Account.instance;

            if( currAccount.inventory.islockedEquipment(_firstItem.itemId))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cant_compose_locked_item"));
                return;
            }

            if( currAccount.inventory.islockedEquipment(_secondItem.itemId))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cant_compose_locked_item"));
                return;
            }

            if (!currAccount.hasEnoughGold((uint)getComposePrice()))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"));
                return;
            }

            weaponShardAmount = getManaShardAmount(_firstItem, ConsumableItemType.ManaShardType.WeaponManaShard);
            weaponShardAmount += getManaShardAmount(_secondItem, ConsumableItemType.ManaShardType.WeaponManaShard);

            armorShardAmount = getManaShardAmount(_firstItem, ConsumableItemType.ManaShardType.ArmorManaShard);
            armorShardAmount += getManaShardAmount(_secondItem, ConsumableItemType.ManaShardType.ArmorManaShard);

            accessoryShardAmount = getManaShardAmount(_firstItem, ConsumableItemType.ManaShardType.AccessoryManaShard);
            accessoryShardAmount += getManaShardAmount(_secondItem, ConsumableItemType.ManaShardType.AccessoryManaShard);

            if(!currAccount.hasEnoughWeaponShard((UInt32)weaponShardAmount))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_weapon_manashard"));
                return;
            }

            if( !currAccount.hasEnoughArmorShard((UInt32)armorShardAmount))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_armor_manashard"));
                return;
            }

            if(!currAccount.hasEnoughAccessoryShard((UInt32)accessoryShardAmount))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_accessory_manashard"));
                return;
            }

            reqComposeEquipment();
        }

        /// <summary>
        /// Rewinds before playing so the clip starts from its first frame on each compose, then
        /// waits the cached clip length. updateContents runs only after the wait, so it redraws
        /// with the slots already emptied by onComposeEquipmentResult. The result tooltip opens
        /// after the animation root is hidden, and back navigation is allowed again at the very
        /// end.
        /// </summary>
        private IEnumerator playEffectCoroutine()
        {
            animRoot.SetActive(true);
            animation.Rewind(animName);
            animation.Play(animName);

            yield return new WaitForSeconds(animTime);

            animation.Stop(animName);

            updateContents();

            animRoot.SetActive(false);

            showItemTooltip(_resultItem, ItemComposeOption.Result);

            _resultItem = null;

            preventBackButton(false);
        }

        private void reqComposeEquipment()
        {            
            // Sends both materials' ids, codes and levels; the reply comes back through
            // onComposeEquipmentResult.
            SessionManager.instance.composeEquipment(Account.instance.id, _firstItem.itemId, _firstItem.itemCode, ((EquipmentItem)_firstItem).level, _secondItem.itemId, _secondItem.itemCode, ((EquipmentItem)_secondItem).level, onComposeEquipmentResult);
        }

        /// <summary>
        /// On success it blocks back navigation, adds the reward to the inventory, looks the reward
        /// up by data code for the result tooltip, and starts the animation. It then applies the
        /// gold and shard values from the reply, refreshes the game info UI, and removes both
        /// materials before emptying the slots. StartCoroutine runs the coroutine only up to its
        /// wait, so updateContents later sees the updated inventory and empty slots. On failure,
        /// the session manager's error handling receives the retry callback.
        /// </summary>
        private void onComposeEquipmentResult(RequestResultCode requestResultCode, ComposeEquipmentResult value, System.Action retryCallback)
        {
            if(SessionManager.isOK(requestResultCode))
            {
                ItemInfo resultItem;
                Account currAccount;
                Inventory currInventory;

                preventBackButton(true);

                currAccount = Account.instance;

                currInventory = currAccount.inventory;

                resultItem = value.reward;

                currInventory.createItem(resultItem, false);

                _resultItem = currInventory.getItem(resultItem.itemDataCode);

                StartCoroutine(playEffectCoroutine());

                currAccount.setGold((uint)value.cost);

                _gameInfoUI.updateContent();

                currInventory.setAmount(value.shard1);

                currInventory.setAmount(value.shard2);

                currInventory.removeItem(_firstItem.itemId);

                currInventory.removeItem(_secondItem.itemId);

                _firstItem = null;

                _secondItem = null;
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            }
        }

        #endregion

        #region Callable In GameObject        

        public void gevHelp()
        {
        }

        /// <summary>
        /// removeMatItem does not redraw shards, cost or the preview, so that is done here.
        /// </summary>
        public void gevRemoveFirstMatItem()
        {
            removeMatItem(0);

            updateMaterialShardsAndCost();

            updateResultItem();
        }  
      
        public void gevRemoveSecondMatItem()
        {
            removeMatItem(1);

            updateMaterialShardsAndCost();

            updateResultItem();
        }          

        /// <summary>
        /// A press has two meanings. With a pending id from OnRegisteration, it places that item in
        /// this slot. Otherwise a filled slot opens its release tooltip and an empty slot does
        /// nothing. insertMatItem already updates shards and cost, so only the result preview is
        /// redrawn here.
        /// </summary>
        public void gevPressedFirstItemSlot()
        {
            if (_currItemId != 0)
            {
                insertMatItem(0);

                updateResultItem();
                return;
            }

            if (null == _firstItem)
            {
                return;
            }

            showItemTooltip(_firstItem, ItemComposeOption.Release);
        }

        /// <summary>
        /// Same as the first-slot handler, for slot index 1.
        /// </summary>
        public void gevPressedSecondItemSlot()
        {
            if (_currItemId != 0)
            {
                insertMatItem(1);

                updateResultItem();
                return;
            }

            if(null == _secondItem)
            {
                return;
            }

            showItemTooltip(_secondItem, ItemComposeOption.Release);
        }

        /// <summary>
        /// Uses the same order as the depth object's close event: the callback runs first, then the
        /// popup is hidden.
        /// </summary>
        public void gevClose()
        {
            if (onCloseTimeCallback != null)
                onCloseTimeCallback();

            gameObject.SetActive(false);
        }  

        /// <summary>
        /// Tab handlers are wired from the scene, and each one rebuilds only when the tab actually
        /// changes.
        /// </summary>
        public void gevTabWeapon()
        {
            changeTab(TabType.Weapon);
        }

        public void gevTabSubWeapon()
        {
            changeTab(TabType.SubWeapon);
        }

        public void gevTabArmor()
        {
            changeTab(TabType.Armor);
        }

        public void gevTabAccessory()
        {
            changeTab(TabType.Accessory);
        }

        public void gevToggleSortOrder()
        {
            toggleSortOrder();
        }

        /// <summary>
        /// All checks happen in tryComposeEquipment, so a press with an empty slot does nothing.
        /// </summary>
        public void gevComposeEquipment()
        {
            tryComposeEquipment();
        }
        #endregion        
    }
}
