/*
 * Rounding helpers for float stat values: rounding up to an integer, judged on two decimals, and
 * truncating to a given number of decimals.
 */
using UnityEngine;
using System;

namespace Rs2
{
    public static class Stats
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int toInteger(float v)
        {
            // Stat values become integers by rounding up, through ceilToInt.
            return ceilToInt(v);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static float truncate(float value, int digits)
        {
            double factor = Math.Pow(10.0d, digits);
            // The value is cut toward zero at the given decimal place. truncate(3.14159, 2) scales
            // to 314.159, truncates to 314 and returns 3.14, and -1.239 gives -1.23.
            double result = Math.Truncate(factor * value) / factor;
            return (float)result;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int ceilToInt(float v)
        {
            int rounded = Mathf.FloorToInt(v);
            int pow = Mathf.FloorToInt(v * 100);
            // Only the first two decimals count: 2.01 gives 201 > 200 and becomes 3, while 2.004
            // gives 200 and stays 2.
            if (pow > rounded * 100) {
                rounded++;
            }
            return rounded;
        }
    }
}
