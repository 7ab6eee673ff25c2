/*
 * Fills a shared tooltip panel (info) for equipment and costume items, and handles the tooltip's
 * equip, close and enhance steps. displayCostumeItem sets which tooltip sections are visible, then
 * calls showCostumeInfo for name, job and option text and showStatusInfoCostume for wearability.
 * updateCostumeInfo first puts the costume on the avatar when its group matches the worn one, then
 * redraws through displayCostumeItem. The methods share the fields _tooltipSource,
 * _targetEquipSlot and _avatarBase: the source decides removal, enhance and close behaviour, and
 * the slot decides whether weapon respawn steps run.
 */
using UnityEngine;


namespace Rs2
{
	public partial class ItemTooltip : MonoBehaviour
	{
		/// <summary>
		/// For another player's item (myInfo false) it shows the item as equipable and unlocked
		/// with a plain level, then returns before any stat comparison.
		/// </summary>
		void showStatusofItem (AvatarBase avatarBase, EquipmentItem item, bool myInfo)
		{
			string plus = string.Empty;
			Color textColor = Colors.normalColor;

			info.equipType.text = string.Empty;
			info.showLockBtn(myInfo);

			if( myInfo == false )
			{
				info.setItemEquipState(ItemState.Equipable);
				info.setItemLockState(0);
				info.attributeValue.text = _attributeValue;
				info.needLevel.text = "Lv" + item.level;
				return;
			}

			if( item.canEquip(avatarBase) )
			{
				if( item.CheckLevel(avatarBase.currentLevel) )
				{
					info.setItemEquipState(ItemState.Equipable);
				}
				else
				{
					info.setItemEquipState(ItemState.LowLevel);
				}

				// The sign of the difference picks the marker; for example 1200 gives " [sup](▲
				// 1,200)[/sup]" in itemUpper colour in an English culture, -350 gives "▼ 350" in
				// itemLower, and 0 leaves plus empty so only the base value shows.
				int def = avatarBase.compareEquipped( item, _targetEquipSlot );
				if( def > 0 )
				{
					plus = string.Format(" [sup](▲ {0:N0})[/sup]", def);
					textColor = Colors.itemUpper;
				}
				else if( def < 0 )
				{
					plus = string.Format(" [sup](▼ {0:N0})[/sup]", Mathf.Abs(def));
					textColor = Colors.itemLower;
				}
			}
			else if( avatarBase != null )
			{
				// Reached only when the item cannot be equipped, so the not-wearable text replaces
				// the empty equipType.
				info.setItemEquipState(ItemState.Unequipable);
				info.equipType.text = Colors.makeColorNGUIText(L10n.getText("txt_ui_not_wear"), Colors.itemValid);
			}

			info.setItemLockState(item.lockState);
			info.attributeValue.text = _attributeValue + Colors.makeColorNGUIText(plus, textColor);

			if( avatarBase != null )
			{
				// The level is tinted itemValid when the avatar is below the item's required level
				// and normal otherwise.
				info.needLevel.text = Colors.makeColorNGUIText("Lv" + item.level, item.CheckLevel(avatarBase.currentLevel) ? Colors.normalColor : Colors.itemValid);
			}
			else
			{
				info.needLevel.text = "Lv" + item.level;
			}
		}

		/// <summary>
		/// Draws the prefix row at index: a filled slot shows the prefix built at level 0 with its
		/// name, icon, grade and a minus attach sprite, while an empty slot clears the row and
		/// shows a guide text that depends on ownership.
		/// </summary>
		void updatePrefixUiForEquipItem(int index, GuiItemPrefix guiLinker, ItemPrefixSlot itemPrefixSlot, bool myInfo)
		{
			// check item prefix slot
			if (itemPrefixSlot.isPrefixSlotIsFilled(index) == true)
			{
				// already attach item prefix
				PrefixData itemPrefixData = new PrefixData(itemPrefixSlot.prefix[index].asDataCode, 0, itemPrefixSlot.prefix[index].blessedType);
				guiLinker.name.text = itemPrefixData.getNameWithLevel();
				guiLinker.icon.enabled = true;
				guiLinker.icon.atlas = ContentHelper.Item.getAtlas(itemPrefixData.prefixCode);
				guiLinker.icon.spriteName = ContentHelper.Item.getIconName(itemPrefixData.prefixCode);
				guiLinker.grade.transform.localScale = Vector.one3;
				guiLinker.grade.spriteName = ContentHelper.Item.getGradeSpriteName(itemPrefixData.prefixCode);
				guiLinker.guide.gameObject.SetActive(false);
				guiLinker.attachSprite.spriteName = "B_Minus";

				// blessed scroll case
				if (itemPrefixData.blessedType != 0)
				{
					// Blessed prefixes use the blessed description and a scroll-specific icon
					// tint; plain ones hide the blessed icon.
					guiLinker.option.text = itemPrefixData.getBlessedBuffDesc(itemPrefixData.prefixCode);
					guiLinker.blessedIcon.gameObject.SetActive(true);
					guiLinker.blessedIcon.color = PrefixCode.getBlessedScrollColor(itemPrefixData.prefixCode);
				}
				else
				{
					guiLinker.option.text = itemPrefixData.getBuffdesc(itemPrefixData.prefixCode);
					guiLinker.blessedIcon.gameObject.SetActive(false);
				}
			}else{
				// not attach yet
				guiLinker.guide.gameObject.SetActive(true);
				// clear prefix info
				guiLinker.clearPrefixInfo();

				if (myInfo == true)
				{
					guiLinker.guide.text = L10n.getText("txt_ui_prefix_attach_guide");
				}else{
					// if not my item
					guiLinker.guide.text = L10n.getText("txt_ui_prefix_blank");
				}
			}

			if (null != guiLinker.attachButton)
			{
				// The attach button is shown only for the player's own item.
				guiLinker.attachButton.gameObject.SetActive(myInfo);
			}
		}

