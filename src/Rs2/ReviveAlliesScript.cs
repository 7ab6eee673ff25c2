/*
 * Sets the revive type and the HP rate that allies come back with.
 */
namespace Rs2 {
namespace Detail {
class ReviveAlliesScript:EffectScript {

  //-----------------------------------------------------------------------
  public ReviveAlliesScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    effectStats.reviveType   = (ReviveType)getEffectValue(0);

    float ret     = scriptTemplate.getEffectValue(1);
    // Zero or less means full HP; otherwise the rate grows by levelRate per skill level and is
    // capped at 1.
    if(ret <= 0) {
      effectStats.reviveHpRate = 1;
      return;
    }
    ret += levelRate.getValue(1) * skillLevel;
    if(ret > 1)
      ret = 1;
    effectStats.reviveHpRate = ret;
  }
}

}
}
