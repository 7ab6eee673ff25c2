/*
 * Handles the action buttons of the item tooltip: opening the mythic upgrade and option popups
 * beside it, toggling a costume, equipping or unequipping gear, and selling equipment. Equip and
 * sell branch on the game's online flag. Online, they send a request through the session manager
 * or equip controller and finish in a callback. Offline, they change the avatar or inventory at
 * once and then run the same follow-up steps. The tooltip source, set before these run, decides
 * which avatar is used, how the inventory view refreshes and where sale gold goes. The methods
 * share the displayed item, the avatar, the target equip slot and the side-popup handles.
 */
using UnityEngine;
using UnityEngine.UI;
using Rs2.Protocol;


namespace Rs2
{
    /// <summary>
    /// 아이템 팁 표시
    /// </summary>
    public partial class ItemTooltip : MonoBehaviour
    {
        /// <summary>
        /// 마치스 강화확률,재료 보기
        /// </summary>
        private void openMythUpgradePopup()
        {
            // The tooltip shifts left by 300 units, keeping its height, so the popup created under
            // the same parent has room beside it.
            transform.localPosition = new Vector3(-300, transform.localPosition.y, 0f);
            // Other side panels are closed first so only the new popup shows next to the tooltip.
            closeRightPopup();

            _mythUpgrade = GUIObject.activate<DialogMythUpgradePopup>(ref _mythUpgradeObject, "MythicUpgradeUI", transform.parent);
            _mythUpgrade.openMythUpgradePopup(_displayItem as EquipmentItem, this);
            // Subscribing closeTooltip makes closing the upgrade popup also close this tooltip.
            _mythUpgrade.eventClose += closeTooltip;
        }

        /// <summary>
        /// 마치스 세르게이트 옵션 보기
        /// </summary>
        private void openMythOptionPopup()
        {
            // 이미 열려 있으면 무시
            if (_mythOption != null && _mythOption.gameObject.activeSelf)
                return;

            transform.localPosition = new Vector3(-300, transform.localPosition.y, 0f);
            closeRightPopup();

            // Same pattern as the upgrade popup, but the early return above keeps an already
            // visible option popup from being opened again.
            _mythOption = GUIObject.activate<DialogMythOptionPopup>(ref _mythOptionObject, "MythicOptionUI", transform.parent);
            _mythOption.openMythOptionPopup(_displayItem as EquipmentItem, this);
            _mythOption.eventClose += closeTooltip;
        }

        /// <summary>
        /// 퀵 강화 팝업 활성화 상태일 경우 바로 닫음. (캐릭터 정보 에서 클릭 시, 퀵 강화의 외부 영역을 이벤트로 인식하지 못하는 현상 수정)
        /// </summary>
        private void closeRightPopup()
        {
            // Hides each right-side panel in turn: the battle power icon list, the other tooltip,
            // and the prefix controller together with its selection effect.
            if (avatarBattlePowerIconList.gameObject.activeInHierarchy == true)
            {
                avatarBattlePowerIconList.gameObject.SetActive(false);
            }

            if (_anotherTooltip != null)
            {
                // Before the other tooltip is hidden, the popup depth order is adjusted when it is
                // not the last popup, by swapping the last two entries.
                if (Singleton<DialogBaseOrderController>.instance.checkLastPopup(_anotherTooltip.GetComponent<GUIDepthObject>()) == false)
                {
                    Singleton<DialogBaseOrderController>.instance.swapLastTwoPopups();
                }
                _anotherTooltip.SetActive(false);
            }

            if (_prefixController != null)
            {
                _prefixController.gameObject.SetActive(false);
                effectSelection(false);
            }
        }

        /// <summary>
        /// 코스튬 입기
        /// </summary>
        private void wearCostume()
        {
            CostumeItem costumeItem = _displayItem as CostumeItem;
            // Acts as a toggle: an unworn costume is requested by its code, while a worn one sends
            // the unwear request, which takes only the avatar and no costume code.
            if (_avatarBase.isCostumeWorn(costumeItem.costumeTemplate.costumeCode) == false)
            {
                // 코스튬 입기
                reqWearCostume(_avatarBase, costumeItem.costumeTemplate.costumeCode);
            }
            else
            {
                // 코스튬 벗기
                reqUnwearCostume(_avatarBase);
            }
        }

