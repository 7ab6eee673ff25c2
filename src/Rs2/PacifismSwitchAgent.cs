/*
 * Sets or clears the pacifist state on an entity. For a player, the same value is pushed
 * recursively to its main and sub supporter NPCs and to every summonee. Supporter and monster NPCs
 * also pass the value to their AI's ignoreAggro. Null entities and other entity types are left
 * unchanged.
 */
using UnityEngine;

namespace Rs2
{
    public class PacifismSwitchAgent : BaseSwitchAgent
    {
        protected override void switchingValue(BaseEntity entity, bool value)
        {
            switchPacifism(entity, value);
        }

        public static void switchPacifism(BaseEntity entity, bool enable)
        {
            if (entity == null)
            {
                return;
            }

            switch (entity.entityType)
            {
                case EntityType.Value.Player:
                    {
                        entity.isPacifist = enable;
                        var player = entity as Player;
                        var formation = player.supporterFormation;

                        // Supporters are visited only when the formation reports members, and each
                        // slot may still be null.
                        if (formation.hasMember())
                        {
                            var mainNpc = formation.mainSupporterNpc;
                            if (null != mainNpc)
                            {
                                switchPacifism(mainNpc, enable);
                            }
                            var subNpc = formation.subSupporterNpc;
                            if (null != subNpc)
                            {
                                switchPacifism(subNpc, enable);
                            }
                        }

                        var summonees = player.summonees;
                        if (null != summonees)
                        {
                            for (var i = 0; i < summonees.Count; ++i)
                            {
                                // Each summonee goes back through this switch, so a summoned
                                // monster gets the NPC handling below.
                                switchPacifism(summonees[i], enable);
                            }
                        }
                        break;
                    }
                case EntityType.Value.Supporter:
                case EntityType.Value.Monster:
                    {
                        // An entity typed as a supporter or monster that is not an Npc instance is
                        // skipped without any change.
                        var npc = entity as Npc;
                        if (null != npc)
                        {
                            npc.isPacifist = enable;
                            // The same value goes to the AI, so the entity's pacifist flag and the
                            // AI's aggro setting stay in step.
                            npc.cachedNpcAI.ignoreAggro(enable);
                        }
                        break;
                    }
            }
        }
    }
}
