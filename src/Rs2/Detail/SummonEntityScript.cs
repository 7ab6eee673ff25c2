/*
 * Parses template string 0 as code/part/minDistance/maxDistance with an optional formationCount.
 * It then queues summonCount entries that share a code, a level and formation data. Each entry
 * gets its own random formation angle and keep distance. The level comes from the caster's level
 * and the skill level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Rs2.Detail
{
    internal class SummonEntityScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            string[] parts = scriptTemplate.getEffectString(0).Split('/');
            DataCode.Value entityCode = (DataCode.Value)(int)Convert.ToUInt32(parts[0]);
            EntityPart.Value entityPart = (EntityPart.Value)Convert.ToInt16(parts[1]);
            // The invariant culture makes the distances always use a period as the decimal
            // separator, whatever the device locale.
            float minKeepDistance = Convert.ToSingle(parts[2], CultureInfo.InvariantCulture);
            float maxKeepDistance = Convert.ToSingle(parts[3], CultureInfo.InvariantCulture);
            byte formationCount = 0;
            // Fewer than four parts makes the earlier indexing throw, while a fifth part is
            // optional and defaults to zero.
            if (parts.Length > 4)
            {
                formationCount = Convert.ToByte(parts[4]);
            }

            int levelOffset = (int)scriptTemplate.getEffectValue(0);
            int levelPerSkillLevel = (int)scriptTemplate.getEffectValue(1);
            float formationValue = scriptTemplate.getEffectValue(2);
            int summonCount = (int)scriptTemplate.getEffectValue(3);
            // Caster level 10, offset -2 and 1 per skill level at skill level 3 give 10; any
            // result below 1 clamps to 1.
            int entityLevel = Mathf.Max(caster.getLevel() + levelOffset + levelPerSkillLevel * (skillLevel - 1), 1);

            if (effectStats.summonEntityInfos == null)
            {
                // The capacity applies only when the list is first created, and later scripts
                // append to it.
                effectStats.summonEntityInfos = new List<SummonEntityInfo>(summonCount);
            }

            for (int i = 0; i < summonCount; i++)
            {
                SummonEntityInfo summonEntityInfo = new SummonEntityInfo(entityCode, entityLevel, formationValue, formationCount);
                // The random draws happen per entry, so the entries differ only in angle and keep
                // distance.
                summonEntityInfo.setFormationAngle(UnityEngine.Random.Range(0f, 360f));
                summonEntityInfo.setKeepDistance(UnityEngine.Random.Range(minKeepDistance, maxKeepDistance));
                summonEntityInfo.setEntityPart(entityPart);
                effectStats.summonEntityInfos.Add(summonEntityInfo);
            }
        }
    }
}
