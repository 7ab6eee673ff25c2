/*
 * Effect scripts that write knockback and knockdown parameters into the shared EffectStats; the
 * chances add up across scripts, while the motion parameters are replaced.
 */
using UnityEngine;
//-----------------------------------------------------------------------
namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class KnockbackScript:EffectScript {
  //-----------------------------------------------------------------------
  public KnockbackScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate  = getEffectValue(0);
    float force   = getEffectValue(1);

    // Rate stacks with other knockback effects, but force is overwritten, so the last script
    // applied decides it.
    effectStats.knockbackRate   += rate;
    effectStats.knockbackForce  = force;
  }
}

//-----------------------------------------------------------------------
class KnockdownScript:EffectScript {
  //-----------------------------------------------------------------------
  public KnockdownScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate     = getEffectValue(0);
    float speed    = getEffectValue(1);
    float height   = getEffectValue(2);

    // Same split as knockback: chances add up, while speed and height come from whichever
    // knockdown script ran last.
    effectStats.knockdownRate    += rate;
    effectStats.knockdownSpeed   = speed;
    effectStats.knockdownHeight = height;
  }
}

}
}
