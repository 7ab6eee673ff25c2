/*
 * Keeps an avatar's combat stats together with its live HP and CP. initialize rebuilds everything
 * from level-scaled default stats, achievement and supporter bonuses and equipment.
 * calculateFinalStats then derives the final values by combining baseStats with the buff-fed
 * extraStats, stat-table rows chosen by ability scores, and the difficulty multipliers.
 * applyStatsByBuff and unapplyStatsByBuff must be called in matching pairs with the same
 * EffectStats, because apply writes the ability changes it actually made into that object and
 * unapply subtracts those records and the same rate amounts. HP and CP are changed through the
 * refill, set, increase and decrease methods, and normalize trims them whenever a maximum falls
 * below them.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Rs2
{
    /// <summary>
    /// Derives from BaseStats, so the final values live in the inherited fields, while the nested
    /// baseStats and extraStats hold the two parts that calculateFinalStats combines.
    /// </summary>
    [System.Serializable]
    public class AvatarStats : BaseStats
    {
        /// <summary>
        /// Sum of cpUseRate over active buffs; getNeededCp scales a skill's CP cost by 1 plus this
        /// sum, so -0.25 turns a cost of 20 into 15.
        /// </summary>
        private ObscuredFloat _cpUseRate = 0f;
        /// <summary>
        /// Sum of buff cpGetRate, used the same way by getTakingCp for the CP a skill grants.
        /// </summary>
        private ObscuredFloat _cpGetRate = 0f;
        /// <summary>
        /// Attack points totalled over non-default equipment by calculateEquipStats; they are added
        /// to both physical and magic base AP, which is why the attack score subtracts them once
        /// from each sum.
        /// </summary>
        private ObscuredInt _apByEquips = 0;
        private ObscuredInt _defenseByEquips = 0;
        /// <summary>
        /// Sum of the equipment templates' block_rto, added to the default block rate before it is
        /// clamped.
        /// </summary>
        private ObscuredFloat _blockRateByEquips = 0f;
        /// <summary>
        /// The three difficulty rates multiply final max HP, AP and defense. They start at 1 and
        /// reset leaves them alone, so a value set before initialize survives it.
        /// </summary>
        private ObscuredFloat _difficultyHpRate = 1f;
        private ObscuredFloat _difficultyAttackRate = 1f;
        private ObscuredFloat _difficultyDefenceRate = 1f;
        /// <summary>
        /// Extra max-HP multiplier passed in by initialize; getFinalMaxHp applies it only when it
        /// is above 0, so the reset value of 0 leaves max HP unscaled.
        /// </summary>
        private ObscuredFloat _finalMaxHpRate = 0f;

        /// <summary>
        /// Per-avatar baseline. Its abilities are the level-scaled defaults, and its HP, CP, AP,
        /// defense and rates are rebuilt by every call to calculateFinalStats.
        /// </summary>
        [SerializeField] private BaseStats baseStats = new BaseStats();
        /// <summary>
        /// Flat and rate bonuses from buffs, plus the achievement HP and CP. calculateFinalStats
        /// adds these on top of baseStats without rebuilding them.
        /// </summary>
        [SerializeField] private ExtraStats extraStats = new ExtraStats();
        /// <summary>
        /// Source values for calculateFinalStats; while this is null, that method does nothing.
        /// </summary>
        [SerializeField] private BaseStats defaultStats = null;
        [SerializeField] private int currentLevel = 0;
        /// <summary>
        /// Receives superArmorSet(true) on each super-armor buff applied while it is set, and
        /// superArmorSet(false) when the count returns to 0.
        /// </summary>
        private ISuperAmorable _superAmorcallback = null;

        /// <summary>
        /// Live HP and CP. The methods below cap them at maxHp and maxCp, and normalize lowers them
        /// after a maximum changes.
        /// </summary>
        public ObscuredInt currentHp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public ObscuredInt currentCp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// The rates from hpRate down to cooldownTimeRate are running sums of buff values, added by
        /// applyStatsByBuff and subtracted by unapplyStatsByBuff.
        /// </summary>
        public ObscuredFloat hpRate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public ObscuredFloat healRate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public ObscuredFloat healRateToTarget { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public ObscuredFloat physicalDamageDownRate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public ObscuredFloat magicDamageDownRate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Counts of active invincible and super-armor buffs, so that overlapping buffs nest;
        /// unapplyStatsByBuff never lets either count stay below 0.
        /// </summary>
        public ObscuredInt invincibleApplyCount { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public ObscuredInt superArmorApplyCount { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public ObscuredFloat cooldownTimeRate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        #region public function
        /// <summary>
        /// Clears the level, the bonuses, the buff sums and the nested stats so that initialize
        /// starts from zero. The difficulty rates are kept, and the live HP and CP are not set
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void reset()
        {
            base.reset();
            baseStats.reset();
            extraStats.reset();
            defaultStats = null;
            currentLevel = 0;
            hpRate = healRate = healRateToTarget = physicalDamageDownRate = magicDamageDownRate = cooldownTimeRate = 0f;
            superArmorApplyCount = invincibleApplyCount = 0;
            _cpUseRate = _cpGetRate = 0f;
            _apByEquips = _defenseByEquips = 0;
            _blockRateByEquips = 0f;
            _finalMaxHpRate = 0f;
        }

        /// <summary>
        /// Copies the stats field by field. defaultStats ends up as the same shared instance rather
        /// than a duplicate, and the live HP and CP, the invincible and super-armor counts and the
        /// super-armor callback are not copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void copyFromAvatarStats(AvatarStats other)
        {
            this.copyFromBaseStats(other);
            this.baseStats.copyFromBaseStats(other.baseStats);
            this.extraStats.copyFromExtraStats(other.extraStats);
            this.defaultStats = other.defaultStats;
            this.currentLevel = other.currentLevel;

            this._apByEquips = other._apByEquips;
            this._defenseByEquips = other._defenseByEquips;
            this._blockRateByEquips = other._blockRateByEquips;
            
            this._difficultyHpRate = other._difficultyHpRate;
            this._difficultyAttackRate = other._difficultyAttackRate;
            this._difficultyDefenceRate = other._difficultyDefenceRate;

            this.hpRate = other.hpRate;
            this.healRate = other.healRate;
            this.healRateToTarget = other.healRateToTarget;
            this.physicalDamageDownRate = other.physicalDamageDownRate;
            this.magicDamageDownRate = other.magicDamageDownRate;
            this.cooldownTimeRate = other.cooldownTimeRate;

            this._cpUseRate = other._cpUseRate;
            this._cpGetRate = other._cpGetRate;
            this._finalMaxHpRate = other._finalMaxHpRate;
        }

        /// <summary>
        /// Rebuilds all stats in a fixed order: reset, level-scaled abilities, achievement and
        /// supporter bonuses, equipment, then calculateFinalStats. The bonuses must come first
        /// because calculateFinalStats looks up stat templates by the current ability values.
        /// Equipment must come first because its AP, defense and block feed the base values.
        /// normalize then brings the live HP and CP down to the new maxima.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize( int level, BaseStats defaultStats, List<EquipmentItem> equips, 
            float fianlMaxHpRate, int representativeSupporterBonus, BaseStats achievementBonus = null)
        {
            reset();

            currentLevel = level;
            this.defaultStats = defaultStats;

            Ability ability;
            for (int i = 0; i < (int)Ability.count; i++)
            {
                ability = (Ability)i;
                // Each ability is its default plus a per-level rate times the level, computed by
                // adjustStat: a default of 10 with rate 1.5 at level 20 gives 40.
                baseStats[ability] = adjustStat(defaultStats[ability], defaultStats.abilityRatesByLevel[ability]);
            }

            // Passes the level-scaled abilities to the inherited copyFromAbilities. The bonuses
            // below then add to this object's abilities rather than to baseStats, so baseStats
            // stays the bonus-free reference that applyAbilityRates scales.
            copyFromAbilities(baseStats);

            _finalMaxHpRate = fianlMaxHpRate;
            calculateAchievementBonus(achievementBonus);
            calculateRepresentativeSupporterBonus(representativeSupporterBonus);
            calculateEquipStats(equips);
            calculateFinalStats();
            normalize();
        }

        /// <summary>
        /// The value is only stored here. It takes effect the next time calculateFinalStats or
        /// getFinalMaxHp runs, such as during initialize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setDifficultyHP(float diffHPRate)
        {
            _difficultyHpRate = diffHPRate;
        }

        /// <summary>
        /// Scales physical and magic AP, but not critical AP, from the next recalculation onward.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setDifficultyAttack(float diffAttackRate)
        {
            _difficultyAttackRate = diffAttackRate;
        }

        /// <summary>
        /// Scales the defense that calculateFinalStats stores; the result of calcDefense on its own
        /// is not scaled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setDifficultyDefence(float diffDefenceRate)
        {
            _difficultyDefenceRate = diffDefenceRate;
        }

        /// <summary>
        /// Reports how far each final value sits above baseStats. baseStats already includes
        /// equipment AP, defense and block, so those contributions are added back here and count as
        /// increases: a physicalAp of 350 over a base of 300, with 100 from equipment, reports 150.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseStats increasedStats()
        {
            BaseStats increasedStats = new BaseStats();

            // Only the first seven Ability values are compared here.
            for (int i = 0; i < 7; i++)
            {
                Ability ability = (Ability)i;
                increasedStats[ability] = this[ability] - baseStats[ability];
            }

            increasedStats.physicalAp = physicalAp - baseStats.physicalAp + _apByEquips;
            increasedStats.magicAp = magicAp - baseStats.magicAp + _apByEquips;
            increasedStats.physicalCriticalAp = physicalCriticalAp - baseStats.physicalCriticalAp;
            increasedStats.magicCriticalAp = magicCriticalAp - baseStats.magicCriticalAp;

            increasedStats.maxHp = maxHp - baseStats.maxHp;
            increasedStats.maxCp = maxCp - baseStats.maxCp;

            increasedStats.criticalRate = criticalRate - baseStats.criticalRate;
            increasedStats.blowRate = blowRate - baseStats.blowRate;
            increasedStats.blockRate = blockRate - baseStats.blockRate + _blockRateByEquips;
            increasedStats.blockAbsorbRate = blockAbsorbRate - baseStats.blockAbsorbRate;
            increasedStats.dodgeRate = dodgeRate - baseStats.dodgeRate;

            increasedStats.criticalResistRate = criticalResistRate - baseStats.criticalResistRate;
            increasedStats.mezResistRate = mezResistRate - baseStats.mezResistRate;
            increasedStats.rareDropRate = rareDropRate - baseStats.rareDropRate;
            increasedStats.defense = defense - baseStats.defense + _defenseByEquips;

            return increasedStats;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSuperArmorCallback(ISuperAmorable callback)
        {
            _superAmorcallback = callback;
        }

        /// <summary>
        /// Sets new maxima, refills HP to hpRate of the maximum without going above it, and fills
        /// CP completely. A maximum of 1000 at rate 0.5 gives 500 HP, and a rate of 1.5 is capped
        /// at 1000.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void refillPoints(int maxHp, int maxCp, float hpRate = 1f)
        {
            this.maxHp = maxHp;
            currentHp = Mathf.Min(Stats.toInteger(maxHp * hpRate), maxHp);
            currentCp = this.maxCp = maxCp;
        }

        /// <summary>
        /// Caps each value at its maximum; a value at or below the maximum is stored as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCurrentHpCp(int hp, int cp)
        {
            if (hp > maxHp)
            {
                currentHp = maxHp;
            }
            else
            {
                currentHp = hp;
            }

            if (cp > maxCp)
            {
                currentCp = maxCp;
            }
            else
            {
                currentCp = cp;
            }
        }
        
        /// <summary>
        /// Returns false and changes nothing when HP is already at or above the maximum. Otherwise
        /// it adds the amount, caps the result and returns true, even if the cap absorbed most of
        /// the amount.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool increaseHp(int hp)
        {
            if (currentHp >= maxHp)
                return false;

            currentHp += hp;

            if (currentHp > maxHp)
                currentHp = maxHp;

            return true;
        }

        /// <summary>
        /// A hit equal to or larger than the current HP leaves 0, or 1 when shouldAlive is set:
        /// with 50 HP, a hit of 50 gives 0, or 1 with shouldAlive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void decreaseHp(int hp, bool shouldAlive = false)
        {
            if (currentHp > hp)
            {
                currentHp -= hp;
            }
            else if (shouldAlive)
            {
                currentHp = 1;
            }
            else
            {
                currentHp = 0;
            }
        }

        /// <summary>
        /// Same rules as increaseHp, applied to CP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool increaseCp(int cp)
        {
            if (currentCp >= maxCp)
                return false;

            currentCp += cp;

            if (currentCp > maxCp)
                currentCp = maxCp;

            return true;
        }

        /// <summary>
        /// CP drops to 0 when the cost meets or exceeds what is left.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void decreaseCp(int cp)
        {
            if(currentCp > cp)
            {
                currentCp -= cp;
            }
            else
            {
                currentCp = 0;
            }
        }

        /// <summary>
        /// Adds one buff's effects. A buff that changes ability rates triggers a full
        /// recalculation, the other rates are summed into the running fields, and shouldApplyStats
        /// recomputes the maxima. The same EffectStats must later go to unapplyStatsByBuff, because
        /// applyAbilityRates writes the exact ability changes it made into that object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void applyStatsByBuff(EffectStats effectStats)
        {
            if (effectStats.isExtraStatsChanged)
            {
                extraStats.apply(effectStats.extraStats);

                if (effectStats.isAbilityChanged)
                {
                    // Flat ability bonuses go to this object's abilities through the inherited
                    // apply, and only when the buff also carries extra stats.
                    apply(effectStats.extraStats.abilities);
                }
            }

            if (effectStats.isAbilityRateChanged)
            {
                // The old maxima are saved so that current HP and CP can keep their ratio after
                // the recalculation.
                int beforeMaxHp = maxHp;
                int beforeMaxCp = maxCp;

                applyAbilityRates(effectStats);
                calculateFinalStats();

                // Current HP keeps its fraction of the maximum: 500 out of 1000 becomes 600 when
                // the maximum rises to 1200.
                currentHp = Stats.toInteger(maxHp * (currentHp / (float)beforeMaxHp));
                currentCp = Stats.toInteger(maxCp * (currentCp / (float)beforeMaxCp));
            }

            _cpUseRate += effectStats.cpUseRate;
            _cpGetRate += effectStats.cpGetRate;

            hpRate += effectStats.hpRate;
            healRate += effectStats.healRate;
            healRateToTarget += effectStats.healRateToTarget;
            physicalDamageDownRate += effectStats.physicalDamageDownRate;
            magicDamageDownRate += effectStats.magicDamageDownRate;
            cooldownTimeRate += effectStats.cooldownTimeRate;

            if (effectStats.shouldApplyInvincible)
            {
                invincibleApplyCount++;
            }

            // The super-armor count rises only while a callback is set, and the callback is
            // notified on every such buff, not just the first.
            if (effectStats.shouldApplySuperArmor && _superAmorcallback != null)
            {
                _superAmorcallback.superArmorSet(true);
                superArmorApplyCount++;
            }

            if (effectStats.shouldApplyStats)
            {
                maxHp = getFinalMaxHp();
                maxCp = getFinalMaxCp();
            }

            // Trims the live HP and CP in case a maximum dropped.
            normalize();
        }

        /// <summary>
        /// Reverses applyStatsByBuff for the same EffectStats: the extra stats, the recorded
        /// ability changes and the summed rates are all subtracted. After an ability-rate
        /// recalculation, live HP and CP are not rescaled here; normalize only lowers them to any
        /// smaller maximum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void unapplyStatsByBuff(EffectStats effectStats)
        {
            if (effectStats.isExtraStatsChanged)
            {
                extraStats.unapply(effectStats.extraStats);


                if (effectStats.isAbilityChanged)
                {
                    unapply(effectStats.extraStats.abilities);
                }
            }

            if (effectStats.isAbilityRateChanged)
            {
                // Subtracts the changes that applyAbilityRates stored in this EffectStats, so each
                // ability returns to its earlier value even when the apply step was cut off at 0.
                unapplyAbilityRates(effectStats);
                calculateFinalStats();
            }

            _cpUseRate -= effectStats.cpUseRate;
            _cpGetRate -= effectStats.cpGetRate;

            hpRate -= effectStats.hpRate;
            healRate -= effectStats.healRate;
            healRateToTarget -= effectStats.healRateToTarget;
            physicalDamageDownRate -= effectStats.physicalDamageDownRate;
            magicDamageDownRate -= effectStats.magicDamageDownRate;
            cooldownTimeRate -= effectStats.cooldownTimeRate;

            if (effectStats.shouldApplyInvincible)
            {
                invincibleApplyCount--;
                if (invincibleApplyCount < 0)
                {
                    invincibleApplyCount = 0;
                }
            }

            // The count is decremented even when no callback is set. Only the step from 1 to 0
            // clears super armor through the callback, and a decrement below 0 is reset to 0.
            if (effectStats.shouldApplySuperArmor)
            {
                superArmorApplyCount--;
                if (superArmorApplyCount < 0)
                {
                    superArmorApplyCount = 0;
                }
                else if (superArmorApplyCount == 0 && _superAmorcallback != null)
                {
                    _superAmorcallback.superArmorSet(false);
                }
            }

            if (effectStats.shouldApplyStats)
            {
                maxHp = getFinalMaxHp();
                maxCp = getFinalMaxCp();
            }

            normalize();
        }

        /// <summary>
        /// baseStats.defense already holds equipment defense. Flat extras are summed before the
        /// rate is applied: base 100, extra 20 and rate 0.1 give 132. No difficulty rate is applied
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int calcDefense(int extraDef = 0, float extraDefRate = 0f)
        {
            return Stats.toInteger((baseStats.defense + extraStats.defense + extraDef) * (1f + extraStats.defenseRate + extraDefRate));
        }

        /// <summary>
        /// Each of these rate methods sums the base rate, the buff rate and the caller's extra
        /// rate. Unless shouldClamp is false, it then clamps the result between 0 and the matching
        /// PropertyTable maximum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcCriticalRate(float extraRate = 0f, bool shouldClamp = true)
        {
            float rate = baseStats.criticalRate + extraStats.criticalRate + extraRate;
            return (shouldClamp) ? clampCriticalRate(rate) : rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcBlowRate(float extraRate = 0f, bool shouldClamp = true)
        {
            float rate = baseStats.blowRate + extraStats.blowRate + extraRate;
            return (shouldClamp) ? clampBlowRate(rate) : rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcBlockRate(float extraRate = 0f, bool shouldClamp = true)
        {
            float rate = baseStats.blockRate + extraStats.blockRate + extraRate;
            return (shouldClamp) ? clampBlockRate(rate) : rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcBlockAbsorbRate(float extraRate = 0f, bool shouldClamp = true)
        {
            float rate = baseStats.blockAbsorbRate + extraStats.blockAbsorbRate + extraRate;
            return (shouldClamp) ? clampAbsorbBlock(rate) : rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcDodgeRate(float extraRate = 0f, bool shouldClamp = true)
        {
            float rate = baseStats.dodgeRate + extraStats.dodgeRate + extraRate;
            return (shouldClamp) ? clampDodgeRate(rate) : rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcCriticalResistRate(float extraRate = 0f, bool shouldClamp = true)
        {
            float rate = baseStats.criticalResistRate + extraStats.criticalResistRate + extraRate;
            return (shouldClamp) ? clampCriticalResistRate(rate) : rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcMezResistRate(float extraRate = 0f, bool shouldClamp = true)
        {
            float rate = baseStats.mezResistRate + extraStats.mezResistRate + extraRate;
            return (shouldClamp) ? clampMezResistRate(rate) : rate;
        }

        /// <summary>
        /// The rare drop rate has no clamp and no lower bound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float calcRareDropRate(float extraRate = 0f)
        {
            float rate = baseStats.rareDropRate + extraStats.rareDropRate + extraRate;
            return rate;
        }

        /// <summary>
        /// Each clamp helper bounds a rate between 0 and its own PropertyTable maximum.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampCriticalRate(float rate)
        {
            rate = Mathf.Clamp(rate, 0f, PropertyTable.rateAvatarStatMaxCritical);
            return rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampBlowRate(float rate)
        {
            rate = Mathf.Clamp(rate, 0f, PropertyTable.rateAvatarStatMaxBlow);
            return rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampBlockRate(float rate)
        {
            rate = Mathf.Clamp(rate, 0f, PropertyTable.rateAvatarStatMaxBlock);
            return rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampDodgeRate(float rate)
        {
            rate = Mathf.Clamp(rate, 0f, PropertyTable.rateAvatarStatMaxDodge);
            return rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampCriticalResistRate(float rate)
        {
            rate = Mathf.Clamp(rate, 0f, PropertyTable.rateAvatarStatMaxCriticalResist);
            return rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampMezResistRate(float rate)
        {
            rate = Mathf.Clamp(rate, 0f, PropertyTable.rateAvatarStatMaxMezResitst);
            return rate;
        }

        /// <summary>
        /// Bounds only the reduction: with a table maximum of 0.5, a summed rate of -0.7 becomes
        /// -0.5 and halves cooldowns, while positive rates pass through with no limit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampCoolTime(float rate)
        {
            if (rate < -PropertyTable.rateAvatarStatMaxCoolTime)
            {
                rate = -PropertyTable.rateAvatarStatMaxCoolTime;
            }

            return rate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float clampAbsorbBlock(float rate)
        {
            rate = Mathf.Clamp(rate, 0f, PropertyTable.rateAvatarStatMaxAbsorbBlock);
            return rate;
        }

        /// <summary>
        /// The scaled cost goes back through Stats.toInteger, and a _cpUseRate of -1 makes the cost
        /// 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getNeededCp(SkillTemplate skillTemplate)
        {
            return Stats.toInteger(skillTemplate.entry.cp_use * (1f + _cpUseRate));
        }

        /// <summary>
        /// The skill's cp_get, scaled by the buff sum _cpGetRate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getTakingCp(SkillTemplate skillTemplate)
        {
            return Stats.toInteger(skillTemplate.entry.cp_get * (1f + _cpGetRate));
        }

        /// <summary>
        /// The cooldown rate applies only when both the skill's category and its group allow it;
        /// otherwise the template time is returned unchanged. A clamped rate of -0.2 turns 10
        /// seconds into 8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float getCooldownTime(SkillTemplate skillTemplate)
        {
            if (!SkillCategory.shouldApplyCooldownTimeRate(skillTemplate.skillCategory))
                return skillTemplate.entry.cooldown_time;

            if (!skillTemplate.groupTemplate.shouldApplyCooldownTimeRate())
                return skillTemplate.entry.cooldown_time;

            return skillTemplate.entry.cooldown_time * (1f + clampCoolTime(cooldownTimeRate));
        }

        /// <summary>
        /// The extra damage is a fraction of baseStats.physicalAp, which leaves out flat buff AP,
        /// buff AP rates and difficulty. A zero rate short-circuits to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getExtraPhysicalDamage()
        {
            return extraStats.physicalDamageRate != 0 ? Stats.toInteger(baseStats.physicalAp * extraStats.physicalDamageRate) : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getExtraMagicDamage()
        {
            return extraStats.magicDamageRate != 0 ? Stats.toInteger(baseStats.magicAp * extraStats.magicDamageRate) : 0;
        }

        /// <summary>
        /// Element indexes outside 0 to 6 return 0 instead of reading the array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float getBonusMagicDamageRate(ElementType elementType)
        {
            if ((int)elementType >= 0 && (int)elementType < 7)
            {
                return extraStats.bonusMagicDamageRates[(int)elementType];
            }

            return 0f;
        }

        /// <summary>
        /// hitResistRate lowers the chance before the roll: a rate of 0.6 with 0.2 resist rolls at
        /// 0.4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool shouldPlayHitMotion(float hitMotionRate)
        {
            hitMotionRate -= hitResistRate;
            return RandomUtil.isHit(hitMotionRate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isHpFull()
        {
            return currentHp == maxHp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isCpFull()
        {
            return currentCp == maxCp;
        }

        /// <summary>
        /// With no PlayManager instance the avatar is never reported dead; otherwise HP at or below
        /// 0 counts as dead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isDied()
        {
            if (!PlayManager.hasInstance())
                return false;

            return currentHp <= 0;
        }
        #endregion

        #region private function
        /// <summary>
        /// A null argument means no bonus. HP and CP go to extraStats so they survive
        /// calculateFinalStats, which rebuilds only baseStats. Ability bonuses go to this object's
        /// abilities, so ability-rate buffs, which scale from baseStats, do not include them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateAchievementBonus(BaseStats achievementBonus)
        {
            if (achievementBonus == null)
                return;

            Ability ability = Ability.strength;

            extraStats.maxHp += achievementBonus.maxHp;
            extraStats.maxCp += achievementBonus.maxCp;

            while (ability < Ability.count)
            {
                this[ability] = this[ability] + achievementBonus[ability];
                ability = (Ability)((int)ability + 1);
            }
        }

        //대표 서포터 보너스 전적치 계산
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateRepresentativeSupporterBonus(int supporterBonus)
        {
            // Adds the same flat amount to every ability from strength up to, but not including,
            // Ability.count; a bonus of 0 changes nothing.
            Ability ability = Ability.strength;
            while (ability < Ability.count)
            {
                this[ability] = this[ability] + supporterBonus;
                ability = (Ability)((int)ability + 1);
            }
        }

        /// <summary>
        /// The totals are reset first, so calling this again with a new list replaces the old
        /// totals instead of stacking on them. Each counted item adds the attack and defense points
        /// its template gives for the item's enchant, level and grade, plus the template's
        /// block_rto.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateEquipStats(List<EquipmentItem> equips)
        {
            _apByEquips = 0;
            _defenseByEquips = 0;
            _blockRateByEquips = 0f;

            EquipmentItem equipmentItem;
            EquipTemplate template;

            for (int i = 0, count = equips.Count; i < count; i++)
            {
                equipmentItem = equips[i];

                // 기본 아이템은 스탯을 계산하지 않는다.
                if (equipmentItem.isDefaultItem)
                    continue;

                template = equipmentItem.itemTemplate;
                int enchant = equipmentItem.enchant;
                int level = equipmentItem.level;
                ItemGrade.Value grade = equipmentItem.grade;

                _apByEquips += template.getAttackPoint(enchant, level, grade);
                _defenseByEquips += template.getDefensePoint(enchant, level, grade);
                _blockRateByEquips += template.entry.block_rto;
            }
        }

        /// <summary>
        /// Rebuilds baseStats from defaultStats, the level, equipment and stat-table bonuses, then
        /// writes each final inherited value as (base + buff flat) times (1 + buff rate), with
        /// difficulty applied to AP, defense and max HP. Order matters: critical AP copies AP
        /// before the table bonuses are added, and the final maxima come last because they read the
        /// rebuilt baseStats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateFinalStats()
        {
            if (defaultStats == null)
                return;

            // The level scaling is converted to an integer before it is added: level 20 with an
            // hpLevelRate of 12.5 adds 250 to the default HP.
            baseStats.maxHp = defaultStats.maxHp + Stats.toInteger(currentLevel * defaultStats.hpLevelRate);
            baseStats.maxCp = defaultStats.maxCp + Stats.toInteger(currentLevel * defaultStats.cpLevelRate);
            baseStats.physicalAp = defaultStats.physicalAp + Stats.toInteger(currentLevel * defaultStats.physicalApLevelRate) + _apByEquips;
            // Critical AP starts equal to AP, equipment included, and then receives its own table
            // bonus below.
            baseStats.physicalCriticalAp = baseStats.physicalAp;
            baseStats.magicAp = defaultStats.magicAp + Stats.toInteger(currentLevel * defaultStats.magicApLevelRate) + _apByEquips;
            baseStats.magicCriticalAp = baseStats.magicAp;
            baseStats.defense = defaultStats.defense + Stats.toInteger(currentLevel * defaultStats.defenseLevelRate) + _defenseByEquips;
            baseStats.blockRate = clampBlockRate(defaultStats.blockRate + _blockRateByEquips);

            // The table bonuses come from the row for each ability's current value, so achievement
            // and supporter bonuses and ability buffs all shift them.
            baseStats.maxHp += getStatTemplate(Ability.condition).maxhp;
            baseStats.maxCp += getStatTemplate(Ability.charisma).maxcp;
            baseStats.physicalAp += getStatTemplate(Ability.strength).pap;
            baseStats.physicalCriticalAp += getStatTemplate(Ability.dexterity).pcri;
            baseStats.magicAp += getStatTemplate(Ability.intelligence).map;
            baseStats.magicCriticalAp += getStatTemplate(Ability.wisdom).mcri;

            baseStats.criticalRate = clampCriticalRate(defaultStats.criticalRate);
            baseStats.blowRate = clampBlowRate(defaultStats.blowRate);
            baseStats.blockAbsorbRate = defaultStats.blockAbsorbRate;
            baseStats.dodgeRate = clampDodgeRate(defaultStats.dodgeRate);

            // Critical resist and mez resist add their table bonuses before they are clamped.
            float resistcrRate = defaultStats.criticalResistRate + getStatTemplate(Ability.charisma).resistcri;
            baseStats.criticalResistRate = clampCriticalResistRate(resistcrRate);
            float resistRate = defaultStats.mezResistRate + getStatTemplate(Ability.lucky).resist;
            baseStats.mezResistRate = clampMezResistRate(resistRate);
            baseStats.rareDropRate = defaultStats.rareDropRate + getStatTemplate(Ability.lucky).drop;
            baseStats.hitResistRate = defaultStats.hitResistRate;
            baseStats.knockbackResistRate = defaultStats.knockbackResistRate;
            baseStats.knockdownResistRate = defaultStats.knockdownResistRate;

            // A base of 300 with 50 flat from buffs and a buff rate of 0.2 gives 420; an attack
            // difficulty of 0.5 then makes it 210.
            physicalAp = Stats.toInteger((baseStats.physicalAp + extraStats.physicalAp) * (1f + extraStats.physicalApRate));
            // The difficulty rates multiply, not add (1, the field default, leaves a value as it
            // is). Critical AP is not scaled by difficulty.
            physicalAp = Stats.toInteger(physicalAp * _difficultyAttackRate);
            physicalCriticalAp = Stats.toInteger((baseStats.physicalCriticalAp + extraStats.physicalCriticalAp) * (1f + extraStats.physicalCriticalApRate));

            magicAp = Stats.toInteger((baseStats.magicAp + extraStats.magicAp) * (1f + extraStats.magicApRate));
            magicAp = Stats.toInteger(magicAp * _difficultyAttackRate);
            magicCriticalAp = Stats.toInteger((baseStats.magicCriticalAp + extraStats.magicCriticalAp) * (1f + extraStats.magicCriticalApRate));

            defense = calcDefense(0, 0f);
            defense = Stats.toInteger(defense * _difficultyDefenceRate);

            criticalRate = calcCriticalRate(0f, true);
            blowRate = calcBlowRate(0f, true);
            blockRate = calcBlockRate(0f, true);
            blockAbsorbRate = calcBlockAbsorbRate(0f, true);
            dodgeRate = calcDodgeRate(0f, true);
            criticalResistRate = calcCriticalResistRate(0f, true);
            mezResistRate = calcMezResistRate(0f, true);
            rareDropRate = calcRareDropRate(0f);

            hitResistRate = baseStats.hitResistRate;
            knockbackResistRate = baseStats.knockbackResistRate;
            knockdownResistRate = baseStats.knockdownResistRate;

            maxHp = getFinalMaxHp();
            maxCp = getFinalMaxCp();
            // The cooldown rate accumulator is kept unclamped so buffs unapply exactly; the
            // cap is applied where the rate is used.
        }

        //캐릭터 능력치 증감치 적용
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void applyAbilityRates(EffectStats effectStats)
        {
            // Each rate is a fraction of the bonus-free baseStats value: base strength 100 with
            // rate 0.2 adds 20. A change that would push the ability below 0 is cut to exactly
            // what reaches 0, so a rate of -2 on base 100 with a current value of 130 records
            // -130. The recorded change is what unapplyAbilityRates later subtracts; abilities
            // with a zero rate are skipped, and their records are left as they were.
            int i = 0;
            float diff;
            float newAbility;
            Ability ability;

            while (i < (int)Ability.count)
            {
                ability = (Ability)i;
                diff = effectStats.extraStats.abilityRates[ability];

                if (diff == 0f)
                {
                    i++;
                    continue;
                }

                diff = baseStats[ability] * diff;
                newAbility = this[ability] + diff;

                if (newAbility < 0f)
                {
                    diff = -this[ability];
                    newAbility = 0f;
                }

                this[ability] = newAbility;
                effectStats.abilitiesByRate[ability] = diff;
                i++;
            }
        }

        //캐릭터 능력치 증감치 제거
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void unapplyAbilityRates(EffectStats effectStats)
        {
            // Subtracts every recorded change, including entries that applyAbilityRates skipped,
            // and keeps each ability at 0 or above.
            int i = 0;
            float newAbility;
            Ability ability;

            while (i < (int)Ability.count)
            {
                ability = (Ability)i;

                newAbility = this[ability] - effectStats.abilitiesByRate[ability];

                if (newAbility < 0f)
                {
                    newAbility = 0f;
                }

                this[ability] = newAbility;

                i++;
            }
        }

        /// <summary>
        /// Only lowers values; HP or CP already below the maximum is left as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void normalize()
        {
            if (currentHp > maxHp)
            {
                currentHp = maxHp;
            }

            if (currentCp > maxCp)
            {
                currentCp = maxCp;
            }
        }

        /// <summary>
        /// Looks up the stat-table row for the ability's value after Stats.toInteger, so fractional
        /// abilities from rate buffs map to an integer row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private PlayerStatTemplate getStatTemplate(Ability ability)
        {
            int intAbility = Stats.toInteger(this[ability]);

            PlayerStatTemplate template = PlayerStatTable.instance.getTemplate(intAbility);

            return template;
        }

        /// <summary>
        /// Uses currentLevel, so it must run after initialize has set the level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float adjustStat(float stat, float statRate)
        {
            return stat + statRate * currentLevel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getAttackScore(Rs2.AttackPointType attackPointType)
        {
            return getAttackScore();
        }

        /// <summary>
        /// Weights max HP, defense, critical resist and mez resist into one number: 4000 HP, 200
        /// defense and both resists at 0.5 give 100 + 100 + 15 + 15 = 230.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getSurvivalScore()
        {
            int physicalApScore = Stats.toInteger(maxHp * 0.025f);
            int magicApScore = Stats.toInteger(defense * 0.5f);
            int criticalRateScore = Stats.toInteger(criticalResistRate * 30f);
            int blowRateScore = Stats.toInteger(mezResistRate * 30f);
            int commonlyScore = physicalApScore + magicApScore + criticalRateScore + blowRateScore;

            return commonlyScore;
        }

        /// <summary>
        /// Computes (base + buff HP) times (1 + maxHpRate) times difficulty, then times
        /// _finalMaxHpRate when that is positive: 1000 + 200 at rate 0.1 gives 1320, and a final
        /// rate of 1.5 makes 1980.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getFinalMaxHp()
        {
            int hp = baseStats.maxHp + extraStats.maxHp;
            float diffHp = hp * extraStats.maxHpRate;
            float finalHp = (hp + diffHp) * _difficultyHpRate;
            if (_finalMaxHpRate > 0)
            {
                finalHp *= _finalMaxHpRate;
            }
            return Stats.toInteger(finalHp);
        }

        /// <summary>
        /// Only the buff rate scales CP, and the increase is converted to an integer on its own;
        /// neither difficulty nor _finalMaxHpRate applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getFinalMaxCp()
        {
            int cp = baseStats.maxCp + extraStats.maxCp;
            int diffCp = Stats.toInteger(cp * extraStats.maxCpRate);
            return cp + diffCp;
        }

        /// <summary>
        /// Equipment AP sits in both physical and magic AP, so it is subtracted once from each sum.
        /// AP 300 and 200 with 100 from equipment gives 400; critical AP 250 and 150 at rate 0.2
        /// gives 60; max CP 100 adds 10, for a total of 470.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getAttackScore()
        {
            int physicalApScore = physicalAp + magicAp - _apByEquips;
            int criticalScore = Stats.toInteger((physicalCriticalAp + magicCriticalAp - _apByEquips) * criticalRate);
            int cpScore = Stats.toInteger(maxCp * 0.1f);

            return physicalApScore + criticalScore + cpScore;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isValid()
        {
            if (null == defaultStats)
                return false;

            return true;
        }
        #endregion
    }
}
