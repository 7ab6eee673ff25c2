/*
 * Holds owned costumes and, separately, the costume codes flagged as new. Item records enter
 * through initCostumeInventory or createCostume, which keep only costume-type codes, build a
 * CostumeItem from the costume table and copy up to two prefixes onto it. New flags follow a call
 * order: addNewCostume records a code, updateNewCostumes copies the records onto matching items,
 * and removeCostumeKey or removeCostumeKeys drop them. upgradeCostume replaces an owned costume
 * with its next grade and keeps its prefix slots.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Rs2.Protocol;

namespace Rs2
{
    public class CostumeInventory
    {
        /// <summary>
        /// Owned costumes in insertion order; lookups return the first match, and an upgraded
        /// costume moves to the end.
        /// </summary>
        private List<CostumeItem> _costumes = new List<CostumeItem>();
        /// <summary>
        /// Kept free of duplicates by addNewCostume and separate from the items' isNew flags until
        /// updateNewCostumes runs.
        /// </summary>
        private List<DataCode.Value> _newCostumeKeys = new List<DataCode.Value>();

        public bool hasNewCostume
        {
            get { return this._newCostumeKeys.Count > 0; }
        }

        public void initCostumeInventory(List<ItemInfo> costumeList)
        {
            // Only the costume list is reset; pending new keys survive a reload.
            this._costumes.Clear();
            for (int i = 0, count = costumeList.Count; i < count; i++)
            {
                ItemInfo _ii = costumeList[i];
                if (_ii.itemCount > 0)
                {
                    this.createCostume(_ii, true);
                }
            }
        }

        public CostumeItem getCostumeFromInventory(int costumeGroup)
        {
            for (int i = 0, count = this._costumes.Count; i < count; i++)
            {
                // Matches by group, so any grade of the group counts; with two grades owned, the
                // one added first wins.
                if (costumeGroup == CostumeCode.getCostumeGroupCode(this._costumes[i].costumeTemplate.costumeCode))
                {
                    return this._costumes[i];
                }
            }
            return null;
        }

        public CostumeItem getCostumeFromInventory(DataCode.Value costumeCode)
        {
            for (int i = 0, count = this._costumes.Count; i < count; i++)
            {
                if (costumeCode == this._costumes[i].costumeTemplate.costumeCode)
                {
                    return this._costumes[i];
                }
            }
            return null;
        }

        public void upgradeCostume(DataCode.Value costumeCode)
        {
            // Looks up by exact code, so a different grade of the same group does not match and
            // the call does nothing.
            CostumeItem _beforeItem = null;
            for (int i = 0, count = this._costumes.Count; i < count; i++)
            {
                if (costumeCode == this._costumes[i].costumeTemplate.costumeCode)
                {
                    _beforeItem = this._costumes[i];
                    break;
                }
            }
            if (_beforeItem == null)
            {
                return;
            }

            CostumeItem _item = _beforeItem.getNextGradeItem();
            if (_item == null)
            {
                return;
            }
            // The old item goes, and its new key with it. The next grade is then appended at the
            // end of the list and shares the old prefix slots.
            this.removeCostume(_beforeItem);
            this._costumes.Add(_item);
        }

        public CostumeItem[] getCostumes()
        {
            return this._costumes.ToArray();
        }

        public void addNewCostume(DataCode.Value costumeCode)
        {
            // Zero or negative codes are never recorded, and a code already present is skipped, so
            // adding the same code twice leaves one entry.
            if (costumeCode <= 0)
            {
                return;
            }
            for (int i = 0, count=this._newCostumeKeys.Count; i < count; i++)
            {
                if (this._newCostumeKeys[i] == costumeCode)
                {
                    return;
                }
            }
            this._newCostumeKeys.Add (costumeCode);
        }

        public void updateNewCostumes()
        {
            // Only sets flags to true: a costume whose key was removed keeps isNew until
            // removeCostumeKeys. Each key marks at most the first costume with that code.
            for (int i = 0, count = this._newCostumeKeys.Count;i < count; i++){
                for (int j = 0,count2=this._costumes.Count;j < count2;j++){
                    if (this._costumes[j].itemCode == this._newCostumeKeys[i])
                    {
                        this._costumes[j].isNew = true;
                        break;
                    }
                }
            }
        }

        public bool isNewCostume(DataCode.Value costumeCode)
        {
            for (int i = 0,count=this._newCostumeKeys.Count; i < count; i++)
            {
                if (this._newCostumeKeys[i] == costumeCode) return true;
            }
            return false;
        }

        public void removeCostumeKey(DataCode.Value costumeCode)
        {
            // Removes at most one entry, which is enough because addNewCostume never stores a code
            // twice; the item's isNew flag stays as it is.
            int index = -1;
            for (int i = 0, count = this._newCostumeKeys.Count; i < count; i++)
            {
                if (this._newCostumeKeys[i] == costumeCode)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                this._newCostumeKeys.RemoveAt(index);
            }
        }

        public void removeCostumeKeys()
        {
            for (int i = 0, count = this._costumes.Count; i < count; i++)
            {
                this._costumes[i].isNew = false;
            }
            this._newCostumeKeys.Clear();
        }

        public void createCostume(ItemInfo itemInfo,bool notNew = false)
        {
            if (itemInfo == null)
            {
                return;
            }
            CodeType.Value num = DataCode.getCodeType(itemInfo.itemDataCode);
            if (num != CodeType.Value.Costume)
            {
                return;
            }
            addCostume(itemInfo);
        }

        public bool hasCostume(DataCode.Value costumeCode)
        {
            if (this._costumes == null)
            {
                return false;
            }
            if (this._costumes.Count > 0)
            {
                for (int i = 0, count = this._costumes.Count; i < count; i++)
                {
                    // Compares groups, so owning any grade of a costume makes every grade code of
                    // that group report true.
                    if (CostumeCode.getCostumeGroupCode(this._costumes[i].costumeTemplate.costumeCode)
                        == CostumeCode.getCostumeGroupCode(costumeCode))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void addItem(CostumeItem costume, bool isNew = false)
        {
            if (costume == null)
            {
                return;
            }
            costume.isNew = isNew;
            this._costumes.Add(costume);
        }

        private void addCostume(ItemInfo itemInfo)
        {
            CostumeTemplate _template = CostumeTable.instance.getTemplate(itemInfo.itemDataCode);
            CostumeItem _item = new CostumeItem(_template, null, false);

            // Prefix code zero means an empty slot; the first code goes to slot 0 and the second
            // to slot 1, each with its own blessed value.
            if (itemInfo.prefixCode1 != 0U)
            {
                _item.prefixSlot.attachPrefix(0, new Prefix(itemInfo.prefixCode1, itemInfo.blessed1));
            }

            if (itemInfo.prefixCode2 != 0U)
            {
                _item.prefixSlot.attachPrefix(1, new Prefix(itemInfo.prefixCode2, itemInfo.blessed2));
            }
            this.addItem(_item, false);
        }

        private void removeCostume(CostumeItem costume)
        {
            // Loops until no equal entry remains, since List.Remove drops just the first.
            while (this._costumes.Contains(costume))
            {
                this._costumes.Remove(costume);
            }
            this.removeCostumeKey(costume.itemCode);
        }
    }
}
