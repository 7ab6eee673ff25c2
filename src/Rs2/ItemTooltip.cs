/*
 * Fills a tooltip's UI for equipment, costume, consumable and catalog items, and for empty slots,
 * writing into the `info` and `infoSmall` panels. Battle-power comparison asks `GameManager` for a
 * signed difference and turns it into a colored arrow string. The equip-result message and the
 * item-info refresh run only inside the callback passed to
 * `Account.checkUpdateRepresentativeSupporter`, so they follow that check. The methods share state
 * through `_displayItem`, `_avatarBase`, `_targetEquipSlot`, `_tooltipSource`,
 * `_beforeBattlePower` and the catalog level and enchant fields. Slot refresh calls an injected
 * callback first, then refreshes any `DialogEquipment` found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    public partial class ItemTooltip : MonoBehaviour
    {
        /// <summary>
        /// 전투력을 비교한다.
        /// </summary>
        public string compareBattlePower(AvatarBase avatarBase, EquipmentItem item)
        {
            int compare = 0;
            string equipStat = string.Empty;
            Color textColor = Colors.itemUpper;

            if (avatarBase == null)
                return string.Empty;

            if (item == null)
                return string.Empty;

            // Players and supporters use separate comparison methods. The `as` cast yields null
            // when the runtime type doesn't match, and that value is passed along unchanged.
            if(avatarBase.isPlayer)
                compare = GameManager.instance.comparePlayerEquipmentBattlePower(avatarBase as Avatar, item, _targetEquipSlot);
            else
                compare = GameManager.instance.compareNpcEquipmentBattlePower(avatarBase as Supporter, item, _targetEquipSlot);

            // A zero difference returns no text, so the tooltip shows no battle-power line for
            // equal items.
            if (compare == 0)
                return string.Empty;

            string up_down = compare > 0 ? "▲" : "▼";

            if (compare > 0)
            {
                textColor = Colors.itemUpper;
            }
            else
            {
                textColor = Colors.itemLower;
            }

            // Example: compare = 1234 gives the localized label followed by "▲1,234" in the
            // itemUpper color. compare = -50 gives "▼-50", because the N0 format keeps the sign.
            // Digit grouping follows the current culture.
            equipStat = string.Format("{0} {1}", L10n.getText("txt_ui_battlepower"), Colors.makeColorNGUIText(string.Format("{0}{1:N0}", up_down, compare), textColor));

            return equipStat;
        }

        /// <summary>
        /// 인벤토리 등에서 보여질 툴팁의 내용을 갱신한다.
        /// </summary>
        public void updateItemInfo(EquipmentItem item)
        {
            if (item == null)
                return;

			// Item info is set only in the callback, so it is applied after the representative
			// supporter check on `_avatarBase`.
			Singleton<Account>.instance.checkUpdateRepresentativeSupporter (_avatarBase, () => {
				info.setItemInfo (item);
			});
        }
		
        public void updatePrefixUI(ItemPrefixSlot itemPrefixSlot, bool myInfo)
        {
            // Index 0 and 1 select the first and second prefix widgets. Both are updated before
            // the info panel runs its own prefix refresh.
            updatePrefixUiForEquipItem(0, info.getPrefixFirst(),itemPrefixSlot, myInfo);
            updatePrefixUiForEquipItem(1, info.getPrefixSecond(), itemPrefixSlot, myInfo);
            info.updatePrefixUI(itemPrefixSlot);
        }

        /// <summary>
        /// 슬롯을 업데이트한다.
        /// </summary>
        public void inventorySlotUpdate(bool shouldUpdateAvatar)
        {
            DialogEquipment popup = null;

            // `actionSlotUpdate` takes priority. The character-slot callback runs only when
            // `actionSlotUpdate` is null and the tooltip came from a character slot.
            if (actionSlotUpdate != null)
                actionSlotUpdate(shouldUpdateAvatar);
            else if (_tooltipSource == TooltipSource.CharacterSlot && _characterSlotUpdate != null)
                _characterSlotUpdate();

            // `FindObjectOfType` searches the scene on every call. When no equipment dialog
            // exists, no status view is refreshed.
            popup = FindObjectOfType<DialogEquipment>();
            if (popup != null)
                popup.refreshStatusView();
        }

        // 놓을 경우 레벨업 되는 아이콘의 출력 여부를 결정한다.
        public void showEquipResult()
        {
            // 현재의 전투력
            int currentBattlePower = 0;

            // Only the listed sources read the avatar's current battle power. For any other source
            // it stays 0, so the reported change is the negative of `_beforeBattlePower`.
            switch (_tooltipSource)
            {
                case TooltipSource.Inventory:
                case TooltipSource.CharacterSlot:
                case TooltipSource.ItemBox:
                case TooltipSource.ClearResult:
                case TooltipSource.CostumeInventory:
                case TooltipSource.CostumeSlot:
                    currentBattlePower = GameManager.instance.getAvatarBaseBattlePower(_avatarBase);
                    break;
                default:
                    currentBattlePower = 0;
                    break;
            }

			// The change from the power stored before the equip is shown after the representative
			// supporter check.
			Singleton<Account>.instance.checkUpdateRepresentativeSupporter (_avatarBase, () => {
				// `currentBattlePower` is computed before the check and captured by the lambda.
				// Example: before 1000 and current 1100 shows +100.
				AlertMessage.showCombatPower(currentBattlePower - _beforeBattlePower);
			});
        }

        public void updatePrefixedName()
        {
            // Equipment names start with the enchant level and use the item-code name lookup.
            // Costume names skip the enchant level and use the costume's own `getName`.
            if (_displayItem is EquipmentItem)
            {
                EquipmentItem item = _displayItem as EquipmentItem;
                info.name.text = ContentHelper.Item.getEnchantLevel(item) +
                                    ContentHelper.Item.getFirstPrefix(item.prefixSlot) +
                                    ContentHelper.Item.getSecondPrefix(item.prefixSlot) +
                                    ContentHelper.Item.getItemName(item.itemCode);
            }
            else if (_displayItem is CostumeItem)
            {
                CostumeItem item = _displayItem as CostumeItem;
                info.name.text = ContentHelper.Item.getFirstPrefix(item.prefixSlot) +
                                    ContentHelper.Item.getSecondPrefix(item.prefixSlot) +
                                    item.getName();
            }
        }

        public void updateDisplayItemID(ulong uid)
        {
            // `_displayItem` must be non-null here; `displayEmptySlot` sets it to null.
            _displayItem.itemId = uid;
        }

        public void tooltipCenterPostion(bool updateTooltip)
        {
            // Only x is reset to 0 (z is also zeroed); y is kept, so the tooltip centers
            // horizontally at its current height.
            transform.localPosition = new Vector3(0f, transform.localPosition.y, 0f);

            // Non-equipment items become null through the cast, and `updateItemInfo` returns
            // without doing anything.
            if (updateTooltip)
                updateItemInfo(_displayItem as EquipmentItem);
        }

        public void itemUpgradeEffect()
        {

        }

        /// <summary>
        /// 길드 상점 등에서 표시되는 아이템에 대한 정보를 보여준다.
        /// </summary>
        void displayItemDescAndInfoForCatalog(DataCode.Value itemCode, bool owned)
        {
            // The description is split on '/'. The first segment is the message and the rest fill
            // the option labels in order. Example: "A/B/C" sets the message to A, option[0] to B
            // and option[1] to C.
            string[] context = L10n.getDataCodeDesc(itemCode).Split('/');

            for (int i = 0; i < context.Length; i++)
            {
                if (i == 0)
                {
                    // When the item is not owned, a not-owned message replaces the description
                    // text.
                    info.message.text = owned ? context[i] : L10n.getText("txt_msg_not_owned_equipment_in_catalog");
                }
                else
                {
                    // Segments beyond the number of option labels are ignored.
                    if (i - 1 >= info.option.Length)
                        break;

                    // Options of an unowned item show question marks instead of their text.
                    info.option[i - 1].text = owned ? context[i] : ContentHelper.Item.questionMarks();
                }
            }
        }

        void setCatalogItemLevel(EquipTemplate template, bool owned = true)
        {
            int level = 0;

            if (template == null)
                return;

			// Catalog level 0 maps to level 1; any other value is multiplied by 5. Example: 3
			// gives level 15.
			if (_catalogLevel == 0)
				level = 1;
			else
				level = _catalogLevel * 5;

            // Weapons whose main stat is attack show attack power. Every other equip type shows
            // defense, computed from the same enchant, level and grade.
            if (EquipSlot.isWeaponHasAttackPointAsMainStat(template.equipType))
            {
                info.attribute.text = L10n.getText("txt_state_attack");
                info.attributeValue.text = owned ? L10n.toIntString(template.getAttackPoint(_catalogEnchant, level, template.itemGrade)) : ContentHelper.Item.questionMarks();
            }
            else
            {
                info.attribute.text = L10n.getText("txt_state_defence");
                info.attributeValue.text = owned ? L10n.toIntString(template.getDefensePoint(_catalogEnchant, level, template.itemGrade)) : ContentHelper.Item.questionMarks();
            }
			
            // The required level is shown even for items that are not owned.
            info.needLevel.text = "Lv" + level;
        }

        /// <summary>
        /// 소비할 수 있는 아이템을 보여준다.
        /// </summary>
        void displayConsumableItem(ConsumableItem item)
        {
            // Consumables use only the small tooltip, and the normal tooltip is hidden.
            normalItemTooltip.SetActive(false);

            smallItemTooltip.SetActive(true);

            // The battle-power icons and the description toggle do not apply to consumables.
            avatarBattlePowerIconList.gameObject.SetActive(false);
            infoSmall.toggleDescButton.SetActive(false);

            infoSmall.toggleOn = true;
            infoSmall.toggleMessage();
            infoSmall.setItemInfo(item);

            infoSmall.name.color = Colors.normalColor;
            infoSmall.name.text = L10n.getDataCodeName(item.itemCode);

            infoSmall.setItemEquipState(ItemState.Equipable);
            
            infoSmall.message.text = L10n.getDataCodeDesc(item.itemCode);
            
            infoSmall.consumableUseLabel.text = L10n.getText("txt_ui_use");
            
            infoSmall.closeButton.SetActive(true);
            
            // The use button appears only when `isUseItem` accepts the item.
            infoSmall.ConsumableUseButton.SetActive(isUseItem(item));
        }

        /// <summary>
        /// 비어있는 슬롯의 정보를 표시한다.
        /// </summary>
        void displayEmptySlot(EquipSlot.Value equipSlot)
        {
            GuiItemPrefix prefix;

            normalItemTooltip.SetActive(true);
            smallItemTooltip.SetActive(false);
            mythOptionButton.SetActive(false);
            mythOption.SetActive(false);
            // Existing info is cleared before the empty-slot state is filled in.
            clearInfo();

            info.setEmptyIconInfo();
            info.showLockBtn(false);

            info.name.text = L10n.getText("txt_ui_equip_emptyslot");

            info.toggleDescButton.SetActive(false);

            info.toggleOn = false;
            info.toggleMessage();

            // Both prefix rows are hidden because an empty slot has no prefixes.
            prefix = info.getPrefixFirst();
            prefix.root.SetActive(false); 
            prefix = info.getPrefixSecond();
            prefix.root.SetActive(false);

            info.sellDisassmbelButton.SetActive(false);
            info.sellButton.SetActive(false);
            info.equipButton.SetActive(false);
            info.disassembleButton.SetActive(false);
            info.equippedItemLabel.gameObject.SetActive(true);
            info.equippedItemLabel.text = L10n.getText("txt_msg_equipped_item");
            info.unitforumButton.SetActive(false);
            info.enhanceButton.SetActive(false);
            info.ConsumableUseButton.SetActive(false);
            info.itemLevelUp.SetActive(false);
            // The ring comparison toggle is shown only for ring slots.
            activateToggleRingButton(EquipSlot.isSlotRing(equipSlot));
            info.setItemLockState(LockState.None);

            // Clearing `_displayItem` means later calls see no item to display.
            _displayItem = null;
        }

        /// <summary>
        /// 반지 슬롯을 제어하는 토글 버튼을 갖는다.
        /// </summary>
        void activateToggleRingButton(bool isRing)
        {
            // For slots that are not rings, the button is hidden and the label is left untouched.
            info.toggleRingButton.SetActive(isRing);

            if (!isRing)
                return;
            
            if (null != info.toggleRingLabel)
            {
                // The label names the opposite ring. A left-ring target shows the right-ring text,
                // and any other ring target shows the left-ring text.
                if (_targetEquipSlot == EquipSlot.Value.LeftRing)
                {
                    info.toggleRingLabel.text = L10n.getText("txt_ui_equip_compare_rightring");
                }
                else
                {
                    info.toggleRingLabel.text = L10n.getText("txt_ui_equip_compare_leftring");
                }

            }
        }
    }
}
