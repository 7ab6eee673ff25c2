/*
 * Puts a character into death: entry halts movement, skills, collision and nav mesh steering and
 * plays the death animation, while exit tells the HUD, when one exists, that the character was
 * revived.
 */
using UnityEngine;

namespace Rs2
{
    public class CharacterDeathState : CharacterState
    {
        public override CharacterState.Code getCode()
        {
            return Code.death;
        }

        public override void onEnter()
        {
            owner.cachedCharacterMovement.stop();
            owner.cachedCharacterSkill.cancelSkill();
            owner.enableCollider(false, false);
            owner.cachedCharacterAnimation.die();
            owner.cachedCharacterMovement.enableNavMeshAgent(false);

            // Only an NPC that is not despawning and is not held by a grabber gets takenEnabled.
            if (owner.isNpc)
            {
                if (owner.isDespawning == false)
                {
                    if (owner.grabber == null)
                    {
                        owner.takenEnabled();
                    }
                }
            }
        }
        
        public override void onExit()
        {
            if (MonoSingleton<HudController>.hasInstance())
                HudController.instance.revived(owner);
        }
    }
}
