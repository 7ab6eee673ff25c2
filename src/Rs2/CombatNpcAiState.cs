/*
 * Drives an NPC while it fights. Each update leaves for another state when the target is gone or
 * dead, then gives priority in turn to limited skills, target checks and a possible retreat;
 * otherwise it steers toward a point near the target and attacks. Retreat spans updates: detection
 * reserves it, and a later update carries it out once the NPC's own state allows. Attacks try a
 * regular skill first and fall back to a combo, picked by the template's smooth-combo flag.
 */
using UnityEngine;

namespace Rs2
{
	public class CombatNpcAiState : NpcAiState
	{
		/// <summary>
		/// Set when detection has chosen to retreat but the NPC's state may not yet allow it;
		/// checkRetreat consumes it on a later update.
		/// </summary>
		private bool _retreatReserved;

		/// <summary>
		/// Earliest game time at which retreat detection may roll again; pushed ahead by
		/// detectInterval on entry and after each retreat.
		/// </summary>
		private float _nextRetreatTime;

		public CombatNpcAiState()
		{
		}

		public override NpcAiState.Code getCode()
		{
			return NpcAiState.Code.combat;
		}

		public override void onEnter()
		{
			// Resets the inherited previous-skill index to -1 on every entry.
			_prevSkillIndex = -1;
			if (this.transitToIdleStateIfNoTarget())
			{
				return;
			}
			if (this.currentTarget != null)
			{
				this.npcMovement.lookAtNow(this.currentTarget.cachedTransform.position);
			}
			this._retreatReserved = false;
			// The timer is only set when retreat info exists; without it canRetreat rejects before
			// reading the timer.
			if (this.owner.retreatInfo != null)
			{
				this._nextRetreatTime = TimeManager.gameTime + this.owner.retreatInfo.detectInterval;
			}
		}

		public override void onUpdate()
		{
			if (this.transitToIdleStateIfNoTarget())
			{
				return;
			}
			if (this.owner.npc.isPacifist)
			{
				return;
			}
			if (this.owner.castLimitedSkill())
			{
				return;
			}
			if (!this.owner.checkTarget())
			{
				return;
			}
			// True means a retreat was just reserved, performed or is still waiting, so no
			// movement or attack happens this update.
			if (this.checkRetreat())
			{
				return;
			}
			Vector3 targetAttackablePosition = this.getTargetAttackablePosition(this.currentTarget);
			// Measured on the XZ plane to the adjusted contact point rather than the target's
			// center, and reused for the dash, stop and attack checks.
			float targetDistance = Vector.getDistanceXZ(targetAttackablePosition, this.npcTransform.position);
			bool shouldStop = false;
			if (targetDistance <= this.owner.npc.maxDashDistance)
			{
				this.owner.dashToTarget();
			}
			// A non-positive maxApproachDistance makes the NPC hold its ground while still facing
			// and attacking.
			if (this.maxApproachDistance > 0f)
			{
				shouldStop = (targetDistance <= this.maxApproachDistance);
			}
			else
			{
				shouldStop = true;
			}
			this.npcMovement.lookAtNow(targetAttackablePosition);
			if (shouldStop)
			{
				this.npcMovement.stop();
			}
			else
			{
				this.npcMovement.moveAgentTo(targetAttackablePosition);
			}
			this.attack(targetDistance);
		}

		/// <summary>
		/// Returns true only when a trigger fired. Drones are sent home before the canMove check,
		/// so they leave even when immobile; other NPCs that cannot move stay in combat, and
		/// supporters rest instead of returning.
		/// </summary>
		protected bool transitToIdleStateIfNoTarget()
		{
			if (this.currentTarget != null && !this.currentTarget.isDead())
			{
				return false;
			}
			if (this.owner.npc.isDrone && this.owner.currentState.getCode() != NpcAiState.Code.returnToHome)
			{
				return this.owner.trigger(NpcAiTriggerId.returnTo);
			}
			if (!this.owner.npc.canMove())
			{
				return false;
			}
			if (this.owner.npc.isSupporter)
			{
				return this.owner.trigger(NpcAiTriggerId.rest);
			}
			return this.owner.trigger(NpcAiTriggerId.returnTo);
		}

