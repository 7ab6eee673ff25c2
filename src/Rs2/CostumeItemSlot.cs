/*
 * Unity UI slot that shows one costume, holding sprite and label references set in the editor;
 * lockItem toggles its lock icon by the item state.
 */
using UnityEngine;

namespace Rs2
{
    public class CostumeItemSlot : MonoBehaviour
    {
        public UISprite itemGrade;
        public UISprite itemImage;
        public UISprite itemLock;
        public UISprite newSimbol;
        public GameObject selectEffect;
        public UISprite prefix1;
        public UISprite prefix2;
        public UILabel jobLabel;
        public GameObject wornCostume;

        public void lockItem(ItemState itemState)
        {
            if (itemState == ItemState.Equipable)
            {
                this.itemLock.gameObject.SetActive(false);
                return;
            }
            // Too-low level and unequipable both show the lock but with different sprites; any
            // other state leaves the icon unchanged.
            if (itemState == ItemState.LowLevel)
            {
                this.itemLock.gameObject.SetActive(true);
                this.itemLock.spriteName = "Lock_R";
                return;
            }
            if (itemState == ItemState.Unequipable)
            {
                this.itemLock.gameObject.SetActive(true);
                this.itemLock.spriteName = "Unserviceability";
            }
        }
    }
}
