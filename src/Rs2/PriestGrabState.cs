/*
 * Priest variant of a grabbed-character throw. doWaitCharging holds the grabbee in front of the
 * owner, optionally showing a wing effect. It counts how long the grab is held, up to 2 s, and
 * scales both the AoE radius and the throw speed by that time. waitToThrow adds a 0.5 s animation
 * freeze once past 20%, then tears down the effects, restores the grabbee's saved parent and arms
 * its grab weapon at 50%.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class PriestGrabState : CharacterTakenGrabState
    {
        private Transform _prevMountedParent;
        /// <summary>
        /// Wing effect handle; it stays null when the owner is transformed, so release is guarded.
        /// </summary>
        private Particle _fxWing;
        /// <summary>
        /// Ensures the freeze in waitToThrow triggers once per entry; onEnter resets it.
        /// </summary>
        private bool _isStaying;

        public PriestGrabState()
        {
        }

        public override void onEnter()
        {
            base.onEnter();

            _isStaying = false;

            owner.StartCoroutine(doWaitCharging());
        }

        protected override bool waitToThrow(float throwSpeed)
        {
            float normalizedAniTime = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();

            // The first call past 20% starts the freeze and returns; later calls skip this branch.
            if (normalizedAniTime > 0.2f && _isStaying == false)
            {
                _isStaying = true;
                owner.StartCoroutine(doWaitStaying());
                return false;
            }

            if (normalizedAniTime < 0.5f)
            {
                return false;
            }

            owner.cachedCharacterFx.playEffectAt("fx_pt@grab_hit", owner.cachedTransform.position, 0, 1);

            if (_fxWing != null)
            {
                _fxWing.release();
                _fxWing = null;
            }

            owner.grabbee.cachedTransform.SetParent( _prevMountedParent);

            owner.grabbee.activateGrabWeapon();
            return base.waitToThrow(throwSpeed);
        }

        protected override bool shouldThrow()
        {
            return true;
        }

        IEnumerator doWaitCharging()
        {
            if (owner.isTransformActivated() == false)
                _fxWing = owner.cachedCharacterFx.playAttachableEffect("fx_pt@grab_wing", true);

            var parent = owner.cachedTransform;
            var wPos = parent.position + parent.forward * 0.7f;
            var mount = owner.grabbee.cachedTransform;

            owner.grabbee.setPosition(wPos);
            owner.grabbee.cachedCharacterMovement.lookAtNow(parent.position);

            var stayTime = 0.0f;

            // The yield comes before the increment, so the first frame's delta is not counted.
            // Reaching 2 s forces release.
            while (isGrabReleased == false && isThrowReserved == false)
            {
                yield return null;

                stayTime += Time.deltaTime;

                if (stayTime >= 2)
                {
                    isGrabReleased = true;
                }
            }

            isGrabbed = false;

            owner.cachedCharacterFx.stopCastingEffect();

            owner.cachedCharacterFx.playEffectAt("fx_pt@grab_jump", owner.cachedTransform.position, 0, 1);

            // With stayTime 2 s, AoE rate is 1.5 and the speed rate below is 1.2 + 0.5 = 1.7.
            var aoeRadiusRate = 1.0f + (stayTime / 2 * 0.5f);
            owner.cachedCharacterSkill.setGrabAoeRadiusRate(aoeRadiusRate);

            var speedRate = (1.2f) + (stayTime / 2 * 0.5f);
            startThrow(speedRate);

            // Save the grabbee's current parent before mounting it on the owner's effect position;
            // waitToThrow restores it.
            _prevMountedParent = mount.parent;
            mount.SetParent( owner.effectPosition );
        }

        /// <summary>
        /// Pauses the animation by setting its speed to 0 for 0.5 s of scaled time, then puts back
        /// the speed read beforehand.
        /// </summary>
        IEnumerator doWaitStaying()
        {
            var speed = owner.cachedCharacterAnimation.getSpeed();

            owner.cachedCharacterAnimation.setSpeed(0);

            yield return new WaitForSeconds(0.5f);

            owner.cachedCharacterAnimation.setSpeed(speed);
        }
    }
}
