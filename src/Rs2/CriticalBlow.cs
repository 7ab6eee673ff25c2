//-----------------------------------------------------------------------
namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class CriticalRateUpDownByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public CriticalRateUpDownByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate = getEffectValue(0);
    // Adds rather than assigns, so several critical-rate effects applied to the same stats stack;
    // a negative effect value lowers the rate, e.g. 0.1 and -0.05 give a net 0.05.
    effectStats.extraStats.criticalRate += rate;
    effectStats.isExtraStatsChanged = true;
  }
}

//-----------------------------------------------------------------------
class BlowRateUpDownByPercentScript:EffectScript {
  //-----------------------------------------------------------------------
  public BlowRateUpDownByPercentScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate = getEffectValue(0);
    // Stacks the same way as critical rate; the changed flag is set on every call, even when the
    // value is zero.
    effectStats.extraStats.blowRate += rate;
    effectStats.isExtraStatsChanged = true;
  }
}

}
}
