/*
 * Spinning grab: the owner spins with the grabbee mounted at a fixed offset, and release requests
 * are held until one full turn is done. The hold time sets a faster throw, or the grab stops if
 * the grabbee is lost.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class SwordsmanGrabState : CharacterTakenGrabState
    {
        private float _totalAngle;

        public SwordsmanGrabState()
            : base()
        {
        }

        public override void onEnter()
        {
            base.onEnter();

            owner.grabbee.activateGrabWeapon();
            owner.StartCoroutine(doWaitSpinning());
        }

        protected override bool shouldThrow()
        {
            // Release requests are reserved until the accumulated spin reaches a full turn.
            return isOneTurned() == false;
        }

        private IEnumerator doWaitSpinning()
        {
            var st = owner.cachedCharacterSkill.currentSkillTemplate;
            var soundCastingSourceName = st.entry.casting_sound;
            // Computed once at entry and reused every frame.
            var d = (Vector3)getMountOffset();
            var sd = 0f;
            _totalAngle = 0;
            while (isGrabReleased == false)
            {
                yield return null;
                if (owner.grabbee == null) { break; }
                _totalAngle += owner.cachedCharacterMovement.spinByGrab((Vector2)d, sd);
                // Pitch rises with hold time, from 1.0 toward about 3.0 at the cap.
                owner.cachedCharacterFx.changeSoundPitch(soundCastingSourceName, 1.0f + sd);
                sd += Time.deltaTime;
                // With a reserved release the two-second cap no longer applies; only a full turn,
                // death or finished play ends the hold.
                if (isThrowReserved == true)
                {
                    if (isOneTurned() == true) { isGrabReleased = true; }
                }
                else if (sd >= 2f)
                {
                    isGrabReleased = true;
                }
            }
            isGrabbed = false;
            owner.cachedCharacterFx.stopCastingEffect();
            if (owner.grabbee != null)
            {
                // Speed grows with hold time: 0 seconds gives 1.2, 1 gives 1.45 and 2 gives 1.7.
                var f = 1.2f + sd / 2f * 0.5f;
                startThrow(f);
            }
            else
            {
                stopThrow();
            }
        }

        private bool isOneTurned()//한바퀴 돌았느지?
        {
            // Absolute value, so spinning in either direction counts.
            return Mathf.Abs(_totalAngle) >= 360.0f;
        }
    }
}
