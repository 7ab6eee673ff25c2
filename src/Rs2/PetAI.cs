/*
 * Runs a pet's behaviour as a state machine on top of the shared NPC AI. When enemy detection
 * starts, the pet's active skill decides whether a target is needed; if so, a coroutine polls and
 * borrows the owner's radar target. The idle state, for a local player's pet with auto casting on
 * and its slot unlocked, picks the first skill once its cooldown ends and triggers the move into
 * combat. Combat casts a reserved skill or the index that idle stored through setSkillIndex, then
 * clears both. Return-to-home rests once the entity reports it is back at its stand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Rs2
{
    public class PetAI : NpcAI
    {
        public int currentSkillIndex { get; private set; }

        public PetEntity pet { get; private set; }

        /// <summary>
        /// Set at each detection start from whether the active skill has a step aimed at an enemy;
        /// when false, checkTarget passes unconditionally and no enemy search runs.
        /// </summary>
        private bool _needTarget;

        /// <summary>
        /// Cached at detection start and then read by shouldCastAutoSkill on every idle update.
        /// </summary>
        private bool _isSummonerLocalPlayer;

        /// <summary>
        /// Pet slots are 1-based, so slot 1 reads entry 0 of the shared array; this needs petData
        /// to be set, since getSlot returns -1 without it.
        /// </summary>
        private bool _isSkillLocked
        {
            get
            {
                return MonoSingleton<AutoSkillSettingController>.instance.autoPetSkill[pet.getSlot() - 1];
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // pet is null if npc is not a PetEntity, and the other members dereference it.
            pet = npc as PetEntity;
        }

        /// <summary>
        /// A skill that needs no target counts as always having one, so the idle and combat states
        /// go ahead without _currentTarget.
        /// </summary>
        public override bool checkTarget()
        {
            if (!_needTarget)
            {
                return true;
            }
            return base.checkTarget();
        }

        protected override IEnumerator doDetectEnemy()
        {
            _enemies.Clear();
            SkillTemplate petSkill = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(pet.petData.activeSkill);
            _needTarget = petSkill.hasTargetToEnemySkillStep();
            _isSummonerLocalPlayer = isSummonerLocalPlayer();
            // Copies this slot's saved lock flag into the shared controller, where _isSkillLocked
            // reads it.
            MonoSingleton<AutoSkillSettingController>.instance.autoPetSkill[pet.getSlot() - 1] = Settings.getPetAutoSkillIsLocked(pet.getSlot());
            if (!_needTarget)
            {
                // A targetless skill ends the coroutine here and leaves _currentTarget untouched.
                yield break;
            }
            // The first pass runs almost at once, and a held target is rechecked every 0.5 s.
            // Losing a target sets 0.2 s, which stays only if findEnemy then finds nothing;
            // finding one resets it to 0.5 s.
            float interval = 0.001f;
            while (true)
            {
                yield return new WaitForSeconds(interval);
                if (!checkTarget())
                {
                    _currentTarget = null;
                    interval = 0.2f;
                }
                if (_currentTarget != null)
                {
                    interval = 0.5f;
                    continue;
                }
                BaseEntity enemy = findEnemy();
                if (enemy != null)
                {
                    _currentTarget = enemy;
                    interval = 0.5f;
                }
            }
        }

        public void setSkillIndex(int index)
        {
            currentSkillIndex = index;
        }

        /// <summary>
        /// Pulls the pet out of idle or returning into combat, then reserves skill number 1 on
        /// currentState as it reads after the trigger.
        /// </summary>
        public void castActiveSkill()
        {
            if (currentState.isIdling() || currentState.isReturningToHome())
            {
                trigger(NpcAiTriggerId.angried);
            }
            currentState.sevReserveActiveSkill(1);
        }

        public bool isSummonerLocalPlayer()
        {
            if (!pet.hasSummoner())
            {
                return false;
            }
            return pet.summoner.isLocalPlayer();
        }

        /// <summary>
        /// All three must hold: the cached local-summoner flag, auto casting in PlayManager, and an
        /// unlocked auto skill for this slot.
        /// </summary>
        public bool shouldCastAutoSkill()
        {
            if (!_isSummonerLocalPlayer)
            {
                return false;
            }
            if (!MonoSingleton<PlayManager>.instance.isAutoCasting)
            {
                return false;
            }
            return !_isSkillLocked;
        }

        /// <summary>
        /// The pet picks no target of its own: it reuses the owner's radar target. It returns null
        /// when the owner is missing or dead, when the radar has no target, or when that target is
        /// breakable.
        /// </summary>
        private BaseEntity findEnemy()
        {
            // Casting to UnityEngine.Object uses Unity's overloaded equality, so an owner that has
            // been destroyed also counts as null.
            if ((UnityEngine.Object)pet.owner == (UnityEngine.Object)null)
            {
                return null;
            }
            if (pet.owner.isDead())
            {
                return null;
            }
            if (!pet.owner.radar.hasTarget)
            {
                return null;
            }
            BaseEntity currentTarget = pet.owner.radar.currentTarget;
            if (currentTarget.isBreakable)
            {
                return null;
            }
            return currentTarget;
        }

        protected override NpcAiState createIdleNpcAiState()
        {
            return new PetIdleNpcAiState();
        }

        protected override NpcAiState createThreatenedNpcAiState()
        {
            return new PetThreatenedNpcAiState();
        }

        protected override NpcAiState createCombatNpcAiState()
        {
            return new PetCombatNpcAiState();
        }

        protected override NpcAiState createReturnToHomeNpcAiState()
        {
            return new PetReturnToHomeNpcAiState();
        }

        protected override NpcAiState createDeadNpcAiState()
        {
            return new PetDeadNpcAiState();
        }
    }

    public class PetIdleNpcAiState : IdleNpcAiState
    {
        private PetAI _petAI;

        public override void onEnter()
        {
            base.onEnter();
            // _petAI is only assigned here, so onUpdate depends on onEnter running first.
            _petAI = owner as PetAI;
        }

        public override void onUpdate()
        {
            if (_petAI.shouldCastAutoSkill())
            {
                updateWhenAutoSkillCastable();
            }
        }

        private void updateWhenAutoSkillCastable()
        {
            // When castLimitedSkill reports true, the pet goes straight to combat with no cooldown
            // check.
            if (owner.castLimitedSkill())
            {
                _petAI.trigger(NpcAiTriggerId.angried);
                return;
            }
            // With no valid target and nothing reserved, the pet stays idle; a targetless skill
            // always passes checkTarget.
            if (!owner.checkTarget() && !isReservedSkillAvailable())
            {
                return;
            }
            if (canSkill())
            {
                _petAI.trigger(NpcAiTriggerId.angried);
            }
        }

        /// <summary>
        /// The skill number is stored in PetAI before the limit check, so a limited skill still
        /// leaves its number for combat to read.
        /// </summary>
        private bool canSkill()
        {
            if (!npc.currentState.canAttack())
            {
                return false;
            }
            int skillNumber = getAvailableSkillNumber();
            _petAI.setSkillIndex(skillNumber);
            // Skill numbers are 1-based and isLimitedSkill takes an index, so skill 1 checks index
            // 0.
            if (owner.isLimitedSkill(skillNumber - 1))
            {
                return false;
            }
            return skillNumber > 0;
        }

        /// <summary>
        /// Only the first skill (index 0) is considered: this returns 1 once its cooldown is over,
        /// otherwise 0 for none.
        /// </summary>
        private int getAvailableSkillNumber()
        {
            int skillIndex = 0;
            if (skill.isSkillCooldownTimeOver(skillIndex))
            {
                return skillIndex + 1;
            }
            return 0;
        }
    }

    public class PetThreatenedNpcAiState : ThreatenedNpcAiState
    {
        /// <summary>
        /// Empty override, so entering this state runs none of the base state's entry code.
        /// </summary>
        public override void onEnter()
        {
        }
    }

    public class PetCombatNpcAiState : CombatNpcAiState
    {
        private PetAI _petAI;

        /// <summary>
        /// base.onEnter is not called; on entry the pet turns to its target, or to its stand if it
        /// has none.
        /// </summary>
        public override void onEnter()
        {
            _petAI = owner as PetAI;
            (npc as PetEntity).lookAtTarget();
        }

        public override void onUpdate()
        {
            if (owner.castLimitedSkill())
            {
                return;
            }
            // With no target and no reservation, the pet is sent home only when its current state
            // reports idle; otherwise it keeps waiting in combat.
            if (!owner.checkTarget() && !isReservedSkillAvailable())
            {
                if (_petAI.pet.currentState.isIdling())
                {
                    _petAI.trigger(NpcAiTriggerId.returnTo);
                }
                return;
            }
            // A reserved skill takes priority over the number chosen in idle; 0 means nothing to
            // cast, and the next update tries again.
            int skillNumber = getAvailableActiveSkillIndex();
            if (skillNumber == 0)
            {
                return;
            }
            (npc as PetEntity).lookAtTarget();
            skill.castActiveSkill(skillNumber, false, false);
            // Clearing both after the cast stops the same skill from firing again on the next
            // update.
            _petAI.setSkillIndex(0);
            resetReservedSkill();
        }

        private int getAvailableActiveSkillIndex()
        {
            if (isSkillReserved())
            {
                return _reservedSkillNumber;
            }
            return _petAI.currentSkillIndex;
        }
    }

    public class PetReturnToHomeNpcAiState : ReturnToHomeNpcAiState
    {
        private PetEntity _petEntity;

        public override void onEnter()
        {
            _petEntity = (owner.npc as PetEntity);
        }

        public override void onUpdate()
        {
            // returnToStand sets isReturned once the pet is within about 0.32 units of its stand
            // horizontally.
            if (_petEntity.isReturned)
            {
                owner.trigger(NpcAiTriggerId.rest);
            }
        }
    }

    public class PetDeadNpcAiState : DeadNpcAiState
    {
        /// <summary>
        /// Empty override, so the base dead state's entry code does not run for pets.
        /// </summary>
        public override void onEnter()
        {
        }
    }
}
