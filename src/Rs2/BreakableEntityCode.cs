/*
 * Extracts the breakable entity kind stored in bits 16–23 of a breakable data code, returning
 * Invalid for codes of any other type.
 */
namespace Rs2
{
    public static class BreakableEntityCode
    {
        public static BreakableEntityType.Value getBreakableEntityType(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Breakable)
            {
                return BreakableEntityType.Value.Invalid;
            }
            return (BreakableEntityType.Value)((byte)(((int)value & 0xFF0000) >> 16));
        }
    }
}
