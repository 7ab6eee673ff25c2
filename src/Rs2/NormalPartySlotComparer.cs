using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Equality comparer for NormalPartySlot: matching uses the type's == operator and hashing uses
    /// its own GetHashCode, so collections given this comparer match slots the same way as a plain
    /// == comparison.
    /// </summary>
    public class NormalPartySlotComparer : IEqualityComparer<NormalPartySlot>
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
        public NormalPartySlotComparer()
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool Equals(NormalPartySlot x, NormalPartySlot y) => x == y;

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetHashCode(NormalPartySlot obj) => obj.GetHashCode();
    }
}
