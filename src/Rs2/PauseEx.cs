/*
 * Effect scripts that set pause and skill-lock chances on EffectStats; the chances add up across
 * scripts, while durations and pause type take the last script's values.
 */
using UnityEngine;
//-----------------------------------------------------------------------
namespace Rs2 {
namespace Detail {
//-----------------------------------------------------------------------
class PauseScript:EffectScript {
  //-----------------------------------------------------------------------
  public PauseScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate   = getEffectValue(0);
    float duration = getEffectValue(1);
    // The type is read straight from the template and cast to PauseType, so a template value of 2
    // selects the enum member whose value is 2.
    int     type   = (int)scriptTemplate.getEffectValue(2);

    effectStats.pauseRate   += rate;
    effectStats.pauseDuration = duration;
    effectStats.pauseType   = (PauseType)type;
  }
}

//-----------------------------------------------------------------------
class NoSkillScript:EffectScript {
  //-----------------------------------------------------------------------
  public NoSkillScript() {}

  //-----------------------------------------------------------------------
  protected override void apply( EffectStats effectStats ) {
    float rate     = getEffectValue(0);
    float duration = getEffectValue(1);

    // Two 0.2 no-skill effects give a 0.4 chance, but only the last duration survives.
    effectStats.noSkillRate     += rate;
    effectStats.noSkillDuration = duration;
  }
}

}
}
