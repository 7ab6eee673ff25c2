/*
 * Orders characters by the value Rs2.Vector.getSqrDistanceXZ returns for a source transform fixed
 * at construction and each character, so a sort puts the smallest value first and null entries
 * last. Compare settles the null cases and passes two real characters to compareDistance.
 */
namespace Rs2 {
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    internal class CharacterComparer : System.Collections.Generic.IComparer<Rs2.BaseCharacter> {
        private Transform _source;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CharacterComparer(Transform source) {
            this._source = source;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int Compare(Rs2.BaseCharacter left, Rs2.BaseCharacter right) {
            // A null character sorts after any real one, and two nulls tie.
            if (left == null) {
                return right != null ? 1 : 0;
            }
            if (right == null) {
                return -1;
            }
            return this.compareDistance(left, right);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int compareDistance(Rs2.BaseCharacter left, Rs2.BaseCharacter right) {
            float f;
            float f2;
            // With no source every pair ties, so a sort gets no distance order.
            if (this._source == null) {
                return 0;
            }
            f = Rs2.Vector.getSqrDistanceXZ(this._source, left.cachedTransform);
            f2 = Rs2.Vector.getSqrDistanceXZ(this._source, right.cachedTransform);
            // The smaller value comes first, e.g. 4 against 9 gives -1.
            return f.CompareTo(f2);
        }
    }
}
