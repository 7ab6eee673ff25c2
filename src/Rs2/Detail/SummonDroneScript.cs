/*
 * Queues one drone summon for each slash-separated code in template string 0, with every entry
 * sharing one time offset that grows with skill level.
 */
using System;
using System.Collections.Generic;

namespace Rs2.Detail
{
    internal class SummonDroneScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            string[] droneCodes = scriptTemplate.getEffectString(0).Split('/');
            // Zero at skill level 1; a rate of 0.5 at skill level 3 gives 1.0.
            float summonTimeOffset = levelRate.getValue(0) * (skillLevel - 1);
            // The list is created only once, so several scripts append to the same list.
            if (effectStats.summonDroneInfos == null)
            {
                effectStats.summonDroneInfos = new List<SummonDroneInfo>();
            }

            for (int i = 0; i < droneCodes.Length; i++)
            {
                SummonDroneInfo summonDroneInfo = default(SummonDroneInfo);
                // Each code must parse as an unsigned integer, or Convert throws.
                summonDroneInfo.droneCode = (DataCode.Value)(int)Convert.ToUInt32(droneCodes[i]);
                summonDroneInfo.summonTimeOffset = summonTimeOffset;
                effectStats.summonDroneInfos.Add(summonDroneInfo);
            }
        }
    }
}
