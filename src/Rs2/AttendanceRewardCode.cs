/*
 * Packs and unpacks attendance reward codes: the group sits in bits 8–23 and the day index in the
 * low byte.
 */
namespace Rs2
{
    public static class AttendanceRewardCode
    {
        public static bool isValid(DataCode.Value value)
        {
            return DataCode.getCodeType(value) == CodeType.Value.AttendanceReward;
        }

        public static int getGroup(DataCode.Value value)
        {
            if (!isValid(value))
            {
                return 0;
            }
            // Codes of any other type yield 0; for example, low 24 bits 0x000305 give group 3 and
            // index 5.
            return ((int)value & 0xFFFF00) >> 8;
        }

        public static int getIndex(DataCode.Value value)
        {
            if (!isValid(value))
            {
                return 0;
            }
            return (int)((byte)value);
        }

        public static DataCode.Value getMakeCode(int groupNum, byte day)
        {
            // Inverse of getGroup and getIndex: group 3 and day 5 add 3*256+5 = 773 to the base,
            // and groupNum must fit in 16 bits to round-trip.
            return (DataCode.Value)(553648128 + groupNum * 256 + day);
        }
    }
}
