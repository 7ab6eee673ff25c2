/*
 * Adds effect value 0 to the extra lucky ability rate and sets isAbilityRateChanged rather than
 * isAbilityChanged.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Rs2.Detail
{
    internal class StatsLucUpDownByPercentScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            float value = getEffectValue(0);
            // Unlike the by-N scripts, the value is added without truncation, so fractions are
            // kept.
            effectStats.extraStats.abilityRates[Ability.lucky] = (ObscuredFloat)((float)effectStats.extraStats.abilityRates[Ability.lucky] + value);
            effectStats.isAbilityRateChanged = true;
        }
    }
}
