/*
 * Entity category enum plus predicates that sort categories into groups. Each predicate compares
 * against fixed members, so adding a member means deciding which of them should accept it.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
    public static class EntityType
    {
        public enum Value
        {
            /// <summary>
            /// Invalid is 0, the default of any uninitialized Value, so a zeroed field counts as
            /// invalid.
            /// </summary>
            Invalid,
            Player,
            Supporter,
            Monster,
            NotUsed,
            DropItem,
            BreakableEntity,
            Summonee,
            Drone,
            Pet,
            /// <summary>
            /// Boundary marks the end of the range and is not a real category; isValid rejects it
            /// and anything above.
            /// </summary>
            Boundary,
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isValid(Value value)
        {
            // Accepts 1 through 9, so NotUsed passes as valid; for example, Pet (9) passes but
            // Boundary (10) fails.
            return 0 < value && value < Value.Boundary;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isPlayer(Value value)
        {
            return Value.Player == value;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isNpc(Value value)
        {
            // Only Supporter and Monster count as NPCs; Summonee, Drone and Pet each have their
            // own predicate and fail here.
            return Value.Supporter == value || Value.Monster == value;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isDrone(Value value)
        {
            return Value.Drone == value;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isPet(Value value)
        {
            return Value.Pet == value;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isSummonee(Value value)
        {
            return Value.Summonee == value;
        }
    }
}
