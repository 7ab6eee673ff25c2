/*
 * Packs and unpacks guild-hall data codes: above the GuildHall minimum code, the lowest byte holds
 * the level, the next byte the object type and the third byte the grade. Decoders return 0 or
 * Invalid for codes of any other code type.
 */
using System.Diagnostics;

namespace Rs2 {
    public static class GuildHallCode {
        [DebuggerHidden]
        public static int getObjectLevel(DataCode.Value value) {
            if (DataCode.getCodeType(value) != CodeType.Value.GuildHall) {
                return 0;
            }

            // Masks without subtracting the base, so decoding matches makeCode only when the
            // base's low three bytes are zero.
            return (int)value & 0xff;
        }

        [DebuggerHidden]
        public static GuildHallItemType getObjectType(DataCode.Value value) {
            if (DataCode.getCodeType(value) != CodeType.Value.GuildHall) {
                return GuildHallItemType.Invalid;
            }

            // Second byte, shifted down; a code ending in 0x0305 gives type 3.
            return (GuildHallItemType)(((int)value & 0xff00) >> 8);
        }

        [DebuggerHidden]
        public static int getGrade(DataCode.Value value) {
            if (DataCode.getCodeType(value) != CodeType.Value.GuildHall) {
                return 0;
            }

            // Third byte; an offset of 0x20305 gives grade 2.
            return ((int)value & 0xff0000) >> 16;
        }

        [DebuggerHidden]
        public static DataCode.Value makeCode(GuildHallItemType objectType, int level, int grade = 0) {
            // Adds the fields rather than masking them, so a level or type above 255 spills into
            // the next field; type 3, level 5, grade 2 gives base + 0x20305.
            return (DataCode.Value)(((int)DataCode.getMinDataCode(CodeType.Value.GuildHall))
                                  + (0x10000 * grade)
                                  + (0x100 * (int)objectType)
                                  + level);
        }
    }
}
