/*
 * Two effect scripts for the condition ability that add the first effect value to the given
 * effectStats. The percent script adds it unchanged to the condition rate and sets
 * isAbilityRateChanged. The N script truncates it to an int, adds that to the plain condition
 * value and sets isAbilityChanged.
 */
using UnityEngine;


namespace Rs2
{
    namespace Detail
    {
        internal class StatsConUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    effectStats.extraStats.abilityRates[Ability.condition] = (float)effectStats.extraStats.abilityRates[Ability.condition] + localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilityRates[Ability.condition] = (float)effectStats.extraStats.abilityRates[Ability.condition] + localEffectValue;
                }

                // Set after the branch in both cases, even when the value is 0.
                effectStats.isAbilityRateChanged = true;
            }
        }
        internal class StatsConUpDownByNScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    // The (int) cast truncates toward zero, so an effect value of -1.5 lowers
                    // condition by 1 and a value of 0.8 adds nothing.
                    effectStats.extraStats.abilities[Ability.condition] = (float)effectStats.extraStats.abilities[Ability.condition] + (int)localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilities[Ability.condition] = (float)effectStats.extraStats.abilities[Ability.condition] + (int)localEffectValue;
                }

                effectStats.isAbilityChanged = true;
            }
        }
    }
}
