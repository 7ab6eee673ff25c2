/*
 * Manages a piece of equipment attached to a character: it caches its transform and renderers,
 * takes an EquipTemplate and a hit detector through initialize, and parents itself to a mount
 * point through attachTo. Awake, initialize and attachTo each call initRenderer, so the renderer
 * cache is filled lazily. Visibility toggles and texture swaps act on whatever renderers are
 * cached at that time. Particles registered through effectAttached are shown or hidden along with
 * the item and are forgotten when it is unequipped or disabled. Subclasses hook in through
 * equipped, unequipped and attachedTo.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2 {
    public class EquipItem : MonoBehaviour {
        public Transform effectNode;

        protected Renderer[] _renderers;
        /// <summary>
        /// Created on the first effectAttached call and reset to null by detachEffect, so every
        /// reader must allow null.
        /// </summary>
        List<Particle> _attachedParticles;

        public Transform cachedTransform { get; private set; }
        public EquipTemplate equipTemplate { get; private set; }
        public EquipType.Value equipType {
            // Reads through equipTemplate without a null check, so initialize must have run first.
            get { return equipTemplate.equipType; }
        }
        public IHitDetectable hitDetector { get; private set; }

        protected virtual void Awake() {
            this.cachedTransform = this.transform;
            this.initRenderer();
        }

        /// <summary>
        /// Because the list is dropped here, a re-enabled item starts with no tracked particles.
        /// </summary>
        private void OnDisable() {
            detachEffect();
        }

        /// <summary>
        /// 장비가 장착되었는지 알려줌
        /// </summary>
        public virtual void equipped() { }

        /// <summary>
        /// 장비가 장착이 해제되었는지 알려줌
        /// </summary>
        public virtual void unequipped() {
            detachEffect();
        }

        protected virtual void attachedTo(Transform parent) { }

        /// <summary>
        /// setTexture runs after the template and renderers are set here. Pass false for
        /// shouldSetTexture to keep the current materials.
        /// </summary>
        public void initialize(EquipTemplate equipTemplate, IHitDetectable hitDetector, bool shouldSetTexture=true) {
            this.equipTemplate = equipTemplate;
            this.hitDetector = hitDetector;
            initRenderer();

            if(shouldSetTexture) {
                this.setTexture();
            }
        }

        public void show(bool isVisible) {
            if(_renderers != null) {
                for(int i=0, count=_renderers.Length; i<count; ++i) {
                    _renderers[i].enabled = isVisible;
                }
            }

            if(_attachedParticles != null) {
                for(int i = 0, count = _attachedParticles.Count; i < count; ++i) {
                    _attachedParticles[i].show(isVisible);
                }
            }
        }

        public void setLayer(BaseCharacter owner) {
            NGUITools.SetLayer(gameObject, Layers.getWeaponLayer(owner));
        }

        /// <summary>
        /// Copies the parent's world position and rotation, then parents. With isMirrored, the
        /// local scale becomes the parent's scale with Y negated, e.g. (1,1,1) gives (1,-1,1);
        /// otherwise scale is left alone. A null parent skips placement, but renderers are still
        /// gathered and attachedTo still runs with null.
        /// </summary>
        public void attachTo(Transform parent, bool isMirrored) {
            if(parent != null) {
                cachedTransform.position = parent.position;
                cachedTransform.rotation = parent.rotation;

                if(isMirrored) {
                    cachedTransform.localScale = new Vector3(parent.localScale.x, -parent.localScale.y, parent.localScale.z);
                }

                // Assigning parent keeps the world pose, so the position and rotation copied above
                // are preserved.
                cachedTransform.parent = parent;
            }

            initRenderer();
            attachedTo(parent);
        }

        public void effectAttached(Particle particle) {
            if(_attachedParticles == null) {
                _attachedParticles = new List<Particle>();
            }
            _attachedParticles.Add(particle);
        }

        protected void setHitDetector(IHitDetectable hitDetector) {
            this.hitDetector = hitDetector;
        }

        /// <summary>
        /// Searches children only while the cache is null or empty; renderers added after a
        /// non-empty search are not picked up.
        /// </summary>
        void initRenderer() {
            if(_renderers == null || _renderers.Length <= 0) {
                _renderers = GetComponentsInChildren<Renderer>();
            }

            // When no array was obtained, the parent's own Renderer becomes the only entry.
            if(_renderers == null) {
                var parent = cachedTransform.parent;
                if(parent != null) {
                    _renderers = new Renderer[1];
                    _renderers[0] = parent.GetComponent<Renderer>();
                }
            }
        }

        /// <summary>
        /// Leaves materials untouched if there is no template, the template has no texture,
        /// ResourceManager returns none for equipCode, or no renderers are cached. Reading material
        /// gives each renderer its own instance, so other objects sharing the material are
        /// unaffected.
        /// </summary>
        void setTexture() {
            if(equipTemplate == null || equipTemplate.hasTexture() == false) { return; }

            var texture = MonoSingleton<ResourceManager>.instance.getTexture(equipTemplate.equipCode);
            if(texture == null) {
                return;
            }

            if(_renderers == null) { return; }

            for(int i=0, count=_renderers.Length; i<count; ++i) {
                _renderers[i].material.mainTexture = texture;
            }
        }

        /// <summary>
        /// Only clears and drops the list; the Particle objects themselves are not touched here.
        /// </summary>
        void detachEffect() {
            if(_attachedParticles != null) {
                _attachedParticles.Clear();
            }
            _attachedParticles = null;
        }
    }
}
