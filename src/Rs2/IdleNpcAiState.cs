/*
 * Runs an NPC that has no fight. Each update may cast an HP-based limited skill, or switch toward
 * combat through the threatened trigger when a target is found. Failing that, a supporter only
 * fires a reserved skill, and other NPCs patrol around home or stand watch.
 */
using UnityEngine;

namespace Rs2
{
	public class IdleNpcAiState : NpcAiState
	{
		/// <summary>
		/// Level-load time after which the next random patrol destination is picked.
		/// </summary>
		private float _nextPatrolTime;

		public IdleNpcAiState()
		{
		}

		public override NpcAiState.Code getCode()
		{
			return NpcAiState.Code.idle;
		}

		public override void onEnter()
		{
			_prevSkillIndex = -1;
			if (this.owner.npc.isSupporter)
			{
				return;
			}
			if (this.shouldPatrol())
			{
				// Entry schedules the first patrol after a wait instead of moving at once.
				this.updateNextPatrolTime();
				return;
			}
		}

		public override void onExit()
		{
		}

		public override void onUpdate()
		{
			if (this.owner.castLimitedSkillBasedHPRate())
			{
				return;
			}
			if (this.owner.checkTarget())
			{
				this.owner.trigger(NpcAiTriggerId.threatened);
				return;
			}
			if (this.owner.npc.isSupporter)
			{
				if (this.isSkillReserved())
				{
					this.attack();
				}
				return;
			}
			if (this.shouldPatrol())
			{
				this.patrol();
				return;
			}
			this.standWatch();
		}

		private void standWatch()
		{
		}

		/// <summary>
		/// Once the wait is over, a random point within patrolRadius of home is picked; between
		/// picks the NPC faces its destination while moving and stops once the agent halts.
		/// </summary>
		private void patrol()
		{
			if (Time.timeSinceLevelLoad >= this._nextPatrolTime)
			{
				Vector3 destination = Position.getRandomPosition(this.owner.homePosition, this.owner.patrolRadius);
				this.npcMovement.moveAgentTo(destination);
				this.updateNextPatrolTime();
				return;
			}
			if (this.npcMovement.isAgentMoving())
			{
				this.npcMovement.lookAtNow(this.npcMovement.agentDestination);
				return;
			}
			this.npcMovement.stop();
		}

		private void updateNextPatrolTime()
		{
			this._nextPatrolTime = Time.timeSinceLevelLoad + this.owner.patrolWaitTime.range();
		}

		private bool shouldPatrol()
		{
			if (this.owner.npc.isSupporter)
			{
				return false;
			}
			if (this.owner.npc.isCinemaEntity)
			{
				return false;
			}
			if (this.owner.npc.isSummonee)
			{
				return false;
			}
			if (this.owner.npc.isPet)
			{
				return false;
			}
			// A zero patrol wait turns patrolling off, so the NPC stands watch instead.
			return !this.owner.patrolWaitTime.isZero();
		}

		private void attack()
		{
			if (this.owner.npc.isPacifist)
			{
				return;
			}
			// Zero is passed as the squared distance, since no target is involved here.
			if (this.castSkill(0f))
			{
				this.resetReservedSkill();
			}
		}
	}
}
