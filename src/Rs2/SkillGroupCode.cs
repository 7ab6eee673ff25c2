/*
 * Looks up which skill group sits in a given slot of a player template, chosen by skill category
 * and zero-based slot index. Passive slots 0 to 15 map to passive_1 through passive_16, Active and
 * TransformActive slots 0 to 5 map to their six fields, and Transform ignores the slot and returns
 * the template's transformGroupCode. A slot outside those ranges, or any category not listed,
 * falls out of the switch and yields DataCode.Value.Invalid.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public static class SkillGroupCode
    {
        //获取技能组代码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value getSkillGroupCode(SkillCategory.Value skillCategory, int slotIndex, PlayerTemplate playerTemplate)
        {
            // Each inner switch returns directly; its trailing break only runs when the slot index
            // matched no case, which leads to the Invalid result.
            switch (skillCategory)
            {
                case SkillCategory.Value.Passive:
                    {
                        switch (slotIndex)
                        {
                            // Slot indexes are zero-based: slot 0 reads passive_1 and slot 15
                            // reads passive_16.
                            case 0: return (DataCode.Value)playerTemplate.entry.passive_1;
                            case 1: return (DataCode.Value)playerTemplate.entry.passive_2;
                            case 2: return (DataCode.Value)playerTemplate.entry.passive_3;
                            case 3: return (DataCode.Value)playerTemplate.entry.passive_4;
                            case 4: return (DataCode.Value)playerTemplate.entry.passive_5;
                            case 5: return (DataCode.Value)playerTemplate.entry.passive_6;
                            case 6: return (DataCode.Value)playerTemplate.entry.passive_7;
                            case 7: return (DataCode.Value)playerTemplate.entry.passive_8;
                            case 8: return (DataCode.Value)playerTemplate.entry.passive_9;
                            case 9: return (DataCode.Value)playerTemplate.entry.passive_10;
                            case 10: return (DataCode.Value)playerTemplate.entry.passive_11;
                            case 11: return (DataCode.Value)playerTemplate.entry.passive_12;
                            case 12: return (DataCode.Value)playerTemplate.entry.passive_13;
                            case 13: return (DataCode.Value)playerTemplate.entry.passive_14;
                            case 14: return (DataCode.Value)playerTemplate.entry.passive_15;
                            case 15: return (DataCode.Value)playerTemplate.entry.passive_16;
                        }
                    }
                    // Reached for a negative slot or one above 15, for example slot 16.
                    break;

                case SkillCategory.Value.Active:
                    {
                        switch (slotIndex)
                        {
                            // Active slots 0 to 5 read active_1 to active_6; slot 6 falls through
                            // to Invalid.
                            case 0: return (DataCode.Value)playerTemplate.entry.active_1;
                            case 1: return (DataCode.Value)playerTemplate.entry.active_2;
                            case 2: return (DataCode.Value)playerTemplate.entry.active_3;
                            case 3: return (DataCode.Value)playerTemplate.entry.active_4;
                            case 4: return (DataCode.Value)playerTemplate.entry.active_5;
                            case 5: return (DataCode.Value)playerTemplate.entry.active_6;
                        }
                    }
                    break;

                case SkillCategory.Value.Transform:
                    // slotIndex is not consulted here, so every slot of this category gives the
                    // same group code.
                    return playerTemplate.transformGroupCode;

                case SkillCategory.Value.TransformActive:
                    {
                        switch (slotIndex)
                        {
                            // Same layout as the active slots, but reading the transform_active
                            // fields.
                            case 0: return (DataCode.Value)playerTemplate.entry.transform_active_1;
                            case 1: return (DataCode.Value)playerTemplate.entry.transform_active_2;
                            case 2: return (DataCode.Value)playerTemplate.entry.transform_active_3;
                            case 3: return (DataCode.Value)playerTemplate.entry.transform_active_4;
                            case 4: return (DataCode.Value)playerTemplate.entry.transform_active_5;
                            case 5: return (DataCode.Value)playerTemplate.entry.transform_active_6;
                        }
                    }
                    break;
            }

            // Also the result for any category not handled above.
            return DataCode.Value.Invalid;
        }
    };
}
