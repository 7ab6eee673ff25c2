/*
 * Holds a set of character entities and, on each tick(), calls tick on those that still exist and
 * are active and enabled. Non-characters are ignored on add, and the HashSet drops duplicates.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public class EntityTicker
    {
        private HashSet<BaseEntity> _entities = new HashSet<BaseEntity>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void tick()
        {
            // Adding or removing entities from inside an entity's tick changes the set during
            // enumeration, which throws.
            foreach (BaseEntity entity in _entities)
            {
                // Unity's overloaded == also treats destroyed objects still held in the set as
                // null.
                if (entity == null) continue;
                if (!entity.isActiveAndEnabled) continue;
                entity.tick();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addEntity(BaseEntity entity)
        {
            if (!entity.isCharacter) return;
            _entities.Add(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void removeEntity(BaseEntity entity)
        {
            _entities.Remove(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reset()
        {
            _entities.Clear();
        }
    }
}
