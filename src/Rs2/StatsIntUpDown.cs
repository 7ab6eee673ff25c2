/*
 * Two effect scripts for intelligence that add the first effect value into the given effectStats.
 * The percent script adds the raw value to the intelligence rate and sets isAbilityRateChanged.
 * The N script cuts it to an int, adds that to the plain intelligence value and sets
 * isAbilityChanged.
 */
using UnityEngine;


namespace Rs2
{
    namespace Detail
    {
        internal class StatsIntUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    effectStats.extraStats.abilityRates[Ability.intelligence] = (float)effectStats.extraStats.abilityRates[Ability.intelligence] + localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilityRates[Ability.intelligence] = (float)effectStats.extraStats.abilityRates[Ability.intelligence] + localEffectValue;
                }

                // Set once after the branch, whichever side ran and even for a value of 0.
                effectStats.isAbilityRateChanged = true;
            }
        }
        internal class StatsIntUpdownByNScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    // The (int) cast drops the fraction toward zero, so an intelligence of 8 with
                    // an effect value of -3.6 becomes 5.
                    effectStats.extraStats.abilities[Ability.intelligence] = (float)effectStats.extraStats.abilities[Ability.intelligence] + (int)localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilities[Ability.intelligence] = (float)effectStats.extraStats.abilities[Ability.intelligence] + (int)localEffectValue;
                }

                effectStats.isAbilityChanged = true;
            }
        }
    }
}
