/*
 * Drives one summon-result card. update shows the summoned NPC on the card and records it on the
 * account, then picks the card back and frame effect for its grade and stores a grade-specific
 * callback in the animation event handler. setLastCard, if called after update, swaps that
 * callback for a last-card variant. flip plays the card animation, and the stored callback turns
 * on a reveal effect and plays its sound. closeCard hides the avatar stand and the reveal effects.
 */
using Rs2.Protocol;
using UnityEngine;

namespace Rs2 {
  public class SummonCard : MonoBehaviour {
    [SerializeField]
    private Transform avatarCardStand;

    [SerializeField]
    private Animation animation;

    [SerializeField]
    private UISprite cardBack;

    [SerializeField]
    private GameObject mythicCardEffect;

    [SerializeField]
    private GameObject legendCardEffect;

    [SerializeField]
    private GameObject artifactCardEffect;

    [SerializeField]
    private GuiAnimationEventHandler animationEvent;

    [SerializeField]
    private GameObject normalEffect;

    [SerializeField]
    private GameObject premiumEffect;

    [SerializeField]
    private GameObject mythicEffect;

    [SerializeField]
    private GameObject lastCardNormalEffect;

    [SerializeField]
    private GameObject lastCardSuperPremiumEffect;


    private GameObject _avatarCardObject;
    private AvatarCard _avatarCard;

    /// <summary>
    /// Set by update and read by setLastCard, so setLastCard must follow update for the same card.
    /// </summary>
    private ItemGrade.Value _grade;


    /// <summary>
    /// Grades other than Mythic, Artifact and Legend keep the callback chosen by update. Artifact
    /// cards get the normal last-card effect here in place of the premium one.
    /// </summary>
    public void setLastCard() {
      if (_grade == ItemGrade.Value.Mythic) {
        animationEvent.animationEvent = showLastCardMythicEffect;
      }
      else if (_grade == ItemGrade.Value.Artifact) {
        animationEvent.animationEvent = showLastCardNormalEffect;
      }
      else if (_grade == ItemGrade.Value.Legend) {
        animationEvent.animationEvent = showLastCardSuperPremiumEffect;
      }
    }

    /// <summary>
    /// Leaves the three grade frame effects as they are; the next update call sets them for the
    /// grades it lists.
    /// </summary>
    public void closeCard() {
      avatarCardStand.gameObject.SetActive(false);
      normalEffect.SetActive(false);
      premiumEffect.SetActive(false);
      mythicEffect.SetActive(false);
      lastCardSuperPremiumEffect.SetActive(false);
      lastCardNormalEffect.SetActive(false);
    }

    public void update(DataCode.Value itemCode) {
      var npcTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(itemCode);

      // An unknown code draws no avatar and adds no supporter, but the grade, card back and
      // effects below are still set.
      if (npcTemplate != null) {
        _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCard", avatarCardStand);
        _avatarCard.updateSupporterContents(npcTemplate, null, true);

        Account.instance.addSupporter(itemCode);
      }

      _grade = NpcCode.getNpcGrade(itemCode);
      cardBack.spriteName = NpcCode.getCardNameGrade(_grade);

      // Exactly one frame effect is left on for Mythic, Artifact and Legend, and none for Normal
      // and Masterpiece. Any other grade keeps the effects and callback from the previous update.
      switch (_grade) {
        case ItemGrade.Value.Mythic: {
            mythicCardEffect.SetActive(true);
            legendCardEffect.SetActive(false);
            artifactCardEffect.SetActive(false);
            animationEvent.animationEvent = showCardMythicEffect;
          }
          break;

        case ItemGrade.Value.Artifact: {
            mythicCardEffect.SetActive(false);
            legendCardEffect.SetActive(false);
            artifactCardEffect.SetActive(true);
            animationEvent.animationEvent = showPremiumEffect;
          }
          break;

        case ItemGrade.Value.Legend: {
            mythicCardEffect.SetActive(false);
            legendCardEffect.SetActive(true);
            artifactCardEffect.SetActive(false);
            animationEvent.animationEvent = showCardSuperPremiumEffect;
          }
          break;

        // These grades get showNormalEffect, which does nothing, so the flip shows no extra effect
        // or sound.
        case ItemGrade.Value.Normal:
        case ItemGrade.Value.Masterpiece: {
            mythicCardEffect.SetActive(false);
            legendCardEffect.SetActive(false);
            artifactCardEffect.SetActive(false);
            animationEvent.animationEvent = showNormalEffect;
          }
          break;
      }
    }

    public void flip() {
      animation.Play();
    }

    private void showNormalEffect() {
    }

    private void showPremiumEffect() {
      premiumEffect.SetActive(true);
      MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Card_Grade4_001");
      MonoSingleton<AudioManager>.instance.playEffectSound("UI_Card_Grade4_001");
    }

    /// <summary>
    /// Used for Legend cards from update; it turns on lastCardSuperPremiumEffect, the same object
    /// the last-card Legend variant uses.
    /// </summary>
    private void showCardSuperPremiumEffect() {
      lastCardSuperPremiumEffect.SetActive(true);
      MonoSingleton < AudioManager >.instance.stopEffectSound("UI_Card_Grade5_001");
      MonoSingleton < AudioManager >.instance.playEffectSound("UI_Card_Grade5_001");
    }

    private void showCardMythicEffect() {
      mythicEffect.SetActive(true);
      MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Card_Grade5_001");
      MonoSingleton<AudioManager>.instance.playEffectSound("UI_Card_Grade5_001");
    }

    private void showLastCardNormalEffect() {
      lastCardNormalEffect.SetActive(true);
      MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Card_Grade4_001");
      MonoSingleton<AudioManager>.instance.playEffectSound("UI_Card_Grade4_001");
    }

    /// <summary>
    /// Last-card variants add lastCardNormalEffect on top of the grade's own effect.
    /// </summary>
    private void showLastCardSuperPremiumEffect() {
      lastCardNormalEffect.SetActive(true);
      lastCardSuperPremiumEffect.SetActive(true);
      MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Card_Grade5_001");
      MonoSingleton<AudioManager>.instance.playEffectSound("UI_Card_Grade5_001");
    }

    private void showLastCardMythicEffect() {
      lastCardNormalEffect.SetActive(true);
      mythicEffect.SetActive(true);
      MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Card_Grade5_001");
      MonoSingleton<AudioManager>.instance.playEffectSound("UI_Card_Grade5_001");
    }
  }
}
