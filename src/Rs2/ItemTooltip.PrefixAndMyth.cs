/*
 * Handles the item tooltip's disassembly, prefix attach and detach, and myth enhancement actions
 * for the displayed item, which is either an EquipmentItem or a CostumeItem. Disassembly has two
 * modes. Offline, the item is removed from the local inventory at once. Online, recycleEquipment
 * is sent and onRecycledItem handles the answer. Prefix actions share _prefixController, which
 * openPrefixMenu creates; detaching an equipment prefix either goes through that controller or
 * asks for payment before calling ContentManager. The option success and fail effects share
 * _mythOptionCoroutine, so only one delayed result callback is pending at a time.
 */
using Rs2.Protocol;
using UnityEngine;

namespace Rs2 {
	public partial class ItemTooltip: MonoBehaviour {

		/// <summary>
		/// Only equipment can be disassembled. The confirmation text combines the item name, a slot
		/// category and the disassemble amount for the item's level and grade.
		/// </summary>
		public void disassembleItem() {
			if(_displayItem == null)
				return;
			if(!(_displayItem is EquipmentItem))
				return;
			var item = _displayItem as EquipmentItem;
			// Stays empty when the equip part is not a weapon, gear or accessory, so the message
			// shows a blank category.
			string slotText = string.Empty;
			var equipPart = EquipCode.getEquipPart(item.itemCode);
			if(EquipPart.isWeapon(equipPart)) {
				slotText = L10n.getText("txt_ui_manashard_weapon");
			} else if(EquipPart.isGear(equipPart)) {
				slotText = L10n.getText("txt_ui_manashard_armor");
			} else if(EquipPart.isAccessories(equipPart)) {
				slotText = L10n.getText("txt_ui_manashard_accessory");
			}
			string msg = string.Format(L10n.getText("txt_msg_recycle_item"),
				ContentHelper.Item.getItemName(_displayItem.itemCode),
				slotText,
				Singleton<Account>.instance.inventory.getDisassembleAmount(item.level, item.grade));
			// Answering No does nothing. The Yes branch makes the same offline/online split as
			// doDisassemble.
			MonoSingleton<CommonMessageBox>.instance.showYesNo(msg, (action) => {
				if(action == MessageBoxAction.Yes) {
					//SP 단독모드에서는 인벤토리 리젠을 진행하지 않음.
					//분해 API 요청이 오지않는 경우 에러가 발생할수 있음
					//서버에 아이템이 존재하지 않을 수 있으기에 본인 인벤토리에서 즉시 제거함.
					if(!MonoSingleton<GameManager>.instance.isOnline) {
						removeItem(item.itemId);
						inventorySlotUpdate(false);
						closeTooltip(L10n.getText("txt_msg_item_disassembled"));
						return;
					}
					// When online the inventory changes once the server answers (onRecycledItem).
					reqDisassemble(item.itemId);
				}
			});
		}

		/// <summary>
		/// Callback given to the sell/disassemble popup. It makes the same offline/online split as
		/// the Yes answer in disassembleItem, but with no confirmation box here.
		/// </summary>
		private void doDisassemble(ulong itemid) {
			if(!MonoSingleton<GameManager>.instance.isOnline) {
				removeItem(itemid);
				inventorySlotUpdate(false);
				closeTooltip(L10n.getText("txt_msg_item_disassembled"));
				return;
			}
			reqDisassemble(itemid);
		}

		private void reqDisassemble(ulong itemId) {
			MonoSingleton<SessionManager>.instance.recycleEquipment(Singleton<Account>.instance.id, itemId, onRecycledItem);
		}

		private void openSellDisassmble() {
			// The popup object is kept in _sellDisassmbleObject and parented beside this tooltip.
			// reqSellItem and doDisassemble are its two answers.
			_sellDisassmble = GUIObject.activate<SellDisassembleTootip>(ref _sellDisassmbleObject,
				"Sell_Disassemble_Tooltip(Popup)", transform.parent);
			_sellDisassmble.open(_displayItem as EquipmentItem, reqSellItem, doDisassemble);
		}

		private void openEquipedPrefix(PrefixSlot slot) {
			var item = _displayItem as EquipmentItem;
			_prefixController.openEquipedPrefix(item, slot, this, actionSlotUpdate);
		}

		private void openCostumePrefix(PrefixSlot slot) {
			var item = _displayItem as CostumeItem;
			_prefixController.openCostumePrefix(item, slot, this, actionSlotUpdate);
		}

