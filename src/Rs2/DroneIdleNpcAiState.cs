/*
 * Idle state for drones. On each update it triggers threatened, but only when the summoner is not
 * pacifist, checkTarget passes and a skill is ready. canSkill writes the chosen skill number into
 * DroneAI, where the threatened and combat states read it.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DroneIdleNpcAiState : IdleNpcAiState
	{
		private DroneAI _droneAI;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DroneIdleNpcAiState()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onEnter()
		{
			base.onEnter();
			_droneAI = owner as DroneAI;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onUpdate()
		{
			// Short-circuit order means canSkill, which writes to DroneAI, runs only when the
			// pacifist and target checks have passed.
			if (!owner.npc.summoner.isPacifist && owner.checkTarget() && canSkill())
			{
				owner.trigger(NpcAiTriggerId.threatened);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool canSkill()
		{
			if (!npc.currentState.canAttack())
			{
				return false;
			}
			int skillNumber = getAvailableSkillNumber();
			// Stores the number even when it is 0, which clears any earlier choice.
			_droneAI.setSkillIndex(skillNumber);
			return skillNumber > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int getAvailableSkillNumber()
		{
			// Scans slots 5 down to 0 and returns the highest ready slot plus one. For example, if
			// slot 3 is ready but slots 4 and 5 are not, it returns 4. It returns 0 when no slot
			// is ready.
			int skillSlot = 5;
			while (true)
			{
				if (skill.isSkillCooldownTimeOver(skillSlot))
				{
					return skillSlot + 1;
				}
				skillSlot--;
				if (skillSlot < 0)
				{
					break;
				}
			}
			return 0;
		}
	}
}
