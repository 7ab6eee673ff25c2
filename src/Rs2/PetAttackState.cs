/*
 * When a pet's attack state ends, the skill is finished first, then the pet's skill.
 */
using UnityEngine;

namespace Rs2
{
    public class PetAttackState : CharacterAttackState
    {
        public override void onExit()
        {
            owner.cachedCharacterSkill.skillFinished();
            ((PetEntity)owner).petSkillFinished();
        }
    }
}
