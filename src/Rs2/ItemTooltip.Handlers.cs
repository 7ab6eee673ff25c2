/*
 * Handles the button and slider events of an item tooltip. Each public gev method turns a press
 * into a local state change, a dialog, or a server request through SessionManager. The handlers
 * share tooltip state such as _displayItem, _avatarBase, _tooltipSource, _catalogLevel and
 * _targetEquipSlot, which must be set before any event fires. Server replies return through scope
 * objects or through onSoldItem and onRecycledItem, which update the inventory and close the
 * tooltip on success, or pass the result code and a retry callback to the session error handler.
 * The catalog level buttons and the slider share setLevelByBtn so that one change is not applied
 * twice.
 */
using UnityEngine;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    public partial class ItemTooltip : MonoBehaviour
    {
        /// <summary>
        /// Saves the avatar's current battle power in _beforeBattlePower before equipping or
        /// wearing. For any other tooltip source the earlier value is kept. It then dispatches on
        /// the item's runtime type, and an item that is neither equipment nor costume does nothing.
        /// </summary>
        public void gevEquip()
        {
            // Without a displayed item there is nothing to equip or to type-check.
            if(_displayItem == null)
            {
                return;
            }

            // Both case groups run the same computation; the default case leaves
            // _beforeBattlePower untouched.
            switch(_tooltipSource)
            {
            case TooltipSource.Inventory:
            case TooltipSource.CharacterSlot:
            case TooltipSource.CostumeInventory:
            case TooltipSource.CostumeSlot:
            {
                _beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatarBase);
                break;
            }
            case TooltipSource.ItemBox:
            case TooltipSource.ClearResult:
            {
                _beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatarBase);
                break;
            }
            default:
            {
                break;
            }
            }

            if(_displayItem is EquipmentItem)
            {
                equipItem();
            }
            else if(_displayItem is CostumeItem)
            {
                wearCostume();
            }
        }

        /// <summary>
        /// When checkDetachPrefixSlotIsFailled returns false, the prefix menu opens for the first
        /// slot; otherwise the slot is detached.
        /// </summary>
        public void gevPrefixSlot1()
        {
            PrefixSlot prefixSlot = PrefixSlot.First;

            if(checkDetachPrefixSlotIsFailled(prefixSlot) == false)
            {
                openPrefixMenu(prefixSlot);
            }
            else
            {
                detachPrifix(prefixSlot);
            }
        }

        /// <summary>
        /// Same branching as gevPrefixSlot1, applied to the second slot.
        /// </summary>
        public void gevPrefixSlot2()
        {
            PrefixSlot prefixSlot = PrefixSlot.Second;

            if(checkDetachPrefixSlotIsFailled(prefixSlot) == false)
            {
                openPrefixMenu(prefixSlot);
            }
            else
            {
                detachPrifix(prefixSlot);
            }
        }

        public void gevSell()
        {
            sellItem();
        }
        public void gevDisasemble()
        {
            disassembleItem();
        }

        /// <summary>
        /// Equipment with any nonzero lockState is refused with a message before the menu opens.
        /// Non-equipment items skip the lock check.
        /// </summary>
        public void gevSellDisassmble()
        {
            if (_displayItem is EquipmentItem)
            {
                EquipmentItem equipItem = _displayItem as EquipmentItem;
                byte equipLockState = equipItem.lockState;
                if( equipLockState != 0)
                {
                    //판매 불가 메시지
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_inventory_lockeditem_donotsell"), null);
                    return;
                }
            }

            openSellDisassmble();
        }

        public void gevToggleDesc()
        {
            // The flag is flipped before toggleMessage is called, so the message is drawn from the
            // new state.
            info.toggleOn = !info.toggleOn;
            info.toggleMessage();

        }

        public void setTargetEquipSlot(EquipSlot.Value targetSlot)
        {
            _targetEquipSlot = targetSlot;
        }

        /// <summary>
        /// 반지비교 할 때 해당된 슬롯 값을 갖고서 비교 한다.
        /// </summary>
        public void gevToggleRing()
        {
            // Swaps between the left and right ring, and any other slot stays as it is. The item
            // equipped in the resulting slot is then compared against rightItem.
            if (_targetEquipSlot == EquipSlot.Value.LeftRing)
            {
                setTargetEquipSlot(EquipSlot.Value.RightRing);

            }
            else if(_targetEquipSlot == EquipSlot.Value.RightRing)
            {
                setTargetEquipSlot(EquipSlot.Value.LeftRing);
            }

            EquipmentItem equipmentItem = _avatarBase.getEquippedItem(_targetEquipSlot);

            compareRings(_targetEquipSlot, equipmentItem, rightItem, _baseCharacter,  _avatarBase, _myInfo, false);
        }

        public void gevClose()
        {
            // Closing is ignored while the myth option effect plays, and onMythOptionClose goes
            // through this same check.
            if (mythOptionEffect.isPlaying == true)
                return;
            else
                closeTooltip();
        }

        public void gevSetLevel()
        {
            // Scales the 0 to 1 slider value by the maximum level and rounds. For example, 0.34
            // with a maximum of 10 gives RoundToInt(3.4) = 3.
            int level = Mathf.RoundToInt(levelSlider.levelSlider.value * _maxEquipmentLevelInCatalog);
            // The level buttons set this flag before moving the slider. A slider event caused by
            // that move is therefore only consumed here, and the level the button already set is
            // kept.
            if (setLevelByBtn == true)
            {
                setLevelByBtn = false;
                return;
            }
            setCatalogLevel(level);
            setLevelByBtn = false;
        }

        public void gevLevelUp()
        {
            // Stops at the catalog maximum, so the slider value never exceeds 1.
            if (_catalogLevel >= _maxEquipmentLevelInCatalog)
            {
                return;
            }
            setCatalogLevel(_catalogLevel + 1);

            setLevelByBtn = true;
            // Syncs the slider to the new level. For example, level 4 of 10 gives 0.4, and the
            // float cast avoids integer division, which would yield 0.
            levelSlider.levelSlider.value = _catalogLevel / (float)_maxEquipmentLevelInCatalog;
        }
        public void gevLevelDown()
        {
            // Level 0 is the floor; a press at 0 changes nothing.
            if (_catalogLevel < 1)
            {
                return;
            }

             setCatalogLevel(_catalogLevel - 1);

            setLevelByBtn = true;
            levelSlider.levelSlider.value = _catalogLevel / (float)_maxEquipmentLevelInCatalog;

        }

        /// <summary>
        /// Stores the level first, because setCatalogItemLevel rebuilds the tooltip from
        /// _catalogTemplate.
        /// </summary>
        private void setCatalogLevel(int level)
        {
            _catalogLevel = level;
            setCatalogItemLevel(_catalogTemplate, true);

        }

        public void gevOpenUnitforum()
        {
            // _displayItem is read before the catalog check, so it must be non-null even when a
            // catalog template replaces the code.
            DataCode.Value code = _displayItem.itemCode;

            //카탈로크일 경우
            if (_catalogTemplate != null)
            {
                code = _catalogTemplate.equipCode;
            }

            MonoSingleton<Four33UnitForum>.instance.open(code, UnitforumType.Equip);
        }

        /// <summary>
        /// Attaches to the first prefix slot, then turns the slot selection effect off.
        /// </summary>
        public void gevSelectPrefixSlotFirst()
        {
            _prefixController.gevPrefixAttach(PrefixSlot.First);
            effectSelection(false);
        }

        public void gevSelectPrefixSlotSecond()
        {
            _prefixController.gevPrefixAttach(PrefixSlot.Second);
            effectSelection(false);
        }

        public void gevConsumableItemUse()
        {
            //소모성 아이템 사용
            var consumableitem = _displayItem as ConsumableItem;

            // Dispatches on the template item type. Shoes restore fatigue through the server,
            // ManaShard opens a menu chosen by its code index, and EXP opens the potion dialog.
            // The tooltip closes afterwards in every case except when fatigue is already full.
            if (ConsumableItemType.Value.Shoes == consumableitem.itemTemplate.itemType)
            {
                //피로도를 회복시켜주는 약

                var account = Singleton<Account>.instance;
                // The request is sent only while fatigue is below the avatar's limit, and its
                // result is handled by UseConsumableScope.onUseResult.
                var avatar = account.activeAvatar;

                //스탯이 맥스유무 체크
                if(avatar.fatigue < avatar.getMaxFatigueLimit())
                {
                    //피로도 회복 전문 보냄
                    MonoSingleton<SessionManager>.instance.useItem(account.id, consumableitem.itemId,
                    new UseConsumableScope { account = account, avatar = avatar, itemScope = new ConsumableItemScope { consumableitem = consumableitem, owner = this } }.onUseResult
                    );
                }
                else
                {
                    //피로도 가득 찼으니 더이상 회복 안됨
                    MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_cant_charge_fatigue_full"), L10n.getText("txt_ui_fatigue")), null);
                    return;
                }
            }
            else if (ConsumableItemType.Value.ManaShard == consumableitem.itemTemplate.itemType)
            {
                // The item code's index is cast to ManaShardType. The two exp types open the
                // exchange, any index above ExpMovement opens the event shop, and lower indexes
                // only close the tooltip.
                int index = ConsumableItemCode.getIndex(consumableitem.itemCode);
                var manaType = (ConsumableItemType.ManaShardType)index;

                if (manaType == ConsumableItemType.ManaShardType.ExpExchange ||
                    manaType == ConsumableItemType.ManaShardType.ExpMovement)
                {

                    //환전소 오픈
                    MonoSingleton<DialogMenuManager>.instance.openSupporter(PartyType.SupporterExpChange);
                }
                else if (ConsumableItemType.ManaShardType.ExpMovement < manaType)
                {
                    MonoSingleton<DialogMenuManager>.instance.openEventShop();
                }
            }
            else if (ConsumableItemType.Value.EXP == consumableitem.itemTemplate.itemType)
            {
                // If no DialogEquipment exists in the scene, no potion dialog opens, but the
                // tooltip still closes.
                DialogEquipment dialogeq = GameObject.FindObjectOfType<DialogEquipment>();
                if (dialogeq != null)
                {
                    dialogeq.createDialogExpPotion();
                }
            }

            closeTooltip();
        }

        public void gevItemLevelUp()
        {
            var item = _displayItem as EquipmentItem;

            // Items already at or above the maximum avatar level are refused.
            if (item.level >= PropertyTable.maxAvatarLevel)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_limit_lv"), null);
                return;
            }

            var levelupCost = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplate(item.level);
            // The cost is the ExpTable equipment cost at the current level, plus 10, plus
            // levelup_count times costItemLevelup, computed as uint. For example, 100 + 10 + 2 ×
            // 50 = 210. This amount is also carried into LevelupPaymentScope for the payment
            // callback.
            uint cost = (uint)levelupCost.equipmentCost + 10 + ((uint)item.levelup_count * PropertyTable.costItemLevelup);

            // 결제창
            MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.Cash, cost, PaymentMethod.EquipLevelupCoupon, 0,
                           Colors.makeColorNGUIText(L10n.getText("txt_msg_equipment_item_levelup"), Colors.getGradeColor(item.itemTemplate.itemGrade)),
              string.Format("{0}\n{1} [{2}]\n{3} {4}", L10n.getText("txt_msg_item_levelup"), L10n.getText("txt_msg_maxLevel"), PropertyTable.maxAvatarLevel, L10n.getText("txt_msg_levelup_count"), item.levelup_count), // body
                new LevelupPaymentScope { levelupCost = cost, item = item, owner = this }.onPaymentSelected,
                null,
                string.Empty
            );
        }

        /// <summary>
        /// Sends the new lock state to the server, and LockResultScope.onLockResult receives the
        /// reply together with the item.
        /// </summary>
        void reqSetLockState(EquipmentItem item, byte lockState)
        {
            MonoSingleton<SessionManager>.instance.equipLock(Singleton<Account>.instance.id, item.itemId, lockState,
                new LockResultScope { item = item, owner = this }.onLockResult
                );

        }

        public void gevToggleLockItem()
        {
            byte targetState = 0;
            if(_displayItem is EquipmentItem)
            {
                var item = _displayItem as EquipmentItem;

                // Unlocking a locked item needs a Yes confirmation first, while locking an
                // unlocked item is sent at once. The lambda captures targetState.
                if (item.lockState != 0)
                {
                    targetState = 0;

                    MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_inventory_unlock_item"), L10n.getText("txt_ui_inventory_unlock_item"), string.Empty, (action) =>
                    {
                        if (action == MessageBoxAction.Yes)
                        {
                           reqSetLockState(item, targetState);
                        }
                    });
                }
                else
                {
                    targetState = 1;
                    reqSetLockState(item, targetState);
                }
            }
        }

        /// <summary>
        /// Release passes the item id to composeRelease. Registration first refuses locked
        /// equipment and leaves the tooltip open. In every other path, including a null item or a
        /// null callback, the tooltip closes.
        /// </summary>
        public void gevPressedComposeBtn()
        {
            if (_displayItem != null)
            {
                if (_composeOption == ItemComposeOption.Release)
                {
                    if (composeRelease != null)
                    {
                        composeRelease((_displayItem.itemId));
                        closeTooltip();
                        return;
                    }
                }
                else if (_composeOption == ItemComposeOption.Registeration)
                {
                    if (Singleton<Account>.instance.inventory.islockedEquipment(_displayItem.itemId))
                    {
                        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cant_compose_locked_item"));
                        return;
                    }

                    if (composeRegistration != null)
                    {
                        composeRegistration((_displayItem.itemId));
                        closeTooltip();
                        return;
                    }
                }
            }

            closeTooltip();
        }

        #region MythItem

        /// <summary>
        /// Goes through gevClose, so closing is still blocked while the myth effect plays.
        /// </summary>
        void onMythOptionClose()
        {
            gevClose();
        }

        #endregion
        #region Network
        void onSoldItem(RequestResultCode requestResultCode, Rs2.Protocol.SoldItemResult value, System.Action retryCallback)
        {
            // On success, the sold item and its gold are applied before closing with a message. On
            // failure, the code and the retry callback go to the session error handler.
            if (SessionManager.isOK(requestResultCode) == true)
            {
                sellItemResult(value.itemId, value.gold);
                closeTooltip(L10n.getText("txt_msg_item_sold"));
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            }
           
        }

        void onRecycledItem(RequestResultCode requestResultCode, Rs2.Protocol.RecycleItemResult value, System.Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode) == true)
            {
                // Removes the disassembled item, adds the created mana shard and refreshes the
                // inventory slots before closing with a message.
                removeItem(value.recycleItem.itemId);
                Singleton<Account>.instance.inventory.AddManaShard(value.createdItem);
                inventorySlotUpdate(false);
                closeTooltip(L10n.getText("txt_msg_item_disassembled"));
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            }
           
        }

        #endregion

    }
}
