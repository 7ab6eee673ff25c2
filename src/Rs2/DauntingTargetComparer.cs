/*
 * Orders candidate targets for one source entity. Higher encounter threat comes first. Ties go to
 * the target nearer on the horizontal plane, so sorting a list puts the preferred target at index
 * 0.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	internal class DauntingTargetComparer : IComparer<BaseEntity>
	{
		protected BaseEntity _source;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DauntingTargetComparer(BaseEntity source)
		{
			_source = source;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int Compare(BaseEntity left, BaseEntity right)
        {
            var leftEncounterThreat = NpcAiUtil.getEncounterThreat(left, _source);
            var rightEncounterThreat = NpcAiUtil.getEncounterThreat(right, _source);

            if (leftEncounterThreat > rightEncounterThreat)
            {
                // Returning -1 places left first, which gives descending threat order; for
                // example, threats 5 and 3 put left ahead of right.
                return -1;
            }
            else if (leftEncounterThreat < rightEncounterThreat)
            {
                return 1;
            }

            return compareDistance(left, right);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected int compareDistance(BaseEntity left, BaseEntity right)
		{
			float sqrDistanceXZ = Vector.getSqrDistanceXZ(_source.cachedTransform, left.cachedTransform);
			float sqrDistanceXZ2 = Vector.getSqrDistanceXZ(_source.cachedTransform, right.cachedTransform);
			// Squared XZ distances sort in the same order as real distances without taking a
			// square root. The result is ascending, so the nearer target comes first; for example,
			// 4 against 9 gives -1.
			return sqrDistanceXZ.CompareTo(sqrDistanceXZ2);
		}
	}
}
