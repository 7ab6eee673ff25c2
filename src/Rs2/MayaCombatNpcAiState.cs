/*
 * Runs a raid boss's combat state each frame: it first checks that a target remains, then moves
 * toward it or halts facing it, then casts the first usable skill for the current phase, falling
 * back to a smooth combo. The phase comes from the owner, which must be a MayaRaidAI. Phase lists
 * store zero-based indices; the caster receives them plus one.
 */
using UnityEngine;

namespace Rs2
{
    public class MayaCombatNpcAiState : CombatNpcAiState
    {
        private static readonly int[] phase0SkillIndice;
        private static readonly int[] phase1SkillIndice;
        private static readonly int[] phase2SkillIndice;

        public MayaCombatNpcAiState()
        {
        }
        /// <summary>
        /// Throws InvalidCastException if the owner is not a MayaRaidAI; only skill selection reads
        /// it.
        /// </summary>
        private MayaRaidAI ai => (MayaRaidAI)owner;

        public override NpcAiState.Code getCode()
        {
            return NpcAiState.Code.combat;
        }

        public override void onEnter()
        {
            // When this call reports true the state is left without turning toward anything.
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

            var shouldSkillUse = true;

            // 跟踪目标取消
            if (!owner.checkTarget()) return;

            Vector3 targetPosition = this.getTargetAttackablePosition(currentTarget);

            var targetDistance = Vector.getDistanceXZ(targetPosition, npcTransform.position);

            var shouldStop = true;
            // Zero or negative leaves the NPC rooted; otherwise it moves until within the
            // distance, e.g. 6 units away with a limit of 4 keeps moving.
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

            if (!shouldSkillUse)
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

            // Squared so range checks avoid a square root; a distance of 2 is passed as 4.
            var targetDistanceSq = targetDistance * targetDistance;

            var skillNumber = this.getAvailableSkillNumber(targetDistanceSq);
            if (skillNumber > 0)
            {
                if (this.castActiveSkill(skillNumber))
                    return true;
            }

            // Used when no phase skill is ready or casting it fails.
            return this.castSmoothCombo(targetDistanceSq);
        }

        private bool castActiveSkill(int skillNumber, bool shouldIgnoreCooldownTime = false)
        {
            if (!this.skill.castActiveSkill(skillNumber, shouldIgnoreCooldownTime, false))
                return false;

            // Stops only on success so a failed attempt does not freeze the chase.
            npcMovement.stop();
            return true;
        }

        private int getAvailableSkillNumber(float targetDistanceSq)
        {
            int[] indice = phase0SkillIndice;
            var n = 0;

            // Phases outside 1 and 2 fall back to the phase 0 list.
            if (this.ai.phase == 1)
            {
                indice = phase1SkillIndice;
            }
            else if (this.ai.phase == 2)
            {
                indice = phase2SkillIndice;
            }

            // Earlier entries take priority; in phase 2 with only index 3 usable the result is 4,
            // and 0 signals nothing usable.
            for (n = 0; n < indice.Length; ++n)
            {

                var index = indice[n];
                if (this.skill.isAvailableActiveSkill(targetDistanceSq, index))
                    return index + 1;
            }

            return 0;
        }

        static MayaCombatNpcAiState()
        {
            // One-based, these allow skills 2–3, then 1–3, then 1–4.
            phase0SkillIndice = new[] { 1, 2 };
            phase1SkillIndice = new[] { 0, 1, 2 };
            phase2SkillIndice = new[] { 0, 1, 2, 3 };
        }

    }
}
