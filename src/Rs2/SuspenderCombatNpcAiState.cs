/*
 * Runs the combat behaviour for the NPC driven by SuspenderRaidAI. Each update it checks for a
 * target and either holds position facing the target or walks toward it. It then tries to attack.
 * It first tries the first usable active skill from a slot list chosen by the owner's HP-driven
 * phase, and otherwise falls back to a smooth combo. Skill checks take squared distance.
 */
using UnityEngine;

namespace Rs2{
    public class SuspenderCombatNpcAiState : CombatNpcAiState{
        /// <summary>
        /// Zero-based skill slots, tried in array order. Phase 0 leaves out slot 1, and later
        /// phases add slots 1 and 3.
        /// </summary>
        private static readonly int[] phase0SkillIndice = new int[]{0, 2}; 
        private static readonly int[] phase1SkillIndice = new int[]{0, 1, 2}; 
        private static readonly int[] phase2SkillIndice = new int[]{0, 1, 2, 3};
        /// <summary>
        /// The cast throws if the owner is not a SuspenderRaidAI, which creates this state in
        /// createCombatNpcAiState.
        /// </summary>
        private SuspenderRaidAI ai{get{
            return (SuspenderRaidAI)owner;
        }}
        public override NpcAiState.Code getCode(){
            return NpcAiState.Code.combat;
        }

        public override void onEnter(){
            if (transitToIdleStateIfNoTarget())
                return;
            if (currentTarget != null)
                npcMovement.lookAtNow(currentTarget.cachedTransform.position);
        }

        public override void onUpdate(){
            //targe가 없으면 대기 상태로 전이
            if (transitToIdleStateIfNoTarget())
                return;
            if (!owner.checkTarget())
                return;

            var targetPosition = getTargetAttackablePosition(currentTarget);
            var targetDistance = Vector.getDistanceXZ(targetPosition, npcTransform.position);
            //타겟과 접근이 가능하다면, 타겟앞에서 대기
            if (maxApproachDistance <= 0f || targetDistance <= maxApproachDistance){
                npcMovement.stop();
                npcMovement.lookAtNow(targetPosition);
            }
            //타겟과의 간격을 좁힌다.
            else
                npcMovement.moveAgentTo(targetPosition);

            //공격할수 있는 스킬이 있으면 공격.
            attack(targetDistance);
        }

        private bool attack(float targetDistance){
            if (npc.isDead())
                return false;
            if (!npc.currentState.canAttack())
                return false;

            // Squared because getAvailableSkillNumber and castSmoothCombo take squared distances,
            // e.g. 3 becomes 9.
            var targetDistanceSq = targetDistance * targetDistance;
            var skillIndex = getAvailableSkillNumber(targetDistanceSq);
            // A result of 0 means no slot qualified. That case, or a failed cast, falls through to
            // the combo.
            if (skillIndex > 0 && castActiveSkill(skillIndex, false))
                return true;

            return castSmoothCombo(targetDistanceSq);
        }

        private bool castActiveSkill(int skillNumber, bool shouldIgnoreCooldownTime = false){
            if (skill.castActiveSkill(skillNumber, shouldIgnoreCooldownTime, false)){
                // Halts any movement that onUpdate started this frame once the skill is cast.
                npcMovement.stop();
                return true;
            }
            return false;
        }

        private int getAvailableSkillNumber(float targetDistanceSq){
            int[] skillIndice; int index = 0, skillSlotIndex; 
            switch(ai.phase){
                case 0:
                    skillIndice = phase0SkillIndice;
                    break;
                case 1:
                    skillIndice = phase1SkillIndice;
                    break;
                case 2:
                    skillIndice = phase2SkillIndice;
                    break;
                // An unknown phase uses the phase 0 slot list.
                default:
                    skillIndice = phase0SkillIndice; 
                    break;
            }
            // Returns slot + 1 for the first available slot. For example, in phase 1 with slot 0
            // unavailable and slot 1 available, it returns 2.
            while (index < skillIndice.Length){
                skillSlotIndex = skillIndice[index];
                if (skill.isAvailableActiveSkill(targetDistanceSq, skillSlotIndex))
                    return skillSlotIndex + 1;
                
                ++index;
            }
            return 0;
        }
    }
}
