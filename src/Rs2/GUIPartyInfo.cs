/*
 * Fills a party panel with the player and up to two supporters, comparing each one's base battle
 * power against a reference value rCombatPower. setInfo loads the player's model and writes its
 * labels, then hands the main and sub slots to setSupporter. setSupportersOnly refreshes just
 * those two slots. A null supporter leaves its slot with hidden labels and icons.
 */
namespace Rs2 {
  using System;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  [Serializable]
  public struct GUIPartyInfo
  {
    public GUICharacterInfo playerInfo;
    public GUICharacterInfo mainSupporterInfo;
    public GUICharacterInfo subSupporterInfo;
    public ShowWindowAvatar playerLoader;
    public CamAvatarLoader mainLoader;
    public CamAvatarLoader subLoader;
    public GameObject entityCamera;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setInfo(Avatar avatar, Supporter main, Supporter sub, int rCombatPower)
    {
      // Turns off the first Light under the scene object named "Mixed lights", when that object
      // exists.
      GameObject mixedLights = GameObject.Find("Mixed lights");
      if (mixedLights != null)
      {
        Light mixedLight = mixedLights.GetComponentInChildren<Light>();
        mixedLight.enabled = false;
      }
      playerLoader.loadPlayer(avatar, true, AllowEventType.JustVerticalRotation, true, 1000f);
      // The [FFED00]…[-] markup colours only the level prefix; for example, level 12 shows "Lv12"
      // in yellow, followed by the name.
      playerInfo.levelAndName.text = string.Format("[FFED00]Lv{0}[-] {1}", avatar.currentLevel, avatar.name);
      playerInfo.typeIcon.spriteName = ContentHelper.Supporter.getMarkByType(avatar.playerTemplate.roleType);
      // The player's element icon is always the neutral one, unlike supporters, whose icon comes
      // from their template.
      playerInfo.elementalIcon.spriteName = Elements.getIconName(ElementType.neutral);
      int avatarBaseBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatar);
      // {1:N0} prints the number with no decimals and with group separators, for example 12345 as
      // 12,345 in a culture that groups with commas.
      playerInfo.battlePower.text = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), avatarBaseBattlePower);
      playerInfo.compareBP.text = this.getComparedBattlePower(avatarBaseBattlePower, rCombatPower);
      setSupporter(main, mainLoader, mainSupporterInfo, rCombatPower);
      setSupporter(sub, subLoader, subSupporterInfo, rCombatPower);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setSupportersOnly(Supporter main, Supporter sub, int rCombatPower)
    {
      setSupporter(main, mainLoader, mainSupporterInfo, rCombatPower);
      setSupporter(sub, subLoader, subSupporterInfo, rCombatPower);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void setSupporter(Supporter supporter, CamAvatarLoader loader, GUICharacterInfo charInfo, int rCombatPower)
    {
      // An empty slot still calls its loader, passing DataCode.Value.Invalid in place of an NPC
      // code, and then hides every label and icon in the slot.
      if (null == supporter)
      {
        loader.loadNpc(DataCode.Value.Invalid, false);
        charInfo.levelAndName.enabled = false;
        charInfo.typeIcon.gameObject.SetActive(false);
        charInfo.elementalIcon.gameObject.SetActive(false);
        charInfo.battlePower.enabled = false;
        charInfo.compareBP.enabled = false;
      }
      else
      {
        NpcTemplate npcTemplate = supporter.npcTemplate;
        loader.loadNpc(npcTemplate.npcCode, false);
        // These are switched back on because an earlier call with a null supporter may have hidden
        // them.
        charInfo.levelAndName.enabled = true;
        charInfo.typeIcon.gameObject.SetActive(true);
        charInfo.elementalIcon.gameObject.SetActive(true);
        charInfo.battlePower.enabled = true;
        charInfo.compareBP.enabled = true;
        charInfo.levelAndName.text = string.Format("[FFED00]Lv{0}[-] {1}", supporter.currentLevel, supporter.name);
        charInfo.typeIcon.spriteName = ContentHelper.Supporter.getMarkByType(npcTemplate.roleType);
        charInfo.elementalIcon.spriteName = Elements.getIconName(npcTemplate.elementType);
        // The supporter goes through the same GameManager battle-power method as the player, so
        // both figures compare on the same scale.
        int avatarBaseBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(supporter);
        charInfo.battlePower.text = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), avatarBaseBattlePower);
        charInfo.compareBP.text = this.getComparedBattlePower(avatarBaseBattlePower, rCombatPower);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string getComparedBattlePower(int aBP, int rBP)
    {
      string comparedText = string.Empty;
      int difference = aBP - rBP;
      if (0 < difference)
      {
        float percent = (float) difference / (float) rBP * 100f;
        comparedText = Colors.makeColorNGUIText(string.Format("▲{0}%", L10n.toFloatString(percent)), Color.green);
      }
      else if (0 > difference)
      {
        // Negating the difference keeps the percent positive, and the arrow carries the sign; 900
        // against 1000 gives a red ▼10%.
        float percent = difference * -1f / rBP * 100f;
        comparedText = Colors.makeColorNGUIText(string.Format("▼{0}%", L10n.toFloatString(percent)), Color.red);
      }
      else
      {
        // Equal powers show a green ▲0%.
        comparedText = Colors.makeColorNGUIText("▲0%", Color.green);
      }
      return comparedText;
    }
  }
}
