/*
 * Drives one shop category tab button. updateContent records the category and fills the tab's
 * label, icon sprite, event/hot ribbon and "new" marker, reading item flags from the Account
 * singleton. select switches between the highlighted and the deactivated look, and
 * updateSupporterNewIcon refreshes only the "new" marker.
 */
using UnityEngine;

namespace Rs2{
    public class ShopMenuIcon : MonoBehaviour{
        [SerializeField] UILabel typeLabel = null;
        [SerializeField] UILabel typeLabelDeactivated = null;
        [SerializeField] GameObject selected = null;
        [SerializeField] GameObject eventRibbon = null;
        [SerializeField] GameObject hotRibbon = null;
        [SerializeField] GameObject newIcon = null;
        [SerializeField] UISprite categoryIcon = null;
        [SerializeField] UISprite categoryIconDeactivated;
        /// <summary>
        /// Holds the category last passed to updateContent and keeps its default value until
        /// updateContent is first called.
        /// </summary>
        public ShopCategory shopCategory { get; private set; }

        /// <summary>
        /// Exactly one of the two labels is visible at a time, and the selected marker follows the
        /// active label.
        /// </summary>
        public void select(bool isSelected){
            selected.SetActive(isSelected);
            typeLabel.gameObject.SetActive(isSelected);
            typeLabelDeactivated.gameObject.SetActive(isSelected == false);
        }

        public void updateContent(ShopCategory category){
            shopCategory = category;

			typeLabel.text = getCategoryLabel(category);
			// The deactivated label copies the active text, so switching the selection shows the
			// same words in the other style.
			typeLabelDeactivated.text = typeLabel.text;
            // Either icon sprite may be left unassigned, so each is set only when present.
            if(null != categoryIcon){
                categoryIcon.spriteName = getCategoryIconName(category);
            }
            if(null != categoryIconDeactivated){
                categoryIconDeactivated.spriteName = categoryIcon.spriteName;
            }

			// getState checks event items before hot items, so at most one ribbon is lit; a
			// category with both kinds shows only the event ribbon.
			ShopState state = getState(category);
			eventRibbon.SetActive(state == ShopState.Event);
			hotRibbon.SetActive(state == ShopState.Hot);
            // Supporter also lights the marker once the shop bonus cooltime has passed at server
            // time; every other category uses new items alone.
            newIcon.SetActive(
                category == ShopCategory.Supporter
                ? Singleton<Account>.instance.hasNewItem(category) || Singleton<Account>.instance.isShopBonusCooltimeOver(TimeManager.serverTimeUTC)
                : Singleton<Account>.instance.hasNewItem(category));
		}

        /// <summary>
        /// Applies the same rule as the Supporter branch of updateContent to this icon's marker
        /// without reading shopCategory.
        /// </summary>
        public void updateSupporterNewIcon(){
            newIcon.SetActive(Singleton<Account>.instance.hasNewItem(ShopCategory.Supporter) || Singleton<Account>.instance.isShopBonusCooltimeOver(TimeManager.serverTimeUTC));
        }

        ShopState getState(ShopCategory category){
            Account account = Singleton<Account>.instance;
            if(account.hasEventItem(category))
                return ShopState.Event;
			if(account.hasHotItem(category))
				return ShopState.Hot;

			return ShopState.Normal;
		}

		/// <summary>
		/// Categories not listed here get an empty label, and getCategoryIconName likewise returns
		/// an empty sprite name.
		/// </summary>
		string getCategoryLabel(ShopCategory category){
			switch(category){
				case ShopCategory.Event: return L10n.getText("txt_ui_shop_event");
				case ShopCategory.Cash: return L10n.getText("txt_ui_shop_cash");
				case ShopCategory.Supporter: return L10n.getText("txt_ui_shop_supporter");
				case ShopCategory.Gold: return L10n.getText("txt_ui_shop_gold");
				case ShopCategory.Item: return L10n.getText("txt_ui_shop_item");
                case ShopCategory.Equipment: return L10n.getText("txt_ui_shop_equipment");
				case ShopCategory.ManaShard: return L10n.getText("txt_ui_manashard");
				case ShopCategory.ExpPotion: return L10n.getText("txt_ui_shop_exp");
			}

			return string.Empty;
		}

		string getCategoryIconName(ShopCategory category){
			switch(category){
				case ShopCategory.Event: return "Shop_Package";
				case ShopCategory.Cash: return "Shop_Carrot";
				case ShopCategory.Supporter: return "Shop_Summon";
                case ShopCategory.Gold: return "Shop_Gold";
			    case ShopCategory.Item: return "Shop_Item";
				case ShopCategory.Equipment: return "Shop_LegendEquip";
				case ShopCategory.ManaShard: return "Shop_ManaShard";
				case ShopCategory.ExpPotion: return "Shop_EXP";
			}

			return string.Empty;
		}
	}
}
