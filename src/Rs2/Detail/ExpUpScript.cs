/*
 * Overrides the apply hook with an empty body, so applying this effect changes no stats.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Rs2;

namespace Rs2.Detail
{
    class ExpUpScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
        }
    }
}
