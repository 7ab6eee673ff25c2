/*
 * Shows one entry in the totalwar shop list. setItem fills the linked widgets from a shop template
 * and the count already sold, and uses the remaining stock to choose between the sold-out look and
 * an active buy button. gevClicked then hands the stored template and that sold count to whoever
 * subscribed to eventpurchaseItem.
 */
using System;
using UnityEngine;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
	public class TotalwarShopItem : MonoBehaviour
	{
		[Serializable]
		public struct GUITotalwarShopItem
		{
			public UISprite		 itemIcon;
			public UILabel		 itemAmount;
			public UISprite		 itemGrade;
			public UILabel		 prefixType;
			public UILabel		 itemSellCount;
			
			public GameObject	 itemSoldOut;
			public UILabel		 priceLabel;
			public UIButton		 buyButton;
			public UISprite		 buySprite;

		}

		/// <summary>
		/// Starts with a no-op handler, so raising the event in gevClicked never hits a null
		/// delegate when nobody has subscribed.
		/// </summary>
		public event Action< TotalwarShopTemplate, int > eventpurchaseItem = ignorePurchaseItem;
		[SerializeField] GUITotalwarShopItem guiLinker;

		TotalwarShopTemplate	 _shopItemTemp;
		public int				 _sellCount			= 0;

		public DataCode.Value	shopCode
		{
			get { return _shopItemTemp.totalwarShopCode; }
		}
		public DataCode.Value	targetCode
		{
			get { return _shopItemTemp.targetItemCode; }
		}

		public void setItem( TotalwarShopTemplate shopItemTemp, int sellCount )
		{
			// A null template leaves every widget and the stored template as they were.
			if( null == shopItemTemp )
				return;

			_shopItemTemp						= shopItemTemp;
			_sellCount							= sellCount;

			DataCode.Value targetDataCode	= _shopItemTemp.targetItemCode;
			guiLinker.itemIcon.atlas		= ContentHelper.Item.getAtlas( targetDataCode );
			guiLinker.itemIcon.spriteName	= ContentHelper.Item.getIconName( targetDataCode );
			guiLinker.itemGrade.spriteName	= ContentHelper.Item.getGradeSpriteName( targetDataCode );

			guiLinker.itemAmount.text		= String.Format( "x{0}", L10n.toIntString( _shopItemTemp.shopItemAmount ) );
			if( _shopItemTemp.shopItemAmount <= 1 )
			{
				guiLinker.itemAmount.enabled = false;
			}

			guiLinker.priceLabel.text		= L10n.toIntString( _shopItemTemp.shopItemPrice );

			// Remaining stock is the template's total sell count minus the sold count, e.g. 5 - 5
			// = 0, which counts as sold out.
			int							remianCount	= (int)shopItemTemp.shopItemSellCount - _sellCount;
			if( 0 >= remianCount )
			{
				guiLinker.itemSoldOut.SetActive( true );
				guiLinker.itemSellCount.gameObject.SetActive( false );

				((UIButtonColor)guiLinker.buyButton).enabled = false;

				guiLinker.buySprite.spriteName	= "F_BTN04";
			}
			else
			{
				guiLinker.itemSoldOut.SetActive( false );
				((UIButtonColor)guiLinker.buyButton).enabled = true;

				guiLinker.buySprite.spriteName	= "REN_Sub_BTN1";

				guiLinker.itemSellCount.gameObject.SetActive( true );
				guiLinker.itemSellCount.text = string.Format( L10n.getText("txt_ui_totalwar_shop_remaincount"), remianCount.ToString() );
			}

			ConsumableItemTemplate		itemTemp	= BaseDataTable< ConsumableItemTable, ConsumableItemTemplate, DataCode.Value >.instance.getTemplate( shopItemTemp.targetItemCode );
			// If the target has no consumable template, the method stops here and the prefix label
			// keeps its previous state.
			if( null == itemTemp )
				return;

			// The prefix label is shown only when this effect code matches, with the consumable's
			// sub-description as its text.
			if( itemTemp.entry.effect_code_2 == "totalwar_shop_label_text" )
			{
				string prefixText = L10n.getDataCodeSubDesc( itemTemp.consumableItemCode );
				guiLinker.prefixType.gameObject.SetActive( true );
				guiLinker.prefixType.text = prefixText;
			}
			else
			{
				guiLinker.prefixType.gameObject.SetActive( false );
			}
		}

		public void gevClicked( )
		{
			if( null == _shopItemTemp )
				return;
			// The sold count passed on is the one stored by the last setItem call.
			eventpurchaseItem( _shopItemTemp , _sellCount );
		}
		static void ignorePurchaseItem( object shopItemTemp, int count )
		{
			// nothing
		}
	}
}
