/*
 * Defines buff categories; isValid accepts Buff, Debuff and BuffUnreleasable (0–2) and rejects
 * Boundary.
 */
namespace Rs2
{
    public class BuffCategory
    {
        public enum Value : int
        {
            Buff,
            Debuff,
            BuffUnreleasable,
            Boundary
        }

        public static bool isValid(BuffCategory.Value type)
        {
            return 0 <= (int)type && (int)type < 3;
        }
    }
}
