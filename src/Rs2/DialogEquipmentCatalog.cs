/*
 * Shows a dialog that lists equipment templates by tab, by equipment type and by grade, and marks
 * which items the account has catalog entries for and which entries have rewards. Each full
 * refresh copies the account's catalog into a local dictionary, builds the item and type lists for
 * the current tab, rebuilds the type icons (selecting the first) and then the item icons for the
 * selected type and grade filter. The type and item index lists run in parallel with their icon
 * lists, so click indexes map straight back to codes. Claiming a reward sends a session request
 * and, on success, refreshes the data while keeping the selected type and filter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class DialogEquipmentCatalog : DialogBase
    {
        #region Gui Parts

        [System.Serializable]
        private struct GUIDialogEquipmentCatalog
        {
            public UILabel typeTitleLebel;
            public UILabel itemTitleLabel;
            public GameObject filterPopup;
            public UILabel filterLabel;
            public UIScrollView typeScrollView;
            public GridController typeGridController;
            public UIScrollView itemScrollView;
            public GridController itemGridController;
            public ItemTooltip itemTooltip;
            public GameObject[] newFlags;
        }

        /// <summary>
        /// Inspector-wired widgets; newFlags is indexed in tab order (weapon, armor, sub weapon,
        /// accessories) and needs at least four slots.
        /// </summary>
        [SerializeField]
        GUIDialogEquipmentCatalog guiLinker;

        #endregion

        #region variables

        /// <summary>
        /// The numeric order matches the newFlags and tabNewFlags indexes; Boundary matches no case
        /// in getCatalogData, so it would produce empty lists.
        /// </summary>
        private enum EquipmentTabType
        {
            Weapon = 0,
            Armor,
            SubWeapon,
            Accessories,
            Boundary
        };

        /// <summary>
        /// Templates enumerated up to and including this code are skipped; only the ones after it
        /// can appear in the catalog.
        /// </summary>
        private const DataCode.Value catalogStartEquipCode = (DataCode.Value)34144257;

        private EquipmentTabType _equipType;
        private CategoryType _categoryType;
        /// <summary>
        /// Invalid means no grade filter: updateIcon then keeps every grade.
        /// </summary>
        private ItemGrade.Value _filterGrade;

        // copy data
        private List<EquipTemplate> _itemList = new List<EquipTemplate>();      // all item, for sort and filter. template is static.
        /// <summary>
        /// Holds codes in display order, index for index with itemIcons, so icon click indexes look
        /// up codes here.
        /// </summary>
        private List<DataCode.Value> filterdItemList = new List<DataCode.Value>();   // filtered item code.
        /// <summary>
        /// Index for index with typeIcons after sorting; it is built from templates only, not from
        /// account data, so its length stays the same for a given tab.
        /// </summary>
        private List<EquipType.Value> _typeList = new List<EquipType.Value>(); // for find lack of type index.

        private EquipType.Value selectedType;  // selected equipment type in type-tab.
        private List<EquipmentCatalogTypeIcon> typeIcons = new List<EquipmentCatalogTypeIcon>();
        private List<EquipmentCatalogItemIcon> itemIcons = new List<EquipmentCatalogItemIcon>();

        // types shown with the new flag.
        private List<EquipType.Value> _newRewardTypeList = new List<EquipType.Value>();

        /// <summary>
        /// Snapshot of the account's catalog, refilled on each getCatalogData call; a key present
        /// means the account has that item's catalog entry.
        /// </summary>
        Dictionary<DataCode.Value, Rs2.Protocol.CatalogData> _accountEquipCatalogs = new Dictionary<DataCode.Value, Rs2.Protocol.CatalogData>();

        #endregion

        #region manage methods

        public override void onActivateDialogMenu()
        {
            // The base call runs before uiUpdate.
            base.onActivateDialogMenu();

            uiUpdate();
        }

        public override void backFromOtherDialogMenu()
        {
            // Returning from another menu rebuilds everything and resets the filter and the type
            // selection.
            base.backFromOtherDialogMenu();

            updateContents();
        }

        #endregion

        #region for fast update

        //  get catalog at account info. (alredy acuired)
        private void getCatalogData()
        {
            // Clearing first is needed because Dictionary.Add throws on a key that already exists.
            _accountEquipCatalogs.Clear();

            //  data add.
            foreach (KeyValuePair<DataCode.Value, Rs2.Protocol.CatalogData> data in Singleton<Account>.instance.equipCatalogs)
                _accountEquipCatalogs.Add(data.Key, data.Value);

            _itemList.Clear();
            _typeList.Clear();
            _newRewardTypeList.Clear();

            // The template enumeration order decides which templates count as after the start
            // code.
            IEnumerator<EquipTemplate> enumerator = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.templates.GetEnumerator();
            // This loop only moves the enumerator forward; if the start code is never found it
            // uses up the enumerator and the loop below adds nothing.
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.equipCode == catalogStartEquipCode)
                {
                    break;
                }
            }

            // A continue inside the switch moves to the next template, so a template whose flag
            // does not match the current tab is skipped.
            while (enumerator.MoveNext())
            {
                switch(_equipType)
                {
                    case EquipmentTabType.Weapon:
                        if (enumerator.Current.isMainWeapon == false)
                        {
                            continue;
                        }
                        addCatalogList(enumerator.Current);
                        break;
                    case EquipmentTabType.Armor:
                        if (enumerator.Current.isGear == false)
                        {
                            continue;
                        }
                        addCatalogList(enumerator.Current);
                        break;
                    case EquipmentTabType.Accessories:
                        if (enumerator.Current.isAccessary == false)
                        {
                            continue;
                        }
                        addCatalogList(enumerator.Current);
                        break;
                    case EquipmentTabType.SubWeapon:
                        if (enumerator.Current.isSubWeapon == false)
                        {
                            continue;
                        }
                        addCatalogList(enumerator.Current);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds every template passed in, records its type once, and marks the type as having a
        /// reward when the account entry's hasReward is non-zero.
        /// </summary>
        private void addCatalogList(EquipTemplate template)
        {
            _itemList.Add(template);

            EquipType.Value equipType = template.equipType;
            if (_typeList.Contains(equipType) == false)
            {
                _typeList.Add(equipType);
            }

            DataCode.Value equipCode = template.equipCode;
            addNewRewardTypeList(equipType, equipCode);
        }

        /// <summary>
        /// Needed order: data must be loaded before the tab flags and type icons read it, and
        /// updateType triggers the item list through the first type icon.
        /// </summary>
        public void updateContents()
        {
            // AccountInfo reference data is update.
            getCatalogData();

            _filterGrade = ItemGrade.Value.Invalid;
            selectedType = EquipType.Value.Invalid;

            // Clears the tooltip; if the type list turns out empty, it stays cleared.
            guiLinker.itemTooltip.displayCatalog(null, false);

            init(L10n.getText("txt_ui_equipment_catalog"), gameObject);

            updateRewardNewFlagsForTabs();

            updateType();
        }

        //  update top-tab.
        private void updateType()
        {
            // type-list sort.
            _typeList.Sort(sortTypes);

            // type-list re-create.
            typeIcons.Clear();
            guiLinker.typeGridController.removeAllItem();
            createTypeIcons();
        }

        /// <summary>
        /// Selecting index 0 runs updateCatalog; with no types, selectedType stays Invalid and the
        /// item grid is not rebuilt here.
        /// </summary>
        private void createTypeIcons()
        {
            int count = _typeList.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject iconObject = guiLinker.typeGridController.addItem(false);
                EquipmentCatalogTypeIcon icon = iconObject.GetComponent<EquipmentCatalogTypeIcon>();
                EquipType.Value type = _typeList[i];
                icon.updateContent(type, hasNewRewardType(type));
                typeIcons.Add(icon);
                // Icons come fresh from the cleared grid, so each one gets a single click handler.
                iconObject.GetComponent<GridItemClick>().eventClicked += doSelectType;

                if (i == 0)
                {
                    selectedType = _typeList[0];
                    icon.select(true);
                    updateCatalog();
                    guiLinker.typeScrollView.ResetPosition();
                }
                else
                {
                    typeIcons[i].select(false);
                }
            }

            guiLinker.typeGridController.reposition();
        }

        /// <summary>
        /// Ascending by enum value, e.g. values 5 and 2 give 3, so 2 sorts first.
        /// </summary>
        private int sortTypes(EquipType.Value lhs, EquipType.Value rhs)
        {
            return (int)lhs - (int)rhs;
        }

        // select type from type-tab.
        private void doSelectType(int index)
        {
            for (int i = 0, count = typeIcons.Count; i < count; ++i)
                typeIcons[i].select(index == i);

            selectedType = _typeList[index];
            updateCatalog();
        }

        // update catalog middle. ( filter button & item-list. )
        private void updateCatalog()
        {
            // Also called by setGradeFilter, so every filter change closes the popup and relabels
            // it in the grade's color.
            guiLinker.itemTitleLabel.text = selectedType.getString();

            guiLinker.filterPopup.SetActive(false);
            guiLinker.filterLabel.text = _filterGrade.getText().makeColorNGUIText(_filterGrade.getGradeColor());

            updateIcon();
        }

        //  update middle-tab.
        private void updateIcon()
        {
            itemIcons.Clear();
            filterdItemList.Clear();
            guiLinker.itemGridController.removeAllItem();

            //  total filter.
            if (_filterGrade == ItemGrade.Value.Invalid)
            {
                for (int i = 0, count = _itemList.Count; i < count; ++i)
                {
                    if (selectedType == _itemList[i].equipType)
                        filterdItemList.Add(_itemList[i].equipCode);
                }

                filterdItemList.Sort(sortEquipments);
            }
            else
            {
                for (int i = 0, count = _itemList.Count; i < count; ++i)
                {
                    if (selectedType != _itemList[i].equipType)
                        continue;

                    if (_itemList[i].itemGrade != _filterGrade)
                        continue;

                    filterdItemList.Add(_itemList[i].equipCode);
                }

                filterdItemList.Sort(sortEquipments);
            }

            createItemIcons();
        }

        /// <summary>
        /// The first icon is selected and shown in the tooltip, and the scroll view is reset to the
        /// top.
        /// </summary>
        private void createItemIcons()
        {
            for (int i = 0, count = filterdItemList.Count; i < count; ++i)
            {
                DataCode.Value itemCode = filterdItemList[i];
                GameObject iconObject = guiLinker.itemGridController.addItem(false);
                EquipmentCatalogItemIcon icon = iconObject.GetComponent<EquipmentCatalogItemIcon>();

                bool hasCatalogData = _accountEquipCatalogs.ContainsKey(itemCode);
                bool hasReward = false;
                if (hasCatalogData)
                {
                    // The flag passed on is true only when the entry's hasReward is zero; items
                    // with no catalog entry pass false.
                    hasReward = _accountEquipCatalogs[itemCode].hasReward == 0;
                }

                icon.updateContent(i, itemCode, hasCatalogData, hasReward);
                itemIcons.Add(icon);

                if (i == 0)
                {
                    icon.select(true);
                    EquipTemplate template = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(filterdItemList[0]);
                    guiLinker.itemTooltip.displayCatalog(template, hasCatalogData);
                    guiLinker.itemScrollView.ResetPosition();
                }
                else
                {
                    itemIcons[i].select(false);
                }

                // Handlers are attached after updateContent, on icons just created from the
                // cleared grid.
                icon.selectItem += doSelectItem;
                icon.receiveReward += doReceiveRewardItem;
            }

            guiLinker.itemGridController.reposition();
        }

        /// <summary>
        /// Order: entries with a non-zero hasReward first, then other catalog entries, then items
        /// without entries; ties fall to higher grade, then name. Example: both lack entries, lhs
        /// grade 3 and rhs grade 1 gives 1 - 3 = -2, so lhs comes first.
        /// </summary>
        private int sortEquipments(DataCode.Value lhs, DataCode.Value rhs)
        {
            bool lhsHasCatalog = _accountEquipCatalogs.ContainsKey(lhs);
            bool rhsHasCatalog = _accountEquipCatalogs.ContainsKey(rhs);

            //  have reward sort.
            if (lhsHasCatalog && rhsHasCatalog)
            {
                bool lhsHasReward = _accountEquipCatalogs[lhs].hasReward != 0;
                bool rhsHasReward = _accountEquipCatalogs[rhs].hasReward != 0;
                if(lhsHasReward && !rhsHasReward)
                {
                    return -1;
                }
                else if(!lhsHasReward && rhsHasReward)
                {
                    return 1;
                }
            }

            // Reached when both have entries with the same reward state, or when at least one has
            // no entry.
            if(!lhsHasCatalog && rhsHasCatalog)
            {
                return 1;
            }
            else if(lhsHasCatalog && !rhsHasCatalog)
            {
                return -1;
            }

            EquipTemplate lhsTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(lhs);
            EquipTemplate rhsTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(rhs);

            //  grade sort.
            {
                // Subtracting in the order rhs minus lhs puts higher grades first.
                int sortGrade = (int)rhsTemplate.itemGrade - (int)lhsTemplate.itemGrade;
                if (sortGrade != 0) return sortGrade;
            }

            //  name sort.
            return compareName(lhsTemplate, rhsTemplate);
        }

        /// <summary>
        /// With CategoryType.Weaponry it compares attack points, otherwise defense points, highest
        /// first, with each template's own grade; ties fall to compareName.
        /// </summary>
        private int comparePoint(EquipTemplate lhs, EquipTemplate rhs)
        {
            int rst = 0;

            //  category.
            switch (_categoryType)
            {
                case CategoryType.Weaponry:
                    rst = (rhs.getAttackPoint(1, 1, rhs.itemGrade) - lhs.getAttackPoint(1, 1, lhs.itemGrade));
                    break;
                default:
                    rst = (rhs.getDefensePoint(1, 1, rhs.itemGrade) - lhs.getDefensePoint(1, 1, lhs.itemGrade));
                    break;
            }

            if (rst != 0)
            {
                return rst;
            }

            return compareName(lhs, rhs);
        }

        /// <summary>
        /// Uses string.Compare on the localized names, which is culture-sensitive, so the order can
        /// differ between languages.
        /// </summary>
        private int compareName(EquipTemplate lhs, EquipTemplate rhs)
        {
            return string.Compare(L10n.getDataCodeName(lhs.equipCode), L10n.getDataCodeName(rhs.equipCode));
        }

        //  select from item-tab.
        private void doSelectItem(int index)
        {
            for (int i = 0, count = itemIcons.Count; i < count; ++i)
                itemIcons[i].select(index == i);

            DataCode.Value itemCode = filterdItemList[index];
            EquipTemplate template = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(itemCode);
            guiLinker.itemTooltip.displayCatalog(template, _accountEquipCatalogs.ContainsKey(itemCode));
        }

        //  change or refresh icon by filter.
        private void setGradeFilter(ItemGrade.Value grade)
        {
            if (_filterGrade == grade)
            {
                guiLinker.filterPopup.SetActive(false);
                return;
            }

            _filterGrade = grade;
            updateCatalog();
        }

        //  change catalog type.
        private void changeTab(EquipmentTabType newType)
        {
            // Choosing the current tab does nothing, so the selection and filter are kept.
            if (_equipType == newType)
                return;

            _equipType = newType;
            // A new tab goes through a full rebuild, which resets the filter and selects the first
            // type.
            updateContents();
        }

        /// <summary>
        /// Sets each tab's new flag when any account catalog entry with a non-zero hasReward
        /// matches that tab. The start code cutoff does not apply here.
        /// </summary>
        private void updateRewardNewFlagsForTabs()
        {
            //  new flag state of each tab.
            List<bool> tabNewFlags = new List<bool>(4);
            tabNewFlags.Add(false);
            tabNewFlags.Add(false);
            tabNewFlags.Add(false);
            tabNewFlags.Add(false);

            IEnumerator<KeyValuePair<DataCode.Value, Rs2.Protocol.CatalogData>> enumerator = _accountEquipCatalogs.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Rs2.Protocol.CatalogData data = enumerator.Current.Value;
                EquipTemplate template = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(data.dataCode);
                // Skips entries whose code has no equip template.
                if (template == null)
                {
                    continue;
                }

                if (data.hasReward == 0)
                {
                    continue;
                }

                // The else-if chain sets at most one flag per entry; a template whose first
                // matching flag is already set can still set a later one, e.g. a main weapon that
                // also has isGear sets flag 1 once flag 0 is set.
                if (!tabNewFlags[0] && template.isMainWeapon)
                {
                    tabNewFlags[0] = true;
                }
                else if (!tabNewFlags[1] && template.isGear)
                {
                    tabNewFlags[1] = true;
                }
                else if (!tabNewFlags[2] && template.isSubWeapon)
                {
                    tabNewFlags[2] = true;
                }
                else if (!tabNewFlags[3] && template.isAccessary)
                {
                    tabNewFlags[3] = true;
                }

                // Stops early once all four are set, since later entries cannot change anything.
                if (tabNewFlags[0] && tabNewFlags[1] && tabNewFlags[2] && tabNewFlags[3])
                {
                    break;
                }
            }

            for (int i = 0; i < tabNewFlags.Count; ++i)
            {
                // Null slots in the inspector array are skipped; the array still needs four
                // entries.
                if(null != guiLinker.newFlags[i])
                {
                    guiLinker.newFlags[i].SetActive(tabNewFlags[i]);
                }
            }
        }

        /// <summary>
        /// Records equipType once for an item whose account entry has a non-zero hasReward; items
        /// without an entry add nothing.
        /// </summary>
        private void addNewRewardTypeList(EquipType.Value equipType, DataCode.Value equipCode)
        {
            if (_accountEquipCatalogs.ContainsKey(equipCode) == false)
            {
                return;
            }

            if (_accountEquipCatalogs[equipCode].hasReward == 0)
            {
                return;
            }

            for (int i = 0; i < _newRewardTypeList.Count; ++i)
            {
                if (_newRewardTypeList[i] == equipType)
                {
                    return;
                }
            }

            _newRewardTypeList.Add(equipType);
        }

        /// <summary>
        /// Linear search; the list holds at most one entry per type in the current tab.
        /// </summary>
        private bool hasNewRewardType(EquipType.Value type)
        {
            //  check new type.
            for (int i = 0; i < _newRewardTypeList.Count; ++i)
            {
                if (_newRewardTypeList[i] == type)
                    return true;
            }

            return false;
        }

        private void doReceiveRewardItem(int index)
        {
            // The code is read before the request, so the callback keeps this item even if the
            // list is rebuilt in the meantime.
            DataCode.Value itemCode = filterdItemList[index];

            MonoSingleton<SessionManager>.instance.getEquipmentCatalogReward(Singleton<Account>.instance.id, itemCode,
            (requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    // Updates the account data first so that getCatalogData in updateAfterReward
                    // sees the claimed reward.
                    Singleton<Account>.instance.updateReceivedCatalogRewerd(itemCode);

                    // Refreshes only when the dialog is inactive or its menu is the current one.
                    if (this.isActive == false ||
                        MonoSingleton<DialogMenuManager>.instance.currnetMenu == menuType)
                    {
                        updateAfterReward();
                    }
                    updateGameInfoPost();

                    MonoSingleton<CommonMessageBox>.instance.showOk(
                        string.Format(L10n.getText("txt_msg_received_catalog_reward"), ContentHelper.Item.getItemName(itemCode))
                    );
                }
                else
                {
                    // On failure the session manager handles the error code and gets the retry
                    // callback.
                    MonoSingleton<SessionManager>.instance.requestErrorAction(
                    requestResultCode,
                    retryCallback
                    );
                }
            }
            );
        }

        /// <summary>
        /// Refreshes after a claim without rebuilding the type icons, keeping selectedType and
        /// _filterGrade. This works because _typeList depends only on the templates and the tab, so
        /// after sorting it lines up with the existing typeIcons.
        /// </summary>
        private void updateAfterReward()
        {
            getCatalogData();
            init(L10n.getText("txt_ui_equipment_catalog"), gameObject);
            updateRewardNewFlagsForTabs();

            _typeList.Sort(sortTypes);

            for (int i = 0, count = _typeList.Count; i < count; ++i)
            {
                EquipType.Value type = _typeList[i];
                typeIcons[i].updateContent(type, hasNewRewardType(type));
                typeIcons[i].select(selectedType == type);
            }

            // The item grid is fully rebuilt, so the first item becomes selected again.
            updateIcon();
        }

        #endregion

        #region event

        /// <summary>
        /// UI event handlers; each tab button goes through changeTab, which ignores the tab already
        /// shown.
        /// </summary>
        public void gevWeaponTab()
        {
            changeTab(EquipmentTabType.Weapon);
        }

        public void gevArmorTab()
        {
            changeTab(EquipmentTabType.Armor);
        }

        public void gevSubWeaponTab()
        {
            changeTab(EquipmentTabType.SubWeapon);
        }

        public void gevAccessoriesTab()
        {
            changeTab(EquipmentTabType.Accessories);
        }

        //  show grade filter popup.
        public void gevOpenFilterPopup()
        {
            // Toggles the popup; choosing a grade or rebuilding the list closes it again.
            guiLinker.filterPopup.SetActive(!guiLinker.filterPopup.activeSelf);
        }

        public void gevFilterTotal()
        {
            // Invalid clears the grade filter so that every grade is listed.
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

        #endregion
    }
}
