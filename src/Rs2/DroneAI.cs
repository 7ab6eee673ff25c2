/*
 * Picks targets for a drone NPC. A coroutine checks at intervals that the current target still
 * passes the base checks and lies within the template's max approach distance. When it does not,
 * the coroutine picks the nearest living, aggro-capable hostile entity from the play manager's
 * entity table. Candidates are ordered by the distance comparer built in Awake, so Awake must run
 * before detection starts. The state factory overrides supply drone-specific idle, threatened,
 * combat, return-home and dead states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Diagnostics;
namespace Rs2
{
	public class DroneAI : NpcAI
	{
		public int currentSkillIndex { get; private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Awake()
		{
			base.Awake();
			// The as cast leaves _drone null if the npc is not a Drone; findEnemies uses _drone
			// for its hostility check.
			this._drone = (this.npc as Drone);
			this._targetComparer = new DistanceTargetComparer(this._drone);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool checkTarget()
		{
			if (!base.checkTarget())
			{
				return false;
			}
			// Comparing squared distances avoids a square root. A max_approach_distance of 10
			// gives 100, so a target 9 units away (81) passes and one 10 units away fails.
			float maxSqrDistance = (float)(this.npc.npcTemplate.entry.max_approach_distance * this.npc.npcTemplate.entry.max_approach_distance);
			Vector3 toTarget = this._currentTarget.cachedTransform.position - this._transform.position;
			if (!(toTarget.sqrMagnitude < maxSqrDistance))
			{
				return false;
			}
			return this._currentTarget != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void clearTarget()
		{
			this._currentTarget = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setSkillIndex(int index)
		{
			this.currentSkillIndex = index;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[DebuggerHidden]
		protected override IEnumerator doDetectEnemy()
		{
			this._enemies.Clear();
			float delay = 0.001f;
			for (;;)
			{
				// The first wait is almost immediate. Later waits are 0.2 s after a target is lost
				// and 0.5 s while a target is held or has just been found.
				yield return new WaitForSeconds(delay);
				if (!this.checkTarget())
				{
					this._currentTarget = null;
					delay = 0.2f;
				}
				if (this._currentTarget != null)
				{
					delay = 0.5f;
				}
				else
				{
					BaseEntity closestEnemy = this.findClosestEnemy();
					if (closestEnemy != null)
					{
						this._currentTarget = closestEnemy;
						delay = 0.5f;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseEntity findClosestEnemy()
		{
			if (!this.findEnemies())
			{
				return null;
			}
			// Sorting only matters with two or more candidates; afterwards the nearest one is at
			// index 0.
			if (this._enemies.Count > 1)
			{
				this._enemies.Sort(this._targetComparer);
			}
			return this._enemies[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool findEnemies()
		{
			this._enemies.Clear();
			// Each call scans every entity and reuses _enemies as its buffer, so the result must
			// be read before the next scan.
			foreach (KeyValuePair<EntityId, BaseEntity> keyValuePair in MonoSingleton<PlayManager>.instance.entities)
			{
				BaseEntity entity = keyValuePair.Value;
				if (!entity.isDead() && entity.hasAggro() && this._drone.isHostileTo(entity))
				{
					this._enemies.Add(entity);
				}
			}
			return this._enemies.Count > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override NpcAiState createIdleNpcAiState()
		{
			return new DroneIdleNpcAiState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override NpcAiState createThreatenedNpcAiState()
		{
			return new DroneThreatenedNpcAiState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override NpcAiState createCombatNpcAiState()
		{
			return new DroneCombatNpcAiState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override NpcAiState createReturnToHomeNpcAiState()
		{
			return new DroneReturnToHomeNpcAiState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override NpcAiState createDeadNpcAiState()
		{
			return new DroneDeadNpcAiState();
		}

		private Drone _drone;

		private DistanceTargetComparer _targetComparer;
	}
}
