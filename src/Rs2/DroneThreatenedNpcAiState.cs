/*
 * Threatened state for drones that runs the same check on entry and on every update. With no
 * target it triggers returnTo. If the stored skill can reach the target at its edge distance, it
 * triggers angried. Otherwise, a drone whose template is fixed in orbit drops its target and
 * returns, while any other drone stays in this state.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class DroneThreatenedNpcAiState : ThreatenedNpcAiState
	{
		private Drone _drone;

		private DroneAI _droneAI;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DroneThreatenedNpcAiState()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onEnter()
		{
			// base.onEnter is not called, and the check runs on entry so the state can change in
			// the same frame it was entered.
			float targetDistance;
			_drone = npc as Drone;
			_droneAI = owner as DroneAI;
			if (!owner.checkTarget())
			{
				owner.trigger(NpcAiTriggerId.returnTo);
				return;
			}
			targetDistance = getDistanceTo(currentTarget);
			if (isTargetInSkillRange(targetDistance))
			{
				owner.trigger(NpcAiTriggerId.angried);
			}
			else if (_drone.droneTemplate.fixedInOrbit)
			{
				_droneAI.clearTarget();
				owner.trigger(NpcAiTriggerId.returnTo);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onUpdate()
		{
			float targetDistance;
			if (!owner.checkTarget())
			{
				owner.trigger(NpcAiTriggerId.returnTo);
				return;
			}
			targetDistance = getDistanceTo(currentTarget);
			if (isTargetInSkillRange(targetDistance))
			{
				owner.trigger(NpcAiTriggerId.angried);
			}
			else if (_drone.droneTemplate.fixedInOrbit)
			{
				_droneAI.clearTarget();
				owner.trigger(NpcAiTriggerId.returnTo);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getDistanceTo(BaseEntity target)
		{
			// The heading runs from the target to this NPC on the XZ plane, so its magnitude is
			// the horizontal distance between centres.
			Vector3 vector = Vector.getHeadingXZ(target.cachedTransform, npcTransform);
			float magnitude = vector.magnitude;
			float radius = target.getRadius();
			// Subtracts the target radius only from outside it, so the result never goes negative.
			// For example, centre distance 5 with radius 2 gives 3, while 1.5 with radius 2 stays
			// 1.5.
			if (magnitude > radius)
			{
				magnitude -= radius;
			}
			return magnitude;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool isTargetInSkillRange(float targetDistance)
		{
			if (!npc.currentState.canAttack())
			{
				return false;
			}
			// isAvailableActiveSkill takes a squared distance, so the edge distance is squared
			// first.
			float targetDistanceSq = targetDistance * targetDistance;
			// currentSkillIndex holds slot plus one from the idle state, so 0 means no skill is
			// chosen and subtracting one gives the slot back; for example, 4 becomes slot 3.
			if (_droneAI.currentSkillIndex == 0 || !skill.isAvailableActiveSkill(targetDistanceSq, _droneAI.currentSkillIndex - 1))
			{
				return false;
			}
			return true;
		}
	}
}
