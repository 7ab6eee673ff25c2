/*
 * Adds effect value 0 to the extra lucky ability and sets isAbilityChanged.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Rs2.Detail
{
    internal class StatsLucUpDownByNScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            float value = getEffectValue(0);
            // The value is truncated toward zero before adding, so 2.9 adds 2 and -2.9 adds -2.
            effectStats.extraStats.abilities[Ability.lucky] = (ObscuredFloat)((float)effectStats.extraStats.abilities[Ability.lucky] + (int)value);
            effectStats.isAbilityChanged = true;
        }
    }
}
