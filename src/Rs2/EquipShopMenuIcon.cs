/*
 * Shows one category tab of the equipment shop. updateContent records the category and writes the
 * same localized text into both label variants and the same sprite name into both icon variants.
 * select then shows the highlight and one of the two labels. Because select only toggles
 * visibility, the labels show text only after updateContent has run.
 */
using UnityEngine;

/// <summary>
/// The monobehaviour that composes the shop menu icon in the shop category tab view.
/// </summary>
namespace Rs2
{
	public class EquipShopMenuIcon : MonoBehaviour {
	    #region Properties
	    [SerializeField] private UILabel typeLabel;
	    [SerializeField] private UILabel typeLabelDeactivated;

	    [SerializeField] private GameObject selected;
	    [SerializeField] private GameObject eventRibbon;
	    [SerializeField] private GameObject hotRibbon;
	    [SerializeField] private GameObject newIcon;

	    [SerializeField] private UISprite categoryIcon;
	    [SerializeField] private UISprite categoryIconDeactivated;
	    #endregion

	    #region Private members
	    /// <summary>
	    /// Last category passed to updateContent; it stays at the enum's default value until the
	    /// first call.
	    /// </summary>
	    public EquipShopCategory shopCategory { get; private set; }
	    #endregion

	    #region Public members
	    /// <summary>
	    /// Shows the active label and the highlight when selected, and the deactivated label
	    /// otherwise, so one label is visible at a time.
	    /// </summary>
	    public void select(bool isSelected) {
	        selected.SetActive(isSelected);
	        typeLabel.gameObject.SetActive(isSelected);
	        typeLabelDeactivated.gameObject.SetActive(!isSelected);
	    }

	    public void updateContent(EquipShopCategory category) {
	        shopCategory = category;

	        typeLabel.text = getCategoryLabel(category);
	        typeLabelDeactivated.text = typeLabel.text;

	        // The icon sprites are checked for null before use, while the labels are used without
	        // a check.
	        if (null != categoryIcon) {
	            categoryIcon.spriteName = getCategoryIconName(category);
	        }

	        if (null != categoryIconDeactivated) {
	            categoryIconDeactivated.spriteName = categoryIcon.spriteName;
	        }
	    }

	    /// <summary>
	    /// Find the appropriate equipment type label given the category.
	    /// </summary>
	    /// <param name="category">Shop category.</param>
	    private string getCategoryLabel(EquipShopCategory category) {
	        // Maps each of the four shop categories to a localization key; any other value gives
	        // an empty label.
	        switch (category) {
	            case EquipShopCategory.Weapon:
	                return L10n.getText("txt_ui_weapon");
	            case EquipShopCategory.SubWeapon:
	                return L10n.getText("txt_ui_sub_weapon");
	            case EquipShopCategory.Defence:
	                return L10n.getText("txt_ui_defense_gear");
	            case EquipShopCategory.Accessory:
	                return L10n.getText("txt_ui_accessories");
	            default:
	                return string.Empty; 
	        }
	    }

	    /// <summary>
	    /// Returns a sprite name looked up in whatever atlas the icon sprites already have, since
	    /// updateContent sets no atlas; unknown categories give an empty name.
	    /// </summary>
	    private string getCategoryIconName(EquipShopCategory category) {
	        switch(category) {
	            case EquipShopCategory.Weapon:
	                return "Shop_Weapon";
	            case EquipShopCategory.SubWeapon:
	                return "Shop_Subweapon";
	            case EquipShopCategory.Defence:
	                return "Shop_Defense";
	            case EquipShopCategory.Accessory:
	                return "Shop_Accessory";
	            default:
	                return string.Empty;
	        }
	    }
	    #endregion
	}
}
