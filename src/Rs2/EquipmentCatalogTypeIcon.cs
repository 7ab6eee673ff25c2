/*
 * Shows one equipment type tab in the catalog, with a flag for unclaimed rewards. select switches
 * between the active and deactivated label copies, which updateContent fills with the same text.
 */
using UnityEngine;

namespace Rs2
{
	public class EquipmentCatalogTypeIcon : MonoBehaviour {
	    #region Members
	    [SerializeField] private UILabel typeLabel;
	    [SerializeField] private UILabel typeLabelDeactivated;
	    [SerializeField] private GameObject selected;
	    [SerializeField] private GameObject newFlag;
	    #endregion

	    #region Public members
	    public void select(bool isSelected) {
	        selected.SetActive(isSelected);
	        typeLabel.gameObject.SetActive(isSelected);
	        typeLabelDeactivated.gameObject.SetActive(!isSelected);
	    }

	    public void updateContent(EquipType.Value type, bool hasNewReward) {
	        typeLabel.text = EquipType.getString(type);
	        typeLabelDeactivated.text = typeLabel.text;
	        // hasNewReward comes from the caller; the tab only displays it.
	        newFlag.SetActive(hasNewReward);
	    }
	    #endregion
	}
}
