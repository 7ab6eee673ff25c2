/*
 * Holds a character's starting combat numbers: the seven inherited ability values, hit and resist
 * rates, HP, CP, attack and defense with their per-level rates, and a per-level rate for each
 * ability. An instance gets its values from field defaults, from an NPC or player template row, or
 * by copying another BaseStats. reset zeroes the combat values but keeps HP, CP and the level
 * rates. A scroll count and ratio, set on their own, scale magic AP and magic critical AP whenever
 * the two getters read them.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.CompilerServices;
namespace Rs2{
[Serializable]
public class BaseStats : Abilities
{
    /// <summary>
    /// These defaults serve the parameterless constructor; the template constructors overwrite
    /// every rate here except hitResistRate, rareDropRate and the two knock resist rates.
    /// </summary>
    public ObscuredFloat criticalResistRate = 0.05f;
    public ObscuredFloat mezResistRate = 0.05f;
    public ObscuredFloat hitResistRate = 0.08f;
    public ObscuredFloat rareDropRate = 1.0f;
    public ObscuredFloat knockbackResistRate = 0.0f;
    public ObscuredFloat knockdownResistRate = 0.0f;
    public ObscuredFloat blockRate = 0.0f;
    public ObscuredFloat blockAbsorbRate = 0.0f;
    public ObscuredFloat dodgeRate = 0.02f;
    public ObscuredFloat criticalRate = 0.1f;
    public ObscuredFloat blowRate = 0.2f;

    /// <summary>
    /// The template constructors overwrite these level-1 values except physicalCriticalAp and
    /// magicCriticalAp, and setAttack may leave one AP at its default.
    /// </summary>
    public ObscuredInt maxHp = 150;
    public ObscuredInt maxCp = 200;
    public ObscuredInt physicalAp = 2;
    public ObscuredFloat physicalApLevelRate = 0.08f;
    public ObscuredInt magicAp = 1;
    public ObscuredFloat magicApLevelRate = 0.1f;
    public ObscuredInt physicalCriticalAp = 10;
    public ObscuredInt magicCriticalAp = 5;
    public ObscuredInt defense = 0;
    public ObscuredFloat defenseLevelRate = 0.05f;

    public ObscuredFloat hpLevelRate = 0.2f;
    public ObscuredFloat cpLevelRate = 0.05f;
    
    /// <summary>
    /// At the default count of 0 the scroll getters return the plain AP, passed through
    /// Stats.toInteger.
    /// </summary>
    private ObscuredInt scrollCount = 0;
    private ObscuredFloat scrollRatio = 0.0f;

    public AbilityRates abilityRatesByLevel = new AbilityRates();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public BaseStats() {
    }

    /// <summary>
    /// Level-1 values and per-level rates of a monster or supporter row.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BaseStats(NpcTemplate template) {
        var e = template.entry;
        maxHp = e.hp;
        hpLevelRate = e.hp_rate;
        maxCp = e.cp;
        cpLevelRate = e.cp_rate;
        setAttack((AttackPointType)e.attack_point_type, e.attack, e.attack_rate);
        defense = e.defense;
        defenseLevelRate = e.defense_rate;
        setRates(e.block_rate, e.block_absorb_rate, e.dodge_rate, e.critical_rate, e.blow_rate, e.critical_resist_rate, e.mez_resist_rate);
        setAbility(Ability.strength, e.strength, e.strength_rate);
        setAbility(Ability.dexterity, e.dexterity, e.dexterity_rate);
        setAbility(Ability.condition, e.condition, e.condition_rate);
        setAbility(Ability.intelligence, e.intelligence, e.intelligence_rate);
        setAbility(Ability.wisdom, e.wisdom, e.wisdom_rate);
        setAbility(Ability.charisma, e.charisma, e.charisma_rate);
        setAbility(Ability.lucky, e.lucky, e.lucky_rate);
    }

    /// <summary>
    /// Level-1 values and per-level rates of a player job row.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BaseStats(PlayerTemplate template) {
        var e = template.entry;
        // Player rows call HP and CP hp_base and cp_base where NPC rows use hp and cp; apart from
        // that, both constructors fill the same fields in the same order.
        maxHp = e.hp_base;
        hpLevelRate = e.hp_rate;
        maxCp = e.cp_base;
        cpLevelRate = e.cp_rate;
        setAttack((AttackPointType)e.attack_point_type, e.attack, e.attack_rate);
        defense = e.defense;
        defenseLevelRate = e.defense_rate;
        setRates(e.block_rate, e.block_absorb_rate, e.dodge_rate, e.critical_rate, e.blow_rate, e.critical_resist_rate, e.mez_resist_rate);
        setAbility(Ability.strength, e.strength, e.strength_rate);
        setAbility(Ability.dexterity, e.dexterity, e.dexterity_rate);
        setAbility(Ability.condition, e.condition, e.condition_rate);
        setAbility(Ability.intelligence, e.intelligence, e.intelligence_rate);
        setAbility(Ability.wisdom, e.wisdom, e.wisdom_rate);
        setAbility(Ability.charisma, e.charisma, e.charisma_rate);
        setAbility(Ability.lucky, e.lucky, e.lucky_rate);
    }

    /// <summary>
    /// The row's attack goes to the AP of its attack point type; a common type feeds both.
    /// </summary>
    private void setAttack(AttackPointType type, int attack, float attackRate) {
        // The two ifs are checked independently, so common gives physical and magic AP the same
        // attack and rate, while a type other than these three leaves both APs at their field
        // defaults of 2 and 1.
        if (type == AttackPointType.physicalAp || type == AttackPointType.common) {
            physicalAp = attack;
            physicalApLevelRate = attackRate;
        }
        if (type == AttackPointType.magicAp || type == AttackPointType.common) {
            magicAp = attack;
            magicApLevelRate = attackRate;
        }
    }

    private void setRates(float block, float blockAbsorb, float dodge, float critical, float blow, float criticalResist, float mezResist) {
        blockRate = block;
        blockAbsorbRate = blockAbsorb;
        dodgeRate = dodge;
        criticalRate = critical;
        blowRate = blow;
        criticalResistRate = criticalResist;
        mezResistRate = mezResist;
    }

    /// <summary>
    /// For example, strength 10 with rate 0.5 sets this[strength] to 10 and
    /// abilityRatesByLevel[strength] to 0.5.
    /// </summary>
    private void setAbility(Ability ability, float value, float levelRate) {
        this[ability] = value;
        abilityRatesByLevel[ability] = levelRate;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void copyFromBaseStats(BaseStats other) {
        criticalResistRate = other.criticalResistRate;
        mezResistRate = other.mezResistRate;
        hitResistRate = other.hitResistRate;
        rareDropRate = other.rareDropRate;
        knockbackResistRate = other.knockbackResistRate;
        knockdownResistRate = other.knockdownResistRate;
        blockRate = other.blockRate;
        blockAbsorbRate = other.blockAbsorbRate;
        dodgeRate = other.dodgeRate;
        criticalRate = other.criticalRate;
        blowRate = other.blowRate;
        maxHp = other.maxHp;
        maxCp = other.maxCp;
        physicalAp = other.physicalAp;
        physicalApLevelRate = other.physicalApLevelRate;
        magicAp = other.magicAp;
        magicApLevelRate = other.magicApLevelRate;
        physicalCriticalAp = other.physicalCriticalAp;
        magicCriticalAp = other.magicCriticalAp;
        defense = other.defense;
        defenseLevelRate = other.defenseLevelRate;
        hpLevelRate = other.hpLevelRate;
        cpLevelRate = other.cpLevelRate;
        // Copies element by element into this object's own AbilityRates, so the two objects share
        // nothing; scrollCount and scrollRatio are not copied and keep this object's values.
        abilityRatesByLevel.copyFromAbilityRates(other.abilityRatesByLevel);
        copyFromAbilities(other);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void reset() {
        criticalResistRate = 0.0f;
        mezResistRate = 0.0f;
        hitResistRate = 0.0f;
        rareDropRate = 0.0f;
        knockbackResistRate = 0.0f;
        knockdownResistRate = 0.0f;
        blockRate = 0.0f;
        blockAbsorbRate = 0.0f;
        dodgeRate = 0.0f;
        criticalRate = 0.0f;
        blowRate = 0.0f;
        physicalAp = 0;
        magicAp = 0;
        physicalCriticalAp = 0;
        magicCriticalAp = 0;
        defense = 0;
        // maxHp, maxCp, all level rates, abilityRatesByLevel and the scroll settings are left as
        // they are; base.reset then zeroes the seven ability slots.
        base.reset();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setScrollEffectedMagicAp(int count, float ratio) {
        // Only stores the two values; the scaled APs are worked out on each getter call, so later
        // changes to magicAp show up in them.
        this.scrollCount = count;
        this.scrollRatio = ratio;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int getScrollEffectedMagicAp() {
        // Multiplies magic AP by 1 plus count times ratio in float: magicAp 100, count 2, ratio
        // 0.1 gives 100 * 1.2 = 120, which Stats.toInteger turns back into an int.
        return Stats.toInteger((int)magicAp * (1 + (int)scrollCount * (float)scrollRatio));
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int getScrollEffectedMagicCriticalAp() {
        // Scales magic critical AP the same way: 5 with count 2 and ratio 0.1 gives about 6 before
        // Stats.toInteger.
        return Stats.toInteger((int)magicCriticalAp * (1 + (int)scrollCount * (float)scrollRatio));
    }
}
}
