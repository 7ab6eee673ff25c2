/*
 * Compares PartyType values for hashed collections, using the == operator for equality and the
 * type's own GetHashCode for hashing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{

    public class PartyTypeComparer : IEqualityComparer<PartyType>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartyTypeComparer() { }
        /// <summary>
        /// Must stay consistent with GetHashCode below: values that compare equal need equal
        /// hashes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Equals(PartyType x, PartyType y) { return x == y; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetHashCode(PartyType obj) { return obj.GetHashCode(); }
    }
}