        /// <summary>
        /// 코스튬 입기 요청
        /// </summary>
        private void reqWearCostume(AvatarBase avatar, DataCode.Value costumeCode)
        {
            // The scope object carries the avatar and this tooltip into the result callback, so
            // the callback can act on them when the result comes back.
            MonoSingleton<SessionManager>.instance.equipCostume
            (
                Singleton<Account>.instance.id,
                avatar.id,
                costumeCode,
                new EquipCostumeScope { avatar = avatar, owner = this }.onEquipCostumeResult
            );
        }

        /// <summary>
        /// 코스튬 벗기 요청
        /// </summary>
        private void reqUnwearCostume(AvatarBase avatar)
        {
            MonoSingleton<SessionManager>.instance.unequipCostume(Singleton<Account>.instance.id, 
                avatar.id, new UnequipCostumeScope { avatar = avatar, owner = this }.onUnequipCostumeResult);
        }


        /// <summary>
        /// 코스튬 인첸트 팝업 열기
        /// </summary>
        private void openEnhanceCostume()
        {
            // The enhance popup is opened first, then given the costume and a reference back to
            // this tooltip.
            _costumeEnhance = openCostumeEnhance();

            _costumeEnhance.openEnhanceMenu(_displayItem as CostumeItem);
            _costumeEnhance.setItemTooltip(this);
        }

        /// <summary>
        /// 아이템 장착
        /// </summary>
        private void equipItem()
        {
            EquipmentItem equipItem = _displayItem as EquipmentItem;
            AvatarBase avatar = null;

            // Every listed source uses _avatarBase; any other source leaves avatar null, and the
            // method returns below without doing anything.
            switch (_tooltipSource)
            {
                case TooltipSource.ItemBox:
                case TooltipSource.ClearResult:
                case TooltipSource.EquipCompose:
                    avatar = _avatarBase;

                    // These sources may arrive without a usable slot, so Invalid or Boundary falls
                    // back to the slot the item itself reports.
                    if (_targetEquipSlot == EquipSlot.Value.Invalid || _targetEquipSlot == EquipSlot.Value.Boundary)
                        setTargetEquipSlot(equipItem.getEquipSlot());
                    break;
                
                case TooltipSource.Inventory:
                case TooltipSource.CharacterSlot:
                    avatar = _avatarBase;
                    break;
            }

            if (avatar == null)
                return;

            // The level check runs before canEquip, so a too-low avatar gets the level message
            // rather than the general one.
            if (equipItem.CheckLevel(avatar.currentLevel) == false)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_not_wear_by_level"), // 필요 레벨이 부족합니다
                    null);
                return;
            }

