/*
 * Random picks from collections and probability rolls, all drawn from Unity's shared Random
 * generator.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    public static class RandomUtil
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T selectRandomly<T>(T[] array)
        {
            // The integer Range excludes its maximum, so the index runs from 0 to Length - 1. An
            // empty array throws on indexing.
            return array[Random.Range(0, array.Length)];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T selectRandomly<T>(List<T> list)
        {
            return list[Random.Range(0, list.Count)];
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isHit(float prob)
        {
            // Random.value lies in [0, 1]. So prob 1 always hits, prob 0.25 hits about a quarter
            // of the time, and prob 0 hits only on an exact 0.
            return prob >= Random.value;
        }
    }
}
