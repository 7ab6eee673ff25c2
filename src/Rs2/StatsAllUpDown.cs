/*
 * Three effect scripts that each read the first effect value and add it into the extraStats of the
 * EffectStats passed to apply, then set a flag for the kind of stat they changed. One adds the
 * value to the block absorb rate. One adds it to the rates of all seven abilities, and one
 * truncates it to a whole number and adds it to their plain values. Because every change is an
 * addition, a negative value lowers the stats, and several effects applied to the same EffectStats
 * stack.
 */
using UnityEngine;


namespace Rs2
{
    namespace Detail
    {
        /// <summary>
        /// Adds the effect value directly to blockAbsorbRate and sets isExtraStatsChanged rather
        /// than an ability flag; in both branches the flag is set before the addition.
        /// </summary>
        internal class BlockAbsorbUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                // Only index 0 is read; for example, an existing blockAbsorbRate of 5 becomes 3
                // for a value of -2.
                float localEffectValue = getEffectValue(0);
                // Either branch adds the same amount to the same effectStats field.
                if (isToCaster)
                {
                    effectStats.isExtraStatsChanged = true;
                    effectStats.extraStats.blockAbsorbRate += localEffectValue;
                }
                else
                {
                    effectStats.isExtraStatsChanged = true;
                    effectStats.extraStats.blockAbsorbRate += localEffectValue;
                }
            }
        }
        /// <summary>
        /// Adds one amount to the rate of each of the seven abilities; the amount is added, not
        /// multiplied, so a value of 5 moves every rate from 10 to 15.
        /// </summary>
        internal class StatsAllUpDownByPercentScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    // Each line reads the current rate as a float and writes back the sum, so
                    // rates already set on this effectStats are kept and the new amount stacks on
                    // them.
                    effectStats.extraStats.abilityRates[Ability.strength] = (float)effectStats.extraStats.abilityRates[Ability.strength] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.dexterity] = (float)effectStats.extraStats.abilityRates[Ability.dexterity] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.lucky] = (float)effectStats.extraStats.abilityRates[Ability.lucky] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.condition] = (float)effectStats.extraStats.abilityRates[Ability.condition] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.intelligence] = (float)effectStats.extraStats.abilityRates[Ability.intelligence] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.wisdom] = (float)effectStats.extraStats.abilityRates[Ability.wisdom] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.charisma] = (float)effectStats.extraStats.abilityRates[Ability.charisma] + localEffectValue;
                    // Only abilityRates is touched here, so only isAbilityRateChanged is raised,
                    // not isAbilityChanged.
                    effectStats.isAbilityRateChanged = true;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilityRates[Ability.strength] = (float)effectStats.extraStats.abilityRates[Ability.strength] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.dexterity] = (float)effectStats.extraStats.abilityRates[Ability.dexterity] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.lucky] = (float)effectStats.extraStats.abilityRates[Ability.lucky] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.condition] = (float)effectStats.extraStats.abilityRates[Ability.condition] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.intelligence] = (float)effectStats.extraStats.abilityRates[Ability.intelligence] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.wisdom] = (float)effectStats.extraStats.abilityRates[Ability.wisdom] + localEffectValue;
                    effectStats.extraStats.abilityRates[Ability.charisma] = (float)effectStats.extraStats.abilityRates[Ability.charisma] + localEffectValue;
                    effectStats.isAbilityRateChanged = true;
                }
            }
        }
        /// <summary>
        /// Adds a whole-number amount to the plain value of all seven abilities rather than to
        /// their rates, and raises isAbilityChanged.
        /// </summary>
        internal class StatsAllUpDownByNScript : EffectScript
        {
            protected override void apply(EffectStats effectStats)
            {
                float localEffectValue = getEffectValue(0);
                // The cast truncates toward zero instead of rounding: 2.7 gives 2, -2.7 gives -2,
                // and anything between -1 and 1 gives 0, which leaves the abilities unchanged
                // while the flag is still set.
                int round = (int)localEffectValue;
                if (isToCaster)
                {
                    BaseEntity caster = base.caster;
                    // The int is added to the float read of the current value, so a strength of 12
                    // with an effect value of 3.9 becomes 15.
                    effectStats.extraStats.abilities[Ability.strength] = (float)effectStats.extraStats.abilities[Ability.strength] + round;
                    effectStats.extraStats.abilities[Ability.dexterity] = (float)effectStats.extraStats.abilities[Ability.dexterity] + round;
                    effectStats.extraStats.abilities[Ability.lucky] = (float)effectStats.extraStats.abilities[Ability.lucky] + round;
                    effectStats.extraStats.abilities[Ability.condition] = (float)effectStats.extraStats.abilities[Ability.condition] + round;
                    effectStats.extraStats.abilities[Ability.intelligence] = (float)effectStats.extraStats.abilities[Ability.intelligence] + round;
                    effectStats.extraStats.abilities[Ability.wisdom] = (float)effectStats.extraStats.abilities[Ability.wisdom] + round;
                    effectStats.extraStats.abilities[Ability.charisma] = (float)effectStats.extraStats.abilities[Ability.charisma] + round;
                    effectStats.isAbilityChanged = true;
                }
                else
                {
                    BaseEntity castee = base.castee;
                    effectStats.extraStats.abilities[Ability.strength] = (float)effectStats.extraStats.abilities[Ability.strength] + round;
                    effectStats.extraStats.abilities[Ability.dexterity] = (float)effectStats.extraStats.abilities[Ability.dexterity] + round;
                    effectStats.extraStats.abilities[Ability.lucky] = (float)effectStats.extraStats.abilities[Ability.lucky] + round;
                    effectStats.extraStats.abilities[Ability.condition] = (float)effectStats.extraStats.abilities[Ability.condition] + round;
                    effectStats.extraStats.abilities[Ability.intelligence] = (float)effectStats.extraStats.abilities[Ability.intelligence] + round;
                    effectStats.extraStats.abilities[Ability.wisdom] = (float)effectStats.extraStats.abilities[Ability.wisdom] + round;
                    effectStats.extraStats.abilities[Ability.charisma] = (float)effectStats.extraStats.abilities[Ability.charisma] + round;
                    effectStats.isAbilityChanged = true;
                }
            }
        }
    }
}
