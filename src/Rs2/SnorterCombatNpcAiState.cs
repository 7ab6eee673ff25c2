/*
 * Runs combat for an NPC by keeping exactly one behaviour coroutine alive on the owner: a normal
 * loop that approaches and attacks the target, or a special loop that repositions and casts skill
 * 3 or 4. Entering resets the special-skill cooldowns, returns early if the idle transition fires,
 * and otherwise starts the normal loop. Phase changes also reset cooldowns. Skills 3 and 4 are
 * never cast from attack directly; choosing them swaps the coroutine instead.
 */
using UnityEngine;
using System.Collections;

namespace Rs2 {
	public class SnorterCombatNpcAiState : CombatNpcAiState {
		/// <summary>
		/// Only this handle is tracked, so transitBehaviourState stops it before starting the next
		/// coroutine.
		/// </summary>
		private Coroutine _behaviourCoroutine = null;
		private BehaviourState _currentBehaviour = BehaviourState.invalid;
		/// <summary>
		/// Seconds on Time.timeSinceLevelLoad, stamped when a special coroutine starts rather than
		/// when its skill lands.
		/// </summary>
		private float _lastHatchSkillCastTime = 0;
		private float _lastPoisonSkillCastTime = 0;

		private SnorterRaidAI ai {
			get {
				return (SnorterRaidAI)owner;
			}
		}

		public override NpcAiState.Code getCode() {
			return NpcAiState.Code.combat;
		}

		public override void onEnter() {
			_currentBehaviour = BehaviourState.invalid;

			// Runs before the idle check, so cooldowns are cleared even when the state leaves at
			// once.
			resetCooldownTimes();

			if (transitToIdleStateIfNoTarget()) {
				return;
			}

			if (currentTarget != null) {
				npcMovement.lookAtNow(currentTarget.cachedTransform.position);
			}

			transitBehaviourState(BehaviourState.normal);
		}

		public override void onExit() {
			stopBehaviour();
		}

		public override void onUpdate() {
			transitToIdleStateIfNoTarget();
		}

		public override void sevPhaseChanged(int phase) {
			resetCooldownTimes();
		}

		/// <summary>
		/// Asking for the current state does nothing, so a running coroutine is not restarted.
		/// </summary>
		private void transitBehaviourState(BehaviourState state) {
			if (state == _currentBehaviour) {
				return;
			}

			stopBehaviour();

			_currentBehaviour = state;

			if (_currentBehaviour == BehaviourState.hatching ||
				_currentBehaviour == BehaviourState.poison) {
					_behaviourCoroutine = owner.StartCoroutine(hatchingOrPoisonBehaviour());
				} else
				if (_currentBehaviour == BehaviourState.normal) {
					_behaviourCoroutine = owner.StartCoroutine(normalBehaviour());
				}
		}

		private void stopBehaviour() {
			if (_behaviourCoroutine != null) {
				owner.StopCoroutine(_behaviourCoroutine);
			}
		}

		private bool attack(float targetDistance) {
			if (!npc.currentState.canAttack()) {
				return false;
			}

			var targetDistanceSq = targetDistance * targetDistance;
			var skillNumber = getAvailableSkillNumber(targetDistanceSq);

			// For skills 3 and 4 this returns true after switching behaviour, so no combo is
			// tried.
			if (skillNumber > 0 && castActiveSkill(skillNumber)) {
				return true;
			}

			SkillTemplate combo = skill.getAvailableCombo(targetDistanceSq);

			if (combo == null) {
				return false;
			}

			if (!skill.attackWithCombo(combo)) {
				return false;
			}

			npcMovement.stop();

			return true;
		}

		private bool castActiveSkill(int skillNumber, bool shouldIgnoreCooldownTime = false) {
			switch (skillNumber) {
			case 3:
				transitBehaviourState(BehaviourState.hatching);
				return true;
			case 4:
				transitBehaviourState(BehaviourState.poison);
				return true;
			default:
				if (skill.castActiveSkill(skillNumber, shouldIgnoreCooldownTime, false)) {
					break;
				}
				return false;
			}

			npcMovement.stop();

			return true;
		}

		private void resetCooldownTimes() {
			// Makes the elapsed time at least 1000 seconds, e.g. 1005 at time 5, so both special
			// skills are ready unless their cooldown exceeds that.
			_lastHatchSkillCastTime = -1000;
			_lastPoisonSkillCastTime = -1000;
		}

