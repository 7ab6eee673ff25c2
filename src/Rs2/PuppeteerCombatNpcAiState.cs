/*
 * Runs the combat state for an NPC whose owner is a PuppeteerRaidAI. Each update it drops to idle
 * when there is no target, checks the target, then stops and faces it or walks toward it, and then
 * tries to attack. An attack prefers an active skill taken from a list chosen by the owner's
 * phase, and otherwise falls back to a smooth or plain combo as the NPC template says.
 */
using UnityEngine;

namespace Rs2
{
	public class PuppeteerCombatNpcAiState : CombatNpcAiState
	{
		/// <summary>
		/// Phase 0 leaves out index 1, so only the other phase list can offer that skill.
		/// </summary>
		private static readonly int[] phase0SkillIndice;

		private static readonly int[] phase1SkillIndice;

		private PuppeteerRaidAI ai
		{
			get
			{
				return (PuppeteerRaidAI)owner;
			}
		}

		public override NpcAiState.Code getCode()
		{
			return NpcAiState.Code.combat;
		}

		public override void onEnter()
		{
			if (transitToIdleStateIfNoTarget())
			{
				return;
			}
			if (currentTarget == null)
			{
				return;
			}
			npcMovement.lookAtNow(currentTarget.cachedTransform.position);
		}

		public override void onUpdate()
		{
			if (transitToIdleStateIfNoTarget())
			{
				return;
			}
			if (!owner.checkTarget())
			{
				return;
			}
			Vector3 position = getTargetAttackablePosition(currentTarget);
			float targetDistance = Vector.getDistanceXZ(position, npcTransform.position);
			// A maxApproachDistance of zero or less means the NPC never chases. With 5, a target 3
			// away makes it stop and face the target, while one 7 away makes it walk.
			bool shouldStandStill = maxApproachDistance <= 0f || targetDistance <= maxApproachDistance;
			if (shouldStandStill)
			{
				npcMovement.stop();
				npcMovement.lookAtNow(position);
			}
			else
			{
				npcMovement.moveAgentTo(position);
			}
			attack(targetDistance);
		}

		private bool attack(float targetDistance)
		{
			if (npc.isDead())
			{
				return false;
			}
			if (!npc.currentState.canAttack())
			{
				return false;
			}
			// Skill checks take squared distance, so a distance of 4 becomes 16.
			float targetDistanceSq = targetDistance * targetDistance;
			int availableSkillNumber = getAvailableSkillNumber(targetDistanceSq);
			// A failed cast is not final: control falls through to the combo branch below.
			if (availableSkillNumber > 0 && castActiveSkill(availableSkillNumber))
			{
				return true;
			}
			if (owner.npc.npcTemplate.shouldSmoothCombo)
			{
				return castSmoothCombo(targetDistanceSq);
			}
			return castCombo(targetDistanceSq);
		}

		private bool castActiveSkill(int skillNumber, bool shouldIgnoreCooldownTime = false)
		{
			if (skill.castActiveSkill(skillNumber, shouldIgnoreCooldownTime, false))
			{
				// Cancels the movement that onUpdate started in the same frame.
				npcMovement.stop();
				return true;
			}
			return false;
		}

		private int getAvailableSkillNumber(float targetDistanceSq)
		{
			int[] skillIndices;
			// Any phase other than 0, not just 1, uses the second list.
			if (ai.phase == 0)
			{
				skillIndices = phase0SkillIndice;
			}
			else
			{
				skillIndices = phase1SkillIndice;
			}
			// The first available skill in list order wins. Its index plus one is returned, so
			// index 2 gives skill number 3, and 0 means none was found.
			for (int i = 0; i < skillIndices.Length; i++)
			{
				int skillIndex = skillIndices[i];
				if (skill.isAvailableActiveSkill(targetDistanceSq, skillIndex))
				{
					return skillIndex + 1;
				}
			}
			return 0;
		}

		static PuppeteerCombatNpcAiState()
		{
			phase0SkillIndice = new int[3] { 0, 2, 3 };
			phase1SkillIndice = new int[4] { 0, 1, 2, 3 };
		}
	}
}
