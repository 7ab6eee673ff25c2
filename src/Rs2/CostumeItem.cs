/*
 * Models one owned costume as an inventory item whose code, group, grade and name all come from
 * its costume template. getNextGradeItem builds the upgrade target from the same group with the
 * grade code one higher and reuses the current prefix slots, which CostumeInventory.upgradeCostume
 * relies on.
 */
using UnityEngine;

namespace Rs2
{
    public class CostumeItem : InventoryItem
    {
        public CostumeTemplate costumeTemplate;
        public bool isEquipNow;
        public ItemPrefixSlot prefixSlot;

        public CostumeItem(CostumeTemplate costumeTemplate)
            : this(costumeTemplate, null, false)
        {
        }

        /// <summary>
        /// A costume of costumeTemplate. A given prefixSlot is shared, not copied, so an upgraded
        /// costume keeps its prefixes; null gives empty slots.
        /// </summary>
        public CostumeItem(CostumeTemplate costumeTemplate, ItemPrefixSlot prefixSlot, bool isEquipNow)
        {
            this.costumeTemplate = costumeTemplate;
            this.prefixSlot = (prefixSlot != null) ? prefixSlot : new ItemPrefixSlot();
            this.isEquipNow = isEquipNow;
            // Every costume counts as a single unit.
            setAmount(1);
        }

        public override DataCode.Value itemCode
        {
            get { return this.costumeTemplate.costumeCode; }
        }

        public int costumeGroupCode
        {
            get { return CostumeCode.getCostumeGroupCode(this.itemCode); }
        }

        public bool isBasic
        {
            get { return CostumeGrade.Basic == CostumeCode.getCostumeGrade(this.costumeTemplate.costumeCode); }
        }

        public bool isUpgraded
        {
            get { return CostumeGrade.Upgraded == CostumeCode.getCostumeGrade(this.costumeTemplate.costumeCode); }
        }

        public bool canWear(AvatarBase target)
        {
            if (target == null)
            {
                return false;
            }
            if (target.isPlayer){
                Avatar avatar = target as Avatar;
                // Only player avatars can wear a costume, and only one made for their job type.
                return avatar.jobType == this.costumeTemplate.jobType;
            }
            return false;
        }

        public string getName()
        {
            return L10n.getDataCodeName(this.costumeTemplate.costumeCode);
        }

        public CostumeItem getNextGradeItem()
        {
            int _costumeGroupCode = CostumeCode.getCostumeGroupCode(this.costumeTemplate.costumeCode);
            // For example, a costume at grade code 1 asks the table for the code of grade 2 in the
            // same group; if the table has none, the costume is at its top grade and null is
            // returned.
            int _nextCostumeGradeCode = CostumeCode.getCostumeGradeCode(this.costumeTemplate.costumeCode) + 1;
            DataCode.Value _nextCostumeCode = CostumeCode.getCostumeCode(_costumeGroupCode, _nextCostumeGradeCode);
            CostumeTemplate _nextTemplete = CostumeTable.instance.getTemplate(_nextCostumeCode);
            if (_nextTemplete == null)
            {
                return null;
            }
            // The slot object is passed along, so prefix changes on either item show on both.
            return new CostumeItem(_nextTemplete, this.prefixSlot, false);

        }
    }
}
