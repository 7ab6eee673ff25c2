/*
 * Fills one reusable inventory slot widget for several kinds of content: items passed by data
 * code, owned consumables, costumes and equipment, prefix scrolls, pets, catalog templates and
 * empty slots. Each public setter writes through the linked GUI holder and sets most overlays
 * (count, level, prefix beads, bless scroll, arrow, new mark, restriction, lock, state icon, myth
 * effect) on every call, because the same widget is reused across content types. The private
 * setItemIcon and setEmptyIcon choose the atlas, sprite and size, and hide any mini avatar card
 * the slot opened. An NPC data code shows that avatar card in place of the item image.
 * checkEquipInfo runs after an equipment setter and adds a restriction, an upgrade arrow and a
 * level state on top.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class InventoryItemIcon : MonoBehaviour
    {
        /// <summary>
        /// Holds every sub-widget this class drives. Most of them are dereferenced without a null
        /// check, while itemLockIcon, itemBlind and isEquip are checked before use.
        /// </summary>
        [SerializeField]
        private InventoryItemInfo _guiLinker;
        /// <summary>
        /// Parent transform under which the mini avatar card is activated.
        /// </summary>
        [SerializeField]
        private Transform _avatarIcon;
        private AvatarCard _avatarCard;
        /// <summary>
        /// Passed by ref to GUIObject.activate, which can assign it. Later calls only deactivate
        /// it, so the same object can be reused by a following openAvatarCard.
        /// </summary>
        private GameObject _avatarCardObject;

        public UISprite itemImage
        {
            get
            {
                return _guiLinker.itemImage;
            }
        }

        /// <summary>
        /// A non-null avatar activates and fills the mini card. A null avatar hides the card if it
        /// exists and is active. If the card was never created, a null call does nothing.
        /// </summary>
        public void openAvatarCard(AvatarBase avatarBase = null)
        {
            if (avatarBase != null)
            {
                _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", _avatarIcon);
                _avatarCard.setAvatarCard(avatarBase, false, PartyType.None, true);
            }
            else if (null != _avatarCardObject)
            {
                if (_avatarCardObject.activeInHierarchy)
                    _avatarCardObject.SetActive(false);
            }
        }

        /// <summary>
        /// Used when there is only a data code and no owned instance, so every per-instance overlay
        /// is reset after the switch. Code types not listed, such as Costume, leave the image
        /// untouched but still get those resets.
        /// </summary>
        public void setItemInfo(DataCode.Value itemDataCode)
        {
            CodeType.Value codeType = DataCode.getCodeType(itemDataCode);

            switch (codeType)
            {
                case CodeType.Value.Equipment:
                case CodeType.Value.ConsumableItem:
                case CodeType.Value.PrefixItem:
                case CodeType.Value.Pet:
                case CodeType.Value.Fish:
                case CodeType.Value.SeasonBundle:
                    setItemIcon(itemDataCode, null, true);
                    break;
                case CodeType.Value.Npc:
                    Supporter supporter = Singleton<Account>.instance.findSupporterOfSameNpcGroup(itemDataCode);
                    // When no supporter is found, the method returns before the resets below, so
                    // every overlay keeps whatever the widget showed before.
                    if (supporter == null)
                        return;
                    // The image and grade frame are hidden so that the avatar card takes the
                    // slot's place.
                    hideItemIcon();
                    openAvatarCard(supporter);
                    break;
            }

            _guiLinker.enchantLabel.text = string.Empty;
            _guiLinker.mythEffect.SetActive(false);
            _guiLinker.prefix1.gameObject.SetActive(false);
            _guiLinker.prefix2.gameObject.SetActive(false);
            _guiLinker.itemCount.enabled = false;
            _guiLinker.itemLevel.enabled = false;
            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.blessScroll.enabled = false;
            setItemEquipState(ItemState.Equipable);
            setItemLockState(0);
            _guiLinker.arrow.enabled = false;
            _guiLinker.newSimbol.gameObject.SetActive(false);
        }

        /// <summary>
        /// Dispatches on the code type of the instance. Each cast throws InvalidCastException if
        /// the runtime type does not match its code type. Types other than consumable, costume and
        /// equipment, such as pets, leave the widget unchanged.
        /// </summary>
        public void setItemInfo(InventoryItem item, bool showNumInfo = true)
        {
            CodeType.Value codeType = DataCode.getCodeType(item.itemCode);

            switch (codeType)
            {
                case CodeType.Value.ConsumableItem:
                    setConsumableItemInfo((ConsumableItem)item, showNumInfo);
                    break;
                case CodeType.Value.Costume:
                    setCostumeInfo((CostumeItem)item);
                    break;
                default:
                    if (DataCode.getCodeType(item.itemCode) == CodeType.Value.Equipment)
                        setEquipmentInfo((EquipmentItem)item, showNumInfo);
                    break;
            }
        }

        /// <summary>
        /// Consumables reuse the enchant label to show the code's sub-description.
        /// </summary>
        public void setConsumableItemInfo(ConsumableItem consumableItem, bool showNumInfo)
        {
            setItemIcon(consumableItem.itemCode, null, true);
            _guiLinker.prefix1.gameObject.SetActive(false);
            _guiLinker.prefix2.gameObject.SetActive(false);
            _guiLinker.blessScroll.enabled = false;
            _guiLinker.itemCount.enabled = false;
            _guiLinker.itemLevel.enabled = false;
            _guiLinker.arrow.enabled = false;
            _guiLinker.newSimbol.gameObject.SetActive(consumableItem.isNew);
            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.mythEffect.SetActive(false);
            _guiLinker.enchantLabel.text = L10n.getDataCodeSubDesc(consumableItem.itemCode);
            // The count was disabled above and is turned back on only here. With showNumInfo false
            // it stays hidden. For example, an amount of 12 becomes the localized integer string
            // for 12.
            if (showNumInfo)
            {
                _guiLinker.itemCount.text = L10n.toIntString<int>(consumableItem.amount);
                _guiLinker.itemCount.enabled = true;
            }
            setItemEquipState(ItemState.Equipable);
            setItemLockState(0);
        }

        /// <summary>
        /// Costumes show their filled prefix beads but no level, count or enchant text. Their lock
        /// state is always shown as unlocked.
        /// </summary>
        public void setCostumeInfo(CostumeItem costume)
        {
            setItemIcon(costume.itemCode, null, true);
            updatePrefixUI(costume.prefixSlot);
            _guiLinker.itemLevel.enabled = false;
            _guiLinker.blessScroll.enabled = false;
            _guiLinker.itemCount.enabled = false;
            _guiLinker.arrow.enabled = false;
            _guiLinker.enchantLabel.text = string.Empty;
            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.newSimbol.gameObject.SetActive(costume.isNew);
            setItemEquipState(ItemState.Equipable);
            setItemLockState(0);
            _guiLinker.mythEffect.SetActive(false);
        }

        /// <summary>
        /// The equipment instance is passed on so that the grade frame comes from the item itself
        /// rather than from its code alone.
        /// </summary>
        public void setEquipmentInfo(EquipmentItem equip, bool showNumInfo)
        {
            setItemIcon(equip.itemCode, equip, true);
            updatePrefixUI(equip.prefixSlot);
            _guiLinker.blessScroll.enabled = false;
            _guiLinker.itemCount.enabled = false;
            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.arrow.enabled = false;
            _guiLinker.enchantLabel.text = ContentHelper.Item.getEnchantLevel(equip);
            _guiLinker.newSimbol.gameObject.SetActive(equip.isNew);
            ItemGrade.Value grade = equip.grade;
            setItemEquipState(ItemState.Equipable);
            setItemLockState(equip.lockState);

            // The myth effect is shown when the grade's integer value is 5 or more.
            _guiLinker.mythEffect.SetActive((int)grade >= 5);

            // The level label follows showNumInfo. For example, level 30 is shown as "Lv" followed
            // by the localized 30.
            if (!showNumInfo)
            {
                _guiLinker.itemLevel.enabled = false;
            }
            else
            {
                _guiLinker.itemLevel.enabled = true;
                _guiLinker.itemLevel.text = "Lv" + L10n.toIntString<int>(equip.level);
            }
        }

        /// <summary>
        /// A prefix scroll shows no beads, level or count, but it does show the bless scroll
        /// overlay.
        /// </summary>
        public void setPrefixInfo(PrefixData prefixData)
        {
            setItemIcon(prefixData.prefixCode, null, true);
            _guiLinker.blessScroll.enabled = true;
            _guiLinker.prefix1.gameObject.SetActive(false);
            _guiLinker.prefix2.gameObject.SetActive(false);
            _guiLinker.itemLevel.enabled = false;
            _guiLinker.itemCount.enabled = false;
            _guiLinker.arrow.enabled = false;
            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.enchantLabel.text = string.Empty;
            _guiLinker.newSimbol.gameObject.SetActive(prefixData.isNew);
            setItemEquipState(ItemState.Equipable);
            setItemLockState(0);

            // The scroll overlay was enabled above. This step keeps it only for a nonzero
            // blessedType, which is tinted by its prefix code. A blessedType of 0 hides the
            // overlay again.
            if (prefixData.blessedType == 0)
                _guiLinker.blessScroll.enabled = false;
            else
                _guiLinker.blessScroll.color = PrefixCode.getBlessedScrollColor(prefixData.prefixCode);
        }

        /// <summary>
        /// A null pet clears the slot. Sprite names and texts are emptied, but the enabled flags of
        /// itemCount, itemLevel and itemImage are left as they were.
        /// </summary>
        public void setPetInfo(PetData petData, bool showCautionAP = false, bool showAP = false)
        {
            _guiLinker.enchantLabel.text = string.Empty;

            if (petData == null)
            {
                _guiLinker.mythEffect.SetActive(false);
                _guiLinker.itemCount.text = string.Empty;
                _guiLinker.itemLevel.text = string.Empty;
                _guiLinker.restirct.spriteName = "empty";
                _guiLinker.blessScroll.enabled = false;
                setItemEquipState(ItemState.Equipable);
                setItemLockState(0);
                _guiLinker.itemImage.spriteName = string.Empty;
                _guiLinker.itemGrade.spriteName = string.Empty;
                _guiLinker.petCautionAP.SetActive(false);
                _guiLinker.arrow.enabled = false;
                _guiLinker.newSimbol.gameObject.SetActive(false);
            }
            else
            {
                ItemGrade.Value grade = (ItemGrade.Value)petData.grade;
                _guiLinker.mythEffect.SetActive((int)grade >= 5);

                _guiLinker.itemCount.enabled = showAP;
                // The AP text is always written but is visible only when showAP is set. For
                // example, 2 of 10 active points gives "2/10".
                _guiLinker.itemCount.text = string.Format("{0}/{1}", petData.activePoint, petData.maxActivePoint);
                _guiLinker.itemLevel.enabled = false;
                _guiLinker.restirct.spriteName = "empty";
                _guiLinker.blessScroll.enabled = false;
                setItemEquipState(ItemState.Equipable);
                setItemLockState(petData.lockState);
                // setItemIcon writes a generic grade sprite, so the pet-specific grade sprite must
                // be assigned after it to take effect.
                setItemIcon(petData.getDataCode(), null, true);
                _guiLinker.itemGrade.spriteName = ContentHelper.Pet.getPetGradeSpriteName(petData);

                // With showCautionAP, the caution mark shows at 3 or fewer active points: 3 shows
                // it and 4 hides it. Without that flag, the mark is left in its previous state.
                if (showCautionAP)
                    _guiLinker.petCautionAP.SetActive(petData.activePoint <= 3);

                // This indicator is optional on the prefab, so it is checked for null first.
                if (_guiLinker.isEquip != null)
                    _guiLinker.isEquip.SetActive(petData.isEquip);

                _guiLinker.arrow.enabled = false;
                _guiLinker.newSimbol.gameObject.SetActive(petData.isNew);
            }
        }

        /// <summary>
        /// Same layout as equipment with its level always shown. The icon is dimmed unless the item
        /// has reached the given enchant level. The cast throws if the item is not equipment.
        /// </summary>
        public void setComposeEquipmentItemInfo(InventoryItem item, int maxEquipEnchant)
        {
            EquipmentItem equip = (EquipmentItem)item;

            setItemIcon(equip.itemCode, equip, true);
            updatePrefixUI(equip.prefixSlot);

            _guiLinker.itemLevel.text = "Lv" + L10n.toIntString<int>(equip.level);
            _guiLinker.blessScroll.enabled = false;
            _guiLinker.itemLevel.enabled = true;
            _guiLinker.itemCount.enabled = false;
            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.arrow.enabled = false;
            _guiLinker.newSimbol.gameObject.SetActive(equip.isNew);
            _guiLinker.enchantLabel.text = ContentHelper.Item.getEnchantLevel(equip);

            ItemGrade.Value grade = equip.grade;

            setItemEquipState(ItemState.Equipable);
            setItemLockState(equip.lockState);

            _guiLinker.mythEffect.SetActive((int)grade >= 5);

            // For example, with maxEquipEnchant 10, an enchant of 7 gives grey at half alpha,
            // while 10 or more gives white. Both the image and the grade frame take the same
            // colour.
            UnityEngine.Color color = maxEquipEnchant <= equip.enchant ? UnityEngine.Color.white : new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.5f);
            _guiLinker.itemImage.color = color;
            _guiLinker.itemGrade.color = color;
        }

        /// <summary>
        /// Shows a blank slot with the default grade frame and resets every overlay.
        /// </summary>
        public void setEmptyIconInfo()
        {
            setEmptyIcon();
            _guiLinker.itemCount.enabled = false;
            _guiLinker.prefix1.gameObject.SetActive(false);
            _guiLinker.arrow.enabled = false;
            _guiLinker.itemLevel.enabled = false;
            _guiLinker.blessScroll.enabled = false;
            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.newSimbol.gameObject.SetActive(false);
            _guiLinker.prefix2.gameObject.SetActive(false);
            _guiLinker.mythEffect.SetActive(false);
            _guiLinker.enchantLabel.text = string.Empty;
            setItemEquipState(ItemState.Equipable);
            setItemLockState(0);
        }

        /// <summary>
        /// Shows a catalog template rather than an owned item. When owned is false, setItemIcon
        /// activates the blind overlay. The label and bead widgets are null-checked here, so
        /// prefabs without them are tolerated.
        /// </summary>
        public void setCatalogEquipmentnfo(EquipTemplate template, bool owned = true)
        {
            _guiLinker.mythEffect.SetActive((int)template.itemGrade >= 5);
            _guiLinker.itemLevel.enabled = false;
            _guiLinker.blessScroll.enabled = false;
            _guiLinker.newSimbol.gameObject.SetActive(false);

            if (_guiLinker.enchantLabel != null)
                _guiLinker.enchantLabel.text = string.Empty;
            if (_guiLinker.prefix2 != null)
                _guiLinker.prefix2.gameObject.SetActive(false);
            if (_guiLinker.prefix1 != null)
                _guiLinker.prefix1.gameObject.SetActive(false);

            DataCode.Value equipCode = template.equipCode;

            setItemIcon(equipCode, null, owned);
            _guiLinker.itemCount.enabled = false;

            _guiLinker.restirct.spriteName = "empty";
            _guiLinker.arrow.enabled = false;
            setItemLockState(0);
        }

        /// <summary>
        /// The cast to equipment throws for any other item type. When the item cannot be equipped
        /// by the avatar, only the restriction sprite, the arrow and the state icon change before
        /// the early return.
        /// </summary>
        public void checkEquipInfo(InventoryItem item, AvatarBase currentAvatar, BaseCharacter character)
        {
            EquipmentItem equipmentItem = (EquipmentItem)item;

            if (!equipmentItem.canEquip(currentAvatar))
            {
                _guiLinker.restirct.spriteName = "C_Base7";
                _guiLinker.arrow.enabled = false;
                setItemEquipState(ItemState.Unequipable);
                return;
            }

            _guiLinker.restirct.spriteName = "empty";
            EquipSlot.Value equipSlot = equipmentItem.getEquipSlot();

            // The arrow means that equipping would raise battle power, that is, the comparison is
            // above 0. For an item reporting the LeftRing slot, both ring slots are compared, and
            // either one improving is enough.
            if (equipSlot != EquipSlot.Value.LeftRing)
                _guiLinker.arrow.enabled = currentAvatar.compareEquipmentBattlePower(character, equipmentItem, equipSlot) > 0;
            else
                _guiLinker.arrow.enabled = currentAvatar.compareEquipmentBattlePower(character, equipmentItem, EquipSlot.Value.LeftRing) > 0 || currentAvatar.compareEquipmentBattlePower(character, equipmentItem, EquipSlot.Value.RightRing) > 0;

            _guiLinker.itemLevel.enabled = true;
            // The level label is replaced with text compared against the avatar's current level.
            _guiLinker.itemLevel.text = equipmentItem.getComparedLevelText(currentAvatar.currentLevel);

            // Passing the level check clears the state icon. Failing it shows the low-level lock
            // icon.
            if (equipmentItem.CheckLevel(currentAvatar.currentLevel))
                setItemEquipState(ItemState.Equipable);
            else
                setItemEquipState(ItemState.LowLevel);
        }

        /// <summary>
        /// Beads 0 and 1 map to prefix slots 0 and 1. A sprite is written only for a filled slot,
        /// but each bead's active flag is always updated, so an empty slot hides a bead left over
        /// from an earlier item.
        /// </summary>
        public void updatePrefixUI(ItemPrefixSlot itemPrefixSlot)
        {
            bool isPrefix1Filled = itemPrefixSlot.isPrefixSlotIsFilled(0);
            bool isPrefix2Filled = itemPrefixSlot.isPrefixSlotIsFilled(1);

            if (isPrefix1Filled)
                _guiLinker.prefix1.spriteName = PrefixCode.getGradeBeadIcon((DataCode.Value)(int)itemPrefixSlot.prefix[0].prefixCode);
            if (isPrefix2Filled)
                _guiLinker.prefix2.spriteName = PrefixCode.getGradeBeadIcon((DataCode.Value)(int)itemPrefixSlot.prefix[1].prefixCode);

            _guiLinker.prefix1.gameObject.SetActive(isPrefix1Filled);
            _guiLinker.prefix2.gameObject.SetActive(isPrefix2Filled);
        }

        /// <summary>
        /// Equipable hides the state icon. Unequipable and LowLevel show it with different sprites.
        /// Any other value leaves it unchanged.
        /// </summary>
        public void setItemEquipState(ItemState itemState)
        {
            switch (itemState)
            {
                case ItemState.Equipable:
                    _guiLinker.itemStateIcon.gameObject.SetActive(false);
                    break;
                case ItemState.Unequipable:
                    _guiLinker.itemStateIcon.gameObject.SetActive(true);
                    _guiLinker.itemStateIcon.spriteName = "Unserviceability";
                    break;
                case ItemState.LowLevel:
                    _guiLinker.itemStateIcon.gameObject.SetActive(true);
                    _guiLinker.itemStateIcon.spriteName = "Lock_R";
                    break;
            }
        }

        public void setItemLockState(byte itemLockState = 0)
        {
            // The lock icon is optional on the prefab, so a missing one makes this call do
            // nothing.
            if (null == _guiLinker.itemLockIcon)
                return;

            // Only the value 1 shows the lock icon. Any other byte, such as 0 or 2, hides it.
            switch (itemLockState)
            {
                default:
                    _guiLinker.itemLockIcon.gameObject.SetActive(false);
                    break;
                case 1:
                    _guiLinker.itemLockIcon.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// This is the single place that picks the item atlas and sprite. It also re-enables the
        /// image and grade frame that hideItemIcon turned off.
        /// </summary>
        private void setItemIcon(DataCode.Value itemDataCode, EquipmentItem equip = null, bool owned = true)
        {
            _guiLinker.itemImage.atlas = ContentHelper.Item.getAtlas(itemDataCode);
            _guiLinker.itemImage.spriteName = ContentHelper.Item.getIconName(itemDataCode);

            // The blind overlay is shown only for items that are not owned, and only if the prefab
            // has one.
            if (null != _guiLinker.itemBlind)
                _guiLinker.itemBlind.SetActive(!owned);

            // Costume art is taller: 90 by 110, against 92 by 92 for every other code type.
            _guiLinker.itemImage.width = DataCode.getCodeType(itemDataCode) != CodeType.Value.Costume ? 92 : 90;
            _guiLinker.itemImage.height = DataCode.getCodeType(itemDataCode) != CodeType.Value.Costume ? 92 : 110;
            _guiLinker.itemImage.enabled = true;
            _guiLinker.itemGrade.enabled = true;

            // An equipment instance can have its own grade sprite. Without one, the grade comes
            // from the data code.
            if (equip == null)
                _guiLinker.itemGrade.spriteName = ContentHelper.Item.getGradeSpriteName(itemDataCode);
            else
                _guiLinker.itemGrade.spriteName = ContentHelper.Item.getEquipmentGradeSpriteName(equip);

            // Any visible avatar card from an earlier NPC code is hidden so that the item image is
            // not covered.
            if (null == _avatarCardObject || !_avatarCardObject.activeInHierarchy)
                return;
            _avatarCardObject.SetActive(false);
        }

        /// <summary>
        /// Loads the generic atlas and an empty sprite with the base grade frame. Like setItemIcon,
        /// it hides an active avatar card.
        /// </summary>
        private void setEmptyIcon()
        {
            _guiLinker.itemImage.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcitem");
            _guiLinker.itemImage.spriteName = "empty";
            _guiLinker.itemImage.width = 92;
            _guiLinker.itemImage.height = 92;
            _guiLinker.itemGrade.spriteName = "C_ItemGrade01";
            _guiLinker.itemGrade.enabled = true;
            _guiLinker.itemImage.enabled = true;

            if (null == _avatarCardObject || !_avatarCardObject.activeInHierarchy)
                return;
            _avatarCardObject.SetActive(false);
        }

        /// <summary>
        /// Only disables the image and grade frame. setItemIcon and setEmptyIcon turn them back on.
        /// </summary>
        private void hideItemIcon()
        {
            _guiLinker.itemImage.enabled = false;
            _guiLinker.itemGrade.enabled = false;
        }
    }
}
