/*
 * Pairs a button with an optional lock sprite: enabling the button hides the sprite, and disabling
 * it shows the sprite.
 */
namespace Rs2 {
  using System;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  [Serializable]
  public struct GUIDifficultyInfo {
    public UIButton button;
    public UISprite lockSprite;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void enable(bool on) {
      button.isEnabled = on;
      // The lock sprite may be left unassigned, in which case only the button changes.
      if ((UnityEngine.Object) null != (UnityEngine.Object) this.lockSprite)
        this.lockSprite.enabled = !on;
    }
  }
}
