/*
 * Two effect scripts for strength that add the first effect value into the given effectStats. The
 * percent script adds the raw value to the strength rate and marks isAbilityRateChanged. The N
 * script truncates it to an int, adds that to the plain strength value and marks isAbilityChanged.
 */
using UnityEngine;


namespace Rs2
{
    namespace Detail
    {
        internal class StatsStrUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    effectStats.extraStats.abilityRates[Ability.strength] = (float)effectStats.extraStats.abilityRates[Ability.strength] + localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilityRates[Ability.strength] = (float)effectStats.extraStats.abilityRates[Ability.strength] + localEffectValue;
                }

                // Marked after the branch regardless of side, including when the value is 0.
                effectStats.isAbilityRateChanged = true;
            }
        }
        internal class StatsStrUpDownByNScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    // Truncating toward zero means a strength of 20 with an effect value of 4.99
                    // becomes 24, and a value of 0.99 changes nothing.
                    effectStats.extraStats.abilities[Ability.strength] = (float)effectStats.extraStats.abilities[Ability.strength] + (int)localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilities[Ability.strength] = (float)effectStats.extraStats.abilities[Ability.strength] + (int)localEffectValue;
                }

                effectStats.isAbilityChanged = true;
            }
        }
    }
}