		/// <summary>
		/// Samples five points up to 23 units from ai.center, snaps each to a navigable spot, and
		/// keeps the one farthest in XZ. It then pulls that point 3 units back toward the center.
		/// If no sample is farther than 0, the result starts from Vector.zero3.
		/// </summary>
		private Vector3 getMoveDestination() {
			var maxDistance = 23f;
			var fromPosition = ai.center;
			var maxSqrDistance = 0f;
			var destination = Vector.zero3;

			for (var i = 0; i < 5; ++i) {
				var newDestination = Position.getMaxPosition(fromPosition, maxDistance);
				newDestination = npc.navigatablePosition(newDestination, maxDistance);
				var sqrDistance = Vector.getSqrDistanceXZ(fromPosition, newDestination);

				if (sqrDistance > maxSqrDistance) {
					maxSqrDistance = sqrDistance;
					destination = newDestination;
				}
			}

			return destination + (ai.center - destination).normalized * 3;
		}

		/// <summary>
		/// Phase 0 allows skills 1–2, phase 1 allows up to 3, and phase 2 allows up to 4. Any other
		/// phase leaves the range empty and returns 0. The search runs from the highest number, so
		/// higher skills win.
		/// </summary>
		private int getAvailableSkillNumber(float targetDistanceSq) {
			var minSkillIndex = 0;
			var maxSkillIndex = -1;

			if (ai.phase == 0) {
				maxSkillIndex = 1;
			} else
			if (ai.phase == 1) {
				maxSkillIndex = 2;
			} else
			if (ai.phase == 2) {
				maxSkillIndex = 3;
			}

			for (var skillIndex = maxSkillIndex; skillIndex >= minSkillIndex; --skillIndex) {
				var skillNumber = skillIndex + 1;

				if (skillNumber >= 3 && !canCastSpecialSkill(skillNumber)) {
					continue;
				}

				if (!skill.isAvailableActiveSkill(targetDistanceSq, skillIndex)) {
					continue;
				}

				return skillNumber;
			}

			return 0;
		}

		private bool canCastSpecialSkill(int skillNumber) {
			var lastSkillCastTime = skillNumber == 3 ? _lastHatchSkillCastTime : _lastPoisonSkillCastTime;
			// Example: a 30-second cooldown, last cast at 100, and now 120 gives 20 elapsed, so
			// the cast is refused.
			var passedTime = Time.timeSinceLevelLoad - lastSkillCastTime;
			var cooldownTime = getCooldownTime(skillNumber);

			if (passedTime >= cooldownTime) {
				return true;
			}

			return false;
		}

		private float getCooldownTime(int skillNumber) {
			return skillNumber == 3 ? ai.hatchingSkillCooldownTime : ai.poisionSkillCooldownTime;
		}

		private bool canBehave() {
			if (npc.isDead()) {
				return false;
			}

			if (MonoSingleton<PlayManager>.instance.isFinished) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Yields before each check. The loop ends for good once the NPC is dead or play is
		/// finished, and it skips frames without a target.
		/// </summary>
		private IEnumerator normalBehaviour() {
			while (true) {
				yield return null;

				if (!canBehave()) {
					break;
				}

				if (!owner.checkTarget()) {
					continue;
				}

				var destination = getTargetAttackablePosition(currentTarget);
				var distance = Vector.getDistanceXZ(destination, npcTransform.position);

				// Moves only when a positive approach limit is exceeded; otherwise it stops and
				// faces the target. An attack is tried every frame.
				if (maxApproachDistance > 0 && distance > maxApproachDistance) {
					npcMovement.moveAgentTo(destination);
				} else {
					npcMovement.stop();
					npcMovement.lookAtNow(destination);
				}

				attack(distance);
			}
		}

		private IEnumerator hatchingOrPoisonBehaviour() {
			int skillNumber;

			if (_currentBehaviour == BehaviourState.hatching) {
				_lastHatchSkillCastTime = Time.timeSinceLevelLoad;
				skillNumber = 3;
			} else {
				_lastPoisonSkillCastTime = Time.timeSinceLevelLoad;
				skillNumber = 4;
			}

			yield return null;

			var wait = new WaitForSeconds(1f);

			// Runs three rounds: move to a fresh point, retry the skill until it casts, ignoring
			// cooldown, then wait one second. After the rounds it returns to normal.
			for (var repeatCount = 0; repeatCount < 3; ++repeatCount) {
				var destination = getMoveDestination();

				yield return null;

				while (true) {
					if (!canBehave()) {
						yield break;
					}

					// While the NPC cannot move, this only waits; the leg ends when moveAgentTo
					// returns false.
					if (npc.canMove() && !npcMovement.moveAgentTo(destination)) {
						break;
					}

					yield return null;
				}

				while (true) {
					if (!canBehave()) {
						yield break;
					}

					if (skill.castActiveSkill(skillNumber, true, false)) {
						break;
					}

					yield return null;
				}

				yield return wait;
			}

			transitBehaviourState(BehaviourState.normal);
		}

		enum BehaviourState {
			invalid,
			normal,
			hatching,
			poison,
		}
	}
}
