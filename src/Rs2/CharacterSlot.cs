/*
 * Shows a player or NPC avatar in a character window and keeps its equipment and pet slot icons in
 * step with that avatar. apply stores the avatar and reloads the 3D model only when the data code
 * changes or an update is forced, then calls updateSlot. updateSlot refreshes every equip slot,
 * the weapon base icons, the equipable markers and the stats, then calls the battle power
 * callback. The gev* handlers are click entry points: equipment clicks go through setFocusItem,
 * and pet clicks open pet management, a slot purchase popup or a pet tooltip. setBattlePowerLabel
 * must be called before apply, because updateSlot calls that delegate without a null check.
 */
using UnityEngine;

namespace Rs2
{
	public class CharacterSlot : MonoBehaviour
	{
		/// <summary>
		/// Raised by setFocusItem when the owner clicks an empty equipment slot, carrying the
		/// inventory tab that holds items for that slot.
		/// </summary>
		public delegate void dClickEmptySlot(InventoryTabType tabType);

		public delegate void dClickFilledSlot();

		/// <summary>
		/// Root of the equipment slot icons, shown or hidden by showEquipmentSlot.
		/// </summary>
		[SerializeField]
		private GameObject itemSlots;

		public ShowWindowAvatar showWindowAvatar;

		public GuiAvatarInfo avatarInfo;

		[SerializeField]
		private ToolTipController tooltip;

		public dClickFilledSlot clickFilledSlot;

		public dClickEmptySlot clickEmptySlot;

		/// <summary>
		/// Called at the end of every updateSlot.
		/// </summary>
		private DialogEquipment.dBattlePowerUpdate _updateLabel;

		/// <summary>
		/// Queried in setFocusItem, outside common popups, to decide whether the tooltip treats the
		/// equipment tab as open.
		/// </summary>
		private DialogEquipment.dGetInfoTabType _currentTabType;

		/// <summary>
		/// Passed by ref to GUIObject.activate by both pet click handlers, along with _petTooltip.
		/// </summary>
		private GameObject _petTooltipObject;

		private PetToolTip _petTooltip;

		private AvatarBase _avatarBase;

		/// <summary>
		/// Set from apply's myInfo; it gates the equipable markers and the empty-slot click
		/// callback.
		/// </summary>
		private bool isMine;

		/// <summary>
		/// Recomputed only when apply reloads the model; it selects the player or NPC template in
		/// setWeaponSlotBaseIcon.
		/// </summary>
		private bool isPlayer;

		/// <summary>
		/// Chooses between displaySingle and displaySingle_AvatarInfo in setFocusItem.
		/// </summary>
		private bool _isCommonPopup;

		public void setBattlePowerLabel(DialogEquipment.dBattlePowerUpdate updateLabel)
		{
			_updateLabel = updateLabel;
		}

		public void setCurrentTabType(DialogEquipment.dGetInfoTabType tabtype)
		{
			_currentTabType = tabtype;
		}

		public void setCommonPopup(bool isCommonPopup)
		{
			_isCommonPopup = isCommonPopup;
		}

		/// <summary>
		/// Returns false and changes nothing on a null avatar. If the same data code arrives again
		/// with needUpdate false, the model is not reloaded, but the avatar reference and isMine
		/// are still replaced and the slots refreshed.
		/// </summary>
		public bool apply(AvatarBase avatarBase, bool myInfo = true, bool needUpdate = false)
		{
			if (avatarBase == null)
			{
				return false;
			}
			// Pet slots are synced from the account on every call for the owner's own info, before
			// the reload check.
			if (myInfo)
			{
				syncPetInfo(0, Singleton<Account>.instance.mainPet);
				syncPetInfo(1, Singleton<Account>.instance.subPet);
			}
			if (needUpdate || this._avatarBase == null || _avatarBase.dataCode != avatarBase.dataCode)
			{
				_avatarBase = avatarBase;
				isMine = myInfo;
				AllowEventType eventType = AllowEventType.AllRotation;
				isPlayer = (DataCode.getCodeType(this._avatarBase.dataCode) == CodeType.Value.Player);
				if (isPlayer)
				{
					showWindowAvatar.loadPlayer(avatarBase as Avatar, true, eventType, false, -1000f);
					if (MonoSingleton<SquareManager>.hasInstance() && myInfo)
					{
						SquareManager squareManager = MonoSingleton<SquareManager>.instance;
						// While fishing, the equipment model refresh is deferred by setting a flag
						// instead of running now.
						if (squareManager.localPlayer.currentState.isFishing())
						{
							squareManager.localPlayer.setRefreshEquipmentWhenExitFishing(true);
						}
						else
						{
							squareManager.localPlayer.refreshEquipModel();
						}
					}
				}
				else
				{
					showWindowAvatar.loadNpc(this._avatarBase.dataCode, true, eventType, false, -1000f, 30, 1);
				}
			}
			// Assigned again outside the reload branch so a new instance with an unchanged data
			// code still drives updateSlot.
			_avatarBase = avatarBase;
			isMine = myInfo;
			updateSlot();
			return true;
		}