		/// <summary>
		/// Clears other UI before opening the prefix menu: it hides the summary icons, closes the
		/// myth popups, moves this tooltip aside and hides _anotherTooltip.
		/// </summary>
		private void openPrefixMenu(PrefixSlot slot, PrefixData data = null) {
			if(_displayItem == null)
				return;
			//요약모드 창 끄기
			if(avatarBattlePowerIconList.gameObject.activeInHierarchy) {
				avatarBattlePowerIconList.gameObject.SetActive(false);
			}

			// Unsubscribing closeTooltip keeps the closing myth popup from also closing this
			// tooltip.
			if(_mythUpgrade != null) {
				_mythUpgrade.popupClose();
				_mythUpgrade.eventClose -= closeTooltip;
			}

			if(_mythOption != null) {
				_mythOption.popupClose();
				_mythOption.eventClose -= closeTooltip;
			}
			//하위 팝업이 많기에 기존에 있는 전신창 팝업은 위치를 옮겨서 팝업 겹침을 방지
			transform.localPosition = new Vector3(-300, transform.localPosition.y, 0f);

			if(_anotherTooltip != null) {
				// When the other tooltip is not the last popup, the order controller swaps the
				// last two popups before the other tooltip is hidden.
				if(!Singleton<DialogBaseOrderController>.instance.checkLastPopup(_anotherTooltip.GetComponent<GUIDepthObject>())) {
					Singleton<DialogBaseOrderController>.instance.swapLastTwoPopups();
				}
				_anotherTooltip.SetActive(false);
			}

			// Tooltips opened from a clear result or an item box activate a PrefixController
			// directly under the parent. Every other source uses openPrefixController.
			switch(_tooltipSource) {
				case TooltipSource.ClearResult:
				case TooltipSource.ItemBox:
					_prefixController = GUIObject.activate<PrefixController>(ref _prefixControllerObject, "PrefixUI", transform.parent);
					break;

				default:
					_prefixController = openPrefixController();
					break;
			}
			//접두 장착메뉴
			_prefixController.setSkipPrefixScroll(data);

			// Any other item type still gets the controller set up, but no prefix menu opens.
			if(_displayItem is EquipmentItem) {
				openEquipedPrefix(slot);
			} else if(_displayItem is CostumeItem) {
				openCostumePrefix(slot);
			}
		}

