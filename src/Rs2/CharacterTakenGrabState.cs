/*
 * Base grab state for a character holding a grabbee. Entering starts the grabbee's taken state,
 * and subclass coroutines decide when the hold ends. After that, startThrow plays the throw
 * animation, and doWaitThrowing casts the throw once the animation reaches its throwing phase.
 * Release requests arrive through sevGrabReleased and are deferred as a reserved throw while
 * shouldThrow is true. The hold also counts as released once the owner dies or play finishes.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class CharacterTakenGrabState : CharacterGrabState
    {
        protected bool isGrabbed;//잡혔는지 - 손에서 떨어질수도있음(피격시)
        /// <summary>
        /// Set instead of releasing when a release request arrives while shouldThrow is true;
        /// subclasses decide when to honour it.
        /// </summary>
        protected bool isThrowReserved;
        // private:
        private bool _isGrabReleased;

        /// <summary>
        /// Subclass coroutines use this as their loop exit; the setter changes only the private
        /// flag, so death or finished play still read as released.
        /// </summary>
        protected bool isGrabReleased
        {
            get
            {
                return _isGrabReleased == true
                    || owner.isDead() == true
                    || PlayManager.instance.isFinished == true;
            }
            set { _isGrabReleased = value; }
        }

        public CharacterTakenGrabState()
            : base()
        {
        }

        public override void onEnter()
        {
            base.onEnter();
            // Tells the grabbee it is held by this owner before the flags are reset.
            owner.grabbee.startTaken(owner);
            isGrabbed = true;
            isThrowReserved = false;
            _isGrabReleased = false;
        }

        public override void onExit()
        {
            base.onExit();
        }

        protected virtual bool waitToThrow(float throwSpeed)
        {
            var sl = owner.cachedCharacterSkill;
            var st = sl.currentSkillTemplate;
            // Casts the throw skill at the current step, then tells the grabbee's state it was
            // thrown; returning true keeps doWaitThrowing from calling again.
            sl.castThrowSkill(st, sl.currentSkillStepTemplate, throwSpeed);
            owner.grabbee.currentState.sevGrabThrown();
            return true;
        }
        protected virtual bool shouldThrow() { return false; }

        public override void sevGrabReleased()
        {
            // Requests that arrive after the hold has ended are ignored.
            if (isGrabbed == false) { return; }
            if (shouldThrow() == true) { isThrowReserved = true; return; }
            _isGrabReleased = true;
        }

        protected virtual void startThrow(float throwSpeed = 1.0f)
        {
            owner.cachedCharacterAnimation.startThrow(throwSpeed);
            owner.StartCoroutine(doWaitThrowing(throwSpeed));
        }
        protected void stopThrow()
        {
            owner.trigger(CharacterTriggerId.stop);
        }

        protected Vector2 getMountOffset()
        {
            var cccOwner = owner.cachedCharacterController;
            var cccGrabbee = owner.grabbee.cachedCharacterController;
            // The sideways gap is 1.2 times the summed radii, so radii 0.5 and 0.3 give 0.96; the
            // height is half the owner's.
            return new Vector2((cccOwner.radius + cccGrabbee.radius) * 1.2f, owner.cachedCharacterController.height * 0.5f);
        }

        protected IEnumerator doWaitThrowing(float throwSpeed)
        {
            while (owner.cachedCharacterAnimation.isGrabThrowing() == false) { yield return null; }
            bool _bIsThrowingWaitEnd = false;
            while (owner.cachedCharacterAnimation.isGrabThrowing() == true)
            {
                yield return null;
                // Runs after the frame's yield, so it fires at least once, one frame after the
                // throwing phase is first seen, and repeats only while it returns false.
                if (_bIsThrowingWaitEnd == false)
                {
                    _bIsThrowingWaitEnd = waitToThrow(throwSpeed);
                }
            }
            // Ends the grab by triggering stop once the throwing phase is over.
            stopThrow();
        }
    }
}