		void sendEquipMessage() 
		{
			// Only main and sub weapon slots trigger the respawn chat message.
			if (EquipSlot.Value.MainWeapon == _targetEquipSlot || EquipSlot.Value.SubWeapon == _targetEquipSlot) 
			{
				MonoSingleton<ChatManager>.instance.sendRespwanMessage();
			}
		}

		void equipSquarePlayerModel() 
		{
			// Without a square scene manager there is no local player to respawn, so it returns.
			if (MonoSingleton<SquareManager>.hasInstance() == false) return;

			if (EquipSlot.Value.MainWeapon == _targetEquipSlot || EquipSlot.Value.SubWeapon == _targetEquipSlot) 
			{
				MonoSingleton<SquareManager>.instance.respawnLocalPlayer(true);
			}
		}

		void displayCostumeItem(CostumeItem costume, AvatarBase avatarBase)
		{
			// Costumes always use the normal layout, with the myth option panel hidden.
			normalItemTooltip.SetActive(true);
			smallItemTooltip.SetActive(false);
			mythOption.SetActive(false);

			info.toggleDescButton.SetActive(true);
			info.toggleOn = false;
			info.toggleMessage();

			showCostumeInfo(costume);
			showStatusInfoCostume(avatarBase, costume);

			info.battlePower.text = string.Empty;

			updatePrefixUI(costume.prefixSlot, true);

			GuiItemPrefix p1 = info.getPrefixFirst();
			// Both prefix rows are visible only once the costume is upgraded.
			p1.root.SetActive(costume.isUpgraded);
			GuiItemPrefix p2 = info.getPrefixSecond();
			p2.root.SetActive(costume.isUpgraded);

			info.sellDisassmbelButton.SetActive(false);
			info.sellButton.SetActive(false);
			info.disassembleButton.SetActive(false);

			// The worn-costume label appears only when the tooltip was opened from the costume
			// slot.
			info.equippedItemLabel.gameObject.SetActive(_tooltipSource == TooltipSource.CostumeSlot);
			info.equippedItemLabel.text = L10n.getText("txt_msg_worn_costume");

			info.toggleRingButton.SetActive(false);
			info.unitforumButton.SetActive(false);
			info.equipButton.SetActive(false);
			// Enhance is offered only for basic costumes; sell, disassemble and equip are always
			// hidden here.
			info.enhanceButton.SetActive(costume.isBasic);
			info.enhanceButtonLabel.text = L10n.getText("txt_ui_enhance");

			info.ConsumableUseButton.SetActive(false);
			info.itemLevelUp.SetActive(false);
		}

		void showCostumeInfo(CostumeItem costume)
		{
			info.setItemInfo(costume);
			// The display name is first prefix, then second prefix, then the costume's own name.
			info.name.text = ContentHelper.Item.getFirstPrefix(costume.prefixSlot) + ContentHelper.Item.getSecondPrefix(costume.prefixSlot) + costume.getName();
			// For costumes the level field holds the job name instead of a level.
			info.needLevel.text = JobType.getCostumeByJobName(costume.costumeTemplate.jobType);

			displayOptionInfoCostume(costume);
			displayItemDescription(costume.itemCode);
		}

		void displayOptionInfoCostume(CostumeItem costume)
		{
			// curOption advances only for valid buffs, so invalid entries leave no gaps; buffs
			// [valid, invalid, valid] fill option[0] and option[1]. Rows past curOption are not
			// cleared here.
			int curOption = 0;
			int buffCount;

			buffCount = costume.costumeTemplate.optionBuffs.Count;

			for (int i = 0; i < buffCount; ++i)
			{
				DataCode.Value buff = costume.costumeTemplate.optionBuffs[i].buffCode;

				if (DataCode.isValid(buff) == true)
				{
					//Sets the description text of the buff
					info.option[curOption].text =
						L10n.parseDescText(buff, 0, Colors.normalColor);
					++curOption;
				}
			}
		}

