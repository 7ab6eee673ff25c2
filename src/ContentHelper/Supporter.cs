/*
 * Turns a supporter's role type or NPC grade into UI data: localized labels, colors, sprite and
 * frame names, icon positions for a row of up to five, and gold costs read from PropertyTable.
 * Role methods test tanker, dealer and supporter and fall back to an empty string or the normal
 * color, while grade methods resolve a group index with NpcCode.getNpcGrade. getMinGrade and
 * getMaxGrade probe NpcTable for which grades of a group have templates.
 */
using UnityEngine;
using Rs2;

namespace ContentHelper {
    public static class Supporter {

        /// <summary>
        /// Builds the key from the enum name, so tanker reads txt_ui_npc_role_tanker; values
        /// failing RoleType.isValid skip the lookup and give an empty string.
        /// </summary>
        public static string getTextByType(RoleType.Value value) {
            if (RoleType.isValid(value) == false) {
                return string.Empty;
            }

            return L10n.getText(string.Format("txt_ui_npc_role_{0}", value.ToString()));
        }

        /// <summary>
        /// Unmatched roles fall back to Colors.normalColor rather than an empty value.
        /// </summary>
        public static Color getColorByType(RoleType.Value value) {
            if (value == RoleType.Value.tanker) {
                return Colors.tankerType;
            }
            else if (value == RoleType.Value.dealer) {
                return Colors.dealerType;
            }
            else if (value == RoleType.Value.supporter) {
                return Colors.supporterType;
            }

            return Colors.normalColor;
        }




