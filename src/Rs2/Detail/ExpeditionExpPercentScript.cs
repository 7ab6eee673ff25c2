/*
 * Adds the effect's value at index 0 to an ExpeditionEffectStats completeExpRate, so several such
 * effects stack additively.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Rs2;

namespace Rs2.Detail
{
    class ExpeditionExpPercentScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            // The caller must pass an ExpeditionEffectStats, because any other type makes this
            // cast null and the add throw.
            var stage = effectStats as ExpeditionEffectStats;
            var v0 = getEffectValue(0);
            stage.completeExpRate += v0;
        }
    }
}
