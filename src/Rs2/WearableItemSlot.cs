/*
 * Groups the sprites, labels and selection effect of one wearable item slot; it has no behavior.
 */
using Rs2.Protocol;
using UnityEngine;

namespace Rs2 {
  public class WearableItemSlot : MonoBehaviour {
    public UISprite itemGrade;
    public UISprite itemImage;
    public UISprite newSymbol;

    public UILabel itemName;
    public UILabel itemAbility;
    public UILabel itemCompare;

    public GameObject selectEffect;
  }
}
