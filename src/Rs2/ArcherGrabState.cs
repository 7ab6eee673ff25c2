/*
 * Drives an archer's grab of a target. onEnter shows and starts the grab tool and launches
 * doWaitShocking, which holds the grabbee in front of the owner until release and then starts the
 * throw. waitToThrow gates the throw on animation progress, and onExit hides the tool. The fields
 * carry the tool and its end-animation flag from onEnter to waitToThrow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2 {
    public class ArcherGrabState : CharacterTakenGrabState {
    
        private GrabTool _grabTool;
        private bool _isGrabToolEnded;

        public ArcherGrabState() {
        }
    
        public override void onEnter() {            
            base.onEnter();
            _grabTool = owner.cachedCharacterEquipment.getOrLoadGrabTool();
            _grabTool.setActive(true);
            _grabTool.playBeginAnimation(owner.grabbee);
            // Reset on each entry so that the end animation plays once per grab.
            _isGrabToolEnded = false;
            owner.StartCoroutine(doWaitShocking());
        }

        public override void onExit() {
            base.onExit();
            _grabTool.setActive(false);
        }
        
        protected override bool waitToThrow(float throwSpeed) {
            var time = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();
            // Up to 20% of the clip this plays the tool's end animation once and keeps returning
            // false. Past it, the casting effect stops, the grabbee's grab weapon turns on, and
            // the base class decides.
            if (time <= 0.2f) {
                if (_isGrabToolEnded == false) {
                    _grabTool.playEndAnimation();
                    _isGrabToolEnded = true;
                }

                return false;
            }

            owner.cachedCharacterFx.stopCastingEffect();
            owner.grabbee.activateGrabWeapon();
            return base.waitToThrow(throwSpeed);
        }

        protected override bool shouldThrow() {
            return true;
        }
        
        private IEnumerator doWaitShocking() {
            const float defaultGrabTime = 2f;
            var currSkillTemplate = owner.cachedCharacterSkill.currentSkillTemplate;
            var destOffset = currSkillTemplate.entry.effective_distance;
            // Holds until the grab animation actually begins, so the grabbee is placed in step
            // with the visual.
            while (owner.cachedCharacterAnimation.isGrabStarting() == false) {
                yield return null;
            }

            var destPos = owner.cachedTransform;
            // Puts the grabbee the skill's effective distance ahead, e.g. a distance of 3 gives
            // owner position plus 3 times forward.
            owner.grabbee.setPosition(destPos.position + destPos.forward * destOffset);
            var shockedTime = 0f;
            while (true) {
                // Even after the 2-second auto-release the loop still waits for canThrow, so the
                // throw waits for the clip to reach 80%.
                if ((isGrabReleased || isThrowReserved) && canThrow()) {
                    break;
                }

                shockedTime += Time.deltaTime;
                if (shockedTime >= defaultGrabTime) {
                    isGrabReleased = true;
                }

                yield return null;
            }

            isGrabbed = false;
            // Ends the skill group's damage-over-time before the throw starts at normal speed.
            owner.cachedCharacterSkill.stopDot(currSkillTemplate.skillGroupCode);
            startThrow(1f);
        }

        private bool canThrow() {
            // Death or a finished match skips the animation gate so the grab cannot hang.
            if (owner.isDead() || MonoSingleton<PlayManager>.instance.isFinished) {
                return true;
            }

            var time = owner.cachedCharacterAnimation.getCurrentAnimationNormalizedTime();
            return time >= 0.8f;
        }
    }
}
