/*
 * Lists the triggers a buff can act on, with a range check and a test for hit triggers.
 */
namespace Rs2
{
    public class BuffActType
    {
        public enum Value : int
        {
            None,
            Always,
            ComboHit,
            SkillHit,
            Critical,
            Blow,
            Attacked,
            Block,
            Dodge,
            Die,
            Buff,
            Boundary
        }

        public static bool isValid(BuffActType.Value type)
        {
            // Accepts None through Buff (0–10); only the Boundary sentinel and out-of-range casts
            // fail.
            return 0 <= (int)type && (int)type < 11;
        }

        public static bool isHit(BuffActType.Value type)
        {
            return type == BuffActType.Value.SkillHit || type == BuffActType.Value.ComboHit;
        }
    }
}
