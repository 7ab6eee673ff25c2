/*
 * Drives a character through a dash: entry hands movement from the nav mesh agent to the skill
 * component, onUpdate advances the dash each frame, and exit undoes each entry step.
 */
using UnityEngine;

namespace Rs2
{
    public class CharacterDashState : CharacterState
    {        
        public override CharacterState.Code getCode()
        {        
            return CharacterState.Code.dash;
        }

        public override void onEnter()
        {
            owner.cachedCharacterMovement.enableNavMeshAgent(false);
            owner.cachedCharacterAnimation.dash(true);
            owner.cachedCharacterFx.playDashEffect();
        }

        public override void onExit()
        {
            owner.cachedCharacterMovement.enableNavMeshAgent(true);
            owner.cachedCharacterAnimation.dash(false);
            // Runs on every exit, so a dash that another state interrupts is cancelled as well.
            owner.cachedCharacterSkill.cancelDash();
        }

        public override void onUpdate()
        {
            owner.cachedCharacterSkill.updateDash();
        }
    }
}
