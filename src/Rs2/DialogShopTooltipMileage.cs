/*
 * Shows a shop item's mileage progress in a tooltip. Awake sets the title once. update then fills
 * in the item name, a progress bar, and "points/max" text from either the normal or the premium
 * mileage of the account. Finally it chooses the icon and info text that match that mileage kind.
 */
using UnityEngine;

namespace Rs2 {
    public class DialogShopTooltipMileage : MonoBehaviour {
        [SerializeField]
        private GUIShopTooltipMileage guiLinker;

        void Awake() {
            this.guiLinker.mileageTitle.text = L10n.getText("txt_ui_shop_mileage");
        }

        public void update(DataCode.Value itemCode, bool isPremium) {
            this.guiLinker.itemLabel.text = L10n.getDataCodeName(itemCode);
            // The same isPremium flag selects both the point count and its maximum, so the bar and
            // text always describe one mileage kind.
            int mileagePoint = Singleton<Account>.instance.getMileagePoint(isPremium);
            int mileageMax = Singleton<Account>.instance.getMileageMax(isPremium);
            // Both values are cast to float before dividing so the bar gets a fraction, e.g. 30
            // points of 50 gives 0.6 rather than integer 0.
            this.guiLinker.progressBar.value = ((float) mileagePoint) / ((float) mileageMax);
            this.guiLinker.progressRaio.text = string.Format("{0}/{1}", mileagePoint, mileageMax);
            // Each branch sets the atlas before the sprite name, since the sprite is looked up in
            // whichever atlas is assigned.
            if (!isPremium) {
                this.guiLinker.mileageIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("cashshopicon2");
                this.guiLinker.mileageIcon.spriteName = "Shop_5StarSummonCard";
                this.guiLinker.mileageInfo.text = L10n.getText("txt_msg_shop_mileage_info_normal");
            } else {
                this.guiLinker.mileageIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("cashshopicon3");
                this.guiLinker.mileageIcon.spriteName = "Shop_RegendSummonCard";
                this.guiLinker.mileageInfo.text = L10n.getText("txt_msg_shop_mileage_info_premium");
            }
        }
    }
}