		public void showEquipmentSlot(bool show)
		{
			itemSlots.SetActive(show);
		}

		public void showPetSlot(bool show)
		{
			// The global pet content switch overrides the caller and hides the slots.
			if (!PropertyTable.enablePetContent)
			{
				show = false;
			}
			// Each pet slot is toggled through the parent of its icon transform.
			for (int j = 0; j < avatarInfo.petSlots.Length; j++)
			{
				avatarInfo.petSlots[j].itemIconTransform.parent.gameObject.SetActive(show);
			}
			if (!show)
			{
				return;
			}
			GuiPetSlot[] petSlots = avatarInfo.petSlots;
			for (int i = 0; i < petSlots.Length; i++)
			{
				GuiPetSlot guiPetSlot = avatarInfo.petSlots[i];
				// Each visible slot shows its lock overlay only when isShowLockUI reports it.
				guiPetSlot.petLock.SetActive(guiPetSlot.isShowLockUI());
			}
		}

		/// <summary>
		/// Used as the purchase popup callback; the pet data is ignored and the slots are simply
		/// shown again so lock states refresh.
		/// </summary>
		public void updatePetSlot(PetData petdata)
		{
			showPetSlot(show: true);
		}

		public void updateSlot()
		{
			if (_avatarBase == null)
			{
				return;
			}
			// Walks enum values from MainWeapon while isValid holds; each value doubles as an
			// index into avatarInfo.slots.
			for (EquipSlot.Value value = EquipSlot.Value.MainWeapon; EquipSlot.isValid(value); value++)
			{
				syncEquipInfo(value, _avatarBase.getEquippedItem(value));
			}
			setWeaponSlotBaseIcon();
			// Other players' avatars never show equipable markers.
			if (!isMine)
			{
				for (int i = 0; i < avatarInfo.slots.Length; i++)
				{
					GuiEquipSlot slot = avatarInfo.slots[i];
					slot.equipableIcon.gameObject.SetActive(value: false);
				}
			}
			else
			{
				checkEquipableItem();
			}
			// Stats are refreshed against the loaded model before the battle power callback runs.
			_avatarBase.updateStats(showWindowAvatar.loadedCharacter, true, false);
			_updateLabel();
		}

		private void syncEquipInfo(EquipSlot.Value equipSlot, EquipmentItem item)
		{
			GuiEquipSlot guiEquipSlot = avatarInfo.slots[(int)equipSlot];
			guiEquipSlot.setItemInfo(item);
			if (item != null)
			{
				guiEquipSlot.playEquipFx(item);
			}
			// The attach effect is hidden on every sync; enableAttachEffect turns it back on.
			guiEquipSlot.attachEffect.gameObject.SetActive(value: false);
		}

		private void syncPetInfo(int index, PetData petData)
		{
			GuiPetSlot guiPetSlot = avatarInfo.petSlots[index];
			guiPetSlot.setPetInfo(petData, true, true);
		}

		private void setWeaponSlotBaseIcon()
		{
			// Slots 0 and 1 are treated as the main and sub weapon slots; their placeholder sprite
			// comes from the weapon types in the player or NPC template.
			GuiEquipSlot mainWeaponSlot = avatarInfo.slots[0];
			GuiEquipSlot subWeaponSlot = avatarInfo.slots[1];
			EquipType.Value mainWeaponType = EquipType.Value.Invalid;
			EquipType.Value subWeaponType = EquipType.Value.Invalid;
			NpcTemplate npcTemplate = null;
			PlayerTemplate playerTemplate = null;
			if (isPlayer)
			{
				playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(_avatarBase.dataCode);
				mainWeaponType = playerTemplate.mainWeaponEquipType;
				subWeaponType = playerTemplate.subWeaponEquipType;
			}
			else
			{
				npcTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(_avatarBase.dataCode);
				mainWeaponType = npcTemplate.mainWeaponUseType;
				subWeaponType = npcTemplate.subWeaponUseType;
			}
			if (mainWeaponSlot.weaponType != null)
			{
				mainWeaponSlot.weaponType.spriteName = EquipType.mainWeaponBaseIcon(mainWeaponType);
			}
			if (subWeaponSlot.weaponType != null)
			{
				subWeaponSlot.weaponType.spriteName = EquipType.subWeaponBaseIcon(subWeaponType);
			}
		}

