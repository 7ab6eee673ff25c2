/*
 * Plays a knock-back while a character is dragged and polls the movement component each update
 * until the drag stops; a coroutine then waits on the animation before calling stopAction.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class CharacterDraggedState : CharacterState
    {
        /// <summary>
        /// True from entry until increaseDraggingSpeed first returns true; onExit uses it to choose
        /// between undoing the knock-back and stopping the restore coroutine.
        /// </summary>
        bool _isMoving;
        Coroutine _coroutine;

        public override CharacterState.Code getCode()
        {
            return CharacterState.Code.dragged;
        }

        public override void onEnter()
        {
            _isMoving = true;
            knockBack(true);

            owner.cachedCharacterSkill.cancelSkill();
        }

        public override void onExit()
        {
            if(_isMoving)
            {
                knockBack(false);
            }
            else if(_coroutine != null)
            {
                owner.StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        public override void onUpdate()
        {
            if(_isMoving && owner.cachedCharacterMovement.increaseDraggingSpeed())
            {
                _isMoving = false;
                knockBack(false);

                _coroutine = owner.StartCoroutine(doWaitRestore());
            }
        }

        void knockBack(bool on)
        {
            owner.cachedCharacterMovement.stop();
            owner.cachedCharacterAnimation.knockBack(on);
        }

        IEnumerator doWaitRestore()
        {
            // Caps the wait on the knock-back animation; with a gameDeltaTime of 0.016 the loop
            // breaks on the 32nd frame, when currentTime reaches 0.512.
            const float waitSec = 0.5f;

            yield return null;

            float currentTime = 0;

            while (owner.cachedCharacterAnimation.isKnockingBack())
            {
                yield return null;

                currentTime += TimeManager.gameDeltaTime;

                if (currentTime > waitSec)
                    break;
            }

            // The character may have died or changed state during the wait, so stopAction runs
            // only while it is alive and still dragging.
            if (owner.isDead() == false && owner.currentState.isDragging())
            {
                owner.stopAction();
            }

            _coroutine = null;
        }
    }
}
