/*
 * A Unity dialog that lists the account's pets and shows details for the one selected, including
 * its model, energy, active skill and passive options. Main and sub pets sit in two fixed slot
 * items, and dragging a pet onto them calls back into registPet. open rebuilds the sorted list
 * into _petItem before anything is selected, because selection, highlighting and scrolling all
 * look pets up in that list. While the dialog is open, a coroutine redraws active points every 30
 * seconds. Button handlers expand the pet inventory for cash, toggle sort order, and use or buy a
 * consumable that refills the selected pet's active point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Rs2.Protocol;

namespace Rs2
{
	public class DialogPetManagement : DialogBase
	{
		[Serializable]
		public struct GUIPetList
		{
			public UIDragDropRoot dragDropRoot;
			public UILabel petCount;
			public UISprite sortArrow;
		}

		/// <summary>
		/// Widgets of the detail panel; option holds one label per passive skill position, so it
		/// needs at least as many entries as the pet's passiveSkill array.
		/// </summary>
		[Serializable]
		public struct GUIPetManagement
		{
			public UILabel name;
			public UILabel skillName;
			public UILabel skillInfo;
			public UILabel energy;
			public UILabel grade;
			public UILabel[] option;
			public UIScrollView scrollview;
		}

		[SerializeField]
        private GUIPetManagement guiLinker;

		/// <summary>
		/// Index 0 shows the account's main pet and index 1 its sub pet; updatePetSlot and the
		/// refresh coroutine address both indexes directly.
		/// </summary>
		[SerializeField]
        private PetDragDropItem[] guiPetSlot;

        [SerializeField]
		private GUIPetList guiPetList;

        public ShowWindowAvatar petWindowAvatar;
        public UIScrollView petListScrollview;
        public GridController petListGridController;

        private GameObject _petTooltipObject;
        private PetToolTip _petTooltip;

        /// <summary>
        /// List items in displayed sort order, so an index here is also the item's position in the
        /// grid, which moveScrollview relies on.
        /// </summary>
        private List<PetDragDropItem> _petItem = new List<PetDragDropItem>();

        /// <summary>
        /// Set only by selectPet and cleared by open; the energy refresh and brightener handlers
        /// read it without a null check, so they rely on a pet having been selected.
        /// </summary>
        private PetData _curSelectPetData;
        public PetData getPetData { get { return _curSelectPetData; } }

        /// <summary>
        /// False by default, so the first build of the list puts the highest grade first.
        /// </summary>
        private bool _ascendingSort;

		private GameObject shopConsumableItemsPopupObject;
		private ShopConsumableItemsPopup shopConsumableItemsPopup;
		public GameObject shopConsumableItemsPrefab;

        /// <summary>
        /// Kept so onDeactivateDialogMenu can stop the otherwise endless refresh loop.
        /// </summary>
        private Coroutine _petActivePointUpdate;

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            guiPetList.dragDropRoot.enabled = true;

            init(L10n.getText("txt_ui_pet_management"), gameObject);

            uiUpdate();
        }

        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();

            open();
        }

        public override void onDeactivateDialogMenu()
        {
            base.onDeactivateDialogMenu();

            guiPetList.dragDropRoot.enabled = false;

            // Clears the inventory's new-pet markers once the player leaves the dialog.
            Singleton<Account>.instance.petInventory.removeNewPetKeys();

            if (_petActivePointUpdate != null)
            {
                StopCoroutine(_petActivePointUpdate);
                _petActivePointUpdate = null;
            }
        }

        public override void closeDialogMenu()
        {
            base.closeDialogMenu();

            // Pets are respawned in the square only when a square manager instance already exists.
            if (MonoSingleton<SquareManager>.hasInstance())
            {
				MonoSingleton<SquareManager>.instance.respawnPets(true);
            }
        }

		public override void revertPartyInfo()
		{
			base.revertPartyInfo();
		}

		/// <summary>
		/// When the app resumes (pauseState false), any item left under the drag-drop root is
		/// destroyed.
		/// </summary>
		private void OnApplicationPause(bool pauseState)
		{
			if (!pauseState)
			{
				releaseDropItems();
			}
		}

		private void Update()
		{
			// A second finger on the screen discards any dragged copies, checked every frame.
			if (Input.touchCount > 1)
			{
				releaseDropItems();
			}
		}

        /// <summary>
        /// With no pets the dialog closes itself. Otherwise updatePetList must run first, because
        /// the selection step reads _petItem[0] or searches _petItem. Without an argument the top
        /// item of the sorted list is selected; a given pet is selected and scrolled to.
        /// </summary>
        public void open(PetData petData = null)
        {
            // Cleared before the list is rebuilt, so selectPet does not try to unhighlight an item
            // from the old list that findPetDragItem could no longer find.
            _curSelectPetData = null;

            if (Singleton<Account>.instance.petInventory.petCount > 0)
            {
                updatePetList();
                updatePetSlot();
                updateGUI();

                if (petData == null)
                {
                    selectPet(_petItem[0]._petData);
                }
                else
                {
                    selectPetMoveScroll(petData);
                }

                _petActivePointUpdate = StartCoroutine(updatePetActivePoint());

                displayPetManagementHelpPage();
            }
            else
            {
                closeDialogMenu();
            }
        }

        /// <summary>
        /// Redraws the list item of the given pet, which must be in the current list, and then both
        /// slots; a null pet refreshes only the slots.
        /// </summary>
        public void updateListPetInfo(PetData petData)
        {
            if (petData != null)
            {
                PetDragDropItem petDragItem = findPetDragItem(petData.petId);
                petDragItem.petSlot.setPetInfo(petData, false, true);
            }

            updatePetSlot();
        }

        private void updatePetSlot()
        {
            guiPetSlot[0].updatePetContents(Singleton<Account>.instance.mainPet, true);
            guiPetSlot[1].updatePetContents(Singleton<Account>.instance.subPet, true);

            // Callbacks are rewired on every call; slot items select with scrolling, because the
            // matching list item may be off screen.
            for (int i = 0; i < guiPetSlot.Length; i++)
            {
                guiPetSlot[i].registPet = registPet;
                guiPetSlot[i].selectPet = selectPetMoveScroll;

                guiPetSlot[i]._isSlot = true;
                guiPetSlot[i].petSlot.petLock.SetActive(guiPetSlot[i].petSlot.isShowLockUI());
            }
        }
        
        private void updatePetList()
        {
            // Both the tracking list and the grid are emptied, so they stay index-aligned after
            // the rebuild.
            _petItem.Clear();
            petListGridController.removeAllItem();

            PetData[] pets = Singleton<Account>.instance.petInventory.getPets();

            // Sorting a copy leaves the array returned by the inventory in its own order.
            List<PetData> petList = new List<PetData>(pets);

            petList.Sort(sortPet);

            for (int i = 0; i < petList.Count; i++)
            {
                addPetItem(petList[i]);
            }

            petListGridController.reposition();
            petListScrollview.ResetPosition();
        }

        private void addPetItem(PetData petData)
        {
            GameObject petItemObject = petListGridController.addItem();
            PetDragDropItem petDragItem = petItemObject.GetComponent<PetDragDropItem>();

            petDragItem.updatePetContents(petData);
            // List items select without scrolling, since they are already visible when tapped.
            petDragItem.selectPet = selectPet;
            petDragItem.registPet = registPet;

            _petItem.Add(petDragItem);
        }
        
        /// <summary>
        /// Grade decides the order, descending unless _ascendingSort is set, and equal grades put
        /// the larger petId first in both modes. Example: pets A(grade 5, id 10), B(grade 5, id 20)
        /// and C(grade 3, id 30) sort to B, A, C when descending and to C, B, A when ascending.
        /// </summary>
        private int sortPet(PetData lhs, PetData rhs)
        {
            if (_ascendingSort)
            {
                if (lhs.grade > rhs.grade)
                {
                    return 1;
                }
                else if (lhs.grade < rhs.grade)
                {
                    return -1;
                }
                else
                {
                    if (lhs.petId > rhs.petId)
                    {
                        return -1;
                    }

                    return lhs.petId < rhs.petId ? 1 : 0;
                }
            }
            else
            {
                if (lhs.grade > rhs.grade)
                {
                    return -1;
                }
                else if (lhs.grade < rhs.grade)
                {
                    return 1;
                }
                else
                {
                    if (lhs.petId < rhs.petId)
                    {
                        return 1;
                    }

                    return lhs.petId > rhs.petId ? -1 : 0;
                }
            }
        }

        private void selectPet(PetData petData)
        {
            if (petData == null)
            {
                return;
            }

            // The previous highlight is removed before the new one is shown, so only one item
            // appears selected.
            if (_curSelectPetData != null)
            {
                findPetDragItem(_curSelectPetData.petId).showSelectEffect(false);
            }

            findPetDragItem(petData.petId).showSelectEffect(true);

            _curSelectPetData = petData;

            // Loads the pet's model into the avatar window and allows only vertical rotation.
            petWindowAvatar.loadNpc(petData.getNpcCode(), true, AllowEventType.JustVerticalRotation, false);

            updatePetInfo();

            // Resets the detail scroll view so the newly selected pet's info starts at the top.
            guiLinker.scrollview.ResetPosition();
        }

        private void selectPetMoveScroll(PetData petData)
        {
            selectPet(petData);

            // With nine or fewer items no scroll movement is made.
            if (_petItem.Count > 9)
            {
                moveScrollview();
            }
        }

        /// <summary>
        /// Each item is 138.5 units wide, so the target x is -index * 138.5, clamped to the last
        /// position that still fills nine items. Example: 12 items with index 10 gives x = -1385,
        /// and the minimum is 3 * -138.5 = -415.5, so x is clamped to -415.5. A pet that is not
        /// found gives index 0 and scrolls to the start. SpringPanel animates there at strength 8.
        /// </summary>
        private void moveScrollview()
        {
            float offset = 138.5f;
            int index = findPetIndex(_curSelectPetData.petId);

            Vector2 position = petListScrollview.transform.localPosition;
            position.x = index * -offset;

            // 스크롤 최대치
            float minScroll = (_petItem.Count - 9) * -offset;

            if (position.x < minScroll)
            {
                position.x = minScroll;
            }

            SpringPanel.Begin(petListScrollview.gameObject, position, 8f);
        }

        private void updatePetInfo()
        {
            guiLinker.name.text = ContentHelper.Pet.getPetName(_curSelectPetData);
            // Energy is shown as current/max, e.g. "40/100".
            guiLinker.energy.text = string.Format("{0}/{1}", _curSelectPetData.activePoint, _curSelectPetData.petTemplate.maxActivePoint);
            // Produces text like "Lv3.<skill description>", with the description taken from the
            // template's active skill group at the pet's skill level.
            guiLinker.skillInfo.text = string.Format("Lv{0}.{1}", _curSelectPetData.skillLevel,
                L10n.parseSubDescText((DataCode.Value)_curSelectPetData.petTemplate.activeSkillGroup, _curSelectPetData.skillLevel,
                    Colors.normalColor, 1, 4));
            guiLinker.grade.text = ContentHelper.Pet.getPetGradeName(_curSelectPetData.grade);

            DataCode.Value passive;
            for (int i = 0; i < _curSelectPetData.passiveSkill.Length; i++)
            {
                // An empty passive position (code 0) shows the default text for grade i + 1, so
                // position 0 uses grade 1.
                if (_curSelectPetData.passiveSkill[i] == 0)
                {
                    guiLinker.option[i].text = ContentHelper.Pet.petDefaltOption((ItemGrade.Value)(i + 1));
                    continue;
                }

                passive = _curSelectPetData.passiveSkill[i];

                EquipOptionTemplate template = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(passive);
                DataCode.Value passiveBufCode = template.getBuffCode();

                // Options whose template yields an invalid buff code are skipped, and that label's
                // text is not set here.
                if (!DataCode.isValid(passiveBufCode))
                {
                    continue;
                }

                // Text and color both come from the option template's grade.
                guiLinker.option[i].text = Colors.makeColorNGUIText(L10n.parseDescText(passiveBufCode, 0, Colors.getOptionGradeColor(template.equipOptionGrade)), Colors.getOptionGradeColor(template.equipOptionGrade));
            }
        }

        /// <summary>
        /// Called after a slot change. It redraws the list items of the pets now in the slots, then
        /// the given pet's item and, through updateListPetInfo, the slots again.
        /// </summary>
        private void registPet(PetData petData)
        {
            for (int i = 0; i < guiPetSlot.Length; i++)
            {
                PetData slotPetData = guiPetSlot[i]._petData;

                if (slotPetData == null)
                {
                    continue;
                }

                PetDragDropItem petDragItem = findPetDragItem(slotPetData.petId);
                petDragItem.petSlot.setPetInfo(slotPetData, false, true);
            }

            updateListPetInfo(petData);
        }

        /// <summary>
        /// Linear search by petId that returns null when the pet is not in the current list.
        /// </summary>
        private PetDragDropItem findPetDragItem(ulong petId)
        {
            for (int i = 0; i < _petItem.Count; i++)
            {
                if (_petItem[i]._petData.petId == petId)
                {
                    return _petItem[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns 0 for a pet that is not found, which moveScrollview treats as the first
        /// position.
        /// </summary>
        private int findPetIndex(ulong petId)
        {
            for (int i = 0; i < _petItem.Count; i++)
            {
                if (_petItem[i]._petData.petId == petId)
                {
                    return i;
                }
            }

            return 0;
        }

		private void releaseDropItems()
		{
            // Returns early when the root has no children, so nothing is searched.
            if (guiPetList.dragDropRoot.transform.childCount <= 0)
            {
                return;
            }

            PetDragDropItem[] items;
			items = guiPetList.dragDropRoot.transform.GetComponentsInChildren<PetDragDropItem>();
			for (int i = 0, icount = items.Length; i < icount; ++i) {
				NGUITools.Destroy(items[i].gameObject);	
			}
		}

		private void updateGUI()
		{
			// The arrow is unflipped for ascending order and flipped vertically for descending
			// order.
			guiPetList.sortArrow.flip = _ascendingSort == true ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Vertically;
			// Shows the number of pets against the inventory's slot limit, e.g. "12/30".
			guiPetList.petCount.text = string.Format("{0}/{1}", Singleton<Account>.instance.petInventory.petCount, Singleton<Account>.instance.petInventory.getMaxInvenSlotCount());
		}

		#region Button Function
		private void buyBrightener()
		{
			// The popup object is created on first use and reused through the ref field
			// afterwards.
			shopConsumableItemsPopup = GUIObject.activate<ShopConsumableItemsPopup>(ref shopConsumableItemsPopupObject, shopConsumableItemsPrefab, transform);
			shopConsumableItemsPopup.gameObject.SetActive(true);
			// Uses the same 101 that gevBrightener combines with 7 to look up the item.
			shopConsumableItemsPopup.update(ConsumableItemType.Value.Shoes, 101);
		}

		/// <summary>
		/// Asks for confirmation, showing the owned amount, and acts only on Yes. After the server
		/// accepts the request, one item is removed locally and the pet's template maximum is added
		/// to its active point. Then the detail panel, the list item and the slots are redrawn.
		/// </summary>
		private void useBrightener(InventoryItem item)
        {
            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_pet_usebrightener"), item.amount), action =>
            {
                if (action == MessageBoxAction.Yes)
                {
                    MonoSingleton<ContentManager>.instance.reqUsePetItem(_curSelectPetData.petId, item.itemId, () =>
                    {
                        Singleton<Account>.instance.inventory.decreaseAmount(item.itemCode, 1);
                        _curSelectPetData.addActivePoint(_curSelectPetData.petTemplate.maxActivePoint);

                        updatePetInfo();
                        updateListPetInfo(_curSelectPetData);
                        updatePetSlot();
                    });
                }
            });
        }

        private IEnumerator updatePetActivePoint()
        {
            int i = 1;

            // i never changes, so the loop ends only through StopCoroutine or when the component
            // stops running coroutines.
            while (i != 0)
            {
                yield return new WaitForSeconds(30.0f);

                for (int j = 0; j < _petItem.Count; ++j)
                {
                    // Each pet's active point is recomputed first, so the list, slots and energy
                    // label all show the updated value.
                    _petItem[j]._petData.updateActivePoint();

                    _petItem[j].petSlot.setPetInfo(_petItem[j]._petData, false, false);
                }

                guiPetSlot[0].petSlot.setPetInfo(Singleton<Account>.instance.mainPet, true, false);
                guiPetSlot[1].petSlot.setPetInfo(Singleton<Account>.instance.subPet, true, false);

                guiLinker.energy.text = string.Format("{0}/{1}", _curSelectPetData.activePoint, _curSelectPetData.petTemplate.maxActivePoint);
            }
        }

        private void displayPetManagementHelpPage()
        {
            // The flag is saved before the help page opens, so the page appears automatically only
            // once.
            if (Settings.isDisplayedHelpPage(TutorialCategory.petManagement) == false)
            {
                Settings.setDisplayedHelpPage(TutorialCategory.petManagement, true);
            }
            else
            {
                return;
            }

            gevHelp();
        }

        #region Event
        public void gevPetInventoryExpand()
        {
            // Expansion stops at the table's maximum count, and an OK message is shown instead.
            if (Singleton<Account>.instance.petExpandCount >= PropertyTable.petExpandMaxCount)
            {
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_extension_max"));
                return;
			}

			Account account = Singleton<Account>.instance;

            // The price grows linearly with the count: after two expansions the next one costs 3 *
            // costPetExpandRatio.
            int expandCount = account.petExpandCount + 1;
            uint expandCost = PropertyTable.costPetExpandRatio * (uint)expandCount;

            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Cash, expandCost,
				L10n.getText("txt_ui_purchase_bag_pet"),
				L10n.getText("txt_ui_bag_petextension"),
                (clickedType) =>
                {
                    // Only a confirmed purchase sends the request; every other button result does
                    // nothing.
                    if (clickedType == PaymentMessageBoxAction.PurchaseOk)
                    {
						MonoSingleton<SessionManager>.instance.expandPetInventory(Singleton<Account>.instance.id, (requestResultCode, value, retryCallback) =>
						{
							// On success the cash spend is recorded and the new count stored; on
							// failure the error code and retry callback go to the session manager.
							// The header is redrawn in both cases.
							if (SessionManager.isOK(requestResultCode))
							{
								MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, expandCost);
								account.setPetBagExpandCount((byte)expandCount);
							}
							else
							{
								MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
							}

							updateGUI();
						});
                    }
                }
			);
        }

        /// <summary>
        /// Flips the order, rebuilds the list, updates the arrow, and selects the new top item.
        /// </summary>
        public void gevSortPet()
        {
            _ascendingSort = !_ascendingSort;
            updatePetList();

            updateGUI();

            selectPet(_petItem[0]._petData);
        }

        public void gevManagement()
        {
            // Creates the tooltip from the resource named "PetToolTip" on first use and reuses it
            // afterwards.
            _petTooltip = GUIObject.activate<PetToolTip>(ref _petTooltipObject, "PetToolTip", transform);
            _petTooltip.openTooltip(_curSelectPetData, PetToolTipType.PetInventory);
        }

        public void gevBrightener()
        {
            // A pet already at its maximum active point gets a message instead of the item.
            if (_curSelectPetData.activePoint >= _curSelectPetData.maxActivePoint)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_pet_maxactivepoint"));
                return;
            }

            DataCode.Value itemCode = ConsumableItemCode.getDataCode(7, 101);
            InventoryItem item = Singleton<Account>.instance.inventory.getItem(itemCode);

            // Without the item, or with an amount of zero or less, the shop popup opens instead of
            // the use prompt.
            if (item == null || item.amount <= 0)
            {
                buyBrightener();
            }
            else
            {
                useBrightener(item);
            }
        }

        public void gevHelp()
        {
            openHelpPage(TutorialCategory.petManagement);
        }
        #endregion
		#endregion
	}
}
