/*
 * A weapon whose trigger collider reports contacts to the hit detector inherited from EquipItem.
 * activate switches the collider and melee trail on or off, and Awake starts with both off, so
 * hits register only while activated. Shoveable weapons also record when each entity was last hit.
 * An entity staying inside the trigger can be hit again every 0.15 seconds, and its entry is
 * removed on exit or on any activate call. setWeaponOwner routes hits to the owner's character
 * skill and moves the weapon to that owner's layer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2 {
    public class WeaponItem : EquipItem {
        public Transform tip;
        public bool isShoveable = false;

        MeleeWeaponTrail _trail;

        public Collider weaponCcollider { get; private set; }
        public bool isThrowWeapon {
            get { return equipTemplate != null && equipTemplate.isThrowWeapon; }
        }

        Dictionary<BaseEntity, float> _entityDamageTimeMap;

        protected override void Awake() {
            base.Awake();

            if(isShoveable) {
                // Only shoveable weapons get the map, and every handler that uses it checks
                // isShoveable first.
                _entityDamageTimeMap = new Dictionary<BaseEntity, float>(2);
            }

            weaponCcollider = GetComponent<Collider>();
            _trail = GetComponentInChildren<MeleeWeaponTrail>();
            if(_trail != null) {
                // A trail found in the children replaces any tip assigned beforehand.
                tip = _trail.tip;
            }

            this.activate(false, false);
        }

        private void OnTriggerEnter(Collider collider) {
            hitted(collider);
        }

        private void OnTriggerStay(Collider collider) {
            if(isShoveable) {
                var entity = collider.GetComponent<BaseEntity>();
                if(entity != null && entity.isDead() == false) {
                    // An entity not yet in the map keeps 0, so it passes the check once 0.15
                    // seconds have passed since level load.
                    float lastTime = 0.0f;
                    _entityDamageTimeMap.TryGetValue(entity, out lastTime);

                    // Example: last hit at 3.00, a stay at 3.10 is skipped, and a stay at 3.16
                    // hits and records 3.16.
                    if(Time.timeSinceLevelLoad - lastTime >= 0.15f) {
                        hitted(collider);
                    }
                }
            }
        }

        private void OnTriggerExit(Collider collider) {
            if(isShoveable) {
                var entity = collider.GetComponent<BaseEntity>();
                if(entity != null) {
                    _entityDamageTimeMap.Remove(entity);
                }
            }
        }

        protected override void attachedTo(Transform parent) {
            // Throw weapons are hidden as soon as they are attached.
            if(equipTemplate.isThrowWeapon) {
                show(false);
            }
        }

        public void setWeaponOwner(BaseCharacter owner) {
            // hitted calls hitDetector without a null check, so either this or initialize must
            // have supplied one.
            base.setHitDetector(owner.cachedCharacterSkill);
            base.setLayer(owner);
        }

        public void activate(bool on, bool trailOn = false) {
            if(weaponCcollider != null) {
                weaponCcollider.enabled = on;
            }

            if(_trail != null) {
                _trail.Emit = trailOn;
            }

            // Clearing the timings means each new activation can hit the same entity again
            // immediately.
            if(isShoveable) {
                if(_entityDamageTimeMap != null) {
                    _entityDamageTimeMap.Clear();
                }
            }
        }

        /// <summary>
        /// Entering the trigger always hits, with no timing check. Dead or non-entity colliders go
        /// unrecorded but still reach the hit detector.
        /// </summary>
        private void hitted(Collider collider) {
            if(isShoveable) {
                var entity = collider.GetComponent<BaseEntity>();
                if(entity != null && entity.isDead() == false) {
                    _entityDamageTimeMap[entity] = Time.timeSinceLevelLoad;
                }
            }

            hitDetector.hitByWeapon(collider.gameObject, this);
        }
    }
}
