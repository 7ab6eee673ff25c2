/*
 * Equality comparer for ulong account ids: two ids match only when their values are equal, and
 * hashing uses ulong's own hash.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class AccountIdComparer : IEqualityComparer<ulong>
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        public AccountIdComparer()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Equals(ulong x, ulong y) => x == y;

		/// <summary>
		/// Equal values always give equal hashes here, which Dictionary and HashSet rely on when
		/// given this comparer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetHashCode(ulong obj) => obj.GetHashCode();
    }
}