		private void checkEquipableItem()
		{
			// Ten flags, one per slot index, each set when some inventory item this avatar can
			// equip at its current level fits that slot.
			bool[] usingSlot = new bool[10];
			InventoryItem[] items = Singleton<Account>.instance.inventory.getItems();
			int itemCount = items.Length;
			for (int i = 0; i < itemCount; i++)
			{
				EquipmentItem equipmentItem = items[i] as EquipmentItem;
				if (equipmentItem == null)
				{
					continue;
				}
				if (!equipmentItem.canEquip(_avatarBase) || !equipmentItem.CheckLevel(_avatarBase.currentLevel))
				{
					continue;
				}
				EquipSlot.Value equipSlot = equipmentItem.getEquipSlot();
				// An item reporting LeftRing marks both index 8 and index 9, so one ring lights
				// both ring slots.
				if (equipSlot != EquipSlot.Value.LeftRing)
				{
					usingSlot[(int)equipSlot] = true;
				}
				else
				{
					usingSlot[8] = true;
					usingSlot[9] = true;
				}
			}
			int slotCount = usingSlot.Length;
			for (int j = 0; j < slotCount; j++)
			{
				GuiEquipSlot guiEquipSlot = avatarInfo.slots[j];
				// A slot whose item icon is active never shows the marker; a spare helmet in the
				// bag does not mark an occupied helmet slot.
				if (guiEquipSlot.itemIconObject != null && guiEquipSlot.itemIconObject.activeInHierarchy)
				{
					guiEquipSlot.equipableIcon.gameObject.SetActive(value: false);
				}
				else
				{
					guiEquipSlot.equipableIcon.gameObject.SetActive(usingSlot[j]);
				}
			}
		}

