/*
 * Equality comparer for ElementType: matching uses the type's == operator and hashing uses its own
 * GetHashCode, so lookups agree with plain == comparison.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Rs2
{
    public class ElementTypeComparer : IEqualityComparer<ElementType>
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        public ElementTypeComparer()
        {
        }

		/// <summary>
		/// Equals and GetHashCode must stay consistent: values that compare equal here have to
		/// produce the same hash, or Dictionary and HashSet lookups fail.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Equals(ElementType x, ElementType y) => x == y;

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetHashCode(ElementType obj) => obj.GetHashCode();
    }
}