        /// <summary>
        /// Sprite names per role: tanker CD_Defensive, dealer CD_Aggressive, supporter
        /// CD_Assistive; any other role gets an empty string.
        /// </summary>
        public static string getMarkByType(RoleType.Value value) {
            if (value == RoleType.Value.tanker) {
                return "CD_Defensive";
            }
            else if (value == RoleType.Value.dealer) {
                return "CD_Aggressive";
            }
            else if (value == RoleType.Value.supporter) {
                return "CD_Assistive";
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives the same name as getMarkByType for every role.
        /// </summary>
        public static string getMarkByTypeAvatarCard(RoleType.Value value) {
            if (value == RoleType.Value.tanker) {
                return "CD_Defensive";
            }
            else if (value == RoleType.Value.dealer) {
                return "CD_Aggressive";
            }
            else if (value == RoleType.Value.supporter) {
                return "CD_Assistive";
            }

            return string.Empty;
        }

        /// <summary>
        /// Frame numbers are dealer 1, supporter 2, tanker 3, so tanker yields REN_CD_3; a role
        /// that passes isValid but matches none of the three keeps 0 and yields REN_CD_0.
        /// </summary>
        public static string getFrameByType(RoleType.Value value, bool isLongCard = true) {
            byte addByte = 0;

            if (RoleType.isValid(value) == false) {
                return string.Empty;
            }
            else if (value == RoleType.Value.tanker) {
                addByte = 3;
            }
            else if (value == RoleType.Value.dealer) {
                addByte = 1;
            }
            else if (value == RoleType.Value.supporter) {
                addByte = 2;
            }

            return string.Format("REN_CD_{0}", addByte);
        }

        /// <summary>
        /// A groupIndex of zero or less means the player card, S_Card_Player; otherwise the group's
        /// grade picks the suffix, e.g. Legend gives S_Card_SR, and a grade outside the switch
        /// leaves just S_Card_.
        /// </summary>
        public static string getFrameByGrade(int groupIndex = 0, bool isLongCard = true) {
            string addString = string.Empty;

            if (groupIndex > 0) {
                ItemGrade.Value Grade = NpcCode.getNpcGrade(groupIndex);

                switch (Grade) {
                    case Rs2.ItemGrade.Value.Normal:
                        addString = "N";
                        break;
                    case Rs2.ItemGrade.Value.Masterpiece:
                        addString = "HN";
                        break;
                    case Rs2.ItemGrade.Value.Artifact:
                        addString = "R";
                        break;
                    case Rs2.ItemGrade.Value.Legend:
                        addString = "SR";
                        break;
                    case Rs2.ItemGrade.Value.Mythic:
                        addString = "SSR";
                        break;
                }
            }
            else {
                addString = "Player";
            }

            return string.Format("S_Card_{0}", addString);
        }

        /// <summary>
        /// Same numbering as getFrameByType under the CD_Short prefix, e.g. dealer gives CD_Short1.
        /// </summary>
        public static string getFrameByTypeInBattle(RoleType.Value value, bool isLongCard = true) {
            byte addByte = 0;

            if (RoleType.isValid(value) == false) {
                return string.Empty;
            }
            else if (value == RoleType.Value.tanker) {
                addByte = 3;
            }
            else if (value == RoleType.Value.dealer) {
                addByte = 1;
            }
            else if (value == RoleType.Value.supporter) {
                addByte = 2;
            }

            return string.Format("CD_Short{0}", addByte);
        }

        /// <summary>
        /// Same grade suffixes as getFrameByGrade under the L_Card_ prefix, e.g. groupIndex 0 gives
        /// L_Card_Player.
        /// </summary>
        public static string getFrameByGradeInBattle(int groupIndex = 0, bool isLongCard = true) {
            string addString = string.Empty;

            if (groupIndex > 0) {
                ItemGrade.Value Grade = NpcCode.getNpcGrade(groupIndex);

                switch (Grade) {
                    case Rs2.ItemGrade.Value.Normal:
                        addString = "N";
                        break;
                    case Rs2.ItemGrade.Value.Masterpiece:
                        addString = "HN";
                        break;
                    case Rs2.ItemGrade.Value.Artifact:
                        addString = "R";
                        break;
                    case Rs2.ItemGrade.Value.Legend:
                        addString = "SR";
                        break;
                    case Rs2.ItemGrade.Value.Mythic:
                        addString = "SSR";
                        break;
                }
            }
            else {
                addString = "Player";
            }

            return string.Format("L_Card_{0}", addString);
        }

        /// <summary>
        /// Returns x positions for up to five icons, centered on zero when isAlignCenter is set;
        /// unfilled slots stay 0.
        /// </summary>
        public static float[] getGradeOffsetForGUI(
            int baseWidth, int imageWidth, int groupIndex, bool isAlignCenter = true, int adjustSize = -5) {

            int SIZE = 5;
            var buffer = new float[SIZE];

            // Remainder 0 means a full row, so groupIndex 10 gives 5 icons and 7 gives 2; a
            // negative groupIndex gives a negative remainder and no slot is filled.
            int per5 = groupIndex % 5 == 0 ? SIZE : groupIndex % 5;

            int sizePerOne = imageWidth + adjustSize;

            // This reduces to sizePerOne * (1 - per5) / 2, so baseWidth cancels out; e.g.
            // imageWidth 45 with adjustSize -5 gives stride 40, and three icons sit at -40, 0, 40.
            float offset = (baseWidth - (sizePerOne * per5)) / 2.0f - baseWidth / 2.0f +
                sizePerOne / 2.0f;

            // Without centering the row starts at 0, e.g. 0, 40, 80 for three icons of stride 40.
            if (isAlignCenter == false) {
                offset = 0.0f;
            }

            for (int i = 0; i < SIZE; ++i) {
                bool isMatched = i < per5;

                if (isMatched == false) {
                    continue;
                }

                float addOffset = (sizePerOne * i);

                buffer[i] =
                    offset +
                    addOffset;
            }
            return buffer;
        }

        /// <summary>
        /// Scans grades 25 down to 0 and returns the first that has an NpcTable template; 0 is also
        /// returned when none exists, so grade 0 and no template look the same.
        /// </summary>
        public static int getMaxGrade(int groupCode) {

            for (int i = 25; i >= 0; --i) {
                DataCode.Value dataCode = NpcCode.getDataCode(groupCode, i);
                if (NpcTable.instance.hasTemplate(dataCode)) {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Scans upward from 0 instead; returns 0 both for grade 0 and when the group has no
        /// template.
        /// </summary>
        public static int getMinGrade(int groupCode) {

            for (int i = 0; i <= 25; ++i) {
                DataCode.Value dataCode = NpcCode.getDataCode(groupCode, i);
                if (NpcTable.instance.hasTemplate(dataCode)) {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// The grade's number indexes revertCostNamesSupporterEvolve, so values past the last slot
        /// throw IndexOutOfRangeException; the unsigned property is cast to int.
        /// </summary>
        public static int getRevertCostSupporterEvolve(ItemGrade.Value grade) {
            int rank = (int)grade;
            return (int)PropertyTable.getUint32(revertCostNamesSupporterEvolve[rank]);
        }

        /// <summary>
        /// Each key must sit at the index equal to its grade's number; slot 0 fills the position of
        /// value zero.
        /// </summary>
        private static readonly string[] revertCostNamesSupporterEvolve = {
            "Invalid",
            "cost.supporter.evolve.revert.normal.gold",  // NpcGrade.Normal
            "cost.supporter.evolve.revert.masterpiece.gold",  // NpcGrade.Masterpiece
            "cost.supporter.evolve.revert.artifact.gold",  // NpcGrade.Artifact
            "cost.supporter.evolve.revert.legend.gold",  // NpcGrade.Legend
            "cost.supporter.evolve.revert.mythic.gold"  // NpcGrade.Mythic
        };
    }
}
