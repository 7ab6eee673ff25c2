/*
 * Equality comparer for ulong avatar ids: two ids match only on equal values, and hashing uses
 * ulong's own hash.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class AvatarIdComparer : IEqualityComparer<ulong>
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        public AvatarIdComparer()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Equals(ulong x, ulong y) => x == y;

		/// <summary>
		/// Both members are virtual, so a subclass can change matching, but it must keep hashes
		/// consistent with Equals.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetHashCode(ulong obj) => obj.GetHashCode();
    }
}
