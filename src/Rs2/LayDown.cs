/*
 * Effect scripts that only raise request flags on EffectStats for invincibility, super armor and
 * buff or debuff removal, each skipped when the target is already dead. None of them reads effect
 * values, and none clears a flag, so once any script sets one it stays set for that EffectStats.
 */
using UnityEngine;
//-----------------------------------------------------------------------
namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class InvincibleScript:EffectScript {
  //-----------------------------------------------------------------------
  public InvincibleScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    // A dead castee gets no invincibility; the flag is left as it was rather than forced to false.
    if(!castee.isDead())
      effectStats.shouldApplyInvincible = true;
  }
}

//-----------------------------------------------------------------------
class SuperArmorScript:EffectScript {
  //-----------------------------------------------------------------------
  public SuperArmorScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    if(!castee.isDead())
      effectStats.shouldApplySuperArmor = true;
  }
}

//-----------------------------------------------------------------------
class ReleaseDebuffScript:EffectScript {
  //-----------------------------------------------------------------------
  public ReleaseDebuffScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    // Setting the flag twice changes nothing, so stacking several release scripts on one stats
    // object acts like a single one.
    if(!castee.isDead())
      effectStats.shouldReleaseDebuff = true;
  }
}

//-----------------------------------------------------------------------
class ReleaseBuffScript:EffectScript {
  //-----------------------------------------------------------------------
  public ReleaseBuffScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    if(!castee.isDead())
      effectStats.shouldReleaseBuff = true;
  }
}

}
}