		void showStatusInfoCostume(AvatarBase avatarBase, CostumeItem costume)
		{
			// Costumes never show the lock button and always get lock state 0.
			info.showLockBtn(false);

			if (costume.canWear(avatarBase)) {
				info.setItemEquipState(ItemState.Equipable);
				info.equipType.text = string.Empty;
			}
			else 
			{
				info.setItemEquipState(ItemState.Unequipable);
				info.equipType.text = Colors.makeColorNGUIText(L10n.getText("txt_ui_not_wear"), Colors.itemValid);
			}

			info.setItemLockState(0);
		}

		public void updateCostumeInfo(CostumeItem costume)
		{
			int beforeCostumeGroup = CostumeCode.getCostumeGroupCode(costume.costumeTemplate.costumeCode);

			// The avatar is updated only when the costume is in the group the avatar currently
			// wears; otherwise only the display is refreshed.
			if (beforeCostumeGroup == _avatarBase.currentCostumeGroup)
			{
				// Battle power is stored before wearing and recomputing stats, so a before value
				// is kept for comparison.
				_beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatarBase);

				_avatarBase.wearCostume(costume.costumeTemplate.costumeCode);

				_avatarBase.updateStats(_baseCharacter, true, false);
				int currentBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatarBase);

				// Battle power change is announced only after the representative supporter check
				// finishes, through its callback.
				Singleton<Account>.instance.checkUpdateRepresentativeSupporter(_avatarBase, () => {
					MonoSingleton<ContentManager>.instance.changedBattlePower(Singleton<Account>.instance.activeAvatar);
				});
			}

			displayCostumeItem(costume, _avatarBase);
		}

		void removeItem(ulong itemId)
		{
			// Inventory and character slot sources defer removal to the callback, item box and
			// clear result sources remove from the account inventory directly, and any other
			// source removes nothing.
			switch(_tooltipSource)
			{
				case TooltipSource.Inventory:
				case TooltipSource.CharacterSlot:
					if (actionRemoveItem != null)
						actionRemoveItem(itemId);
					break;
				case TooltipSource.ItemBox:
				case TooltipSource.ClearResult:
					Singleton<Account>.instance.inventory.removeItem(itemId);
					break;
			}
		}

		void closeTooltip(string msg = null)
		{
			// The tooltip hides first; linked menus, popups and callbacks are then notified in
			// this order.
			gameObject.SetActive(false);

			stopOptionCoroutine();

			if (_clearResultMenu != null)
			{
				_clearResultMenu.hideRewardItemWhenCloseTooltip();
			}

			if (_itemBoxGotcha != null) {
				_itemBoxGotcha.gevClose();
			}

			if (disableObjectWhenTooltipClose) {
				disableObjectWhenTooltipClose.SetActive (false);
			}

			if(null != actionWhenTooltipClose){
				actionWhenTooltipClose();
			}

			if (null != updateItemIconNameWhenTooltipClose) {
				// Passes the current name text, which includes any prefixes set when the tooltip
				// was shown.
				updateItemIconNameWhenTooltipClose(info.name.text);
			}

			if (_prefixController) {
				_prefixController.gameObject.SetActive(false);
			}

			if (null != _mythUpgrade) {
				_mythUpgrade.popupClose();
				// Unsubscribing means a later close of this popup no longer calls back into
				// closeTooltip.
				_mythUpgrade.eventClose -= closeTooltip;
			}

			if (null != _mythOption) {
				_mythOption.popupClose();
				_mythOption.eventClose -= closeTooltip;
			}

			if (null != composeCloseTooltip ) {
				composeCloseTooltip();
			}

			// Items opened from an item box refresh the active avatar's battle power on close.
			if (TooltipSource.ItemBox == _tooltipSource) {
				MonoSingleton<ContentManager>.instance.changedBattlePower(Singleton<Account>.instance.activeAvatar);
			}
		}

		void openEnhanceMenu()
		{
			// Inventory tooltips open enhance through openItemEnhance; other sources activate an
			// ItemEnhance object under this tooltip's parent.
			if (_tooltipSource == TooltipSource.Inventory)
			{
				_itemEnhance = openItemEnhance();
			}
			else
			{
				_itemEnhance = GUIObject.activate<ItemEnhance>(ref _itemEnhanceObject, "ItemEnhance", transform.parent);
			}

			_itemEnhance.setAvatarBase(_avatarBase);
			// The enhance menu receives the avatar first, then the item and source, and finally
			// this tooltip.
			_itemEnhance.openEnhanceMenu(_displayItem as EquipmentItem, _tooltipSource);
			_itemEnhance.setItemTooltip(this);
		}
	}
}
