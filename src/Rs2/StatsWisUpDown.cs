/*
 * Two effect scripts for wisdom that add the first effect value into the given effectStats. The
 * percent script adds the raw value to the wisdom rate and sets isAbilityRateChanged. The N script
 * truncates it to an int, adds that to the plain wisdom value and sets isAbilityChanged.
 */
using UnityEngine;


namespace Rs2
{
    namespace Detail
    {
        internal class StatsWisUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    effectStats.extraStats.abilityRates[Ability.wisdom] = (float)effectStats.extraStats.abilityRates[Ability.wisdom] + localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilityRates[Ability.wisdom] = (float)effectStats.extraStats.abilityRates[Ability.wisdom] + localEffectValue;
                }

                // Set after the branch on both sides, even when the added value is 0.
                effectStats.isAbilityRateChanged = true;
            }
        }
        internal class StatsWisUpDownByNScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    // The fraction is dropped toward zero, so a wisdom of 15 with an effect value
                    // of -2.2 becomes 13, and 1.7 would make it 16.
                    effectStats.extraStats.abilities[Ability.wisdom] = (float)effectStats.extraStats.abilities[Ability.wisdom] + (int)localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilities[Ability.wisdom] = (float)effectStats.extraStats.abilities[Ability.wisdom] + (int)localEffectValue;
                }

                effectStats.isAbilityChanged = true;
            }
        }
    }
}
