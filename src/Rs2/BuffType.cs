/*
 * Defines buff types; isValid accepts only Active and Passive, rejecting Invalid and Boundary.
 */
namespace Rs2
{
    public class BuffType
    {
        public enum Value : int
        {
            Invalid,
            Active,
            Passive,
            Boundary
        }

        public static bool isValid(BuffType.Value type)
        {
            return 0 < (int)type && (int)type < 3;
        }
    }
}
