/*
 * Computes the encounter threat score that DauntingTargetComparer sorts by. The score is the
 * target template's encounter_threat plus a bonus when the target matches the owner NPC's target
 * role. A supporter owner scores only NPC targets and adds 1. Any other owner scores both players
 * and NPCs. Targets that fit none of these cases score 0.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
	internal static class NpcAiUtil
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static int getEncounterThreat(object target, object owner)
        {
            int threat = 0;
            // Computed before any entity-type check; the helper reads owner as an Npc for its
            // target-role fields.
            int targetBasedThreatPoint = getTargetBasedThreatPoint(owner, target);
            var isSupporter = ((BaseEntity)owner).isSupporter;

            if (isSupporter)
            {
                if (((BaseEntity)target).isNpc)
                {
                    // For example, encounter_threat 2 with a bonus of 3 gives 2 + 1 + 3 = 6 for a
                    // supporter.
                    threat = (target as Npc).npcTemplate.entry.encounter_threat + 1 + targetBasedThreatPoint;
                }
            }
            else
            {
                if (((BaseEntity)target).isPlayer)
                {
                    threat = (target as Player).playerTemplate.entry.encounter_threat + targetBasedThreatPoint;
                }
                if (((BaseEntity)target).isNpc)
                {
                    threat = (target as Npc).npcTemplate.entry.encounter_threat + targetBasedThreatPoint;
                }
            }

            return threat;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int getTargetBasedThreatPoint(object owner, object target)
		{
			int result = 0;
			Npc npc = owner as Npc;
			// Role type must match exactly; a mismatch gives a bonus of 0.
			if (((BaseEntity)target).roleType != npc.targetRoleType)
			{
				return result;
			}
			// Sub-role matches either exactly or when the owner's targetSubRoleType is All; in
			// either case the owner's full targetBasedThroatPoint is returned.
			if (((BaseEntity)target).subRoleType == npc.targetSubRoleType || npc.targetSubRoleType == SubRoleType.Value.All)
			{
				result = npc.targetBasedThroatPoint;
			}
			return result;
		}
	}
}