		protected bool castCombo(float targetDistanceSq)
		{
			if (this.npc.isDead())
			{
				return false;
			}
			if (!this.npc.currentState.canAttack())
			{
				return false;
			}
			SkillTemplate availableCombo = this.skill.getAvailableCombo(targetDistanceSq);
			if (availableCombo == null)
			{
				return false;
			}
			// The NPC stops before the combo is started, even when starting it then fails.
			this.npcMovement.stop();
			if (!this.skill.attackWithCombo(availableCombo))
			{
				return false;
			}
			return true;
		}

		protected bool castSmoothCombo(float targetDistanceSq)
		{
			if (this.npc.isDead())
			{
				return false;
			}
			if (!this.npc.currentState.canAttack())
			{
				return false;
			}
			SkillTemplate availableCombo = this.skill.getAvailableCombo(targetDistanceSq);
			if (availableCombo == null)
			{
				return false;
			}
			this.npcMovement.stop();
			// Here the selected combo only gates the attempt; attackWithSmoothCombo is not given
			// the template.
			if (!this.skill.attackWithSmoothCombo())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Pulls the point in from the target's center. Example: distance 10, target radius 2 gives
		/// 10 - 1.8 = 8.2; NPC radius 1 gives 8.2 - 0.5 = 7.7 along the heading from the NPC.
		/// </summary>
		protected Vector3 getTargetAttackablePosition(BaseEntity target)
		{
			Vector3 heading = Vector.getHeadingXZ(target.cachedTransform, this.npcTransform);
			float distance = heading.magnitude;
			float radius = target.getRadius();
			if (distance > radius)
			{
				distance -= radius * 0.9f;
			}
			float npcRadius = this.npc.getRadius();
			if (distance > npcRadius)
			{
				distance -= npcRadius * 0.5f;
			}
			return this.npcTransform.position + heading.normalized * distance;
		}

		private bool attack(float targetDistance)
		{
			// Skills and combos compare squared distances, so the linear distance is squared once
			// here.
			float targetDistanceSq = targetDistance * targetDistance;
			if (this.castSkill(targetDistanceSq))
			{
				// A successful cast clears any reservation so the reserved skill is not cast
				// again.
				if (this.isSkillReserved())
				{
					this.resetReservedSkill();
				}
				return true;
			}
			if (this.owner.npc.npcTemplate.shouldSmoothCombo)
			{
				return this.castSmoothCombo(targetDistanceSq);
			}
			return this.castCombo(targetDistanceSq);
		}

		private bool checkRetreat()
		{
			if (this._retreatReserved)
			{
				// Waits, still blocking movement and attacks, until the NPC's current state
				// permits retreating.
				if (!this.owner.npc.currentState.canRetreat())
				{
					return true;
				}
				this._retreatReserved = false;
				// If the target vanished while waiting, the reservation is dropped and the update
				// carries on as normal.
				if (this.currentTarget == null)
				{
					return false;
				}
				this._nextRetreatTime = TimeManager.gameTime + this.owner.retreatInfo.detectInterval;
				this.owner.retreat();
				return true;
			}
			if (!this.canRetreat())
			{
				return false;
			}
			float targetDistanceSq = Vector.getSqrDistanceXZ(this.currentTarget.cachedTransform, this.owner.npc.cachedTransform);
			float detectDistanceSq = this.owner.retreatInfo.detectDistance * this.owner.retreatInfo.detectDistance;
			// Beyond detectDistance nothing is reserved; e.g. detectDistance 5 gives 25, so a
			// target 6 away (36) is ignored.
			if (detectDistanceSq < targetDistanceSq)
			{
				return false;
			}
			this._retreatReserved = true;
			return true;
		}

		private bool canRetreat()
		{
			if (this.owner.retreatInfo == null)
			{
				return false;
			}
			if (this.currentTarget == null)
			{
				return false;
			}
			if (this.currentTarget.isDead())
			{
				return false;
			}
			if (this._nextRetreatTime > TimeManager.gameTime)
			{
				return false;
			}
			// The random roll only happens after the cooldown has passed, with detectRate as the
			// hit chance.
			return RandomUtil.isHit(this.owner.retreatInfo.detectRate);
		}
	}
}
