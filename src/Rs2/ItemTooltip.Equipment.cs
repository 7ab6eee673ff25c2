/*
 * Fills the equipment form of the item tooltip: it shows the large panel, writes the name, grade,
 * type, options, description and main stat, and then picks which action buttons appear.
 * displayEquipmentItem hands off to displayComposeEquipmentItem when the shared _composeOption is
 * Result. Otherwise it sets the buttons by whether the item is the viewer's own (myInfo), by
 * _compareType and by _tooltipSource. Both entry points store the avatar in _avatarBase, which
 * updateBattlePower later uses together with _displayItem to refresh the battle power text.
 */
using UnityEngine;

namespace Rs2
{
    public partial class ItemTooltip : MonoBehaviour
    {
        public void displayEquipmentItem(EquipmentItem item, AvatarBase avatarBase, bool myInfo)
        {
            // In compose Result mode the compose method does all the work, including clearing the
            // prefixes and setting the equip button, so nothing below runs.
            if (_composeOption == ItemComposeOption.Result)
            {
                displayComposeEquipmentItem(item, avatarBase, _composeOption);
                return;
            }

            normalItemTooltip.SetActive(true);
            smallItemTooltip.SetActive(false);
            _avatarBase = avatarBase;

            // The description toggle is reset to off on every display, so an expanded state from
            // an earlier tooltip does not carry over; toggleMessage applies the reset.
            info.toggleDescButton.SetActive(true);
            info.toggleOn = false;
            info.toggleMessage();

            showItemInfo(item);
            showStatusofItem(avatarBase, item, myInfo);

            // Battle power is compared only for the viewer's own item that the avatar can equip.
            // Otherwise the label is blanked so an older value does not linger.
            if (myInfo && item.canEquip(avatarBase))
            {
                info.battlePower.text = compareBattlePower(avatarBase, item);
            }
            else
            {
                info.battlePower.text = string.Empty;
            }

            updatePrefixUI(item.prefixSlot, myInfo);

            // Both prefix rows are made visible after updatePrefixUI, whatever the prefix slot
            // holds.
            GuiItemPrefix prefixItem = info.getPrefixFirst();
            prefixItem.root.SetActive(true);
            prefixItem = info.getPrefixSecond();
            prefixItem.root.SetActive(true);

            info.ConsumableUseButton.SetActive(false);
            info.itemLevelUp.SetActive(true);
            info.equippedItemLabel.text = L10n.getText("txt_msg_equipped_item");

            // For another player's item every action except unitforum is hidden, including the
            // level-up button enabled just above. The early return also skips the myth option and
            // enhance setup below.
            if (!myInfo)
            {
                mythOptionButton.SetActive(false);
                info.sellDisassmbelButton.SetActive(false);
                info.sellButton.SetActive(false);
                info.equipButton.SetActive(false);
                info.disassembleButton.SetActive(false);
                info.enhanceButton.SetActive(false);
                info.unitforumButton.SetActive(true);
                info.itemLevelUp.SetActive(false);
                return;
            }

            // In Target compare mode the tooltip shows the item being compared against. It is
            // labelled as equipped, has no sell, equip or disassemble actions, and shows the ring
            // toggle only for ring slots.
            if (_compareType == CompareType.Target)
            {
                info.sellDisassmbelButton.SetActive(false);
                info.sellButton.SetActive(false);
                info.equipButton.SetActive(false);
                info.disassembleButton.SetActive(false);

                info.equippedItemLabel.gameObject.SetActive(true);
                activateToggleRingButton(EquipSlot.isSlotRing(item.getEquipSlot()));
            }
            else
            {
                info.sellDisassmbelLable.text = L10n.getText("txt_ui_tooltip_selldisassmble");
                info.sellDisassmbelButton.SetActive(true);
                info.sellButton.SetActive(false);
                info.equipButton.SetActive(true);
                info.disassembleButton.SetActive(false);

                info.equippedItemLabel.gameObject.SetActive(_tooltipSource == TooltipSource.CharacterSlot);
                info.toggleRingButton.SetActive(false);

                // Opened from a character slot, the item is already worn, so the equip button
                // becomes unequip and selling or disassembling is hidden.
                if (_tooltipSource == TooltipSource.CharacterSlot)
                {
                    info.sellButton.SetActive(false);
                    info.sellDisassmbelButton.SetActive(false);
                    info.disassembleButton.SetActive(false);
                    info.equipText.text = L10n.getText("txt_ui_unequip");
                }
                else
                {
                    EquipmentItem comparedItem = item;
                    // From any other source, equip appears only when the avatar can wear the item.
                    info.equipButton.SetActive(comparedItem != null && comparedItem.canEquip(avatarBase));
                    info.equipText.text = L10n.getText("txt_ui_equip");
                }
            }

            bool showMythOption = true;
            mythOptionButton.SetActive(showMythOption);
            info.enhanceButton.SetActive(true);

            // The enhance button is always shown here; only its label changes to myth upgrade when
            // possibleMythUpgrade allows it.
            if (possibleMythUpgrade(item))
            {
                info.enhanceButtonLabel.text = L10n.getText("txt_ui_myth_upgrade");
            }
            else
            {
                info.enhanceButtonLabel.text = L10n.getText("txt_ui_enhance");
            }

            info.unitforumButton.SetActive(true);
        }

