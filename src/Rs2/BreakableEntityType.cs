/*
 * Enumerates breakable entity kinds, with a validity check and per-kind tests.
 */
namespace Rs2
{
    public static class BreakableEntityType
    {
        public enum Value : byte
        {
            Invalid,
            Breakable,
            Openable,
            Boundary
        }

        public static bool isValid(BreakableEntityType.Value value)
        {
            // Only Breakable and Openable pass, so Invalid, the Boundary sentinel (3) and any
            // decoded byte above 2 are all rejected.
            return 0 < (byte)value && (byte)value < 3;
        }

        public static bool isBreakable(BreakableEntityType.Value value)
        {
            return value == BreakableEntityType.Value.Breakable;
        }

        public static bool isOpenable(BreakableEntityType.Value value)
        {
            return value == BreakableEntityType.Value.Openable;
        }
    }
}
