/*
 * Orders colliders by the getSqrDistanceXZ value between a source transform, given through
 * setSource, and each collider's BaseEntity, with the smallest value first. Compare sorts out
 * nulls and colliders that lack a BaseEntity, then compareDistance measures the two entities.
 * Subclasses override Compare and reuse compareDistance.
 */
namespace Rs2 {
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    internal class TargetComparer : System.Collections.Generic.IComparer<Collider> {
        private Transform _source;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TargetComparer() {
        }
        
        /// <summary>
        /// The source can be changed between sorts, so one comparer instance can measure from
        /// different origins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSource(Transform source) {
            this._source = source;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int Compare(Collider left, Collider right) {
            Rs2.BaseEntity entity;
            Rs2.BaseEntity entity2;
            // Null colliders sort last, after colliders that lack a BaseEntity. Two of the same
            // kind tie.
            if (left == null) {
                return right != null ? 1 : 0;
            }
            if (right == null) {
                return -1;
            }
            entity = left.GetComponent<Rs2.BaseEntity>();
            entity2 = right.GetComponent<Rs2.BaseEntity>();
            if (entity == null) {
                return entity2 != null ? 1 : 0;
            }
            if (entity2 == null) {
                return -1;
            }
            return this.compareDistance(entity, entity2);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int compareDistance(Rs2.BaseEntity left, Rs2.BaseEntity right) {
            float f;
            float f2;
            // Unlike CharacterComparer, this method does not check _source for null.
            f = Rs2.Vector.getSqrDistanceXZ(this._source, left.cachedTransform);
            f2 = Rs2.Vector.getSqrDistanceXZ(this._source, right.cachedTransform);
            return f.CompareTo(f2);
        }
    }
}
