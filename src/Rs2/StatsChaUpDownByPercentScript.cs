/*
 * Reads the first effect value and adds it to the charisma entry of abilityRates in the given
 * effectStats on either branch, then marks the rates as changed; a negative value lowers the rate
 * and repeated effects add up.
 */
using UnityEngine;


namespace Rs2
{
    namespace Detail
    {
        internal class StatsChaUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    effectStats.extraStats.abilityRates[Ability.charisma] = (float)effectStats.extraStats.abilityRates[Ability.charisma] + localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilityRates[Ability.charisma] = (float)effectStats.extraStats.abilityRates[Ability.charisma] + localEffectValue;
                }

                effectStats.isAbilityRateChanged = true;
            }
        }
    }
}
