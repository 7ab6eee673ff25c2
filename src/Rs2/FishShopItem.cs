/*
 * Shows one shop entry that is paid for in fish. It shows the target item's icon and name, then
 * the payment fish's small icon and "name x cost" in the fish's grade colour. setItem stores the
 * template, and gevClicked hands it to eventSelectFishShopItem. That event starts with an empty
 * handler, so raising it needs no null check.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class FishShopItem : MonoBehaviour
	{
		[Serializable]
		public struct GUIFishShopItem
		{
			public ItemIconManager itemIcon;

			public UILabel	itemNameAndAmount;

			public UISprite	fishIcon;
			public UILabel	fishNameAndCost;
		}

		/// <summary>
		/// Inclusive range of payment method values that count as fish payments.
		/// </summary>
		private const int FishPaymentMin = 101;
		private const int FishPaymentMax = 499;

		[SerializeField]
		private GUIFishShopItem guiLinker;

		private ShopItemTemplate _shopItemTemp;

		public event Action<ShopItemTemplate> eventSelectFishShopItem = delegate { };

		public void setItem(ShopItemTemplate shopItemTemp)
		{
			if (shopItemTemp == null) return;

			_shopItemTemp	= shopItemTemp;

			guiLinker.itemIcon.setItemInfo(_shopItemTemp.targetItemCode);

			guiLinker.itemNameAndAmount.text	= L10n.getDataCodeName(_shopItemTemp.shopItemCode);

			var paymentMethod = _shopItemTemp.paymentMethod;
			// Any other payment method stops here, and the fish icon and cost label keep their
			// previous content.
			if ((int)paymentMethod < FishPaymentMin || (int)paymentMethod > FishPaymentMax) return;

			DataCode.Value fishCode = ContentHelper.Fish.getFishCode(_shopItemTemp.paymentMethod);

			var fishtemp = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(fishCode);
			if (fishtemp == null) return;

			// A new atlas is loaded only when its name differs from the sprite's current atlas.
			if (fishtemp.atlasNameSmall.CompareTo(guiLinker.fishIcon.atlas.name) != 0)
			{
				guiLinker.fishIcon.atlas	= MonoSingleton<ResourceManager>.instance.loadAtlas(fishtemp.atlasNameSmall);
			}

			guiLinker.fishIcon.spriteName	= fishtemp.iconNameSmall;

			// The fish grade is cast through int onto ItemGrade so the shared grade colours apply.
			ItemGrade.Value grade = (ItemGrade.Value)(int)fishtemp.grade;

			// For example, a cost of 30 gives "<fish name> x 30".
			string nameAndCost	= string.Format("{0} x {1}",
			                                    L10n.getDataCodeName(fishCode), _shopItemTemp.itemCost);
			
			guiLinker.fishNameAndCost.text	= Colors.makeColorNGUIText(nameAndCost, Colors.getGradeColor(grade));
		}

		public void gevClicked()
		{
			// Clicks that come before a template has been set do nothing.
			if (this._shopItemTemp == null) return;

			this.eventSelectFishShopItem(this._shopItemTemp);
		}
	}
}
