/*
 * Drives a boss NPC while it is in combat: each update it either walks toward the target or stops
 * and faces it, then tries a phase-dependent active skill and otherwise falls back to a smooth
 * combo. The phase is read from the owning HarickaRaidAI, so this state must be owned by that
 * type. Per-phase lists hold zero-based skill indices, which become one-based skill numbers when
 * cast.
 */
using UnityEngine;

namespace Rs2
{
    public class HarickaCombatNpcAiState : CombatNpcAiState
    {
        private static readonly int[] phase0SkillIndice;
        private static readonly int[] phase1SkillIndice;
        private static readonly int[] phase2SkillIndice;

        public HarickaCombatNpcAiState()
        {

        }

        /// <summary>
        /// Cast on every read, so an owner of another type throws InvalidCastException; it is read
        /// only when choosing skills.
        /// </summary>
        private HarickaRaidAI ai => (HarickaRaidAI)owner;

        public override NpcAiState.Code getCode()
        {
            return NpcAiState.Code.combat;
        }

        public override void onEnter()
        {
            // Bails out when this call reports true, so no facing happens on entry.
            if (this.transitToIdleStateIfNoTarget())
                return;

            if (this.currentTarget != null)
            {
                npcMovement.lookAtNow(this.currentTarget.cachedTransform.position);
            }
        }

        public override void onUpdate()
        {
            if (this.transitToIdleStateIfNoTarget())
                return;

            var shouldAttack = true;

            // 跟踪目标取消
            if (!owner.checkTarget()) return;

            Vector3 targetPosition = this.getTargetAttackablePosition(currentTarget);

            var targetDistance = Vector.getDistanceXZ(targetPosition, npcTransform.position);

            var shouldStop = true;
            // A maxApproachDistance of zero or less leaves shouldStop true, so the NPC never
            // chases; with 5, a target at 7 is approached and one at 4 makes it halt and face.
            if (this.maxApproachDistance > 0)
            {
                shouldStop = targetDistance <= this.maxApproachDistance;
            }

            if (shouldStop)
            {
                npcMovement.stop();
                npcMovement.lookAtNow(targetPosition);
            }
            else
            {
                npcMovement.moveAgentTo(targetPosition);
            }

            if (!shouldAttack)
                return;

            attack(targetDistance);
        }

        private bool attack(float targetDistance)
        {
            if (npc.isDead())
            {

                return false;
            }

            if (!npc.currentState.canAttack())
                return false;

            // Skill range checks take squared distance: a target 3 units away is tested as 9.
            var targetDistanceSq = targetDistance * targetDistance;

            var skillNumber = this.getAvailableSkillNumber(targetDistanceSq);
            if (skillNumber > 0)
            {
                if (this.castActiveSkill(skillNumber))
                    return true;
            }

            // Reached when no listed skill is available or the chosen one fails to cast.
            return this.castSmoothCombo(targetDistanceSq);
        }

        private bool castActiveSkill(int skillNumber, bool shouldIgnoreCooldownTime = false)
        {
            if (!this.skill.castActiveSkill(skillNumber, shouldIgnoreCooldownTime, false))
                return false;

            // Movement halts only after a successful cast, so a failed cast leaves the agent's
            // path as it was.
            npcMovement.stop();
            return true;
        }
        
        private int getAvailableSkillNumber(float targetDistanceSq)
        {
            int[] indice = phase0SkillIndice;
            var n = 0;

            // Any phase other than 1 or 2 uses the phase 0 list.
            if (this.ai.phase == 1)
            {
                indice = phase1SkillIndice;
            }
            else if (this.ai.phase == 2)
            {
                indice = phase2SkillIndice;
            }

            // The first available index in list order wins; in phase 1, if index 0 is unavailable
            // but 1 is, the result is skill number 2, and 0 means none.
            for (n = 0; n < indice.Length; ++n)
            {

                var index = indice[n];
                if (this.skill.isAvailableActiveSkill(targetDistanceSq, index))
                    return index + 1;
            }

            return 0;
        }

        static HarickaCombatNpcAiState()
        {
            // Gives skill numbers 2–3 in phase 0, 1–3 in phase 1 and 1–4 in phase 2.
            phase0SkillIndice = new[] { 1, 2 };
            phase1SkillIndice = new[] { 0, 1, 2 };
            phase2SkillIndice = new[] { 0, 1, 2, 3 };
        }
    }
}
