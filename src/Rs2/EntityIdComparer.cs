/*
 * Equality comparer for EntityId: matching uses EntityId's == operator and hashing uses its own
 * GetHashCode, so lookups agree with plain == comparison.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class EntityIdComparer : IEqualityComparer<EntityId>
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        public EntityIdComparer()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Equals(EntityId x, EntityId y) => x == y;

		/// <summary>
		/// Any subclass overriding Equals must also override this so that equal ids always hash
		/// alike.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetHashCode(EntityId obj) => obj.GetHashCode();
    }
}
