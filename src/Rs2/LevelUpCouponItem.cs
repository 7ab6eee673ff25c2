/*
 * A single selectable coupon entry. setItem stores a consumable item code and fills in the icon,
 * the localized name and description, and the amount owned from the account inventory. Selecting
 * the entry turns on its highlight and passes the code to selectCoupon, if one is set.
 */
using UnityEngine;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
	public class LevelUpCouponItem : MonoBehaviour {
		
		[System.Serializable]
		public struct GUILevelUpCouponItem{
			public UISprite icon;
			public UILabel amount;
			public UILabel name;
			public UILabel desc;
			public GameObject selectEffect;
		}
		
		[SerializeField]
		GUILevelUpCouponItem guiLinker;
		
		
		
		Value _itemCode;
		
		public System.Action<Value> selectCoupon;	// param -> coupon


		public void setItem(Value itemcode)
		{
			_itemCode = itemcode;
			
			updateContent();
		}
		
		public void enableEffect(bool enable)
		{
			guiLinker.selectEffect.SetActive(enable);
		}
		
		
		void updateContent (){
			ConsumableItemTemplate itemTemplate =  BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(_itemCode);
			
			// An unknown code returns early and leaves the widgets showing whatever they held
			// before.
			if(itemTemplate == null){
				return;
			}
			
			guiLinker.icon.atlas = MonoSingleton<ResourceManager>.instance. loadAtlas ( itemTemplate.atlasName );
			guiLinker.icon.spriteName = itemTemplate.entry.icon_name;
			
			guiLinker.name.text = L10n.getDataCodeName (_itemCode);
			guiLinker.desc.text = L10n.getDataCodeDesc(_itemCode);
			
			// The amount is read only when content updates, so it reflects the inventory at the
			// time of setItem.
			int itemCount = Singleton<Account>.instance.inventory.getItemAmount( _itemCode);
			guiLinker.amount.text = itemCount.ToString();
		}
	
		
		// ========================================gui event==============================
		
		public void gevSelect()
		{
			// Nothing here turns the effect off again; that takes a separate enableEffect(false)
			// call.
			enableEffect(true);
			
			
			if(this.selectCoupon!=null)
				this.selectCoupon(this._itemCode);
		}
		
		
	}
}
