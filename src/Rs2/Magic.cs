/*
 * Two ways to add magic damage to EffectStats: scaling the caster's scroll-affected magic attack
 * by a percentage, or adding a flat amount. Both write normal and critical damage together and
 * replace the element type.
 */
using Stat = Rs2.AvatarStats;

namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class MagicDamageByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public MagicDamageByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate          = getEffectValue(0);
    BaseCharacter character     = (BaseCharacter)caster;
    Stat   ownerStats   = character.avatarStats;

    // The element must be set before the bonus lookup below, so that the bonus matches the new
    // element rather than the previous one.
    int    changedType  = (int)scriptTemplate.getEffectValue(1);
    effectStats.elementType       = (ElementType)changedType;

    float magicDamageRate   = ownerStats.getBonusMagicDamageRate(effectStats.elementType);
    // E.g. an effect rate of 1.5 plus an element bonus of 0.2 gives 1.7; a magic attack of 100
    // then adds Stats.toInteger(170).
    float totalMagicDamageRate = rate + magicDamageRate;
    
    int   playerCriAp       = ownerStats.getScrollEffectedMagicCriticalAp();
    int   playerTotalMagicAp    = ownerStats.getScrollEffectedMagicAp();
    
    effectStats.magicCriticalDamage += Stats.toInteger( playerCriAp * totalMagicDamageRate );
    effectStats.magicDamage         += Stats.toInteger( playerTotalMagicAp * totalMagicDamageRate );
  }
}

//-----------------------------------------------------------------------
class MagicDamageByNScript:EffectScript {
  //-----------------------------------------------------------------------
  public MagicDamageByNScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float value         = getEffectValue(0);
    int   changedType   = (int)scriptTemplate.getEffectValue(1);

    // The flat value is truncated by the cast, so 12.9 adds 12.
    effectStats.magicCriticalDamage += (int)value;
    effectStats.magicDamage         += (int)value;
    effectStats.elementType         = (ElementType)changedType;
  }
}

}
}
