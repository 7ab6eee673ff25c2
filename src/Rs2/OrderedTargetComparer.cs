/*
 * Ranks colliders by the BaseEntity on each: players first, then NPCs, then breakable entities,
 * with the getSqrDistanceXZ value from the inherited source deciding order within a rank. It
 * reuses TargetComparer's source and compareDistance, so setSource must be called before sorting.
 */
namespace Rs2 {
    using System.Runtime.CompilerServices;
    using UnityEngine;

    internal class OrderedTargetComparer : Rs2.TargetComparer {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OrderedTargetComparer() {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Compare(Collider left, Collider right) {
            Rs2.BaseEntity entity;
            Rs2.BaseEntity entity2;
            // Null colliders sort after colliders that lack a BaseEntity, and both sort after
            // colliders that have one.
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
            // A player compares by distance only against another player and sorts before any other
            // entity.
            if (entity.isPlayer) {
                if (entity2 != null && entity2.isPlayer) {
                    return this.compareDistance(entity, entity2);
                }
                return -1;
            }
            // An NPC sorts after players and before any non-NPC entity or a collider without an
            // entity. Two NPCs are ordered by distance.
            if (entity.isNpc) {
                if (entity2 == null) {
                    return -1;
                }
                if (entity2.isPlayer) {
                    return 1;
                }
                if (entity2.isNpc) {
                    return this.compareDistance(entity, entity2);
                }
                return -1;
            }
            // A breakable entity sorts after any entity whose isCharacter is set and ties with a
            // collider that has no entity. Against any other entity it is ordered by distance,
            // even when that entity's type has no rank of its own.
            if (entity.entityType == Rs2.EntityType.Value.BreakableEntity) {
                if (entity2 == null) {
                    return 0;
                }
                if (entity2.isCharacter) {
                    return 1;
                }
                return this.compareDistance(entity, entity2);
            }
            // When the left entity is of any other type, the pair ties no matter what the right
            // one is.
            return 0;
        }
    }
}