        /// <summary>
        /// Compose-screen form of the tooltip, always treated as the viewer's own item. Result
        /// clears both prefix rows and hides their attach buttons and the compose button.
        /// Registeration and Release keep the item's prefixes. Release also hides the enhance and
        /// sell/disassemble buttons.
        /// </summary>
        public void displayComposeEquipmentItem(EquipmentItem item, AvatarBase avatarBase, ItemComposeOption option)
        {
            normalItemTooltip.SetActive(true);
            smallItemTooltip.SetActive(false);
            _avatarBase = avatarBase;

            info.toggleDescButton.SetActive(true);
            info.toggleOn = false;
            info.toggleMessage();

            showItemInfo(item);
            showStatusofItem(avatarBase, item, true);

            if (item.canEquip(avatarBase))
            {
                info.battlePower.text = compareBattlePower(avatarBase, item);
            }
            else
            {
                info.battlePower.text = string.Empty;
            }

            GuiItemPrefix prefixItem = info.getPrefixFirst();
            prefixItem.root.SetActive(true);
            prefixItem = info.getPrefixSecond();
            prefixItem.root.SetActive(true);

            GuiItemPrefix prefixAttach;
            GuiItemPrefix prefixSub;
            prefixSub = info.getPrefixFirst();
            prefixAttach = info.getPrefixSecond();
            // isFromResult drives the prefix rows, their attach buttons and the compose button
            // below.
            bool isFromResult = ItemComposeOption.Result == option;

            if (isFromResult)
            {
                prefixSub.clearPrefixInfo();
                prefixAttach.clearPrefixInfo();
            }
            else
            {
                updatePrefixUI(item.prefixSlot, true);
            }

            prefixSub.attachButton.gameObject.SetActive(!isFromResult);
            prefixAttach.attachButton.gameObject.SetActive(!isFromResult);

            info.ConsumableUseButton.SetActive(false);
            info.itemLevelUp.SetActive(true);
            info.equippedItemLabel.text = L10n.getText("txt_msg_equipped_item");

            info.sellButton.SetActive(false);
            info.disassembleButton.SetActive(false);
            info.equippedItemLabel.gameObject.SetActive(_tooltipSource == TooltipSource.CharacterSlot);
            info.toggleRingButton.SetActive(false);

            mythOptionButton.SetActive(true);
            info.unitforumButton.SetActive(true);

            // Release hides the enhance and sell/disassemble actions; every other option shows
            // them, labelled as in the normal path.
            if (option == ItemComposeOption.Release)
            {
                info.enhanceButton.SetActive(false);
                info.sellDisassmbelButton.SetActive(false);
            }
            else
            {
                if (possibleMythUpgrade(item))
                {
                    info.enhanceButtonLabel.text = L10n.getText("txt_ui_myth_upgrade");
                }
                else
                {
                    info.enhanceButtonLabel.text = L10n.getText("txt_ui_enhance");
                }

                info.enhanceButton.SetActive(true);
                info.sellDisassmbelLable.text = L10n.getText("txt_ui_tooltip_selldisassmble");
                info.sellDisassmbelButton.SetActive(true);
            }

            info.composeButton.SetActive(!isFromResult);

            // Only Registeration and Release set a compose label; with Result the compose button
            // is already hidden.
            switch (option)
            {
                case ItemComposeOption.Registeration:
                    info.composeButtonLabel.text = L10n.getText("txt_ui_registration");
                    break;
                case ItemComposeOption.Release:
                    info.composeButtonLabel.text = L10n.getText("txt_ui_release");
                    break;
            }

            // The equip button depends only on the option being Result and an avatar being
            // present; canEquip plays no part here.
            info.equipButton.SetActive(option == ItemComposeOption.Result && null != avatarBase);
        }


        /// <summary>
        /// Recomputes the comparison for the last displayed item against the stored avatar and
        /// returns early for non-equipment items. inventorySlotUpdate(false) is called only when a
        /// non-empty comparison text comes back.
        /// </summary>
        public void updateBattlePower()
        {
            EquipmentItem equipmentItem = _displayItem as EquipmentItem;
            if (equipmentItem == null)
            {
                return;
            }

            string battlePower = compareBattlePower(_avatarBase, equipmentItem);
            info.battlePower.text = battlePower;
            if (!string.IsNullOrEmpty(battlePower))
            {
                inventorySlotUpdate(false);
            }
        }


