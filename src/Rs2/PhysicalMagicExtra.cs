//-----------------------------------------------------------------------
namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class ExtraPhysicalDamageByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public ExtraPhysicalDamageByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate = getEffectValue(0);
    // Stacks additively with other extra physical rates and marks extra stats as changed, even
    // when the value is zero.
    effectStats.extraStats.physicalDamageRate += rate;
    effectStats.isExtraStatsChanged = true;
  }
}

//-----------------------------------------------------------------------
class ExtraMagicDamageByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public ExtraMagicDamageByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate = getEffectValue(0);
    // The magic counterpart accumulates into its own rate but sets the same isExtraStatsChanged
    // flag as the physical one.
    effectStats.extraStats.magicDamageRate += rate;
    effectStats.isExtraStatsChanged = true;
  }
}

//-----------------------------------------------------------------------
class BonusMagicDamageScript:EffectScript {
  //-----------------------------------------------------------------------
  public BonusMagicDamageScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate  = getEffectValue(0);
    // The element comes from template value 1 truncated to int, so 2.7 selects index 2.
    ElementType type  = (ElementType)(int)scriptTemplate.getEffectValue(1);

    // Only indices 0 to 6 are accepted; anything outside that range returns before touching the
    // array or the changed flag.
    if( type < 0 ) return;
    if( (int)type > 6 ) return;

    // Each element keeps its own bonus, e.g. adding 0.1 to index 3 leaves the other six slots
    // untouched.
    effectStats.extraStats.bonusMagicDamageRates[(int)type] += rate;
    effectStats.isExtraStatsChanged = true;
  }
}

//-----------------------------------------------------------------------
class ReflectDamageByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public ReflectDamageByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate = getEffectValue(0);
    // Unlike the other rates here, reflection is assigned, so a later script replaces an earlier
    // one instead of adding to it.
    effectStats.damageReflectRate = rate;
  }
}

}
}
