/*
 * Defines how buffs stack and which stacking modes suit active versus passive buffs.
 */
namespace Rs2
{
    public class BuffOverlapType
    {
        public enum Value : int
        {
            Fixed,
            Push,
            Individual,
            Overlap,
            Boundary
        }

        public static bool isValid(BuffOverlapType.Value type)
        {
            return 0 <= (int)type && (int)type < 4;
        }

        public static bool isActiveAllowed(BuffOverlapType.Value type)
        {
            // Fixed (0) and Push are allowed for active buffs, and Individual and Overlap for
            // passive ones, so no mode fits both.
            return (int)type == 0 || type == BuffOverlapType.Value.Push;
        }

        public static bool isPassiveAllowed(BuffOverlapType.Value type)
        {
            return type == BuffOverlapType.Value.Individual || type == BuffOverlapType.Value.Overlap;
        }
    }
}
