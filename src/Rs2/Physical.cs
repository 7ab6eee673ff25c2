/*
 * Adds physical damage to EffectStats either as a percentage of the caster's physical attack or as
 * a flat amount, writing normal and critical damage side by side in both cases.
 */
using Stat = Rs2.AvatarStats;

namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class PhysicalDamageByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public PhysicalDamageByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    // The caster must be a BaseCharacter; the cast throws otherwise.
    BaseCharacter character = (BaseCharacter)caster;
    Stat   ownerStats  = character.avatarStats;
    float  rate        = getEffectValue(0);

    float magicDamageRate   = ownerStats.getBonusMagicDamageRate(ElementType.neutral);
    // The neutral-element magic bonus is added to the rate, e.g. 1.2 + 0.1 = 1.3, so an attack of
    // 200 adds toInteger(260).
    float totalMagicDamageRate = rate + magicDamageRate;
    effectStats.physicalDamage           += Stats.toInteger( ownerStats.physicalAp         * totalMagicDamageRate );
    effectStats.physicalCriticalDamage   += Stats.toInteger( ownerStats.physicalCriticalAp * totalMagicDamageRate );
  }

}

//-----------------------------------------------------------------------
class PhysicalDamageByNScript:EffectScript {
  //-----------------------------------------------------------------------
  public PhysicalDamageByNScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float value = getEffectValue(0);

    // The flat value is truncated, e.g. 7.8 adds 7 to both totals.
    effectStats.physicalDamage         += (int)value;
    effectStats.physicalCriticalDamage += (int)value;
  }
}

}
}
