/*
 * Runs an NPC's combat behaviour each update: it returns early when transitToIdleStateIfNoTarget
 * reports true or checkTarget fails, then either approaches the target or stops and faces it, and
 * finally tries an active skill before falling back to a combo. Which active skills it tries
 * depends on the phase kept by the owning MerrnanderRaidAI.
 */
using UnityEngine;

namespace Rs2
{
  public class MerrnanderCombatNpcAiState : CombatNpcAiState
  {
    /// <summary>
    /// Casts owner to MerrnanderRaidAI, so this state throws InvalidCastException if it is attached
    /// to any other non-null owner type.
    /// </summary>
    private MerrnanderRaidAI ai
    {
      get { return (MerrnanderRaidAI)owner; }
    }

    public override NpcAiState.Code getCode()
    {
      return NpcAiState.Code.combat;
    }
    public override void onEnter()
    {
      if (!transitToIdleStateIfNoTarget())
      {
        if (currentTarget != null)
        {
          npcMovement.lookAtNow(currentTarget.cachedTransform.position);
        }
      }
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

      Vector3 moveTargetPosition = getTargetAttackablePosition(currentTarget);
      float targetDistance = Vector.getDistanceXZ(moveTargetPosition, npcTransform.position);

      // A maxApproachDistance of zero or less disables approaching, so the NPC stops and faces the
      // target at any range.
      if (maxApproachDistance <= 0f || targetDistance <= maxApproachDistance)
      {
        npcMovement.stop();
        npcMovement.lookAtNow(moveTargetPosition);
      }
      else
      {
        npcMovement.moveAgentTo(moveTargetPosition);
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

      // Skill and combo checks take squared distances, e.g. a distance of 3 is passed as 9.
      var sqrTargetDistance = targetDistance * targetDistance;
      var numberOfSkill = getAvailableSkillNumber(sqrTargetDistance);

      if (numberOfSkill > 0)
      {
        if (castActiveSkill(numberOfSkill))
        {
          return true;
        }
      }

      // Reached when no active skill is available or casting it failed.
      var availableCombo = skill.getAvailableCombo(sqrTargetDistance);

      if (availableCombo != null)
      {
        if (skill.attackWithCombo(availableCombo))
        {
          npcMovement.stop();

          return true;
        }
      }

      return false;
    }

    private bool castActiveSkill(int skillNumber, bool shouldIgnoreCooldownTime = false)
    {
      if (skill.castActiveSkill(skillNumber, shouldIgnoreCooldownTime, false))
      {
        npcMovement.stop();

        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns a 1-based skill number, or 0 for none, taking the first available index. Indices 0
    /// to 1 are checked unless phase is 1, when 0 to 3 are checked. For example, if index 2 is the
    /// first available in phase 1, this returns 3.
    /// </summary>
    private int getAvailableSkillNumber(float targetDistanceSq)
    {
      int firstSkillIndex = 0;
      int lastSkillIndex = 1;

      if (ai.phase == 1)
      {
        lastSkillIndex = 3;
      }

      for (int skillNumber = firstSkillIndex; skillNumber <= lastSkillIndex; skillNumber++)
      {
        if (skill.isAvailableActiveSkill(targetDistanceSq, skillNumber))
        {
          return skillNumber + 1;
        }
      }

      return 0;
    }
  }
}
