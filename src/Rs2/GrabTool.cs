/*
 * Drives a grab tool's animations and effects. playBeginAnimation plays the begin clip, shows the
 * begin mesh, and spawns two particles on the target. playEndAnimation plays the end clip, shows
 * the end effect, and then clears the begin effects through a coroutine after a set delay.
 * setActive(false) tears the effects down before it hides the object, and Awake starts the tool
 * hidden.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Abstracted grab tool component.
    /// </summary>
    public class GrabTool : MonoBehaviour
    {
        #region Animations

        [Header("Animations")]
        [SerializeField] private AnimationClip beginAnimClip;
        [SerializeField] private AnimationClip endAnimClip;

        #endregion

        #region Effects

        [Header("GrabTool Effects")]
        [SerializeField] private GameObject beginEffect;
        [SerializeField] private GameObject endEffect;

        [Header("Grabbee Effects")]
        [SerializeField] private string grabbeeParticleName;
        [SerializeField] private string beginParticleName;

        /// <summary>
        /// These are seconds to wait after the end animation before the begin effects clear; at
        /// zero or less they clear at once.
        /// </summary>
        [Space]
        [SerializeField] private float beginEffectsDelayBeforeDestroy;

        #endregion

        private Animation _animation;
        private Particle _grabbeeParticle;
        private Particle _grabbeeBeginParticle;

        private void Awake()
        {
            // The Animation is looked up in the children; playAnimation depends on it being found.
            _animation = GetComponentInChildren<Animation>();

            setActive(false);
        }

        public void setActive(bool on)
        {
            // Only switching off clears the effects, because passing null to the activate methods
            // means release.
            if (on == false)
            {
                activateGrabbeeEffect(null);
                activateBeginEffect(null);

                activateEndEffect(false);
            }
            gameObject.SetActive(on);
        }

        public void playBeginAnimation(BaseEntity target)
        {
            playAnimation(beginAnimClip.name);

            // Activate grabbee effect.
            activateGrabbeeEffect(target);

            // Activate begin effect.
            activateBeginEffect(target);
        }
        
        /// <summary>
        /// Unity does not start coroutines on an inactive object, so this must run while the tool
        /// is active.
        /// </summary>
        public void playEndAnimation()
        {
            // Play grab tool animation.
            playAnimation(endAnimClip.name);

            // Activate grab tool end effect.
            activateEndEffect(true);

            // Deactivate begin effect.
            StartCoroutine(deactivateBeginEffects());
        }
        
        private void playAnimation(string animName)
        {
            // Stop animation before play selected animation.
            _animation.Stop();
            // Resetting the speed to 1 makes the clip play forward at normal rate whatever its
            // state was before.
            _animation[animName].speed = 1.0f;
            _animation.Play(animName);
        }

        private void activateGrabbeeEffect(BaseEntity target)
        {
            // Play particle.
            if (null != target)
            {
                // The reference is kept so that a later call with null can release this particle.
                _grabbeeParticle =
                    target.cachedFx.playEffectAt(grabbeeParticleName, target.effectPosition, Vector.zero3, 10f, 1f, true);
            }
            // Release previous effect.
            else if (null != _grabbeeParticle)
            {
                // The release is skipped if the particle has already been released.
                if (_grabbeeParticle.isReleased() == false)
                {
                    _grabbeeParticle.release();
                }
                _grabbeeParticle = null;
            }
        }

        private void activateBeginEffect(BaseEntity target)
        {
            // Active mesh renderer.
            if (null != beginEffect)
            {
                // The begin mesh shows only while a target is given.
                beginEffect.SetActive(null != target);
            }

            // Play particle.
            if (null != target)
            {
                _grabbeeBeginParticle =
                    target.cachedFx.playEffectAt(beginParticleName, target.effectPosition, Vector.zero3, 10f, 1f, true);
            }
            // Release previous particle.
            else if (null != _grabbeeBeginParticle)
            {
                if (_grabbeeBeginParticle.isReleased() == false)
                {
                    _grabbeeBeginParticle.release();
                }
                _grabbeeBeginParticle = null;
            }
        }

        private void activateEndEffect(bool on)
        {
            // The null check lets endEffect stay unset in the inspector.
            if (null != endEffect)
            {
                endEffect.SetActive(on);
            }
        }

        private IEnumerator deactivateBeginEffects()
        {
            if (0 < beginEffectsDelayBeforeDestroy)
            {
                yield return new WaitForSeconds(beginEffectsDelayBeforeDestroy);
            }

            // Null hides the begin mesh and releases the begin particle; the grabbee particle
            // remains until setActive(false).
            activateBeginEffect(null);
        }
    }

}