        ///<summary>
        /// Turn-on : Show more information of Item
        ///<summary>
        private void showItemInfo(EquipmentItem item)
        {
            // Grade of Item
            ItemGrade.Value grade = (_tooltipSource == TooltipSource.ItemBox || _tooltipSource == TooltipSource.ClearResult)
                    ? item.itemTemplate.itemGrade : item.grade;

            // The grade picked just above uses the template's base grade for ItemBox and
            // ClearResult sources and the item's own grade otherwise. It only affects the grade
            // line's text and colour.
            info.setItemInfo(item);

            // Display Item-Name
            info.name.text = ContentHelper.Item.getEnchantLevel(item) + ContentHelper.Item.getFirstPrefix(item.prefixSlot) + ContentHelper.Item.getSecondPrefix(item.prefixSlot) + ContentHelper.Item.getEquipmentItemName(item);
            // Display Grade & Item-Type
            info.grade.text = Colors.makeColorNGUIText(ItemGrade.getText(grade) + " " + EquipType.getString(item.equipType), Colors.getGradeColor(grade));

            // Display Item-Option
            displayOptionInfoEquipment(item);
            // The name shown above is built as enchant level, then first prefix, second prefix and
            // base name, concatenated in that order.
            displayItemDescription(item.itemCode);

            // Calculate Point Type
            if (EquipSlot.isWeaponHasAttackPointAsMainStat(item.itemTemplate.equipType))
            {
                // Weapons whose main stat is attack show attack, and everything else shows
                // defence. The number comes from the template using enchant, level and the item's
                // own grade (not the display grade) and is kept in _attributeValue rather than
                // written to a label here.
                info.attribute.text = L10n.getText("txt_state_attack");
                _attributeValue = L10n.toIntString(item.itemTemplate.getAttackPoint(item.enchant, item.level, item.grade));
            }
            else
            {
                info.attribute.text = L10n.getText("txt_state_defence");
                _attributeValue = L10n.toIntString(item.itemTemplate.getDefensePoint(item.enchant, item.level, item.grade));
            }
        }

        private void displayItemDescription(DataCode.Value itemCode)
        {

            // Only the text before the first '/' is shown: "A/B" displays "A", and text with no
            // '/' displays whole.
            string[] strText = L10n.getDataCodeDesc(itemCode).Split('/');
            info.message.text = strText[0];
        }

        ///<summary>
        /// Display Option of Item
        ///<summary>
        private void displayOptionInfoEquipment(EquipmentItem item)
        {
            int optionCount;
            int maxLimit;
            int count = 0;
            // A Mythic item reserves its last option slot for the myth option, which gets its own
            // panel and effect.
            bool isMythic = item.grade == ItemGrade.Value.Mythic;

            mythOption.SetActive(isMythic);
            mythEffect.SetActive(isMythic);

            // With four options, a Mythic item loops over indexes 0 to 2 and a normal item over 0
            // to 3.
            maxLimit = item.options.Length;
            if (isMythic)
            {
                maxLimit--;
            }

            // Options with an invalid code or an invalid buff are skipped, and valid ones are
            // packed into consecutive labels through count. If options[0] is invalid and
            // options[1] valid, the text lands in info.option[0]. Labels beyond count are not
            // cleared here.
            for (optionCount = 0; optionCount < maxLimit; optionCount++)
            {
                DataCode.Value equipOptionCode = item.options[optionCount];
                if (!DataCode.isValid(equipOptionCode))
                {
                    continue;
                }

                EquipOptionTemplate equipOptionTemplate = EquipOptionTable.instance.getTemplate(equipOptionCode);
                DataCode.Value equipOptionBuff = equipOptionTemplate.getBuffCode();
                if (!DataCode.isValid(equipOptionBuff))
                {
                    continue;
                }


                // The same grade colour is passed to parseDescText and used to wrap the whole
                // line.
                info.option[count].text = Colors.makeColorNGUIText(L10n.parseDescText(equipOptionBuff, 0, Colors.getOptionGradeColor(equipOptionTemplate.equipOptionGrade)), Colors.getOptionGradeColor(equipOptionTemplate.equipOptionGrade));
                count++;
            }


            if (!isMythic)
            {
                return;
            }

            // The myth option is read from index 3 directly, regardless of the array length used
            // for the loop.
            EquipOptionTemplate mythOptionTemplate = EquipOptionTable.instance.getTemplate(item.options[3]);
            DataCode.Value mythOptionBuff = mythOptionTemplate.getBuffCode();
            if (!DataCode.isValid(mythOptionBuff))
            {
                return;
            }

            string mythOptionText = Colors.makeColorNGUIText(L10n.parseDescText(mythOptionBuff, 0, Colors.getOptionGradeColor(mythOptionTemplate.equipOptionGrade)), Colors.getOptionGradeColor(mythOptionTemplate.equipOptionGrade));

            // Without an amplification template the method returns before writing info.option[3],
            // so that label keeps whatever it held before.
            MythOptionTemplate amplificationTemplate = MythOptionTable.instance.getTemplate(item.options[3]);
            if (amplificationTemplate == null)
            {
                return;
            }

            // The line reads as addition rate, step text, " : ", the coloured option text, then a
            // newline. A rate of 2 gives "2<step> : <option>".
            info.option[3].text = string.Format("{0}{1} : {2}\n", amplificationTemplate.additionRate, L10n.getText("txt_ui_myth_amplification_step"), mythOptionText);
        }
    }
}
