/*
 * Runs the pet growth dialog, which holds three panels (evolution, mixing and skill level-up) over
 * one scrolling list of the account's pets. Pets are picked through a tooltip opened from the
 * list: a base pet, plus a material pet for mixing and skill. On every refresh the list is
 * filtered and sorted again around those picks. Each action runs as a chain: a try method checks
 * local limits, a req method sends the request through SessionManager, and the result handler
 * stores the reply and starts the panel's effect. Only when the panel reports the effect finished
 * does completeEffectAnimtion apply the reply to the account and inventory. Changing tabs keeps
 * the base pet but drops the material pet and any staged pick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;


namespace Rs2
{
    public class DialogPetGrowth : DialogBase
    {
        /// <summary>
        /// References assigned in the inspector for the three action panels, the mixing result
        /// view, the pet list and the tab toggles. updateContents indexes the tabs array by the
        /// PetGrowthType value, so the toggles must be ordered like the enum: Evolution, Mixing,
        /// Skill.
        /// </summary>
        [Serializable]
        public struct GUIPetGrowth
        {
            public UIPetEvolution petEvolution;
            public UIPetMixing petMixing;
            public UIPetMixingResult petMixingResult;
            public UIPetSkill petSkill;
            public GUIPetList guiPetList;
            public UIToggle[] tabs;
            public GameObject[] newFlags;
            public string tooltipPrefab;
        }

        /// <summary>
        /// Widgets of the shared pet list. The label shows the inventory count, and the sort sprite
        /// is rotated to show the sort direction.
        /// </summary>
        [Serializable]
        public struct GUIPetList
        {
            public UILabel petAmount;
            public UISprite spriteSortOrder;
            public UIScrollView scrollView;
            public GridController grid;
        }

        /// <summary>
        /// Chooses which panel is shown and which filter updatePetList applies. The numeric value
        /// also picks the highlighted toggle in guiLink.tabs.
        /// </summary>
        public enum PetGrowthType
        {
            Evolution = 0,
            Mixing,
            Skill,
            /// <summary>
            /// Boundary has no case in updateContents, so no panel is toggled for it. It has no
            /// filter branch in updatePetList either, so every pet is listed.
            /// </summary>
            Boundary
        }


        [SerializeField]
        private GUIPetGrowth guiLink;

        /// <summary>
        /// The tab on screen. Nearly every handler reads it to decide which panel a callback or
        /// reply belongs to.
        /// </summary>
        private PetGrowthType _currTabType;
        private PetGrowthType _prevTabType;

        /// <summary>
        /// Pet in the base slot. It survives tab changes, so the same pet can be carried from
        /// evolution into mixing or skill.
        /// </summary>
        private PetData _basePet;
        /// <summary>
        /// Second pet, consumed by mixing or skill level-up. It is cleared on every tab change and
        /// after each completed mix or level-up.
        /// </summary>
        private PetData _materialPet;
        /// <summary>
        /// Material pet id taken from a skill level-up reply. It is held until displayResultSkill
        /// removes that pet from the inventory.
        /// </summary>
        private ulong _shouldRemovePetId;

        /// <summary>
        /// One tooltip, reused for every click. _petTooltip stays null until the first
        /// showPetTooltip call, and that method uses the null to wire the callbacks only once.
        /// </summary>
        private GameObject _petTooltipObject;
        private PetToolTip _petTooltip;


        /// <summary>
        /// Ids of the equipped main and sub pets, refreshed by updateEquipedPetIds. A value of 0
        /// means the slot is empty.
        /// </summary>
        private ulong mainPetId;
        private ulong subPetId;

        /// <summary>
        /// _petList holds the filtered, sorted pets. _petCards holds the grid cards built from it
        /// in the same order, which lets refreshPetLockState reach cards by pet id without a
        /// rebuild.
        /// </summary>
        private List<PetData> _petList = new List<PetData>();
        private List<PetCardGridItem> _petCards = new List<PetCardGridItem>();

        /// <summary>
        /// False lists higher grades first and true lists lower grades first. Equipped pets lead in
        /// both cases.
        /// </summary>
        private bool _ascendingGrade;

        /// <summary>
        /// Pet picked in the tooltip on the mixing or skill tab but not yet placed in a slot. The
        /// panel offers it through setSelectable, and it is committed by selectedPetToBasePet or
        /// selectedPetToMaterialPet.
        /// </summary>
        private PetData temporarySelectedPetData;

        // 진화 결과.
        private EvolutionPetResult _evolResult;

        // 합성 결과.
        private CombineSkillPetResult _mixingResult;

        // 스킬 레벨업 결과.
        private bool _isLvUpSuccess;



        /// <summary>
        /// Binds the panels' callbacks to this dialog. From then on the panels drive the flow by
        /// raising selection, removal, action and effect-complete events. The evolution panel has
        /// only a base slot, so it gets no material callbacks.
        /// </summary>
        private void Awake()
        {
            // 진화 탭.
            guiLink.petEvolution.OnSelectBasePetItem = showPetTooltip;
            guiLink.petEvolution.OnRemoveBasePet = removeBasePet;
            guiLink.petEvolution.OnCompleteEffectAnimation = completeEffectAnimtion;
            guiLink.petEvolution.OnEvolution = tryPetEvolution;


            // 합성 탭.
            guiLink.petMixing.OnSelectBasePetItem = showPetTooltip;
            guiLink.petMixing.OnSelectMaterialPetItem = showPetTooltip;
            guiLink.petMixing.OnSelectedPetToBasePet = selectedPetToBasePet;
            guiLink.petMixing.OnSelectedPetToMaterialPet = selectedPetToMaterialPet;
            guiLink.petMixing.OnRemoveBasePet = removeBasePet;
            guiLink.petMixing.OnRemoveMaterialPet = removeMaterialPet;
            guiLink.petMixing.OnCompleteEffectAnimation = completeEffectAnimtion;
            guiLink.petMixing.OnMix = tryPetMixing;


            // 스킬 탭.
            guiLink.petSkill.OnSelectBasePetItem = showPetTooltip;
            guiLink.petSkill.OnSelectMaterialPetItem = showPetTooltip;
            guiLink.petSkill.OnRemoveBasePet = removeBasePet;
            guiLink.petSkill.OnRemoveMaterialPet = removeMaterialPet;
            guiLink.petSkill.OnSelectedPetToBasePet = selectedPetToBasePet;
            guiLink.petSkill.OnSelectedPetToMaterialPet = selectedPetToMaterialPet;
            guiLink.petSkill.OnSkillLevelUp = tryPetSkillLevelUp;
            guiLink.petSkill.OnShowEffectResult = showSkillLevelUpEffectResult;
            guiLink.petSkill.OnCompleteEffectAnimation = completeEffectAnimtion;
        }

        /// <summary>
        /// When returning from another menu, the list is rebuilt from the current inventory while
        /// the scroll position is kept.
        /// </summary>
        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();

            updatePetScrollList(false);
        }

        public override void closeDialogMenu()
        {
            Singleton<Account>.instance.petInventory.removeNewPetKeys();
            base.closeDialogMenu();
        }

        /// <summary>
        /// The dialog UI's buttons stay hidden while this dialog is active. onDeactivateDialogMenu
        /// shows them again before the base deactivation runs.
        /// </summary>
        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            init(L10n.getText("txt_ui_pet_growth"), gameObject);

            if (null != getDialogUI())
            {
                getDialogUI().showButtons(false);
            }
        }

        public override void onDeactivateDialogMenu()
        {
            if (null != getDialogUI())
            {
                getDialogUI().showButtons(true);
            }

            base.onDeactivateDialogMenu();
        }

        /// <summary>
        /// Entry point. The caller picks the starting tab and a base pet; null leaves the base slot
        /// empty. syncPetInfos must run before updateContents, so that the material slot and the
        /// staged pick are cleared before the panels and the list are drawn. The help page then
        /// opens only if this tab's help has never been shown.
        /// </summary>
        public void open(PetGrowthType type, PetData petData)
        {
            _basePet = petData;
            _prevTabType = type;
            _currTabType = type;

            syncPetInfos();
            updateContents();
            displayHelpPage();
        }

        /// <summary>
        /// Resets the choices that belong to a single tab: the staged pick, the panels' offers and
        /// the material slot. The base pet stays in place.
        /// </summary>
        private void syncPetInfos()
        {
            temporarySelectedPetData = null;

            guiLink.petMixing.setSelectable(temporarySelectedPetData);
            guiLink.petSkill.setSelectable(temporarySelectedPetData);

            _materialPet = null;

            _prevTabType = _currTabType;
        }

        // 탭 변경.
        private void changeTab(PetGrowthType type)
        {
            // Clicking the tab already on screen returns here, so its picks are not wiped.
            if (_currTabType == type)
            {
                return;
            }

            _currTabType = type;
            syncPetInfos();
            updateContents();
            displayHelpPage();
        }

        /// <summary>
        /// Caches the equipped ids that isEquiped compares against. If the account has no main or
        /// sub pet, 0 is stored for that slot.
        /// </summary>
        private void updateEquipedPetIds()
        {
            Account account = Singleton<Account>.instance;

            mainPetId = null != account.mainPet ? account.mainPet.petId : 0;
            subPetId = null != account.subPet ? account.subPet.petId : 0;
        }

        /// <summary>
        /// Full refresh. It highlights the toggle whose index equals the tab value, shows that
        /// tab's panel with its slots, then rebuilds the list and scrolls it back to the top.
        /// </summary>
        private void updateContents()
        {
            for (int index = 0, count = guiLink.tabs.Length; index < count; ++index)
            {
                guiLink.tabs[index].Set(index == (int)_currTabType, true);
            }

            // This must run before the panel updates and the list rebuild, because both call
            // isEquiped, which reads the cached ids.
            updateEquipedPetIds();

            switch (_currTabType)
            {
                case PetGrowthType.Evolution:
                    updateEvolution();
                    break;
                case PetGrowthType.Mixing:
                    updateMixing();
                    break;
                case PetGrowthType.Skill:
                    updateSkill();
                    break;
                default:
                    break;
            }

            updatePetScrollList(true);
        }

        /// <summary>
        /// Rebuilds _petList from the inventory using the current tab's filter, then sorts it.
        /// Evolution hides only the base pet. Mixing keeps pets of the same grade as each filled
        /// slot, and skill keeps pets of the same petGroupCode; both also hide the pets already in
        /// a slot. Example: with a grade 3 base on the mixing tab, only other grade 3 pets are
        /// listed.
        /// </summary>
        private void updatePetList()
        {
            _petList.Clear();

            foreach (PetData petData in Singleton<Account>.instance.petInventory.getPets())
            {
                if (_currTabType == PetGrowthType.Evolution)
                {
                    if (null != _basePet && null != petData)
                    {
                        if (_basePet.petId == petData.petId)
                        {
                            continue;
                        }
                    }
                }
                else if (_currTabType == PetGrowthType.Mixing)
                {
                    if (null != _basePet)
                    {
                        if (_basePet.grade != petData.grade)
                        {
                            continue;
                        }

                        if (_basePet.petId == petData.petId)
                        {
                            continue;
                        }
                    }

                    if (null != _materialPet)
                    {
                        if (_materialPet.grade != petData.grade)
                        {
                            continue;
                        }

                        if (_materialPet.petId == petData.petId)
                        {
                            continue;
                        }
                    }
                }
                else if (_currTabType == PetGrowthType.Skill)
                {
                    if (null != _basePet)
                    {
                        if (_basePet.petGroupCode != petData.petGroupCode)
                        {
                            continue;
                        }

                        if (_basePet.petId == petData.petId)
                        {
                            continue;
                        }
                    }

                    if (null != _materialPet)
                    {
                        if (_materialPet.petGroupCode != petData.petGroupCode)
                        {
                            continue;
                        }

                        if (_materialPet.petId == petData.petId)
                        {
                            continue;
                        }
                    }
                }

                _petList.Add(petData);
            }

            // 정렬.
            _petList.Sort(sortOrder);
        }

        /// <summary>
        /// A pet counts as equipped when its id matches the cached main or sub id. Id 0 is
        /// excluded, because 0 also marks an empty equipment slot and would otherwise match it.
        /// </summary>
        private bool isEquiped(PetData petData)
        {
            if (null == petData)
            {
                return false;
            }

            return (petData.petId != 0 && ((mainPetId == petData.petId) || (subPetId == petData.petId)));
        }

        /// <summary>
        /// Rebuilds the grid from scratch on each call. It removes all items, adds one card per
        /// filtered pet and wires each card's press to scrollItem_OnSelected. Passing true for
        /// reposition sends the scroll view back to its start; passing false keeps the scroll where
        /// it is.
        /// </summary>
        private void updatePetScrollList(bool reposition)
        {
            updatePetList();

            // Shows the inventory's total count, not the number of cards left after filtering.
            guiLink.guiPetList.petAmount.text = Singleton<Account>.instance.petInventory.petCount.ToString();

            guiLink.guiPetList.grid.removeAllItem();

            _petCards.Clear();

            for (int index = 0, count = _petList.Count; index < count; ++index)
            {
                PetData petData = _petList[index];

                GameObject gameObject = guiLink.guiPetList.grid.addItem(false);
                PetCardGridItem petCardGridItem = gameObject.GetComponent<PetCardGridItem>();

                petCardGridItem.setPetData(petData, isEquiped(petData));

                petCardGridItem.OnCardPressed = scrollItem_OnSelected;

                _petCards.Add(petCardGridItem);
            }

            if (reposition)
            {
                guiLink.guiPetList.scrollView.ResetPosition();
            }
            guiLink.guiPetList.grid.reposition();

            // The sort arrow is turned 180 degrees for ascending order and left at 0 for
            // descending order.
            guiLink.guiPetList.spriteSortOrder.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, ((!_ascendingGrade) ? 0 : 180)));
        }


        /// <summary>
        /// Each update method shows only its own panel and pushes in the current slots with their
        /// equipped flags. A null slot is passed on unchanged.
        /// </summary>
        private void updateEvolution()
        {
            guiLink.petEvolution.gameObject.SetActive(true);
            guiLink.petMixing.gameObject.SetActive(false);
            guiLink.petSkill.gameObject.SetActive(false);

            guiLink.petEvolution.setBasePet(_basePet, isEquiped(_basePet));
        }

        private void updateMixing()
        {
            guiLink.petEvolution.gameObject.SetActive(false);
            guiLink.petMixing.gameObject.SetActive(true);
            guiLink.petSkill.gameObject.SetActive(false);

            guiLink.petMixing.setBasePet(_basePet, isEquiped(_basePet));
            guiLink.petMixing.setMaterialPet(_materialPet, isEquiped(_materialPet));
        }
        private void updateSkill()
        {
            guiLink.petEvolution.gameObject.SetActive(false);
            guiLink.petMixing.gameObject.SetActive(false);
            guiLink.petSkill.gameObject.SetActive(true);

            guiLink.petSkill.setBasePet(_basePet, isEquiped(_basePet));
            guiLink.petSkill.setMaterialPet(_materialPet, isEquiped(_materialPet));
        }



        /// <summary>
        /// Comparison for List.Sort. Equipped pets come first, then pets are ordered by grade in
        /// the direction set by _ascendingGrade, and ties are broken by petGroupCode ascending in
        /// both directions. Example, descending: lhv grade 3 and rhv grade 5 give 5 - 3 = 2, so the
        /// grade 5 pet sorts first.
        /// </summary>
        private int sortOrder(PetData lhv, PetData rhv)
        {
            var left_is_equip = isEquiped(lhv);
            var right_is_equip = isEquiped(rhv);

            if (left_is_equip == right_is_equip)
            {
                if (_ascendingGrade)
                {
                    if (lhv.grade == rhv.grade)
                    {
                        return (int)lhv.petGroupCode - (int)rhv.petGroupCode;
                    }
                    else
                    {
                        return lhv.grade - rhv.grade;
                    }
                }
                else
                {
                    if (lhv.grade == rhv.grade)
                    {
                        return (int)lhv.petGroupCode - (int)rhv.petGroupCode;
                    }
                    else
                    {
                        return rhv.grade - lhv.grade;
                    }
                }
            }
            else if (left_is_equip)
            {
                // Only the left pet is equipped, so it goes first.
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// GUIObject.activate receives the stored object by reference. The parent and the three
        /// callbacks are set only when _petTooltip was null before this call, so they are wired
        /// once. Callers pass different types: Registeration from the list, Release from a slot,
        /// Result after evolution.
        /// </summary>
        private void showPetTooltip(PetData petData, PetToolTipType tooltipType)
        {
            bool isEnable = false;

            if (null == _petTooltip)
            {
                isEnable = true;
            }

            _petTooltip = GUIObject.activate<PetToolTip>(ref _petTooltipObject, "PetToolTip", transform);

            _petTooltip.openTooltip(petData, tooltipType);

            if (isEnable)
            {
                _petTooltipObject.transform.parent = gameObject.transform;

                _petTooltip.OnRelease = removePetFromTooltip;
                _petTooltip.OnRegistration = setPetFromTooltip;
                _petTooltip.OnRefreshLockState = refreshPetLockState;
            }
        }

        /// <summary>
        /// A card press opens the registration tooltip. If the pet was flagged new, the flag is
        /// cleared on the data and in the inventory. The list is then rebuilt without scrolling so
        /// the marker disappears.
        /// </summary>
        private void scrollItem_OnSelected(PetData petData)
        {
            if (null == petData)
            {
                return;
            }

            showPetTooltip(petData, PetToolTipType.Registeration);

            if (petData.isNew)
            {
                petData.isNew = false;

                Singleton<Account>.instance.petInventory.removeNewId(petData.petId);

                updatePetScrollList(false);
            }
        }

        /// <summary>
        /// Registration callback from the tooltip. Locked pets are refused with a message. On the
        /// evolution tab the pet goes straight into the base slot. On mixing and skill it is only
        /// staged, and the panel's later callback decides which slot receives it.
        /// </summary>
        private void setPetFromTooltip(PetData petData)
        {
            if (petData == null)
            {
                return;
            }

            if (petData.isLock)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_cant_insert_locked_pet"), null);
                return;
            }
            else
            {
                if (_currTabType == PetGrowthType.Evolution)
                {
                    _basePet = petData;

                    guiLink.petEvolution.setBasePet(_basePet, isEquiped(_basePet));

                    updatePetScrollList(false);
                }
                else if(_currTabType == PetGrowthType.Mixing)
                {
                    temporarySelectedPetData = petData;

                    guiLink.petMixing.setSelectable(temporarySelectedPetData);
                }
                else if(_currTabType == PetGrowthType.Skill)
                {
                    temporarySelectedPetData = petData;

                    guiLink.petSkill.setSelectable(temporarySelectedPetData);
                }
            }
        }

        /// <summary>
        /// Release callback. It empties whichever slot holds the given pet id. On mixing and skill
        /// both slots are checked, because the pet may sit in either one.
        /// </summary>
        private void removePetFromTooltip(PetData petData)
        {
            if(petData == null)
            {
                return;
            }

            if(_currTabType == PetGrowthType.Evolution)
            {
                if(_basePet == null)
                {
                    return;
                }

                if (_basePet.petId == petData.petId)
                {
                    removeBasePet();
                }
            }
            else if (_currTabType == PetGrowthType.Mixing || _currTabType == PetGrowthType.Skill)
            {
                if (_basePet != null && _basePet.petId == petData.petId)
                {
                    removeBasePet();
                }

                if (_materialPet != null && _materialPet.petId == petData.petId)
                {
                    removeMaterialPet();
                }
            }
        }

        /// <summary>
        /// Lock changes made in the tooltip are copied onto every card with that pet id, without
        /// rebuilding the list.
        /// </summary>
        private void refreshPetLockState(ulong targetPetId, byte lockState)
        {
            for(int index=0, count = _petCards.Count; index < count; ++index)
            {
                if(_petCards[index].petId == targetPetId)
                {
                    _petCards[index].refreshLockState(lockState);
                }
            }
        }

        /// <summary>
        /// Opens the tab's help by itself the first time the tab is shown. The flag is stored in
        /// Settings before gevHelp runs, so later visits skip this step.
        /// </summary>
        private void displayHelpPage()
        {
            TutorialCategory section = TutorialCategory.None;

            if (_currTabType == PetGrowthType.Evolution)
            {
                section = TutorialCategory.petGrowthEvolution;
            }
            else if (_currTabType == PetGrowthType.Skill)
            {
                section = TutorialCategory.petGrowthSkill;
            }
            else if (_currTabType == PetGrowthType.Mixing)
            {
                section = TutorialCategory.petGrowthMixing;
            }

            if (Settings.isDisplayedHelpPage(section))
            {
                return;
            }

            Settings.setDisplayedHelpPage(section, true);
            gevHelp();
        }

        /// <summary>
        /// Tooltip for a panel slot. A null pet, meaning an empty slot, opens nothing.
        /// </summary>
        private void showPetTooltip(PetData petData)
        {
            if (null == petData)
            {
                return;
            }

            showPetTooltip(petData, PetToolTipType.Release);
        }

        /// <summary>
        /// On mixing or skill, commits the staged pick as the base pet and clears the panel's
        /// offer. It then runs a full refresh so the list is filtered against the new base. On
        /// evolution only the refresh runs.
        /// </summary>
        private void selectedPetToBasePet()
        {
            if (_currTabType == PetGrowthType.Mixing || _currTabType == PetGrowthType.Skill)
            {
                _basePet = temporarySelectedPetData;

                if (_currTabType == PetGrowthType.Mixing)
                {
                    guiLink.petMixing.setSelectable(null);
                }
                else
                {
                    guiLink.petSkill.setSelectable(null);
                }
            }

            updateContents();
        }

        /// <summary>
        /// Empties the base slot on the current panel: evolution uses removeBasePet and the other
        /// panels use resetBasePet. The list is then rebuilt from the top, since the filter that
        /// depended on the base pet no longer applies.
        /// </summary>
        private void removeBasePet()
        {
            if (_currTabType == PetGrowthType.Evolution)
            {
                _basePet = null;

                guiLink.petEvolution.removeBasePet();
            }
            else if (_currTabType == PetGrowthType.Mixing || _currTabType == PetGrowthType.Skill)
            {
                _basePet = null;

                if (_currTabType == PetGrowthType.Mixing)
                {
                    guiLink.petMixing.resetBasePet();
                }
                else
                {
                    guiLink.petSkill.resetBasePet();
                }
            }

            updatePetScrollList(true);
        }

        /// <summary>
        /// Works like selectedPetToBasePet but fills the material slot.
        /// </summary>
        private void selectedPetToMaterialPet()
        {
            if (_currTabType == PetGrowthType.Mixing || _currTabType == PetGrowthType.Skill)
            {
                _materialPet = temporarySelectedPetData;

                if(_currTabType == PetGrowthType.Mixing)
                {
                    guiLink.petMixing.setSelectable(null);
                }
                else
                {
                    guiLink.petSkill.setSelectable(null);
                }
            }

            updateContents();
        }

        /// <summary>
        /// On the evolution tab nothing is cleared and only the list is rebuilt.
        /// </summary>
        private void removeMaterialPet()
        {
            if (_currTabType == PetGrowthType.Mixing)
            {
                _materialPet = null;

                guiLink.petMixing.resetMaterialPet();
            }
            else if (_currTabType == PetGrowthType.Skill)
            {
                _materialPet = null;

                guiLink.petSkill.resetMaterialPet();
            }

            updatePetScrollList(true);
        }

        /// <summary>
        /// Hands the skill panel the success flag stored by onSkillLevelUpResult when the panel
        /// raises OnShowEffectResult.
        /// </summary>
        private void showSkillLevelUpEffectResult()
        {
            guiLink.petSkill.setShowEffectResult(_isLvUpSuccess);
        }


        // 파티클이 완전히 종료된 상태.
        private void completeEffectAnimtion()
        {
            // Back handling was turned off when the server reply arrived. It is turned back on
            // here, and then the stored reply is applied for the current tab.
            preventBackButton(false);

            if (_currTabType == PetGrowthType.Evolution)
            {
                displayResultEvolution();
            }
            else if (_currTabType == PetGrowthType.Mixing)
            {
                displayResultMixing();
            }
            else if(_currTabType == PetGrowthType.Skill)
            {
                displayResultSkill();
            }
        }

        /// <summary>
        /// Applies an evolution after its effect has played. The light stone cost is looked up from
        /// the base pet's grade before updateEvolvedPetData is called, the same lookup
        /// tryPetEvolution checked. The pet is then marked new, shown in a Result tooltip and
        /// redrawn, and the stored reply is dropped.
        /// </summary>
        private void displayResultEvolution()
        {
            Account account = Singleton<Account>.instance;

            ulong oldPetId = _basePet.petId;

            account.decreaseLightStone((int)PropertyTable.getRequiredLightStone((ItemGrade.Value)_basePet.grade));
            account.petInventory.updateEvolvedPetData(oldPetId, _evolResult.skillCode);
            account.petInventory.addNewId(oldPetId);

            showPetTooltip(_basePet, PetToolTipType.Result);

            guiLink.petEvolution.setBasePet(_basePet, isEquiped(_basePet));

            _evolResult = null;
        }

        /// <summary>
        /// Builds a copy of the base pet that keeps its passive skills from before the mix, then
        /// overwrites the base pet's passives with the skills from the reply. The copy must be
        /// filled before resetPassiveSkills runs, or the before view would show the new skills. The
        /// result view receives the before copy, the material pet and the after pet, together with
        /// the option locks.
        /// </summary>
        private void displayResultMixing()
        {
            DataCode.Value petDataCode = _basePet.getDataCode();

            PetInfo petInformation = new PetInfo();

            petInformation.lockState = _basePet.lockState;
            petInformation.grade = _basePet.grade;
            petInformation.activeSkill = _basePet.activeSkill;
            petInformation.skillLevel = _basePet.skillLevel;
            petInformation.petId = _basePet.petId;
            petInformation.petDataCode = petDataCode;
            petInformation.petGroupCode = (DataCode.Value)PetCode.getPetGroupCode(petDataCode);

            PetData displayMixingResult = new PetData(petInformation);

            displayMixingResult.setPassiveSkills(_basePet.passiveSkill);

            _basePet.resetPassiveSkills();
            _basePet.setPassiveSkills(_mixingResult.skills);

            guiLink.petMixingResult.setResult(displayMixingResult, isEquiped(displayMixingResult), _materialPet, isEquiped(_materialPet), _basePet, isEquiped(_basePet),
                                              guiLink.petMixing.optionLocks);

            // Gold is set to the value in the reply, not reduced here by the cost.
            Singleton<Account>.instance.setGold((uint)_mixingResult.gold);

            uiUpdate();

            // 우측 상단 펫 정보 갱신.
            guiLink.petMixing.setBasePet(_basePet, isEquiped(_basePet));

            guiLink.petMixing.relocateOptionLocks();

            // The material pet is removed from the inventory only after the result view has
            // received it. Its slot is cleared afterwards.
            Singleton<Account>.instance.petInventory.removePet(_materialPet.petId);

            _materialPet = null;
            guiLink.petMixing.resetMaterialPet();

            // 하단 재료 펫 목록 갱신.
            updatePetScrollList(true);
        }

        /// <summary>
        /// A success raises the active skill level by one. On either outcome the material pet is
        /// removed from the inventory and its slot is reset, so a failed attempt still uses it up.
        /// </summary>
        private void displayResultSkill()
        {
            guiLink.petSkill.resetEffectResult();

            if (_isLvUpSuccess)
            {
                _basePet.activeSkillLevelUp(1);

                _isLvUpSuccess = false;
            }

            guiLink.petSkill.setBasePet(_basePet, isEquiped(_basePet));

            // This uses the id saved in onSkillLevelUpResult, because _materialPet was already
            // cleared when the server answered.
            Singleton<Account>.instance.petInventory.removePet(_shouldRemovePetId);

            guiLink.petSkill.resetMaterialPet();

            updatePetScrollList(true);
        }





        /// <summary>
        /// Local checks before the request. An empty base slot returns silently. Grade 5 and above
        /// cannot evolve, so grade 4 is the last grade that can. The light stone cost for the
        /// current grade must not exceed what the account holds.
        /// </summary>
        private void tryPetEvolution()
        {
            if(_basePet == null)
            {
                return;
            }

            if(5 <= _basePet.grade)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_pet_no_more_evolution"), null);
                return;
            }

            uint requiredLightStoneAmount = PropertyTable.getRequiredLightStone((ItemGrade.Value)_basePet.grade);

            if (requiredLightStoneAmount > Singleton<Account>.instance.lightStoneAmount)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_lightstone"), null);
                return;
            }

            reqEvolution();
        }

        /// <summary>
        /// Both slots must be filled. The gold cost is looked up from the number of locked options
        /// and the base grade. The balance itself is later replaced with the gold from the reply in
        /// displayResultMixing.
        /// </summary>
        private void tryPetMixing()
        {
            if(_basePet == null)
            {
                return;
            }

            if (_materialPet == null)
            {
                return;
            }

            uint requiredGold = BaseDataTable<PetSkillCombineTable, PetSkillCombineTemplate, string>.instance.getCombineCost((uint)guiLink.petMixing.getLockedOptionCount(), _basePet.grade);

            if (false == Singleton<Account>.instance.hasEnoughGold(requiredGold))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), null);
                return;
            }

            reqMixing();
        }

        /// <summary>
        /// Both slots must be filled and the base skill level must be below 20, so level 19 may
        /// still try.
        /// </summary>
        private void tryPetSkillLevelUp()
        {
            if(_basePet == null)
            {
                return;
            }

            if (_materialPet == null)
            {
                return;
            }

            if (_basePet.skillLevel >= 20)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_limit_lv"), null);
                return;
            }

            reqSkillLevelUp();
        }

        /// <summary>
        /// Sends the base pet's id and grade. onEvolutionResult receives the reply.
        /// </summary>
        public void reqEvolution()
        {
            Account account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.evolution(account.id, _basePet.petId, _basePet.grade, onEvolutionResult);
        }

        /// <summary>
        /// Sends up to two locked passive skills. Each locked index fills the first empty code in
        /// turn, and the loop stops once both codes are set. Unused codes are sent as Invalid. The
        /// lock array is indexed in step with passiveSkill. Example: locks [false, true, true] send
        /// passiveSkill[1] and passiveSkill[2].
        /// </summary>
        public void reqMixing()
        {
            Account account = Singleton<Account>.instance;

            bool[] testOptionLocks = guiLink.petMixing.optionLocks;

            DataCode.Value zeroLockOpt1 = DataCode.Value.Invalid;
            DataCode.Value zeroLockOpt2 = DataCode.Value.Invalid;

            for (int index = 0, size = testOptionLocks.Length; index < size; ++index)
            {
                if (testOptionLocks[index])
                {
                    if (DataCode.Value.Invalid == zeroLockOpt1)
                    {
                        zeroLockOpt1 = _basePet.passiveSkill[index];
                    }
                    else
                    {
                        zeroLockOpt2 = _basePet.passiveSkill[index];
                    }
                }

                if (DataCode.Value.Invalid != zeroLockOpt1 && DataCode.Value.Invalid != zeroLockOpt2)
                {
                    break;
                }
            }

            MonoSingleton<SessionManager>.instance.combineSkillPet(account.id, _basePet.petId, _materialPet.petId, (uint)zeroLockOpt1, (uint)zeroLockOpt2, _basePet.grade, onCombineSkillResult);
        }

        /// <summary>
        /// Sends both pet ids together with the base skill level and the material grade.
        /// onSkillLevelUpResult receives the reply.
        /// </summary>
        public void reqSkillLevelUp()
        {
            Account account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.levelUpSkillPet(account.id, _basePet.petId, _materialPet.petId, _basePet.skillLevel, _materialPet.grade, onSkillLevelUpResult);
        }

        /// <summary>
        /// Tab toggle handler. changeTab ignores the tab already on screen.
        /// </summary>
        public void gevTabEvolution()
        {
            changeTab(PetGrowthType.Evolution);
        }

        public void gevTabMixing()
        {
            changeTab(PetGrowthType.Mixing);
        }

        public void gevTabSkill()
        {
            changeTab(PetGrowthType.Skill);
        }

        /// <summary>
        /// Opens the help for the current tab; displayHelpPage also calls this on a tab's first
        /// visit. Boundary opens nothing.
        /// </summary>
        public void gevHelp()
        {
            if (_currTabType == PetGrowthType.Evolution)
            {
                openHelpPage(TutorialCategory.petGrowthEvolution, 0);
            }
            else if (_currTabType == PetGrowthType.Skill)
            {
                openHelpPage(TutorialCategory.petGrowthSkill, 0);
            }
            else if (_currTabType == PetGrowthType.Mixing)
            {
                openHelpPage(TutorialCategory.petGrowthMixing, 0);
            }
        }

        /// <summary>
        /// Flips the grade direction and rebuilds the list from the top.
        /// </summary>
        public void gevToggleSortOrder()
        {
            _ascendingGrade = !_ascendingGrade;
            updatePetScrollList(true);
        }

        /// <summary>
        /// On failure, SessionManager handles the error with the retry callback and nothing here
        /// changes. On success the reply is only stored and the effect started; changes to the
        /// account wait for completeEffectAnimtion.
        /// </summary>
        private void onEvolutionResult(RequestResultCode requestResultCode, EvolutionPetResult value, Action retryCallback)
        {
            if (false == SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            preventBackButton(true);

            _evolResult = value;

            guiLink.petEvolution.playEffect();
        }

        /// <summary>
        /// Follows the same pattern as onEvolutionResult, for mixing. displayResultMixing reads
        /// _mixingResult.
        /// </summary>
        private void onCombineSkillResult(RequestResultCode requestResultCode, CombineSkillPetResult value, Action retryCallback)
        {
            if (false == SessionManager.isOK(requestResultCode))
            {                
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            preventBackButton(true);

            _mixingResult = value;

            guiLink.petMixing.playEffect();
        }

        private void onSkillLevelUpResult(RequestResultCode requestResultCode, PublicResult value, Action retryCallback)
        {
            if(false == SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            preventBackButton(true);

            // A result of 1 counts as success. Any other value is a failed level-up, which still
            // uses up the material.
            _isLvUpSuccess = (value.result == 1);

            _shouldRemovePetId = _materialPet.petId;

            // Clearing the slot now makes tryPetSkillLevelUp return early until a new material pet
            // is chosen.
            _materialPet = null;

            guiLink.petSkill.playEffect();
        }
    }
}
