/*
 * Fills a shop tooltip that shows how many of each of three mana shard kinds the player holds.
 * Awake writes the fixed localized labels once. Each call to update reads the account inventory
 * again and rewrites only the weapon, armor and accessory amounts, so the counts stay as they were
 * until update is called.
 */
using UnityEngine;

namespace Rs2 {
    public class DialogShopTooltipManashard : MonoBehaviour {

        [SerializeField]
        private GUIShopTooltipManashard guiLinker;

        void Awake() {
            this.guiLinker.menuTitle.text = L10n.getText("txt_ui_manashard");
            this.guiLinker.weaponManaShardLabel.text = L10n.getText("txt_ui_manashard_weapon");
            this.guiLinker.armorManaShardLabel.text = L10n.getText("txt_ui_manashard_armor");
            this.guiLinker.accessoryManaShardLabel.text = L10n.getText("txt_ui_manashard_accessory");
        }

        public void update() {
            // The inventory is fetched on every call, so the amounts reflect the account at that
            // moment.
            Inventory inventory = Singleton<Account>.instance.inventory;
            this.guiLinker.weaponManaShardAmount.text = L10n.toIntString<int>(inventory.getConsumeItemAmount(PropertyTable.weaponShardCode));
            this.guiLinker.armorManaShardAmount.text = L10n.toIntString<int>(inventory.getConsumeItemAmount(PropertyTable.armorShardCode));
            this.guiLinker.accessoryManaShardAmount.text = L10n.toIntString<int>(inventory.getConsumeItemAmount(PropertyTable.accessoryShardCode));
        }
    }
}
