/*
 * Compact value pairing an entity category with an id: the constructor narrows the category to a
 * byte and the id to a uint, and the two properties cast them back. The shared empty value holds
 * the Invalid category and EntityId.Invalid.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public struct EntityInfo
    {
        /// <summary>
        /// A static field, not readonly, so code that assigns to it changes the empty value for
        /// every later reader.
        /// </summary>
        public static EntityInfo empty;
        public byte entityType;
        public uint entityId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static EntityInfo()
        {
            empty = new EntityInfo(EntityType.Value.Invalid, EntityId.Invalid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntityInfo(EntityType.Value type, EntityId id)
        {
            // The byte cast cannot lose data: EntityType.Value runs only from 0 to 10.
            entityType = (byte)type;
            entityId = (uint)id;
        }

        public EntityType.Value asEntityType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Any byte converts back, including values outside the named members, so callers
                // should check it with EntityType.isValid.
                return (EntityType.Value)entityType;
            }
        }

        public EntityId asEntityId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (EntityId)entityId;
            }
        }
    }
}