            // 장착 가능한 상태인지 확인
            if (equipItem.canEquip(avatar) == false)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cant_equip_current_avatar"),  // 현재 아바타에게 착용시킬 수 없는 아이템입니다!
                    null);
                return;
            }

            // From a character slot the button unequips instead, and isFullEquip blocks it with
            // the not-enough-inventory message.
            if (_tooltipSource == TooltipSource.CharacterSlot)
            {
                // 장착 해제
                if (Singleton<Account>.instance.isFullEquip() == true)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_inventory"), null);
                    return;
                }

                if (MonoSingleton<GameManager>.instance.isOnline == true)
                {
                    // Online, the follow-up steps run in doAfterUnequip; offline, the same
                    // unequip, slot refresh, result popup and close happen inline.
                    Singleton<EquipController>.instance.reqUnEquip(avatar, equipItem, _targetEquipSlot, doAfterUnequip);
                }
                else
                {
                    avatar.unequip(_targetEquipSlot, Singleton<Account>.instance.inventory);

                    // 인벤토리 슬롯 갱신
                    inventorySlotUpdate(true);

                    // 장착 해제 결과 팝업
                    showEquipResult();

                    // 팝업 닫기
                    closeTooltip(null);
                }
                return;
            }

            if (MonoSingleton<GameManager>.instance.isOnline == true)
            {
                // Player avatars go through reqEquip with doAfterEquip. Other code types go
                // through reqEquipSupporter with doAfterEquipSupporter, which skips the square
                // model update and the equip message.
                if (DataCode.getCodeType(avatar.dataCode) == CodeType.Value.Player)
                {
                    Singleton<EquipController>.instance.reqEquip(avatar, equipItem, _targetEquipSlot, doAfterEquip);
                }
                else
                {
                    Singleton<EquipController>.instance.reqEquipSupporter(avatar, equipItem, _targetEquipSlot, doAfterEquipSupporter);
                }
            }
            else
            {
                avatar.equip(_displayItem, _targetEquipSlot, Singleton<Account>.instance.inventory, true);

                // 인벤토리 슬롯 갱신
                inventorySlotUpdate(true);

                // 장착 완료 결과 팝업
                showEquipResult();

                // 장착 완료 팝업 닫기
                closeTooltip(null);

                // The tutorial manager is queried only when an instance exists, and the equip
                // tutorial advances only on this offline path.
                if (MonoSingleton<TutorialManager>.hasInstance() == true
                    && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.equipEquipment) == true)
                {
                    MonoSingleton<TutorialController>.instance.tryNextStep();
                }
            }
        }

        /// <summary>
        /// 아바타 장신구 장착변경
        /// </summary>
        private bool changeAvaterWhenItemEquip()
        {
            // Returns true only when an equipment dialog is found and shows a different avatar, in
            // which case the dialog switches to _avatarBase. Callers treat false as the cue to
            // refresh the inventory slots themselves.
            DialogEquipment dialog = FindObjectOfType<DialogEquipment>();

            if (dialog == null)
            {
                return false;
            }

            if (_avatarBase.dataCode == dialog.currentAvatar.dataCode)
            {
                return false;
            }

            dialog.loadAvatarByInventoryType(_avatarBase.dataCode);

            return true;
        }

        /// <summary>
        /// 아이템 슬롯에서 장비 해제하기
        /// </summary>
        private void doAfterUnequip()
        {
            // Item box and clear result update the square player model, while inventory and
            // character slot either switch the dialog avatar or refresh slots. The tooltip then
            // closes with no message.
            switch (_tooltipSource)
            {
                case TooltipSource.ItemBox:
                case TooltipSource.ClearResult:
                    {
                        equipSquarePlayerModel();
                    }
                    break;
                case TooltipSource.Inventory:
                case TooltipSource.CharacterSlot:
                    {
                        if (changeAvaterWhenItemEquip() == false)
                        {
                            inventorySlotUpdate(true);
                        }                 
                    }
                    break;
            }           

            // 사용자에게 메시지 보내기
            sendEquipMessage();

            // 장착 완료 결과 팝업
            showEquipResult();

            // 장착 완료 팝업 닫기
            closeTooltip(null);
        }

        /// <summary>
        /// 아이템 슬롯에 장비 장착하기
        /// </summary>
        private void doAfterEquip()
        {
            // Mirrors doAfterUnequip's source handling, but closing shows the equipped message and
            // runs actionAfterEquip first.
            if (_tooltipSource == TooltipSource.Inventory || _tooltipSource == TooltipSource.CharacterSlot)
            {
                if (changeAvaterWhenItemEquip() == false)
                {
                    inventorySlotUpdate(true);
                }
            }
            else if (_tooltipSource == TooltipSource.ItemBox || _tooltipSource == TooltipSource.ClearResult)
            {
                equipSquarePlayerModel();
            }
        
            // 사용자에게 메시지 보내기
            sendEquipMessage();
        
            // 장착 완료 결과 팝업
            showEquipResult();
        
            // actionAfterEquip is an optional hook set elsewhere; it runs before the tooltip
            // closes.
            if (actionAfterEquip != null)
            {
                actionAfterEquip();
            }
        
            // 장착 완료 팝업 닫기
            closeTooltip(L10n.getText("txt_msg_item_equipped")); // 장착 완료!
        }

        /// <summary>
        /// 서포터용 아이템 슬롯에 장비 장착하기
        /// </summary>
        private void doAfterEquipSupporter()
        {
            // Supporter equips only refresh the inventory view here. They do not update the square
            // model or send the equip message.
            if (_tooltipSource == TooltipSource.CharacterSlot || _tooltipSource == TooltipSource.Inventory)
            {
                if (changeAvaterWhenItemEquip() == false)
                {
                    inventorySlotUpdate(true);
                }
            }

            // 장착 완료 결과 팝업
            showEquipResult();

            if (actionAfterEquip != null)
            {
                actionAfterEquip(); 
            }

            // 장착 완료 팝업 닫기
            closeTooltip(L10n.getText("txt_msg_item_equipped")); // 장착 완료!
        }

        /// <summary>
        /// 아이템 판매 확인
        /// </summary>
        private void sellItem()
        {
            // 판매 아이템
            EquipmentItem target;

            // 판매 확인 메시지
            string confirmString;

            // Only equipment can be sold; a null or non-equipment item returns without any prompt.
            if (_displayItem == null)
                return;
            if ((_displayItem as EquipmentItem) == null)
                return;

            target = _displayItem as EquipmentItem;
            // The price shown comes from the item's level and grade via the inventory. Online, the
            // gold actually credited is derived from the server reply instead.
            confirmString = string.Format(L10n.getText("txt_msg_sell_item"), // 판매하시겠습니까?
                                    ContentHelper.Item.getItemName(_displayItem.itemCode),
                                    Singleton<Account>.instance.inventory.getSellGoldAmount(target.level, target.grade));

            MonoSingleton<CommonMessageBox>.instance.showYesNo(confirmString,
                delegate(MessageBoxAction result)
                {
                    if (result == MessageBoxAction.Yes)
                    {
                        // The delegate uses the target captured when the box opened, so the sale
                        // applies to the confirmed item.
                        doSellItem(target);
                    }
                });
        }

        /// <summary>
        /// 아이템을 실제로 판매처리한다.
        /// </summary>
        private void doSellItem(EquipmentItem item)
        {
            // Online sends the sale request. Offline applies the result at once, using the same
            // level-and-grade price that was shown in the prompt.
            if (MonoSingleton<GameManager>.instance.isOnline == true)
            {
                reqSellItem(item.itemId);
            }
            else
            {
                sellItemResult(item.itemId, Singleton<Account>.instance.inventory.getSellGoldAmount(item.level, item.grade));
            }

            // The tooltip closes with the sold message right after the request is sent or the
            // offline result is applied, not from the reply callback.
            closeTooltip(L10n.getText("txt_msg_item_sold")); // 판매되었습니다!
        }

        /// <summary>
        /// 아이템 판매 요청
        /// </summary>
        private void reqSellItem(ulong itemId)
        {
            MonoSingleton<SessionManager>.instance.sellEquipment
            (
                Singleton<Account>.instance.id,
                itemId,
                (result, recvParam, arg) =>
                {
                    // On a failed result nothing is removed and no gold is credited; only success
                    // reaches sellItemResult.
                    if (result.isSuccess() == true)
                    {
                        // Example: with the account at 1000 gold and a reply balance of 1500, the
                        // amount passed on is 1500 - 1000 = 500.
                        Debug.Log(string.Format("Selled item, id={0}, amount={1}",
                            recvParam.itemId,
                            recvParam.gold));

                        // 판매 결과 반영 (the reply holds the balance after the sale; the result takes
                        // the gold gained)
                        sellItemResult(recvParam.itemId, recvParam.gold - Singleton<Account>.instance.gold);
                    }
                }
            );
        }

        /// <summary>
        /// 아이템 판매 결과 처리
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="amount"></param>
        private void sellItemResult(ulong itemId, uint amount)
        {
            // 아이템 인벤에서 제거
            removeItem(itemId);

            // The amount is the gold gained: inventory and character slot push it to the gold shown,
            // while item box and clear result add it to the account.
            switch (_tooltipSource)
            {
                // These sources do not call increaseGold here; the amount goes through
                // pushGameConfig tagged as gold.
                case TooltipSource.Inventory:
                case TooltipSource.CharacterSlot:
                    MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, amount);
                    break;

                // Item box plays the sell sound, adds the gold to the account and then refreshes
                // the game info UI so inventory and gold display update.
                case TooltipSource.ItemBox:
                    // 효과음
                    MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");

                    // 골드 증가
                    Singleton<Account>.instance.increaseGold(amount);

                    // 아이템 상자인 경우 인벤토리 갱신/ 골드 갱신
                    gameInfoUI.updateContent();
                    break;

                // Clear result plays the same sound and adds the gold, but does no UI refresh
                // here.
                case TooltipSource.ClearResult:
                    // 효과음
                    MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");

                    // 골드 증가
                    Singleton<Account>.instance.increaseGold(amount);
                    break;
            }
        }  
    } 
} 
