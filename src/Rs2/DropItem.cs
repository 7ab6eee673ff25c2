/*
 * Describes a dropped item as a code, a count and a suffix, and drives the entity that represents
 * it in the world. dropped must run first: it stores the owner and the take callback, looks up the
 * item's template, and plays the drop sound with a pooled point-of-interest particle that follows
 * the item. activate passes the item and its owner to the callback, taken plays the template's
 * take sound, and disabling the object returns the particle to its pool.
 */
using System;
using UnityEngine;

namespace Rs2
{
    [Serializable]
    public class DropItemInfo
    {
        public int dropItemCode;
        public int count;
        public int suffix;

        public DropItemInfo(DataCode.Value dropItemCode, int count, int suffix)
        {
            this.dropItemCode = (int)dropItemCode;
            this.count = count;
            this.suffix = suffix;
        }

        /// <summary>
        /// An item is valid only if its code is of the DropItem code type and its count is
        /// positive, so a zero or negative count fails.
        /// </summary>
        public bool isValid()
        {
            return DataCode.getCodeType((DataCode.Value)dropItemCode) == CodeType.Value.DropItem && count > 0;
        }

        public bool isCoin()
        {
            return DropItemType.isCoin(DropItemCode.getDropItemType((DataCode.Value)dropItemCode));
        }

        /// <summary>
        /// Joins the parts with no separator. For example, prefix "d", code 12, count 3 and suffix
        /// 4 give "d1234".
        /// </summary>
        public string getUniqueName(string prefix)
        {
            return prefix + dropItemCode + count + suffix;
        }
    }

    public class DropItem : BaseEntity
    {
        public delegate void TakeDelegate(DropItem item, Player player);

        private event TakeDelegate eventTakeDelegate;
        private BaseEntity _owner;
        private Particle _poiEffect;

        public DropItemInfo dropItemInfo
        {
            get;
            private set;
        }

        public DropItemTemplate dropItemTemplate
        {
            get;
            private set;
        }

        protected override void Awake()
        {
            base.Awake();
            cachedRenderer = GetComponentInChildren<Renderer>();
            setBaseLayer(14);
            initialize(EntityType.Value.DropItem, null);
        }

        protected override void OnDisable()
        {
            // Releasing the particle and clearing the reference keeps a disabled item from holding
            // on to the effect, and leaves the next dropped call free to acquire a fresh one.
            if (_poiEffect != null)
            {
                _poiEffect.release();
            }
            _poiEffect = null;
        }

        public void activate()
        {
            // The owner is passed as null when it is not a Player. This depends on dropped having
            // already set the delegate.
            eventTakeDelegate(this, _owner as Player);
        }

        public void dropped(DropItemInfo dropItemInfo, BaseEntity owner, TakeDelegate takeDelegate)
        {
            _owner = owner;
            this.dropItemInfo = dropItemInfo;
            dropItemTemplate = DropItemTable.instance.getTemplate((DataCode.Value)dropItemInfo.dropItemCode);
            eventTakeDelegate = takeDelegate;
            playDropEffect();
        }


        public void taken()
        {
            cachedFx.playSound(dropItemTemplate.entry.take_sound);
        }

        private void playDropEffect()
        {
            cachedFx.playSound(dropItemTemplate.entry.drop_sound);

            var pool = ObjectPoolManager.getParticlePool("fx_point_of_interest");
            _poiEffect = pool.acquire<Particle>();
            // The effect is attached to this item's transform with a zero offset, so it follows
            // the item.
            _poiEffect.setTarget(cachedTransform, Vector.zero3, false);
            _poiEffect.play();
        }
    }
}
