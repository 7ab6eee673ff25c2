/*
 * Displays one guild shop entry and raises a purchase request. setItem must run first: it stores
 * the template and the sold count, then fills the icon, grade, amount, price and remaining-count
 * widgets. It also locks the slot when the guild's shop level is below the item's required level,
 * and shows a prefix label for consumables flagged in their data. gevClicked reuses the stored
 * template. When the level is still too low it shows a lock message; otherwise it fires
 * eventpurchaseItem with the template and sold count for a listener to handle.
 */
using UnityEngine;
using Rs2;
using Rs2.Protocol;
using System;

namespace Rs2
{
    public class GuildShopItem : MonoBehaviour
    {
        [System.Serializable]
        public struct GUIGuildShopItem
        {
            public UISprite itemIcon;
            public UILabel itemAmount;
            public UISprite itemGrade;
            public UILabel prefixType;
            public GameObject guildLevelLock;
            public UILabel lockLabel;
			public UILabel itemSellCount;
			public GameObject itemSoldOut;
			public UILabel priceLabel;
			public UIButton buyButton;
			public UISprite buySprite;
		}

        [SerializeField] GUIGuildShopItem guiLinker;

        GuildShopTemplate _shopItemTemp;

        /// <summary>
        /// Number already sold, as passed to setItem; remaining stock is the template's sell count
        /// minus this.
        /// </summary>
        public int _sellCount = 0;

		/// <summary>
		/// Starts with an empty delegate, so raising the event works even with no subscribers.
		/// </summary>
		public event Action<GuildShopTemplate, int> eventpurchaseItem = delegate(GuildShopTemplate shopItemTemp, int count) { };

		public DataCode.Value shopCode
		{
			get { return _shopItemTemp.guildShopCode; }
		}

		public DataCode.Value targetCode
		{
			get { return _shopItemTemp.targetItemCode; }
		}

		public void setItem(GuildShopTemplate shopItemTemp, int sellCount)
        {
			DataCode.Value itemCode;
			int remainSellCount;

			// A null template returns at once, keeping the previously stored template and display.
			if (shopItemTemp == null)
				return;

			// The guild's shop building level gates the item; for shopItemGuildLevel 3 the lock
			// text is formatted with "Lv3".
			if (Singleton<Account>.instance.guild.guildInfo.getGuildObjectLevel(GuildHallItemType.GuildShop) < shopItemTemp.shopItemGuildLevel)
			{
				guiLinker.guildLevelLock.SetActive(true);	
				guiLinker.lockLabel.text = string.Format(L10n.getText("txt_ui_guild_shop") + "\n" + Colors.guildShopLock, "Lv" + shopItemTemp.shopItemGuildLevel);
			}

			_shopItemTemp = shopItemTemp;
			_sellCount = sellCount;
			itemCode = shopItemTemp.targetItemCode;

			guiLinker.itemIcon.atlas = ContentHelper.Item.getAtlas(itemCode);
			guiLinker.itemIcon.spriteName = ContentHelper.Item.getIconName(itemCode);

			guiLinker.itemGrade.spriteName = ContentHelper.Item.getGradeSpriteName(itemCode);

			guiLinker.itemAmount.text = string.Format("x{0}", L10n.toIntString(_shopItemTemp.shopItemAmount));
			// Amounts of one or less hide the count label; an amount of 5 shows x5.
			if (_shopItemTemp.shopItemAmount <= 1)
				guiLinker.itemAmount.enabled = false;

			guiLinker.priceLabel.text = L10n.toIntString(_shopItemTemp.shopItemPrice);

			// Example: a sell limit of 5 with 2 sold leaves 3; a sold count at or above the limit
			// gives zero or less and takes the sold-out branch.
			remainSellCount = (int)shopItemTemp.shopItemSellCount - _sellCount;

			// Resets to the purchasable state before the branch, so a reused item that was sold
			// out is restored when stock remains.
			guiLinker.itemSoldOut.SetActive(false);
			guiLinker.buyButton.enabled = true;
			guiLinker.buySprite.spriteName = "REN_Sub_BTN1";

			if (remainSellCount > 0)
			{
				guiLinker.itemSellCount.text = string.Format(L10n.getText("txt_ui_totalwar_shop_remaincount"), remainSellCount.ToString());
                guiLinker.itemSellCount.gameObject.SetActive(true);
			}
			else
			{				
				guiLinker.itemSoldOut.SetActive(true);
				guiLinker.itemSellCount.gameObject.SetActive(false);
				guiLinker.buyButton.enabled = false;
				guiLinker.buySprite.spriteName = "REN_Sub_BTN3";
			}

			// Only consumable items can carry a prefix; a target missing from the consumable table
			// returns here and leaves prefixType as it was.
			ConsumableItemTemplate item = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(shopItemTemp.targetItemCode);
			if (item == null)
				return;

			if (item.entry.effect_code_2 == "totalwar_shop_label_text")
			{
				guiLinker.prefixType.gameObject.SetActive(true);
				string prefix = L10n.getDataCodeSubDesc(item.consumableItemCode);
				guiLinker.prefixType.text = prefix;
			}
			else
			{
				guiLinker.prefixType.gameObject.SetActive(false);
			}
        }

		public void gevClicked()
		{
			if(_shopItemTemp == null)
				return;

			// The level is checked again at click time, and the purchase event is not raised while
			// the slot is locked.
			if(Singleton<Account>.instance.guild.guildInfo.getGuildObjectLevel(GuildHallItemType.GuildShop) < _shopItemTemp.shopItemGuildLevel)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_guild_shop_slot_lock"), _shopItemTemp.shopItemGuildLevel), null);
				return;
			}

			eventpurchaseItem(_shopItemTemp, _sellCount);
		}
    }
}
