/*
 * When a drone's attack state ends, the skill is finished first, then the drone's combat.
 */
using UnityEngine;

namespace Rs2
{
    public class DroneAttackState : CharacterAttackState
    {
        public override void onExit()
        {
            owner.cachedCharacterSkill.skillFinished();
            ((Drone)owner).combatFinished();
        }
    }
}
