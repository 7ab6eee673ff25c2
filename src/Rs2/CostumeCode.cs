/*
 * Packs and unpacks costume data codes, where bits 8 to 23 hold the group and the low byte holds
 * the grade. Each reader returns 0, or CostumeGrade.Invalid, for codes whose type is not Costume;
 * building a code puts 0x19 in the top byte.
 */
namespace Rs2
{
    public static class CostumeCode
    {
        public static int getCostumeGroupCode(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Costume)
            {
                return 0;
            }

            // Masks bits 8 to 23 and shifts them down: 0x19001203 gives 0x12, which is group 18.
            return ((int)value & 0x00ffff00) >> 8;
        }

        public static int getCostumeGradeCode(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Costume)
            {
                return 0;
            }

            return (int)value & 0x000000ff;
        }

        public static CostumeGrade getCostumeGrade(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Costume)
            {
                return CostumeGrade.Invalid;
            }

            return (CostumeGrade)((int)value & 0x000000ff);
        }

        public static DataCode.Value getCostumeCode(int group, int grade)
        {
            // Inverse of the readers: group 18 and grade 3 give 0x19000000 + 0x1200 + 3 =
            // 0x19001203. A grade above 255 or a group above 0xFFFF spills into the next field.
            return (DataCode.Value)(0x19000000 + (group << 8) + grade);
        }
    }
}
