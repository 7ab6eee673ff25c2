/*
 * Shared base for the NPC AI finite-state states, holding cached accessors to the owner's npc and
 * the skill-choice logic. Each subclass names itself through getCode, and the is... queries
 * compare that code. castSkill picks an index with getAvailableActiveSkillIndex, casts it as a
 * one-based skill number and records it in _prevSkillIndex for the next pick. A skill reserved
 * through sevReserveActiveSkill takes the place of that previous index until resetReservedSkill
 * sets it back to zero.
 */
using Lanroto.Fsm;

namespace Rs2
{
    public abstract class NpcAiState : State<NpcAI>
    {
        public enum Code
        {
            idle,
            threatened,
            combat,
            returnToHome,
            dead,
            retreat,
        }

        /// <summary>
        /// One-based skill number. Zero or below means nothing is reserved.
        /// </summary>
        protected int _reservedSkillNumber = 0;
        /// <summary>
        /// Zero-based index of the last active skill cast successfully. A failed cast leaves it
        /// unchanged.
        /// </summary>
        protected int _prevSkillIndex = 0;

        protected Npc npc
        {
            get { return owner.npc; }
        }

        protected UnityEngine.Transform npcTransform
        {
            get { return npc.cachedTransform; }
        }

        protected NpcMovement npcMovement
        {
            get { return npc.cachedNpcMovement; }
        }

        protected NpcSkill skill
        {
            get { return npc.cachedCharacterSkill as NpcSkill; }
        }

        protected float maxApproachDistance
        {
            get { return npc.npcTemplate.entry.max_approach_distance; }
        }

        protected BaseEntity currentTarget
        {
            get { return owner.currentTarget; }
        }

        public abstract Code getCode();

        public override void onEnter()
        {
        }

        public override void onExit()
        {
        }

        public override void onUpdate()
        {
        }

        public virtual void sevDamaged(BaseEntity attacker, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, EffectResult effectResult)
        {
        }

        public virtual void sevParried(BaseEntity attacker)
        {
        }

        public virtual void sevPhaseChanged(int phase)
        {
        }

        public virtual void sevReserveActiveSkill(int skillNumber)
        {
            _reservedSkillNumber = skillNumber;
        }

        public bool isDead()
        {
            return getCode() == Code.dead;
        }

        public bool isIdling()
        {
            return getCode() == Code.idle;
        }

        public bool isCombating()
        {
            return getCode() == Code.combat;
        }

        public bool isReturningToHome()
        {
            return getCode() == Code.returnToHome;
        }

        public bool isRetreating()
        {
            return (getCode() == Code.retreat);
        }

        /// <summary>
        /// Returns false with no side effects when the npc's state forbids casting, no skill index
        /// qualifies or the cast fails. Movement is stopped only on success.
        /// </summary>
        protected bool castSkill(float targetDistanceSq)
        {
            if (npc.currentState.canCastActiveSkill() == false)
            {
                return false;
            }

            int availableSkillIndex = getAvailableActiveSkillIndex(targetDistanceSq);
            if (availableSkillIndex < 0)
            {
                return false;
            }

            // Converts index to number: index 0 is cast as skill 1.
            if (skill.castActiveSkill(availableSkillIndex + 1, false, false) == false)
            {
                return false;
            }

            _prevSkillIndex = availableSkillIndex;
            npcMovement.stop();
            return true;
        }

        protected void resetReservedSkill()
        {
            _reservedSkillNumber = 0;
        }

        protected virtual int getAvailableActiveSkillIndex(float targetDistanceSq)
        {
            int prevSkillIndex = _prevSkillIndex;
            // -2는 index 조정
            if (isSkillReserved())
            {
                // Example: reserved skill 3 becomes index 2, and the extra one takes it to 1, the
                // index just before the reserved skill, which is passed in place of the last cast
                // index.
                prevSkillIndex = _reservedSkillNumber - 1 - 1;
            }

            return skill.getAvailableActiveSkillIndex(targetDistanceSq, prevSkillIndex);
        }

        protected virtual SkillTemplate getAvailableCombo(float targetDistanceSq)
        {
            return skill.getAvailableCombo(targetDistanceSq);
        }

        protected bool isSkillReserved()
        {
            return (_reservedSkillNumber > 0);
        }

        protected bool isReservedSkillAvailable()
        {
            if (isSkillReserved() == false)
            {
                return false;
            }

            // Checks availability by the one-based reserved number, not by an index.
            return owner.npc.cachedCharacterSkill.isAvailableSkill(_reservedSkillNumber);
        }
    }
}
