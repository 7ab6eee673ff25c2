/*
 * Renders one equipment shop entry and reports clicks on it. updateShopItem looks up the shop
 * template for the server item's code and sets the icon, description and package-detail button. It
 * then hands off to setItemInfoByLevel, which can be called again later to refresh the name and
 * price for another level. The price comes from a per-level price table, with the column picked by
 * payment method and equipment category, and the cost label is positioned by payment method.
 * Clicking raises eventPurchasePopup with the stored item code.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class EquipShopItemIcon : MonoBehaviour
	{
		[SerializeField]
		private GUIShopItemIcon guiLinker;

		public event Action<DataCode.Value> eventPurchasePopup;

		public DataCode.Value thisItemCode { get; private set; }

		public void updateShopItem(global::Rs2.Protocol.ShopItemInfo shopItemInfo, int level, EquipShopCategory type)
		{
			// The code is stored before the lookup, so thisItemCode and the purchase event keep
			// the new code even when no template exists; in that case the rest of the display is
			// left as it was.
			thisItemCode = shopItemInfo.shopItemDataCode;
			ShopItemTemplate shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(thisItemCode);
			_thisItemTemplate = shopItemTemplate;
			if (_thisItemTemplate == null)
			{
				return;
			}
			// The detail button shows only when the shop item targets a package group code.
			guiLinker.packageDetailInfoButton.SetActive(DataCode.getCodeType(shopItemTemplate.targetItemCode) == CodeType.Value.PackageGroup);
			guiLinker.newIcon.SetActive(false);
			guiLinker.hotProduct.SetActive(false);
			setItemSprite(shopItemTemplate);
			guiLinker.itemDesc.text = L10n.getDataCodeDesc(thisItemCode);
			setItemInfoByLevel(level, type);
		}

		/// <summary>
		/// Set only by updateShopItem; until it holds a template, setItemInfoByLevel does nothing
		/// and the price methods return 0.
		/// </summary>
		private ShopItemTemplate _thisItemTemplate { get; set; }

		public void setItemInfoByLevel(int level, EquipShopCategory type)
		{
			if (_thisItemTemplate == null)
			{
				return;
			}
			setItemPaymentInfo(_thisItemTemplate, level, type);
			// The localized name is used as a format string with level as argument {0}, so for
			// level 5 a name holding {0} shows 5 in that spot.
			guiLinker.itemName.text = string.Format(L10n.getDataCodeName(_thisItemTemplate.shopItemCode), level);
		}

		private void setItemSprite(ShopItemTemplate shopItemTemplate)
		{
			guiLinker.itemIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(shopItemTemplate.atlasName);
			guiLinker.itemIcon.spriteName = shopItemTemplate.iconName;
		}

		private void setItemPaymentInfo(ShopItemTemplate shopItemTemplate, int level, EquipShopCategory type)
		{
			guiLinker.singlePaymentObject.SetActive(true);
			guiLinker.multiPaymentObject.SetActive(false);
			guiLinker.singlePaymentInfo.itemCost.text = L10n.toIntString(getPrice(level, type));
			guiLinker.singlePaymentInfo.paymentIcon.enabled = true;
			guiLinker.singlePaymentInfo.paymentIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcItem");
			guiLinker.singlePaymentInfo.paymentIcon.spriteName = IconPayment.getPaymentIcon(shopItemTemplate.paymentMethod);
			// By default the cost group is shifted right by half the icon width, e.g. 20 for a
			// 40-wide icon; the first offset entry whose payment method matches overrides this and
			// the loop stops.
			guiLinker.singlePaymentObject.transform.localPosition = new Vector3(guiLinker.singlePaymentInfo.paymentIcon.width * 0.5f, 0f, 0f);
			if (guiLinker.singlePaymentOffset.Length <= 0)
			{
				return;
			}
			int count = guiLinker.singlePaymentOffset.Length;
			for (int index = 0; index < count; index++)
			{
				if (shopItemTemplate.paymentMethod != guiLinker.singlePaymentOffset[index].paymentMethod)
				{
					continue;
				}
				guiLinker.singlePaymentObject.transform.localPosition = new Vector3(guiLinker.singlePaymentOffset[index].offset.x, guiLinker.singlePaymentOffset[index].offset.y, 0f);
				break;
			}
		}

		/// <summary>
		/// Gold and RaidCoin pick their own columns; every other payment method reads the shard
		/// columns through getLegendPrice.
		/// </summary>
		private uint getPrice(int level, EquipShopCategory type)
		{
			if (_thisItemTemplate == null)
			{
				return 0u;
			}
			if (_thisItemTemplate.paymentMethod == PaymentMethod.Gold)
			{
				return getNormalPrice(level, type);
			}
			if (_thisItemTemplate.paymentMethod == PaymentMethod.RaidCoin)
			{
				return getRaidPrice(level, type);
			}
			return getLegendPrice(level, type);
		}

		private uint getNormalPrice(int level, EquipShopCategory type)
		{
			// A level with no price row, or a category not listed in the switch, is priced at 0.
			EquipShopPriceTemplate templateByLevel = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(level);
			if (templateByLevel == null)
			{
				return 0u;
			}
			switch (type)
			{
			default:
				return 0u;
			case EquipShopCategory.Weapon:
				return templateByLevel.goldWeapon;
			case EquipShopCategory.SubWeapon:
				return templateByLevel.goldSubweapon;
			case EquipShopCategory.Defence:
				return templateByLevel.goldGear;
			case EquipShopCategory.Accessory:
				return templateByLevel.goldAccessary;
			}
		}

		private uint getLegendPrice(int level, EquipShopCategory type)
		{
			EquipShopPriceTemplate templateByLevel = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(level);
			if (templateByLevel == null)
			{
				return 0u;
			}
			switch (type)
			{
			default:
				return 0u;
			case EquipShopCategory.Weapon:
				return templateByLevel.shardWeapon;
			case EquipShopCategory.SubWeapon:
				return templateByLevel.shardSubweapon;
			case EquipShopCategory.Defence:
				return templateByLevel.shardGear;
			case EquipShopCategory.Accessory:
				return templateByLevel.shardAccessary;
			}
		}

		private uint getRaidPrice(int level, EquipShopCategory type)
		{
			EquipShopPriceTemplate templateByLevel = BaseDataTable<EquipShopPriceTable, EquipShopPriceTemplate, DataCode.Value>.instance.getTemplateByLevel(level);
			if (templateByLevel == null)
			{
				return 0u;
			}
			switch (type)
			{
			default:
				return 0u;
			case EquipShopCategory.Weapon:
				return templateByLevel.raidWeapon;
			case EquipShopCategory.SubWeapon:
				return templateByLevel.raidSubweapon;
			case EquipShopCategory.Defence:
				return templateByLevel.raidGear;
			case EquipShopCategory.Accessory:
				return templateByLevel.raidAccessary;
			}
		}

		public void gevClicked()
		{
			this.eventPurchasePopup.Invoke(thisItemCode);
		}

		public void gevShowDetailInfo()
		{
		}
	}
}
