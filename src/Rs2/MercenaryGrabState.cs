/*
 * Mercenary variant of a grabbed-character throw. onEnter arms the grabbee's grab weapon and
 * starts doWaitTurning. Once the grab animation starts, that coroutine pins the grabbee to the
 * owner's right hand. It then charges while the player holds, and starts the throw faster the
 * longer the charge lasted. Later, waitToThrow detaches the grabbee using the parent and local
 * rotation saved in the two fields, so doWaitTurning must attach before waitToThrow releases.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class MercenaryGrabState : CharacterTakenGrabState
    {
        /// <summary>
        /// Grabbee's parent before it was attached to the hand; waitToThrow restores it.
        /// </summary>
        private Transform _prevMountedParent;
        private Quaternion _prevLocalRotation;

        public MercenaryGrabState()
        {
        }

        public override void onEnter()
        {
            base.onEnter();

            owner.grabbee.activateGrabWeapon();

            owner.StartCoroutine(doWaitTurning());
        }

        /// <summary>
        /// Returns false until the current animation passes 40% normalized time. After that it
        /// re-seats the grabbee in front of the owner and defers to the base decision.
        /// </summary>
        protected override bool waitToThrow(float throwSpeed)
        {
            float normalizedAniTime = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();

            if (normalizedAniTime <= 0.4f)
            {
                return false;
            }

            owner.cachedCharacterFx.stopCastingEffect();

            var parent = owner.cachedTransform;
            var mountOffset = (Vector3)getMountOffset();
            // Forward distance uses mountOffset.x, and height is raised by mountOffset.y. This
            // mirrors the hand attach, which used 0.75 of x and lowered y.
            var wPos = parent.position + parent.forward * mountOffset.x;
            wPos.y += mountOffset.y;

            // Reparent before setting the position so the world position is applied under the
            // restored parent.
            owner.grabbee.cachedTransform.parent = _prevMountedParent;
            owner.grabbee.setPosition(wPos);

            // Restores the enemy's local rotation saved at attach time.
            owner.grabbee.setLocalRotation(_prevLocalRotation);

            owner.grabbee.cachedCharacterMovement.lookAtNow(parent.position);

            // Delegates to the base class with the throw speed it was given.
            return base.waitToThrow(throwSpeed);
        }

        protected override bool shouldThrow()
        {
            return true;
        }

        /// <summary>
        /// Measures how long the turn took before grabbing starts and uses that as the starting
        /// charge time. The animation speed-up and the throw speed both derive from that charge.
        /// </summary>
        IEnumerator doWaitTurning()
        {
            float turnAnimationToChargeTime = Time.timeSinceLevelLoad;

            var skillSetter = owner.cachedCharacterSkill.currentSkillTemplate;
            var castingSound = skillSetter.entry.casting_sound;

            while (owner.cachedCharacterAnimation.isGrabStarting() == false)
            {
                yield return null;
            }

            float speedRateFxDelay = Time.timeSinceLevelLoad - turnAnimationToChargeTime;

            var parent = owner.cachedTransform;
            Transform attachNode = owner.cachedCharacterEquipment.rightHandNode;
            Transform target = owner.grabbee.cachedTransform;
            var mountOffset = (Vector3)getMountOffset();

            // Snapshot both values before reparenting; waitToThrow needs them to undo the attach.
            _prevMountedParent = target.parent;
            _prevLocalRotation = target.localRotation;

            var wPos = attachNode.position + parent.forward * mountOffset.x * 0.75f;
            wPos.y -= mountOffset.y;

            target.position = wPos;
            target.parent = attachNode;

            while (canThrow() == false)
            {
                speedRateFxDelay += Time.deltaTime;

                yield return null;
            }

            float speedRate = 1.4f;
            float animationSpeed = 1.0f;

            // A throw reserved during the wind-up skips charging and uses the base rate of 1.4.
            if (isThrowReserved)
            {
                startThrow(speedRate);
                yield break;
            }

            while (isGrabReleased == false && isThrowReserved == false)
            {
                speedRateFxDelay += Time.deltaTime;

                // Speed ramps linearly with charge, e.g. 1.0 s gives 1.5 and 2.0 s gives 2.0. The
                // casting sound's pitch follows it.
                animationSpeed = (1.0f) + (speedRateFxDelay * 0.5f);

                owner.cachedCharacterAnimation.setSpeed(animationSpeed);
                owner.cachedCharacterFx.changeSoundPitch(castingSound, animationSpeed);

                // Charging is capped: after 2 s total the grab auto-releases.
                if (speedRateFxDelay >= 2)
                {
                    isGrabReleased = true;
                }

                yield return null;
            }

            isGrabbed = false;

            owner.cachedCharacterMovement.lookAtNow(target.position);

            // Adds a quarter of the charge time, e.g. a 2 s charge gives 1.4 + 0.5 = 1.9.
            speedRate += speedRateFxDelay / 2 * 0.5f;

            startThrow(speedRate);
        }

        /// <summary>
        /// True once the current animation reaches 85% normalized time.
        /// </summary>
        bool canThrow()
        {
            var normalizedAniTime = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();

            return normalizedAniTime >= 0.85f;
        }
    }
}
