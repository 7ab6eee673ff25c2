/*
 * Shows one pet's details in a tooltip panel and offers actions that depend on how the tooltip was
 * opened. openTooltip stores the pet and the tooltip type, fills the labels, icon, skills and
 * options through setPetInfo, chooses the visible buttons in setButtonUI, and starts a coroutine
 * that redraws the active-point label every 30 seconds until the object is disabled. The gev
 * button handlers send lock, farewell and item-use requests through shared managers, and their
 * callbacks update the pet, the account inventory and any open pet or equipment dialog.
 * Registration and release are passed to whoever subscribes to the public delegates. Most handlers
 * read _petData, so openTooltip must run before them.
 */
using Rs2;
using Rs2.Protocol;
using System;
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class PetToolTip : MonoBehaviour
    {
        /// <summary>
        /// Callbacks assigned by the opener: the first two run with the current pet when the
        /// registration or release button is used, the third after a lock change succeeds.
        /// </summary>
        public delegate void onRegistration(PetData petData);
        public delegate void onRelease(PetData petData);
        public delegate void onRefreshLockState(ulong targetPetId, byte lockState);

        [SerializeField]
        GUIPetTooltip petInfo;

        [SerializeField]
        GUIPetFarewell petFarewellInfo;

        public GameObject petFarewellPopup;

        /// <summary>
        /// Set on each openTooltip call; it decides the button layout, the background height, the
        /// option highlight and whether gevLock is refused.
        /// </summary>
        PetToolTipType _curTooltipType;

        /// <summary>
        /// The shop popup is kept in these fields across calls and passed by ref to
        /// GUIObject.activate, which builds it from shopConsumableItemsPrefab under this tooltip.
        /// </summary>
        GameObject shopConsumableItemsPopupObject = null;
        ShopConsumableItemsPopup shopConsumableItemsPopup = null;
        public GameObject shopConsumableItemsPrefab = null;

        GameObject itemIconObject = null;
        InventoryItemIcon _itemIcon = null;
        PetData _petData = null;
        Coroutine _petActivePointUpdate = null;

        /// <summary>
        /// Awake overwrites this default with baseBG's height from the scene, so setButtonUI can
        /// restore that height after a Result tooltip has enlarged the background.
        /// </summary>
        int originBaseBGSize = 366;

        public PetData getPetData
        {
            get { return _petData; }
        }

        public onRegistration OnRegistration;
        public onRelease OnRelease;
        public onRefreshLockState OnRefreshLockState;

        void Awake()
        {
            // Routing the depth object's close event to GUIClose makes an outside close request
            // deactivate this tooltip like the close button does.
            var depthObject = gameObject.GetComponent<GUIDepthObject>();
            if (null != depthObject)
            {
                depthObject.closeEvent = GUIClose;
            }
            originBaseBGSize = petInfo.baseBG.height;
        }

        private void OnDisable()
        {
            // Clearing the handle after stopping keeps it null until openTooltip starts the next
            // refresh loop.
            if (null != _petActivePointUpdate)
                StopCoroutine(_petActivePointUpdate);
            _petActivePointUpdate = null;
        }

        public void openTooltip(PetData petData, PetToolTipType type)
        {
            // Both fields must be set before setPetInfo and setButtonUI, which read them.
            _curTooltipType = type;
            _petData = petData;

            setPetInfo();
            setButtonUI();

            // The farewell popup starts hidden on every open and is shown only by gevGotoFarewell.
            petFarewellPopup.SetActive(false);
            _petActivePointUpdate = StartCoroutine(updateActivePoint());
        }

        /// <summary>
        /// True when the pet equals either the account's main or sub pet by ==; an empty slot is
        /// skipped rather than compared.
        /// </summary>
        bool isEquipedPet()
        {
            bool equiped = false;
            if (null != Singleton<Account>.instance.mainPet)
                equiped |= Singleton<Account>.instance.mainPet == _petData;
            if (null != Singleton<Account>.instance.subPet)
                equiped |= Singleton<Account>.instance.subPet == _petData;

            return equiped;
        }

        void setPetInfo()
        {
            petInfo.lockObject.SetActive(_petData.isLock);
            petInfo.name.text = ContentHelper.Pet.getPetName(_petData);
            petInfo.grade.text = ContentHelper.Pet.getPetGradeName(_petData.grade);

            petInfo.equiped.SetActive(isEquipedPet());

            setPetIcon();
            setPetActiveSkill();
            setPetOption();
            setActingPower();
        }

        void setPetIcon()
        {
            _itemIcon = GUIObject.activate<InventoryItemIcon>(ref itemIconObject, "InventoryItemIcon", petInfo.itemIconTransform);

            _itemIcon.setPetInfo(_petData, true, false);
            _itemIcon.setItemEquipState(ItemState.Equipable);
        }

        void setPetActiveSkill()
        {
            // The template's activeSkillGroup is used as the data code for both the skill name and
            // the description, and the description is parsed with the pet's skill level.
            DataCode.Value activeSkillCode = (DataCode.Value)_petData.petTemplate.activeSkillGroup;
            petInfo.skillName.text = L10n.getDataCodeName(activeSkillCode);
            petInfo.skillInfo.text = L10n.parseSubDescText(activeSkillCode, (int)_petData.skillLevel, Colors.normalColor, 1, 4);
        }

        void setPetOption()
        {
            // petInfo.option and petInfo.optionScale must have at least as many entries as
            // passiveSkill, since index i is used in all three.
            for (int i = 0; i < _petData.passiveSkill.Length; i++)
            {
                if (DataCode.Value.None == (DataCode.Value)_petData.passiveSkill[i])
                {
                    // An empty slot shows the default option text for grade i + 1 (slot 0 uses
                    // grade 1), and its tween is disabled with the scale reset to one.
                    petInfo.option[i].text = ContentHelper.Pet.petDefaltOption((ItemGrade.Value)(i + 1));
                    petInfo.optionScale[i].enabled = false;
                    petInfo.optionScale[i].value = Vector3.one;
                    continue;
                }

                DataCode.Value passiveSkillCode = (DataCode.Value)_petData.passiveSkill[i];

                EquipOptionTemplate equipOption = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(passiveSkillCode);

                DataCode.Value buffCode = equipOption.getBuffCode();

                // When the option's buff code is not valid, the slot's label and tween are left as
                // they were.
                if (DataCode.isValid(buffCode))
                {
                    petInfo.option[i].text = Colors.makeColorNGUIText(L10n.parseDescText(buffCode, 0, Colors.getOptionGradeColor(equipOption.equipOptionGrade))
                                    , Colors.getOptionGradeColor(equipOption.equipOptionGrade));
                    // The tween runs only in a Result tooltip and only on the slot whose index is
                    // grade minus one; a grade 3 pet highlights slot 2.
                    petInfo.optionScale[i].enabled =
                        _curTooltipType == PetToolTipType.Result && i == _petData.grade -1;
                }
            }
        }

        void setActingPower()
        {
            // Writes current over maximum, such as "12/50"; the refresh coroutine and brightener
            // use call it again.
            petInfo.energy.text = string.Format("{0}/{1}", _petData.activePoint, _petData.petTemplate.maxActivePoint);
        }

        void setButtonUI()
        {
            // CharacterSlot, Release and Registeration share one outer case and a nested switch
            // picks the layout; a type with no case leaves the buttons as they were.
            switch (_curTooltipType)
            {
                case PetToolTipType.PetInventory:
                    {
                        setButtonInventory();
                    }
                    break;
                case PetToolTipType.CharacterSlot:
                case PetToolTipType.Release:
                case PetToolTipType.Registeration:
                    {
                        switch (_curTooltipType)
                        {
                            case PetToolTipType.CharacterSlot:
                                {
                                    setButtonSlot();
                                }
                                break;
                            case PetToolTipType.Release:
                                {
                                    setGrowthButtons(false);
                                    break;
                                }
                            case PetToolTipType.Registeration:
                                {
                                    setGrowthButtons(true);
                                    break;
                                }
                        }

                    }
                    break;
                case PetToolTipType.Result:
                    {
                        hideAllButtons();
                        break;
                    }
            }

            // Result uses baseBGSizeForResult (447 unless set in the inspector); every other type
            // gets back the height read in Awake.
            if (_curTooltipType == PetToolTipType.Result)
                petInfo.baseBG.height = petInfo.baseBGSizeForResult;
            else
                petInfo.baseBG.height = originBaseBGSize;
        }

        /// <summary>
        /// The character slot layout shows only the management link.
        /// </summary>
        void setButtonSlot()
        {
            petInfo.farewell.SetActive(false);
            petInfo.growth.SetActive(false);
            petInfo.management.SetActive(true);
            petInfo.RegisterationButton.SetActive(false);
            petInfo.ReleaseButton.SetActive(false);
        }

        /// <summary>
        /// The inventory layout shows the farewell and growth buttons and hides the rest.
        /// </summary>
        void setButtonInventory()
        {
            petInfo.farewell.SetActive(true);
            petInfo.growth.SetActive(true);
            petInfo.management.SetActive(false);
            petInfo.RegisterationButton.SetActive(false);
            petInfo.ReleaseButton.SetActive(false);
        }
        /// <summary>
        /// Exactly one of the registration and release buttons is shown, chosen by the flag; the
        /// other three are hidden.
        /// </summary>
        void setGrowthButtons(bool isRegistration)
        {
            petInfo.farewell.SetActive(false);
            petInfo.management.SetActive(false);
            petInfo.growth.SetActive(false);
            petInfo.RegisterationButton.SetActive(isRegistration);
            petInfo.ReleaseButton.SetActive(!isRegistration);
        }

        void hideAllButtons()
        {
            petInfo.farewell.SetActive(false);
            petInfo.growth.SetActive(false);
            petInfo.management.SetActive(false);
            petInfo.RegisterationButton.SetActive(false);
            petInfo.ReleaseButton.SetActive(false);
        }

        /// <summary>
        /// Refreshes this pet's entry in the pet menu dialog; does nothing when the dialog manager
        /// returns no DialogPetManagement for that menu.
        /// </summary>
        void updatePetManagementInfo()
        {
            DialogPetManagement dialog = null;

            dialog = MonoSingleton<DialogMenuManager>.instance.getDialogBase(SceneSubType.PetMenu) as DialogPetManagement;
            if (dialog == null)
                return;

            dialog.updateListPetInfo(_petData);
        }

        /// <summary>
        /// Reloads the equipment dialog's current avatar so its pet display picks up changed data;
        /// skipped when that dialog is not found.
        /// </summary>
        void updateCharacterSlotInfo()
        {
            DialogEquipment dialogEquipment = MonoSingleton<DialogMenuManager>.instance.getDialogBase(SceneSubType.InventoryMenu) as DialogEquipment;
            if (null != dialogEquipment)
            {
                dialogEquipment.reloadAvatar(dialogEquipment.currentAvatar.dataCode);
            }
        }

        /// <summary>
        /// Opens the pet management dialog with a null argument; used after a farewell has removed
        /// the pet.
        /// </summary>
        void openPetManagementInfo()
        {
            DialogPetManagement dialog = null;

            dialog = MonoSingleton<DialogMenuManager>.instance.getDialogBase(SceneSubType.PetMenu) as DialogPetManagement;
            if (dialog == null)
                return;

            dialog.open(null);
        }

        #region COMMON UTIL
        void buyBrightener()
        {
            // Consumable type Shoes with id 101 is the same item code gevBrightener looks up in
            // the inventory.
            shopConsumableItemsPopup = GUIObject.activate<ShopConsumableItemsPopup>(ref shopConsumableItemsPopupObject, shopConsumableItemsPrefab, transform);

            shopConsumableItemsPopup.gameObject.SetActive(true);
            shopConsumableItemsPopup.update(ConsumableItemType.Value.Shoes, 101, null);
        }

        void useBrightener(InventoryItem item)
        {
            // The confirmation text is formatted with the count held; nothing is sent unless the
            // player answers Yes.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_pet_usebrightener"), item.amount), (action) =>
            {
                if (action == MessageBoxAction.Yes)
                {
                    MonoSingleton<ContentManager>.instance.reqUsePetItem(_petData.petId, item.itemId, () =>
                    {
                        // The success callback adds the template's full maximum to the pet's
                        // active points, then redraws the views of whichever menu is current.
                        _petData.addActivePoint(_petData.petTemplate.maxActivePoint);

                        if (MonoSingleton<DialogMenuManager>.instance.currnetMenu == SceneSubType.PetMenu)
                        {
                            updatePetManagementInfo();
                            setActingPower();
                            _itemIcon.setPetInfo(_petData, true, false);
                        }
                        else
                        {
                            // Outside the pet menu, a missing dialog manager returns before any
                            // refresh and before the inventory count is decreased.
                            if (!MonoSingleton<DialogMenuManager>.hasInstance())
                                return;

                            updateCharacterSlotInfo();
                            setActingPower();
                            _itemIcon.setPetInfo(_petData, true, false);
                        }
                        // The local item count drops by one only after the server confirmed the
                        // use.
                        Singleton<Account>.instance.inventory.decreaseAmount(item.itemCode, 1);
                    });

                }
            });
        }

        void openPetGrowthMenu()
        {
            // The tooltip closes first, then the growth dialog opens in Evolution mode for this
            // pet.
            gevClose();
            MonoSingleton<DialogMenuManager>.instance.openPetGrowth(DialogPetGrowth.PetGrowthType.Evolution, _petData);
        }


        IEnumerator updateActivePoint()
        {
            // The first wait comes before any update because openTooltip has just drawn the value;
            // one WaitForSeconds is reused for every 30-second step.
            var wfs = new WaitForSeconds(30.0f);
            yield return wfs;
            while (true)
            {
                // The loop has no exit; it ends only when OnDisable stops it.
                _petData.updateActivePoint();
                setActingPower();
                yield return wfs;
            }
        }


        #endregion

        #region EVENTS

        public void gevClose()
        {
            // Deactivation triggers OnDisable, which stops the active-point refresh.
            gameObject.SetActive(false);
        }

        public void gevGotoFarewell()
        {
            // The popup is shown before its labels are filled, in the same frame.
            petFarewellPopup.SetActive(true);

            string[] materialAndAmount = null;
            // Uses PropertyLookUp when its instance exists, otherwise PropertyTable; either way
            // the value is a '/'-separated list with one entry per grade.
            if (MonoSingleton<PropertyLookUp>.instance == null)
                materialAndAmount = PropertyTable.getValue("count.pet.delete.get.material").Split('/');
            else
                materialAndAmount = MonoSingleton<PropertyLookUp>.instance.getValue("count.pet.delete.get.material", PropertyLookUp.PetKey).Split('/');

            // Grade 2 reads the second entry; a grade below 1 or above the entry count, or a
            // non-numeric entry, throws here.
            int materialAmount = System.Convert.ToInt32(materialAndAmount[_petData.grade - 1]);

            petFarewellInfo.itemAmount.text = "x" + materialAmount;
            petFarewellInfo.farewellInfo.text = string.Format(L10n.getText("txt_msg_farewellinfo"), ContentHelper.Pet.getPetName(_petData));
        }

        public void gevGotoGrowth()
        {
            // A locked pet cannot be used as growth material, so the player gets a message and the
            // menu is not opened.
            if (_petData.isLock)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cant_insert_locked_pet")
                    , null);
                return;
            }

            openPetGrowthMenu();
        }

        public void gevGotoManagement()
        {
            // Closes first, then opens pet management with this pet.
            gevClose();
            MonoSingleton<DialogMenuManager>.instance.openPetManagement(_petData);
        }

        /// <summary>
        /// Checks run in order (main pet, sub pet, lock) and the first match shows its message and
        /// stops; only a pet passing all three is sent.
        /// </summary>
        public void gevFarewell()
        {
            if (null != Singleton<Account>.instance.mainPet)
            {
                if (_petData == Singleton<Account>.instance.mainPet)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_pet_notfarewellisequiped")
                        , null);
                    return;
                }
            }

            // No null check is needed here: with no sub pet the comparison against the current pet
            // is simply false.
            if (_petData == Singleton<Account>.instance.subPet)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_pet_notfarewellisequiped")
                    , null);
                return;
            }


            if (_petData.isLock)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_pet_notfarewellislock")
                    , null);
                return;
            }

            // GUIFarewellOK receives the result and handles both success and error.
            MonoSingleton<SessionManager>.instance.farewell(Singleton<Account>.instance.id
                , _petData.petId
                , _petData.grade
                , GUIFarewellOK);
        }

        public void gevLock()
        {
            // Pets in the Release tooltip cannot change lock state here.
            if (_curTooltipType ==  PetToolTipType.Release)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cant_lock_insertd_pet")
                , null);
                return;
            }

            int toggleState;
            // A lock state of 1 becomes 0; any other value, including 0, becomes 1.
            if (_petData.lockState == (byte)1)
                toggleState = 0;
            else
                toggleState = 1;

            var state = toggleState;

            // The chosen state is captured by the callback and applied locally only after the
            // server reports success.
            MonoSingleton<SessionManager>.instance.lockPet(Singleton<Account>.instance.id
                , _petData.petId
                , (byte)state
                , (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        _petData.setLockState((byte)state);

                        // Subscribers are told the new state before the tooltip and dialogs
                        // refresh.
                        if (OnRefreshLockState != null)
                            OnRefreshLockState(_petData.petId, _petData.lockState);

                        petInfo.lockObject.SetActive(_petData.isLock);

                        updatePetManagementInfo();
                        updateCharacterSlotInfo();

                        _itemIcon.setPetInfo(_petData, true, false);

                        // Only the Registeration tooltip rebuilds its buttons after the change.
                        if (_curTooltipType == PetToolTipType.Registeration)
                            setButtonUI();
                    }
                    else
                    {
                        // Failures are handed to the session manager together with retryCallback,
                        // so the request can be resent.
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    }
                });
        }

        public void gevBrightener()
        {
            // A pet already at or above its maximum active points cannot use the item.
            if (_petData.activePoint >= _petData.maxActivePoint)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_pet_maxactivepoint")
                    , null);
                return;
            }

            var item = Singleton<Account>.instance.inventory.getItem(ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.Shoes, 101));

            // A missing entry and an entry with zero or fewer items both open the shop; only a
            // positive count goes to the use confirmation.
            if (null == item)
            {
                buyBrightener();
            }
            else
            {
                if (item.amount <= 0)
                {
                    buyBrightener();
                }
                else
                {
                    useBrightener(item);
                }
            }
        }

        /// <summary>
        /// The tooltip closes after the callback even when nobody subscribed.
        /// </summary>
        public void gevRegistration()
        {

            if (null != OnRegistration)
            {
                OnRegistration(_petData);
            }

            gevClose();
        }

        /// <summary>
        /// Same pattern as registration: notify any subscriber with the pet, then close.
        /// </summary>
        public void gevRelease()
        {
            if (null != OnRelease)
            {
                OnRelease(_petData);
            }

            gevClose();
        }


        void GUIClose()
        {
            gevClose();
        }
        /// <summary>
        /// Callback for the farewell request; value carries the reward item from the server.
        /// </summary>
        void GUIFarewellOK(RequestResultCode requestResultCode, ItemInfo value, Action retryCallback)
        {
            InventoryItem item;

            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
            }
            else
            {
                // With zero light stones held, a new inventory entry is created from the reply;
                // otherwise the existing entry is looked up and its amount set to the server's
                // count, not added to.
                var brightenerAmount = (int)Singleton<Account>.instance.lightStoneAmount;
                if (0 == brightenerAmount)
                {
                    Singleton<Account>.instance.inventory.createItem(value, true);
                }
                else
                {
                    item = Singleton<Account>.instance.inventory.getItem((DataCode.Value)value.itemCode);
                    item.setAmount(value.itemCount);
                }
                // The pet leaves the local pet inventory only on success, and then the tooltip
                // closes and the management dialog reopens.
                Singleton<Account>.instance.petInventory.removePet(_petData.petId);

                gevClose();
                openPetManagementInfo();
            }
        }
        #endregion
        /// <summary>
        /// Scene references filled in the inspector; option and optionScale must line up index for
        /// index with the pet's passive skill slots.
        /// </summary>
        [Serializable]
        public class GUIPetTooltip
        {
            public GameObject equiped;
            public GameObject lockObject;

            public UILabel name;
            public UILabel skillName;
            public UILabel skillInfo;
            public UILabel energy;
            public UILabel grade;
            public UILabel[] option;
            public TweenScale[] optionScale;

            public GameObject farewell;
            public GameObject growth;
            public GameObject management;
            public Transform itemIconTransform;

            public GameObject RegisterationButton;
            public GameObject ReleaseButton;

            public UISprite baseBG;
            /// <summary>
            /// Background height used only for Result tooltips; the inspector value replaces this
            /// default.
            /// </summary>
            public int baseBGSizeForResult = 447;
        }


        /// <summary>
        /// Labels of the farewell popup; gevGotoFarewell fills itemAmount and farewellInfo.
        /// </summary>
        [Serializable]
        public class GUIPetFarewell
        {
            public UILabel itemAmount;
            public UILabel itemName;
            public UILabel farewellInfo;
        }
    }
}
