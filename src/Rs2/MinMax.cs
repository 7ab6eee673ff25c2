/*
 * Serializable float range: range() picks a random value between min and max, and isZero() detects
 * an unset range where both ends are zero.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    [Serializable]
    public class MinMax
    {
        public float min;
        public float max;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float range()
        {
            // Unity's float Random.Range includes both ends, so min == max always returns that
            // value.
            return UnityEngine.Random.Range(min, max);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isZero()
        {
            return min == 0f && max == 0f;
        }
	}
}
