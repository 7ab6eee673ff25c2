/*
 * Holds a character in place for a fixed duration under one of several pause types, such as
 * freeze, stone, stun, capture or common. onEnter reads the type and duration from the movement
 * component, cancels skills and applies type-specific animation and particles. It then stops
 * movement, zeroes the nav mesh avoidance priority and starts a timer coroutine on PlayManager.
 * When the timer ends, stopAction is called if the character is still alive and pausing. onExit
 * reverses the per-type changes, restores the priority, stops the timer and releases the particle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    public class CharacterPauseState : CharacterState
    {
        public CharacterPauseState()
        {}
        
        public override Code getCode() { return Code.pause; }
        public override void onEnter()
        {
            _pauseType = owner.cachedCharacterMovement.pauseType;

            // Cleared so onExit cannot release a particle left from an earlier entry when this
            // type plays none.
            _particle = null;

            float duration = owner.cachedCharacterMovement.pauseDuration;

            owner.cachedCharacterSkill.cancelSkill();

            if (_pauseType == PauseType.Freeze || _pauseType == PauseType.Stone)
            {
                owner.cachedCharacterFx.enableDynamicBone(false);

                owner.cachedCharacterAnimation.pause(true);

                string fx = null;
                
                if (_pauseType == PauseType.Freeze)
                {
                    fx = "fx_freezing";
                }
                else
                {
                    fx = "fx_lapidification";
                }

                if(!string.IsNullOrEmpty(fx))
                {
                    _particle = owner.cachedCharacterFx.playPauseEffect(fx, duration);
                }
            }
            else if (_pauseType == PauseType.Stun)
            {
                _particle = owner.cachedCharacterFx.playStunEffect(duration);
                owner.cachedCharacterAnimation.stun(true);
            }
            else if (_pauseType == PauseType.Capture || _pauseType == PauseType.Common)
            {
                // Capture and Common only interrupt the animation; onExit has no matching branch
                // for them.
                owner.cachedCharacterAnimation.interrupt(false);
            }

            owner.cachedCharacterMovement.stop();

            var navMeshAgent = owner.cachedCharacterMovement.navMeshAgent;
            // The old priority is saved for onExit; Unity treats 0 as the most important priority,
            // so other agents steer around the paused one.
            _prevAvoidancePriority = navMeshAgent.avoidancePriority;
            navMeshAgent.avoidancePriority = 0;

            // The coroutine runs on PlayManager rather than the owner, and its handle is kept so
            // onExit can stop it early.
            _coroutine = PlayManager.instance.StartCoroutine(doWaitPause(duration));
        }
        public override void onExit()
        {
            if (_pauseType == PauseType.Freeze || _pauseType == PauseType.Stone)
            {
                owner.cachedCharacterAnimation.pause(false);
                owner.cachedCharacterFx.enableDynamicBone(true);
            }
            else if(_pauseType == PauseType.Stun)
            {
                owner.cachedCharacterAnimation.stun(false);
            }

            owner.cachedCharacterMovement.navMeshAgent.avoidancePriority = _prevAvoidancePriority;

            // _coroutine is null once the timer has finished, because doWaitPause clears it, so
            // StopCoroutine is skipped.
            if (_coroutine != null)
            {
                PlayManager.instance.StopCoroutine(_coroutine);
            }

            _coroutine = null;

            if (_particle != null)
            {
                // The effect is released only if it has not already released itself, for example
                // after its duration ran out.
                if(!_particle.isReleased())
                {
                    _particle.release();
                }
                _particle = null;
            }
        }

        private IEnumerator doWaitPause(float duration)
        {
            yield return new WaitForSeconds(duration);

            // The owner may have died or changed state during the wait, so stopAction runs only
            // while it is still pausing.
            if (owner != null && !owner.isDead() && owner.currentState.isPausing())
            {
                owner.stopAction();
            }

            _coroutine = null;
        }

        private PauseType _pauseType;
        private Particle _particle;
        private Coroutine _coroutine;
        private int _prevAvoidancePriority;
    }
}
