/*
 * Sets an entity's cinematic-ally flag and moves its game object between the ally and enemy
 * layers, and passes the same value on to the entities that depend on it. switchAlly recurses: a
 * player passes it to its main and sub supporters and to its summonees, a supporter passes it to
 * its summonees, and any other Npc changes only itself. changeAllyState changes the layer after
 * the flag is stored, so the flag can change even when the layer is left alone.
 */
namespace Rs2
{
    public class AllySwitchAgent : BaseSwitchAgent
    {
        protected override void switchingValue(BaseEntity entity, bool value)
        {
            switchAlly(entity, value);
        }

        /// <summary>
        /// Returns quietly on null. An entity that is not a player, a supporter or an Npc is left
        /// untouched.
        /// </summary>
        public static void switchAlly(BaseEntity entity, bool enable)
        {
            if (null == entity)
            {
                return;
            }

            if (entity.entityType == EntityType.Value.Player)
            {
                entity.isCinematicAlly = enable;
                changeAllyState(entity, entity.isCinematicAlly);

                Player player = entity as Player;
                SupporterFormation supporterFormation = player.supporterFormation;

                // Supporters are visited only when the formation reports members, and each slot is
                // still null-checked.
                if (supporterFormation.hasMember())
                {
                    Npc mainSupporter = supporterFormation.mainSupporterNpc;
                    if (null != mainSupporter)
                    {
                        switchAlly(mainSupporter, enable);
                    }

                    Npc subSupporter = supporterFormation.subSupporterNpc;
                    if (null != subSupporter)
                    {
                        switchAlly(subSupporter, enable);
                    }
                }

                // Each summonee goes back through switchAlly, so its own type picks the branch and
                // its own summonees follow.
                System.Collections.Generic.List<BaseEntity> summonees = player.summonees;
                if (null != summonees)
                {
                    for (int i = 0; i < summonees.Count; i++)
                    {
                        switchAlly(summonees[i], enable);
                    }
                }

                return;
            }

            if (entity.entityType == EntityType.Value.Supporter)
            {
                Npc supporter = entity as Npc;
                if (null != supporter)
                {
                    supporter.isCinematicAlly = enable;
                    changeAllyState(supporter, supporter.isCinematicAlly);
                }

                if (null != supporter.summonees)
                {
                    System.Collections.Generic.List<BaseEntity> summonees = supporter.summonees;
                    for (int i = 0; i < summonees.Count; ++i)
                    {
                        switchAlly(summonees[i], enable);
                    }
                }

                return;
            }

            Npc npcEntity = entity as Npc;
            if (null == npcEntity)
            {
                return;
            }

            npcEntity.isCinematicAlly = enable;
            changeAllyState(npcEntity, npcEntity.isCinematicAlly);
        }

        private static void changeAllyState(object entity, bool enable)
        {
            BaseEntity baseEntity = (BaseEntity)entity;

            // Entities summoned by the local player keep their current layer, though their flag
            // has already been set.
            if (null != baseEntity.summoner)
            {
                if (baseEntity.summoner == MonoSingleton<PlayManager>.instance.localPlayer)
                {
                    return;
                }
            }

            // A monster-layer object keeps that layer whether the value is true or false, so
            // disabling never puts a monster on the enemy layer.
            if (Layers.monsterLayer == baseEntity.gameObject.layer)
            {
                return;
            }

            // True picks allyLayer and false picks enemyLayer. Nothing records the object's
            // earlier layer to go back to.
            if (enable)
            {
                baseEntity.gameObject.layer = Layers.allyLayer;
            }
            else
            {
                baseEntity.gameObject.layer = Layers.enemyLayer;
            }
        }
    }
}
