/*
 * Drives a fighter's grab-and-slam. onEnter launches doWaitSlamming, which mounts the grabbee on
 * the owner's left hand and then winds up while the grab is held. It saves the grabbee's parent
 * and local rotation, then starts the throw at a speed that grows with waiting time. waitToThrow
 * later unmounts the grabbee using those saved values, so the coroutine must have mounted it
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2 {
    public class FighterGrabState : CharacterTakenGrabState {
        /// <summary>
        /// Filled by doWaitSlamming before mounting and read back in waitToThrow when unmounting.
        /// </summary>
        private Transform _prevMountedParent;
        private Quaternion _prevLocalRotation;

        public FighterGrabState() {
        }

        public override void onEnter() {
            base.onEnter();
            owner.StartCoroutine(doWaitSlamming());
        }
        
        protected override bool waitToThrow(float throwSpeed) {
            var normalizedTime = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();
            // Until the clip passes its midpoint nothing is released. After that the grabbee is
            // re-parented, placed at the mount offset (x forward, y up), turned to face the owner,
            // and given its saved rotation.
            if (normalizedTime <= 0.5f) {
                return false;
            }
            owner.cachedCharacterFx.stopCastingEffect();
            var cachedTransform = owner.cachedTransform;
            var mountOffset = getMountOffset();
            var destPos = cachedTransform.position + (cachedTransform.forward * mountOffset.x);
            destPos.y += mountOffset.y;
            owner.grabbee.cachedTransform.parent = _prevMountedParent;
            owner.grabbee.setPosition(destPos);
            owner.grabbee.cachedCharacterMovement.lookAtNow(cachedTransform.position);
            owner.grabbee.activateGrabWeapon();
            owner.grabbee.setLocalRotation(_prevLocalRotation);
            return base.waitToThrow(throwSpeed);
        }

        protected override bool shouldThrow() {
            return true;
        }
        
        private IEnumerator doWaitSlamming() {
            const float defaultGrabTime = 2f;
            var casTime = Time.timeSinceLevelLoad;
            var currSkillTemplate = owner.cachedCharacterSkill.currentSkillTemplate;
            var castingSound = currSkillTemplate.entry.casting_sound;
            while (owner.cachedCharacterAnimation.isGrabStarting() == false) {
                yield return null;
            }

            // waitTime starts with the time spent waiting for the grab to begin, so a long wait
            // shortens the wind-up below.
            var waitTime = Time.timeSinceLevelLoad - casTime;
            var ownerTransform = owner.cachedTransform;
            var mountNode = owner.cachedCharacterEquipment.leftHandNode;
            var grabbeeTransform = owner.grabbee.cachedTransform;
            _prevMountedParent = grabbeeTransform.parent;
            _prevLocalRotation = grabbeeTransform.localRotation;
            // Puts the grabbee ahead of the owner at 1.2 times its controller centre height before
            // attaching it to the hand.
            grabbeeTransform.position = ownerTransform.position + ownerTransform.forward *
                                        owner.grabbee.cachedCharacterController.center.y * 1.2f;
            grabbeeTransform.parent = mountNode;

            while (canThrow() == false) {
                waitTime += Time.deltaTime;
                yield return null;
            }

            var startSpeed = 1.4f;
            // A throw queued before the clip reaches 80% goes off at once at base speed 1.4 with
            // no wind-up.
            if (isThrowReserved) {
                startThrow(startSpeed);
                yield break;
            }

            while (!isGrabReleased && !isThrowReserved) {
                waitTime += Time.deltaTime;
                // Animation and casting sound speed up with waiting, e.g. waitTime 1 gives speed
                // 1.5. Reaching 2 seconds releases the grab automatically.
                var speed = 1f + waitTime * 0.5f;
                owner.cachedCharacterAnimation.setSpeed(speed);
                owner.cachedCharacterFx.changeSoundPitch(castingSound, speed);
                if (waitTime >= defaultGrabTime) {
                    isGrabReleased = true;
                }
                yield return null;
            }

            isGrabbed = false;
            var aniNormalizedTime = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();
            Debug.Log("aniNormalizedTime - " + aniNormalizedTime);
            // Outside the middle half of the clip the owner turns to face backward before
            // throwing.
            if (!(0.25f <= aniNormalizedTime && aniNormalizedTime <= 0.75f)) {
                var throwingDir = -owner.cachedTransform.forward;
                owner.cachedCharacterMovement.lookTowardNow(throwingDir, false);
            }

            // Adds a quarter of waitTime, e.g. waitTime 2 gives 1.4 + 0.5 = 1.9.
            startSpeed += waitTime / 2f * 0.5f;
            startThrow(startSpeed);
        }

        
        private bool canThrow() {
            var time = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();
            return time >= 0.8f;
        }
    }
}
