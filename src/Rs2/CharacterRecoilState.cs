/*
 * Puts a character into recoil by cancelling its skill, stopping movement and playing the recoil
 * animation. A coroutine then polls each frame until that animation ends.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class CharacterRecoilState : CharacterState
    {
        public CharacterRecoilState()
        {
        }

        public override CharacterState.Code getCode()
        {
            return CharacterState.Code.recoil;
        }

        public override void onEnter()
        {
            owner.cachedCharacterSkill.cancelSkill();
            owner.cachedCharacterMovement.stop();
            owner.cachedCharacterAnimation.recoil();
            owner.StartCoroutine(doWaitRecoil());
        }

        private IEnumerator doWaitRecoil()
        {
            yield return null;
            while (owner.cachedCharacterAnimation.isRecoiling())
            {
                yield return null;
            }
            // The state may have changed during the wait, so the action is stopped only if the
            // character is still recoiling.
            if (owner.currentState.isRecoiling())
            {
                owner.stopAction();
            }
        }
    }
}
