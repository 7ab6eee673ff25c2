/*
 * Two effect scripts for dexterity that add the first effect value into the given effectStats. The
 * percent script adds the value as is to the dexterity rate and flags isAbilityRateChanged. The N
 * script truncates it to an int, adds that to the plain dexterity value and flags
 * isAbilityChanged.
 */
using UnityEngine;


namespace Rs2
{
    namespace Detail
    {
        internal class StatsDexUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    effectStats.extraStats.abilityRates[Ability.dexterity] = (float)effectStats.extraStats.abilityRates[Ability.dexterity] + localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilityRates[Ability.dexterity] = (float)effectStats.extraStats.abilityRates[Ability.dexterity] + localEffectValue;
                }

                // Raised after either branch, so it is set even when the added amount is 0.
                effectStats.isAbilityRateChanged = true;
            }
        }
        internal class StatsDexUpDownByNScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    // Truncation, not rounding: a dexterity of 10 with an effect value of 2.9
                    // becomes 12, and a value of -0.5 leaves it at 10.
                    effectStats.extraStats.abilities[Ability.dexterity] = (float)effectStats.extraStats.abilities[Ability.dexterity] + (int)localEffectValue;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilities[Ability.dexterity] = (float)effectStats.extraStats.abilities[Ability.dexterity] + (int)localEffectValue;
                }

                effectStats.isAbilityChanged = true;
            }
        }
    }
}
