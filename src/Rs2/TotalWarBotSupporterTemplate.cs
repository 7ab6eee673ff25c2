/*
 * Wraps one schema row for a total war bot supporter and exposes its NPC group, grade and level
 * along with per-slot equipment columns. getEquipment joins two per-slot lookups with EquipTable.
 * It reads the slot's equipment code and level from the row, resolves the code to an equip
 * template, and builds an equipment item from these. If any step comes up empty, it gives null.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Rs2;

namespace Rs2
{
public class TotalWarBotSupporterTemplate : BaseDataTemplate<Schemas.totalwar_bot_supporter_t>
    {
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TotalWarBotSupporterTemplate(Schemas.totalwar_bot_supporter_t entry)
            : base(entry)
        {
        }

        #endregion
        #region Public Properties
        public DataCode.Value totalWarBotSupporterCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (DataCode.Value) entry.totalwar_bot_supporter_code;    
               }
        }

        public uint npcGroupIndex {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.npc_group_index;    
               }
        }

        public uint npcGrade {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.npc_grade;    
               }
        }

        public uint npcLevel {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.npc_level;    
               }
        }
        #endregion

        /// <summary>
        /// Returns null in three cases, checked in this order: the slot has no valid code, its
        /// level is 0, or EquipTable has no template for the code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EquipmentItem getEquipment(EquipSlot.Value slot)
        {
            DataCode.Value value = getEquipmentCode(slot);
            if (!DataCode.isValid(value)) {
                return null;
            }
            // The level is read for the same slot, so the code and the level always come from
            // matching columns of the row.
            int level = getEquipmnetLevel(slot);
            if (level == 0) {
                return null;
            }
            EquipTemplate tpl = EquipTable.instance.getTemplate(value);
            if (tpl == null) {
                return null;
            }
            // The item's grade is the template's itemGrade cast to a byte. The zero arguments and
            // the true flag are the same for every supporter item built here.
            return new EquipmentItem(0, tpl, level, 0, (byte) tpl.itemGrade, 0, true);
        }

        /// <summary>
        /// Maps each of the ten equipment slots to its code column in the row. Any other slot
        /// returns Invalid, which makes getEquipment return null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataCode.Value getEquipmentCode(EquipSlot.Value slot)
        {
            switch (slot)
            {
                case EquipSlot.Value.MainWeapon:
                    return (DataCode.Value) entry.main_weapon_code;
                case EquipSlot.Value.SubWeapon:
                    return (DataCode.Value)entry.sub_weapon_code;
                case EquipSlot.Value.Helmet:
                    return (DataCode.Value)entry.helmet_code;
                case EquipSlot.Value.Armor:
                    return (DataCode.Value)entry.armor_code;
                case EquipSlot.Value.Gloves:
                    return (DataCode.Value)entry.glove_code;
                case EquipSlot.Value.Shoes:
                    return (DataCode.Value)entry.shoes_code;
                case EquipSlot.Value.Earring:
                    return (DataCode.Value)entry.earring_code;
                case EquipSlot.Value.Necklace:
                    return (DataCode.Value)entry.necklace_code;
                case EquipSlot.Value.LeftRing:
                    return (DataCode.Value)entry.leftring_code;
                case EquipSlot.Value.RightRing:
                    return (DataCode.Value)entry.rightring_code;
                default:
                    return DataCode.Value.Invalid;
            }
        }

        /// <summary>
        /// Uses the same slot mapping as getEquipmentCode, but for levels. An unlisted slot gives
        /// 0. A level of 0 also makes getEquipment return null, even when a code is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getEquipmnetLevel(EquipSlot.Value slot)
        {
            switch (slot)
            {
                case EquipSlot.Value.MainWeapon:
                    return (int)entry.main_weapon_level;
                case EquipSlot.Value.SubWeapon:
                    return (int)entry.sub_weapon_level;
                case EquipSlot.Value.Helmet:
                    return (int)entry.helmet_level;
                case EquipSlot.Value.Armor:
                    return (int)entry.armor_level;
                case EquipSlot.Value.Gloves:
                    return (int)entry.glove_level;
                case EquipSlot.Value.Shoes:
                    return (int)entry.shoes_level;
                case EquipSlot.Value.Earring:
                    return (int)entry.earring_level;
                case EquipSlot.Value.Necklace:
                    return (int)entry.necklace_level;
                case EquipSlot.Value.LeftRing:
                    return (int)entry.leftring_level;
                case EquipSlot.Value.RightRing:
                    return (int)entry.rightring_level; 
                default:
                    return 0;
            }
        }
    };
}
