/*
 * Models one owned or default piece of equipment. Its template supplies the item code and equip
 * type, while its own fields hold level, lock state, rarity and four option codes. setOptions
 * fills the option slots from an ItemInfo. CheckLevel and canEquip decide use by level and weapon
 * type, and getComparedLevelText colors the level label using CheckLevel's result.
 */
using Rs2.Protocol;

namespace Rs2
{
    public class EquipmentItem : InventoryItem
    {
        public const int MaxOptionCount = 4;

        public EquipTemplate itemTemplate;
        public bool isEquipNow;
        public bool isDefaultItem;
        public DataCode.Value[] options;
        public byte lockState;
        public int level;
        public int enchant;
        public short levelup_count;
        public byte rarity;
        public byte revisionPoint;
        public ItemPrefixSlot prefixSlot;

        /// <summary>
        /// One piece of equipment of itemTemplate, with empty prefix and option slots.
        /// isDefaultItem marks equipment that is not owned (a stand-in weapon or a bot's gear).
        /// </summary>
        public EquipmentItem(ulong itemId, EquipTemplate itemTemplate, int level, byte lockState, byte rarity, byte revisionPoint, bool isDefaultItem = false)
        {
            this.itemId = itemId;
            this.itemTemplate = itemTemplate;
            this.level = level;
            this.lockState = lockState;
            this.rarity = rarity;
            this.revisionPoint = revisionPoint;
            this.isDefaultItem = isDefaultItem;
            setAmount(1);
            // The array always has MaxOptionCount slots. setOptions fills them by position and
            // leaves any slot without a valid code at its default value.
            this.options = new DataCode.Value[MaxOptionCount];
            this.prefixSlot = new ItemPrefixSlot();
        }

        public override DataCode.Value itemCode
        {
            get { return itemTemplate.equipCode; }
        }

        public EquipType.Value equipType
        {
            get { return itemTemplate.equipType; }
        }

        public ItemGrade.Value grade
        {
            get 
            {
                // The rarity byte is cast straight to ItemGrade, so a rarity of 2 reads as the
                // grade whose value is 2.
                return (ItemGrade.Value)rarity; 
            }
        }

        /// <summary>
        /// Only valid codes overwrite a slot. An invalid code leaves the slot as it was, so a
        /// second call can keep options from the first.
        /// </summary>
        public void setOptions(ItemInfo itemInfo)
        {
            if (DataCode.isValid(itemInfo.optionDataCode1))
            {
                options[0] = itemInfo.optionDataCode1;
            }

            if (DataCode.isValid(itemInfo.optionDataCode2))
            {
                options[1] = itemInfo.optionDataCode2;
            }

            if (DataCode.isValid(itemInfo.optionDataCode3))
            {
                options[2] = itemInfo.optionDataCode3;
            }

            if (DataCode.isValid(itemInfo.optionDataCode4))
            {
                options[3] = itemInfo.optionDataCode4;
            }
        }

        public bool CheckLevel(int currentLevel)
        {
            // A level of zero or below fails whatever currentLevel is. Otherwise a level of 10
            // passes for currentLevel 10 or higher.
            if (level <= 0)
            {
                return false;
            }

            return currentLevel >= level;
        }        

        public string getComparedLevelText(int currentLevel)
        {
            // The itemValid color marks a level the current level has not reached.
            return Colors.makeColorNGUIText("Lv" + L10n.toIntString(level), CheckLevel(currentLevel) == false ? Colors.itemValid : Colors.normalColor);
        }

        public bool canEquip(AvatarBase target)
        {
            if (level <= 0)
            {
                return false;
            }

            if (target == null)
            {
                return false;
            }

            if (EquipType.isValid(equipType) == false)
            {
                return false;
            }

            // Defense types fit any non-null target. Other types must equal the target's main or
            // sub weapon type.
            if (EquipSlot.isDefense(equipType))
            {
                return true;
            }
            else
            {
                if (equipType == target.mainWeaponEquipType)
                {
                    return true;
                }
                else
                {
                    return equipType == target.subWeaponEquipType;
                }
            }
        }

        public EquipSlot.Value getEquipSlot()
        {
            return EquipSlot.getEquipSlot(equipType);
        }
    }
}
