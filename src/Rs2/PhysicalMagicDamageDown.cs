//-----------------------------------------------------------------------
namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class PhysicalDamageDownByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public PhysicalDamageDownByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate = getEffectValue(0);
    // Reduction rates accumulate, so two 0.1 effects on the same stats give 0.2; the changed flag
    // is set even for a zero value.
    effectStats.physicalDamageDownRate += rate;
    effectStats.isDamageDownChanged = true;
  }
}

//-----------------------------------------------------------------------
class MagicDamageDownByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public MagicDamageDownByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate = getEffectValue(0);
    // Magic reduction is tracked separately from physical, so this script never alters the
    // physical rate; both scripts share the single isDamageDownChanged flag.
    effectStats.magicDamageDownRate += rate;
    effectStats.isDamageDownChanged = true;
  }
}

}
}
