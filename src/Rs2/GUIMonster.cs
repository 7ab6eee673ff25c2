/*
 * Sets a UI texture to the card icon that the ResourceManager singleton loads for an NPC
 * template's icon name.
 */
namespace Rs2 {
  using System;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  [Serializable]
  public struct GUIMonster {
    public UITexture monsterIcon;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setInfo(NpcTemplate template) {
      this.monsterIcon.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(template.iconName);
    }
  }
}
