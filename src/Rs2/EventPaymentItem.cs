/*
 * Shows a consumable item's icon and how many of it the player's account holds. setItem stores the
 * code and refreshes right away. The icon comes from the consumable table and the amount from the
 * account inventory.
 */
using UnityEngine;

namespace Rs2
{
	public class EventPaymentItem : MonoBehaviour
	{
	    #region Properties
		[System.Serializable]
		public struct GUIEventPaymentItem
		{
			public UISprite icon;
			public UILabel amount;
		}

		[SerializeField] private GUIEventPaymentItem guiLinker = new GUIEventPaymentItem();
	    #endregion
	    #region Private members
	    private DataCode.Value _itemCode;
	    #endregion

	    #region Public members
	    public void setItem(DataCode.Value itemcode)
	    {
	        _itemCode = itemcode;
	        updateContent();
	    }
	    #endregion
	    #region Private members
	    private void updateContent()
	    {
	        var consumableTable = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance;
	        var consumableItemInfo = consumableTable.getTemplate(_itemCode);
	        // For a code missing from the table, the icon and amount keep whatever they showed
	        // before.
	        if (consumableItemInfo == null)
	        {
	            return;
	        }

	        guiLinker.icon.spriteName = consumableItemInfo.entry.icon_name;
	        guiLinker.icon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(consumableItemInfo.atlasName);
	        // The count is read once per setItem call, so later inventory changes appear only
	        // after setItem is called again.
	        var numItem = Singleton<Account>.instance.inventory.getItemAmount(_itemCode);
	        guiLinker.amount.text = numItem.ToString();
	    }
	    #endregion
	}
}
