/*
 * Runs the combat behaviour of an NPC whose owner is a BlodoozRaidAI. Each update it checks the
 * target, then either moves toward it or stops and faces it, and then tries to attack. An attack
 * first tries a queued follow-up skill held in _nextSkillNumber. Failing that, it tries the
 * highest skill the owner's phase unlocks that is usable at the current distance, and then a
 * combo. Some successful casts can queue a follow-up skill.
 */
using UnityEngine;

namespace Rs2 {
	public class BlodoozCombatNpcAiState : CombatNpcAiState {
		private int _nextSkillNumber;

		public BlodoozCombatNpcAiState() {
		}
		private BlodoozRaidAI ai { get { return (BlodoozRaidAI)owner; } }

		public override NpcAiState.Code getCode() {
			return NpcAiState.Code.combat;
		}

		public override void onEnter() {
			if (transitToIdleStateIfNoTarget()) {
				return;
			}

			if (currentTarget != null) {
				npcMovement.lookAtNow(currentTarget.cachedTransform.position);
			}
		}

		public override void onUpdate() {
			if (transitToIdleStateIfNoTarget()) {
				return;
			}

			if (!owner.checkTarget()) {
				return;
			}

			Vector3 targetPosition = getTargetAttackablePosition(currentTarget);
			float targetDistance = Vector.getDistanceXZ(targetPosition, npcTransform.position);
			// A maxApproachDistance of zero or less counts as already arrived, so the NPC never
			// walks and only turns to face the target.
			bool isArrivedToDestination = maxApproachDistance <= 0f || targetDistance <= maxApproachDistance;

			if (isArrivedToDestination) {
				npcMovement.stop();
				npcMovement.lookAtNow(targetPosition);
			}
			else {
				npcMovement.moveAgentTo(targetPosition);
			}

			attack(targetDistance);
		}

		public override void sevPhaseChanged(int phase) {

			// Entering phase 2 queues skill 5, which attack casts ahead of all other choices.
			if (phase == 2)
				_nextSkillNumber = 5;
		}
		private bool attack(float targetDistance) {
			if (npc.isDead()) {
				return false;
			}

			if (!npc.currentState.canAttack()) {
				return false;
			}

			// A queued skill ignores cooldown and is retried on every update until it succeeds.
			// True is returned even on failure, so no other skill or combo fires in the meantime.
			if (_nextSkillNumber > 0) {
				if (castActiveSkill(_nextSkillNumber, true)) {
					_nextSkillNumber = 0;
				}
				return true;
			}

			// The skill availability checks take the squared distance.
			float targetDistanceSq = targetDistance * targetDistance;
			int skillNumber = getAvailableSkillNumber(targetDistanceSq);
			if (skillNumber > 0 && castActiveSkill(skillNumber)) {
				return true;
			}

			SkillTemplate comboSkill = skill.getAvailableCombo(targetDistanceSq);
			if (comboSkill == null) {
				return false;
			}

			if (!skill.attackWithCombo(comboSkill)) {
				return false;
			}

			npcMovement.stop();

			return true;
		}
		// return success value(if failed, return false).
		private bool castActiveSkill(int skillNumber, bool shouldIgnoreCooldownTime = false) {
			if (!skill.castActiveSkill(skillNumber, shouldIgnoreCooldownTime, false)) {
				return false;
			}

			npcMovement.stop();
			// Only runs after a successful cast, so a failed cast never queues a follow-up.
			activateSpecialPattern(skillNumber);

			return true;
		}

		private void activateSpecialPattern(int skillNumber) {
			float chance = 0f;
			int nextSkillNumber = 0;

			// In phase 1, casting skill 3 has a 30% chance to queue skill 2. In phase 2, casting
			// skill 4 has a 30% chance to queue skill 3.
			if (ai.phase == 1) {
				if (skillNumber == 3) {
					chance = 0.3f;
					nextSkillNumber = 2;
				}
			}
			else if (ai.phase == 2) {
				if (skillNumber == 4) {
					chance = 0.3f;
					nextSkillNumber = 3;
				}
			}

			if (nextSkillNumber > 0 && RandomUtil.isHit(chance)) {
				_nextSkillNumber = nextSkillNumber;
			}
		}

		/// <summary>
		/// Returns a 1-based skill number, or 0 if none fits.
		/// </summary>
		private int getAvailableSkillNumber(float targetDistanceSq) {
			int lastSkillIndex = -1;

			// Phase 0 scans indices 1..0 (skills 2,1), phase 1 scans 3..0 (skills 4..1), and phase
			// 2 scans 4..0 (skills 5..1). Any other phase leaves -1, so the loop is skipped and 0
			// is returned.
			if (ai.phase == 0)
				lastSkillIndex = 1;
			else if (ai.phase == 1)
				lastSkillIndex = 3;
			else if (ai.phase == 2)
				lastSkillIndex = 4;

			for (int skillIndex = lastSkillIndex; skillIndex >= 0; skillIndex--) {
				if (skill.isAvailableActiveSkill(targetDistanceSq, skillIndex)) {
					return skillIndex + 1;
				}
			}

			return 0;
		}
	}
}
