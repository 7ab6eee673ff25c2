/*
 * Adds effect value 0 to the extra charisma ability and sets isAbilityChanged.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Rs2.Detail
{
    internal class StatsChaUpDownByNScript : EffectScript
    {
        protected override void apply(EffectStats effectStats)
        {
            float value = getEffectValue(0);
            // The value is truncated toward zero before adding, so 2.9 adds 2 and -2.9 adds -2.
            effectStats.extraStats.abilities[Ability.charisma] = (ObscuredFloat)((float)effectStats.extraStats.abilities[Ability.charisma] + (int)value);
            effectStats.isAbilityChanged = true;
        }
    }
}
