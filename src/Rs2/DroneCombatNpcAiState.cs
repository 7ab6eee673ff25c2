/*
 * Drone combat state that casts the skill number the idle state stored in DroneAI, then resets it
 * to 0 so each stored choice is cast only once.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class DroneCombatNpcAiState : CombatNpcAiState
	{
		private DroneAI _droneAI;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DroneCombatNpcAiState()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onEnter()
		{
			// Does not call base.onEnter; _droneAI is assigned only when a target is still
			// present.
			if (!transitToIdleStateIfNoTarget())
			{
				_droneAI = owner as DroneAI;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void onUpdate()
        {
            if (transitToIdleStateIfNoTarget())
                return;

            var currentSkill = _droneAI.currentSkillIndex;
            // A value of 0 means no skill is pending. The index is reset whatever castActiveSkill
            // returns, so a failed cast is not retried.
            if (currentSkill != 0)
            {
                skill.castActiveSkill(currentSkill, false, false);
                _droneAI.setSkillIndex(0);
            }
        }
    }
}