		/// <summary>
		/// Disabling hides every marker. Enabling shows a marker only where the prefix slot at the
		/// same index is empty. For example, if slot 0 is filled and slot 1 is empty, marker 0
		/// turns off and marker 1 turns on.
		/// </summary>
		public void effectSelection(bool enable)
		{
			if (!enable)
			{
				for (int n = 0; n < _selection.Length; n++)
				{
					_selection[n].SetActive(false);
				}
				return;
			}
			if (_displayItem is EquipmentItem)
			{ 
				var item = _displayItem as EquipmentItem;
				for (int count = 0; count < _selection.Length; count++)
				{
					if (item.prefixSlot.isPrefixSlotIsFilled(count))
					{
						_selection[count].SetActive(false);
					}
					else
					{
						_selection[count].SetActive(true);
					}
				}
			}
			else if(_displayItem is CostumeItem)
			{
				var costume = _displayItem as CostumeItem;
				for (int n = 0; n < _selection.Length; n++)
				{
					if (costume.prefixSlot.isPrefixSlotIsFilled(n))
					{
						_selection[n].SetActive(false);
					}          
					else
					{
						_selection[n].SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// Always opens the menu at the first slot and passes data on to setSkipPrefixScroll.
		/// </summary>
		public void skipPrefixAttach(PrefixData data) {
			openPrefixMenu(PrefixSlot.First, data);
		}

		public void showDetachedResult(PrefixScroll prefix, sbyte slot) {
			// Read before the detach so it holds the power from before the change; the power read
			// after the detach is compared against it.
			_beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatarBase);
			if(_displayItem is EquipmentItem) {
				var item = _displayItem as EquipmentItem;
				// Only equipment recalculates battle power here. A costume only refreshes its
				// prefix UI.
				item.prefixSlot.detachPrefix(slot);
				updatePrefixUI(item.prefixSlot, true);
				updateBattlePower();
			} else if(_displayItem is CostumeItem) {
				var costume = _displayItem as CostumeItem;
				costume.prefixSlot.detachPrefix(slot);
				updatePrefixUI(costume.prefixSlot, true);
			}

			// The detached scroll goes back to the prefix inventory for both item types.
			Singleton<Account>.instance.prefixInventory.addScroll(prefix);
			updatePrefixedName();
			if(actionSlotUpdate != null)
				actionSlotUpdate(false);

			var currentBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatarBase);
			Singleton<Account>.instance.checkUpdateRepresentativeSupporter(_avatarBase, new CombatPowerAlertScope { currentBattlePower = currentBattlePower, owner = this }.showCombatPowerChange);
		}

		private void reqDetachPrefix(PrefixSlot slot, PaymentMethod paymentMethod) {
			if(_displayItem is EquipmentItem) {
				// Equipment is identified by itemId and a costume by itemCode.
				MonoSingleton<ContentManager>.instance.reqDetachPrefix(this, _displayItem.itemId, slot, paymentMethod);
				return;
			}
			if(_displayItem is CostumeItem) {
				MonoSingleton<ContentManager>.instance.reqDetachPrefixCostume(this, _displayItem.itemCode, slot, paymentMethod);
				return;
			}
		}

		/// <summary>
		/// True when the slot is filled on either item type.
		/// </summary>
		private bool checkDetachPrefixSlotIsFailled(PrefixSlot slot) {
			if(_displayItem is EquipmentItem) {
				var item = _displayItem as EquipmentItem;
				if(item.prefixSlot.isPrefixSlotIsFilled((sbyte)slot)) {
					return true;
				}
			}

			if(_displayItem is CostumeItem) {
				var costume = _displayItem as CostumeItem;
				if(costume.prefixSlot.isPrefixSlotIsFilled((sbyte)slot)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// While the prefix controller is active, it handles the slot and no payment box is shown.
		/// </summary>
		private void detachPrifix(PrefixSlot slot) {
			if(_prefixController != null) {
				if(_prefixController.gameObject.activeSelf) {
					_prefixController.gevPrefixAttach(slot);
					return;
				}
			}

			string prefixName;
			// Slot 0 reads the first prefix name and any other slot reads the second.
			if((sbyte)slot == 0) {
				GuiItemPrefix firstPrefixInfo = info.getPrefixFirst();
				prefixName = firstPrefixInfo.name.text;
			} else {
				GuiItemPrefix secondPrefixInfo = info.getPrefixSecond();
				prefixName = secondPrefixInfo.name.text;
			}

			var message = string.Format("{0} {1}", prefixName, L10n.getText("txt_prefix_detach_msg"));
			int grade = 0;

			if(_displayItem is EquipmentItem) {
				// The prefix template's grade picks the cost keys. For example, grade 3 reads
				// "cost.prefix_detach_subcash_3" and "cost.prefix_detach_cash_3".
				grade = BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>.instance.getTemplate((_displayItem as EquipmentItem).prefixSlot.prefix[(sbyte)slot].asDataCode).grade;
			} else {
				grade = BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>.instance.getTemplate((_displayItem as CostumeItem).prefixSlot.prefix[(sbyte)slot].asDataCode).grade;
			}

			MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.SubCash, PropertyTable.getUint32("cost.prefix_detach_subcash_" + grade),
				PaymentMethod.Cash, PropertyTable.getUint32("cost.prefix_detach_cash_" + grade), L10n.getText("txt_ui_purchase_prefix_detach"),
				message, (action) => {
					// The second payment (Cash) or the first (SubCash); any other answer sends nothing.
					switch(action) {
						case PaymentMessageBoxAction.UsePaymentType2:
							reqDetachPrefix(slot, PaymentMethod.Cash);
							break;
						case PaymentMessageBoxAction.UsePaymentType1:
							reqDetachPrefix(slot, PaymentMethod.SubCash);
							break;
					}
				});
		}

		//-----------신화강화------------//

		private bool possibleMythUpgrade(EquipmentItem item) {
			// Only Legend-grade equipment at or above the maximum enhance level qualifies. A
			// Legend item below the maximum, or any other grade, returns false and gets the normal
			// enhance menu.
			bool cannotEnhance = false;
			switch(item.grade) {
				case ItemGrade.Value.Legend:
					cannotEnhance = true;
					break;
			}
			if(cannotEnhance == true) {
				if(item.enchant >= ItemEnhanceCostRate.getMaxEnhanceLevel()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stopping the pending coroutine first means a fast second call drops the earlier result
		/// callback.
		/// </summary>
		public void playOptionSuccessEffect(System.Action result) {
			stopOptionCoroutine();
			mythOptionEffect.Play("MythicUpgrade_Success");

			_mythOptionCoroutine = StartCoroutine(optionEffectCoroutine(result));
		}

		public void playOptionFailEffect(System.Action result) {
			stopOptionCoroutine();
			mythOptionEffect.Play("MythicUpgrade_Fail");

			_mythOptionCoroutine = StartCoroutine(optionEffectCoroutine(result));
		}

		private System.Collections.IEnumerator optionEffectCoroutine(System.Action result) {
			// WaitForSeconds uses scaled time, so the 0.5 s delay stretches when Time.timeScale is
			// lowered.
			yield return new WaitForSeconds(0.5f);
			result();
		}

		private void stopOptionCoroutine() {
			if(_mythOptionCoroutine != null) {
				StopCoroutine(_mythOptionCoroutine);
				_mythOptionCoroutine = null;
			}
		}

		/// <summary>
		/// Deactivates only the direct children of the effect object. Deeper descendants keep their
		/// own state.
		/// </summary>
		private void stopOptionEffect() {
			var tran = mythOptionEffect.transform;
			for(int i = 0; i < tran.childCount; i++) {
				tran.GetChild(i).gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The costume check comes before the null check, which is safe because null is never a
		/// CostumeItem. Display items that are neither type do nothing.
		/// </summary>
		public void gevEnhance() {
			if(_displayItem is CostumeItem) {
				openEnhanceCostume();
				return;
			}
			if(_displayItem == null)
				return;
			if(_displayItem is EquipmentItem) {
				if(possibleMythUpgrade(_displayItem as EquipmentItem) == true) {
					openMythUpgradePopup();
					return;
				}
				openEnhanceMenu();
			}
		}

		/// <summary>
		/// Opens the myth option popup without checking the displayed item.
		/// </summary>
		public void gevMythOption() {
			openMythOptionPopup();
		}
	}
}
