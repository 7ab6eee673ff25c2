/*
 * Holds five grade multipliers, rising from 0.1 for normal to 10 for mythic, so the mythic value
 * is 100 times the normal one.
 */
using UnityEngine;

namespace Rs2
{
    public static class DisassembleAmountGradeRate
    {
        public const float normalDisassembleAmountRate          = 0.1f;
        public const float masterpieceDisassembleAmountRate     = 0.5f;
        public const float artifactDisassembleAmountRate        = 1f;
        public const float legendDisassembleAmountRate          = 5f;
        public const float MythicDisassembleAmountRate          = 10f;
    }
}