		private void playEquipFx(EquipmentItem item, GameObject target)
		{
			// Animates only when isEquipNow is set, then clears the flag either way so the pop
			// plays once. Scale starts at 1.5 times the current local scale over 0.3 seconds, with
			// a curve that overshoots to about 1.09, dips to about 0.80, then settles at 1.
			if (item.isEquipNow)
			{
				TweenScale tweenScale = target.GetComponent<TweenScale>();
				if (tweenScale == null)
				{
					tweenScale = target.AddComponent<TweenScale>();
				}
				tweenScale.duration = 0.3f;
				tweenScale.from = target.transform.localScale * 1.5f;
				tweenScale.ignoreTimeScale = false;
				tweenScale.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4069866f, 1.094346f), new Keyframe(0.7382281f, 0.8008013f), new Keyframe(1f, 1f));
				tweenScale.ResetToBeginning();
				tweenScale.PlayForward();
			}
			item.isEquipNow = false;
		}

		private void setFocusItem(EquipSlot.Value equipSlot)
		{
			bool equipmentTabOn = false;
			EquipmentItem equippedItem = _avatarBase.getEquippedItem(equipSlot);
			// For an empty slot only the owner gets a callback, mapped to the inventory tab for
			// that slot; any other slot value does nothing.
			if (equippedItem == null)
			{
				if (!isMine)
				{
					return;
				}
				switch (equipSlot)
				{
				case EquipSlot.Value.MainWeapon:
					clickEmptySlot(InventoryTabType.MainWeapon);
					return;
				case EquipSlot.Value.SubWeapon:
					clickEmptySlot(InventoryTabType.SubWeapon);
					return;
				case EquipSlot.Value.Helmet:
				case EquipSlot.Value.Armor:
				case EquipSlot.Value.Gloves:
				case EquipSlot.Value.Shoes:
					clickEmptySlot(InventoryTabType.DefenceGear);
					return;
				case EquipSlot.Value.Earring:
				case EquipSlot.Value.Necklace:
				case EquipSlot.Value.LeftRing:
				case EquipSlot.Value.RightRing:
					clickEmptySlot(InventoryTabType.Accessory);
					return;
				}
				return;
			}
			// equipmentTabOn is computed only on this path, so the common popup path always passes
			// false.
			if (!_isCommonPopup)
			{
				equipmentTabOn = _currentTabType() == InfoTabType.BagTab || _currentTabType() == InfoTabType.InfoTab;
				tooltip.displaySingle(equipSlot, equippedItem, TooltipSource.CharacterSlot, showWindowAvatar.loadedCharacter, _avatarBase, isMine, equipmentTabOn, checkIsAttachEffect());
			}
			else
			{
				tooltip.displaySingle_AvatarInfo(equipSlot, equippedItem, TooltipSource.CharacterSlot, showWindowAvatar.loadedCharacter, _avatarBase, isMine, equipmentTabOn, checkIsAttachEffect());
			}
			// checkIsAttachEffect has already been read for the tooltip, so switching every effect
			// off here does not change what the tooltip received.
			enableAttachEffect(enable: false);
		}

		private void updateAbility(AvatarBase avatar)
		{
			avatar.updateStats(showWindowAvatar.loadedCharacter, true, false);
			// Renders the localized label and the power with group separators, for example 12345
			// as "12,345" in an English culture.
			avatarInfo.state.battlePower.text = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatar));
		}

		public void enableAttachEffect(bool enable)
		{
			for (EquipSlot.Value value = EquipSlot.Value.MainWeapon; EquipSlot.isValid(value); value++)
			{
				// Enabling lights only slots holding an item; disabling clears every slot.
				if (_avatarBase.getEquippedItem(value) != null || !enable)
				{
					avatarInfo.slots[(int)value].attachEffect.gameObject.SetActive(enable);
				}
			}
		}

		private bool checkIsAttachEffect()
		{
			GuiEquipSlot[] slots = avatarInfo.slots;
			for (int i = 0; i < slots.Length; i++)
			{
				// True as soon as any slot's effect object is itself active.
				if (slots[i].attachEffect.gameObject.activeSelf)
				{
					return true;
				}
			}
			return false;
		}

		public void gevRightHand()
		{
			setFocusItem(EquipSlot.Value.MainWeapon);
		}

		public void gevLeftHand()
		{
			setFocusItem(EquipSlot.Value.SubWeapon);
		}

		public void gevHelmet()
		{
			setFocusItem(EquipSlot.Value.Helmet);
		}

		public void gevArmor()
		{
			setFocusItem(EquipSlot.Value.Armor);
		}

		public void gevGloves()
		{
			setFocusItem(EquipSlot.Value.Gloves);
		}

		public void gevShoes()
		{
			setFocusItem(EquipSlot.Value.Shoes);
		}

		public void gevEarring()
		{
			setFocusItem(EquipSlot.Value.Earring);
		}

		public void gevNecklace()
		{
			setFocusItem(EquipSlot.Value.Necklace);
		}

		public void gevLeftRing()
		{
			setFocusItem(EquipSlot.Value.LeftRing);
		}

		public void gevRightRing()
		{
			setFocusItem(EquipSlot.Value.RightRing);
		}

		public void gevLeftPet()
		{
			// With no main pet, owning at least one slot opens pet management; otherwise a
			// purchase popup offers slot petSlot + 1, for example slot 1 when petSlot is 0.
			if (Singleton<Account>.instance.mainPet == null)
			{
				int petSlot = Singleton<Account>.instance.petSlot;
				if (petSlot >= 1)
				{
					MonoSingleton<DialogMenuManager>.instance.openPetManagement(null);
				}
				else
				{
					MonoSingleton<ContentManager>.instance.petSlotBuyPopup(petSlot + 1, updatePetSlot);
				}
			}
			else if (Singleton<Account>.instance.mainPet != null)
			{
				_petTooltip = GUIObject.activate<PetToolTip>(ref _petTooltipObject, "PetToolTip", base.transform);
				_petTooltip.openTooltip(Singleton<Account>.instance.mainPet, PetToolTipType.CharacterSlot);
			}
		}

		public void gevRightPet()
		{
			if (Singleton<Account>.instance.subPet == null)
			{
				int petSlot = Singleton<Account>.instance.petSlot;
				// The sub pet needs two owned slots; with petSlot 1 the popup offers slot 2.
				if (petSlot >= 2)
				{
					MonoSingleton<DialogMenuManager>.instance.openPetManagement(null);
				}
				else
				{
					MonoSingleton<ContentManager>.instance.petSlotBuyPopup(petSlot + 1, updatePetSlot);
				}
			}
			else if (Singleton<Account>.instance.subPet != null)
			{
				_petTooltip = GUIObject.activate<PetToolTip>(ref _petTooltipObject, "PetToolTip", base.transform);
				_petTooltip.openTooltip(Singleton<Account>.instance.subPet, PetToolTipType.CharacterSlot);
			}
		}

		public void gevOpenUnitforum()
		{
			// Players open the Job section, any other avatar the Supporter section.
			UnitforumType unitforumType = UnitforumType.Job;
			if (!_avatarBase.isPlayer)
			{
				unitforumType = UnitforumType.Supporter;
			}
			MonoSingleton<Four33UnitForum>.instance.open(_avatarBase.dataCode, unitforumType);
		}
	}
}
