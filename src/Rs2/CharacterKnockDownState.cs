/*
 * Handles a character being knocked down, from the moment it is hit until it lands and stands back
 * up or is handed back to a grabber. onEnter turns off navigation, cancels any skill, starts the
 * knock-down animation and sound, and records whether a grabber caused the fall. onUpdate polls
 * each frame until the character is grounded, or until 2.5 seconds of game time have passed. It
 * then runs the landing steps once. A grab-caused fall ends through stopTaken; otherwise a living
 * character stands up, and a coroutine waits before calling stopAction. onExit cleans up whatever
 * landing did not reach.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    /// <summary>
    /// 넘어지기 상태
    /// </summary>
    public class CharacterKnockDownState : CharacterState
    {
        public CharacterKnockDownState()
        {
        }

        public override Code getCode() { return Code.knockDown; }
        public override void onEnter()
        {
            _isGrounded = false;
            // Grab status is fixed at entry, so onUpdate, onExit and stopTaken all follow the
            // grabber present when the fall began, not the current one.
            _isByGrab = owner.grabber != null;
            _isTakenStopped = false;
            _startTime = TimeManager.gameTime;

            owner.cachedCharacterMovement.enableNavMeshAgent(false);

            owner.cachedCharacterSkill.cancelSkill();

            owner.cachedCharacterAnimation.knockDown(true);

            owner.cachedCharacterFx.playKnockUpSound();

            if (owner.grabber != null)
            {
                var skill = owner.grabber.cachedCharacterSkill;
                // The grabber's skill and step at this moment are kept so stopTaken can pass them
                // to owner.stopTaken after landing.
                _grabSkillTemplate = skill.currentSkillTemplate;
                _grabStepTemplate = skill.currentSkillStepTemplate;
            }
            else if (owner.isNpc && !owner.isDead())
            {
                owner.takenEnabled();
            }
        }
        public override void onExit()
        {
            // Leaving while still mid-fall, before onUpdate has landed the character, snaps it to
            // the ground and interrupts the animation so it does not stay airborne.
            if (owner.cachedCharacterAnimation.isKnockingDown())
            {
                owner.cachedCharacterMovement.positionToGround();
                owner.cachedCharacterAnimation.interrupt(false);
            }

            if (owner.isNpc)
            {
                // _isTakenStopped keeps stopTaken from running twice when onUpdate already ran it
                // on landing.
                if (_isByGrab && !_isTakenStopped)
                {
                    stopTaken();
                }
                else if (!owner.isDead())
                {
                    owner.takenDisabled();
                }
            }
        }
        public override void onUpdate()
        {
            // Landing is processed only once; later updates do nothing.
            if (_isGrounded)
            {
                return;
            }

            if (!owner.cachedCharacterMovement.isGrounded())
            {
                // For example, entering at game time 10.0 and still airborne at 12.4 keeps
                // waiting, while at 12.5 the landing is forced.
                bool isForceStand = TimeManager.gameTime - _startTime >= 2.5f;

                if (!isForceStand)
                {
                    return;
                }

                if (!owner.isDead())
                {
                    owner.cachedCharacterAnimation.knockDown(false);
                }
            }

            _isGrounded = true;
            owner.cachedCharacterFx.playGroundSmokeEffect();
            owner.cachedCharacterMovement.positionToGround();

            // A grab-caused fall hands control to stopTaken and skips standing up.
            if (stopTaken())
            {
                return;
            }

            if (owner.isDead())
            {
                return;
            }

            owner.cachedCharacterMovement.enableNavMeshAgent(true);
            owner.cachedCharacterAnimation.standUp();
            owner.cachedCharacterFx.playKnockStandSound();

            owner.StartCoroutine(doWaitStandUp());
        }

        /// <summary>
        /// 넘어지기 상태를 멈춘다
        /// </summary>
        private bool stopTaken()
        {
            if (!_isByGrab)
            {
                return false;
            }

            _isTakenStopped = true;

            // Death is read before owner.stopTaken runs, so the despawn and die steps follow the
            // state from before that call.
            bool isDead = owner.isDead();

            owner.stopTaken(_grabSkillTemplate, _grabStepTemplate);

            if (isDead)
            {
                owner.despawned();

                // The die trigger fires only if the current state is not already a dead state,
                // which avoids re-entering death.
                if (!owner.currentState.isDead())
                {
                    owner.trigger(CharacterTriggerId.die);
                }
            }

            return true;
        }

        /// <summary>
        /// 일어서기 대기
        /// </summary>
        private IEnumerator doWaitStandUp()
        {
            // Waits one frame so the steps below run after the update that started standing up.
            yield return null;

            owner.cachedCharacterMovement.stop();

            while (owner.cachedCharacterAnimation.isKnockingDown())
            {
                yield return null;
            }

            while (owner.isGrabReserved)
            {
                yield return null;
            }

            // The state may have changed during the waits, so stopAction runs only if this is
            // still a knock-down and not a taken state.
            if (!owner.currentState.isTaken() && owner.currentState.isKnockingDown())
            {
                owner.stopAction();
            }
        }
        
        private bool _isGrounded;
        private bool _isByGrab;
        private bool _isTakenStopped;

        private float _startTime;

        private SkillTemplate _grabSkillTemplate;
        private SkillStepTemplate _grabStepTemplate;
    }
}
