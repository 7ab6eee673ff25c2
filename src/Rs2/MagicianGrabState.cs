/*
 * Charging grab: the hold lasts until release or two seconds, and the time held becomes the speed
 * passed to a skill that transforms the grabbee rather than throwing it.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class MagicianGrabState : CharacterTakenGrabState
    {
        public MagicianGrabState()
            : base()
        {
        }

        public override void onEnter()
        {
            base.onEnter();
            owner.StartCoroutine(doWaitCharging());
        }

        protected override bool shouldHideWeaponWhenGrab()
        {
            return false;
        }

        protected override bool waitToThrow(float throwSpeed)
        {
            var sl = owner.cachedCharacterSkill;
            var st = sl.currentSkillTemplate;
            var ste = sl.currentSkillStepTemplate;
            // Unlike the base, this sends no thrown notice to the grabbee's state.
            sl.castTransformGrabbeeSkill(st, ste, throwSpeed);
            return true;
        }

        protected override void startThrow(float throwSpeed = 1.0f)
        {
            // The animation always plays at normal speed; only the skill cast gets the charge
            // time.
            owner.cachedCharacterAnimation.startThrow(1.0f);
            owner.StartCoroutine(doWaitThrowing(throwSpeed));
        }

        private IEnumerator doWaitCharging()
        {
            while (owner.cachedCharacterAnimation.isGrabStarting() == false) { yield return null; }
            var sd = 0f;
            while (isGrabReleased == false)
            {
                sd += Time.deltaTime;
                // Checked after adding the frame's time, so the charge ends between 0 and just
                // over 2 seconds, and stays 0 if released before the first counted frame.
                if (sd >= 2f) { isGrabReleased = true; }
                yield return null;
            }
            isGrabbed = false;
            startThrow(sd);
        }
    }
}
