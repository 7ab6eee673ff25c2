/*
 * Drives a pet skill level-up panel: a base pet and a material pet go into two card slots, the
 * base pet's current and next skill levels are described, and a success probability appears once
 * both slots are filled. The set and reset methods write _basePet and _materialPet and then
 * refresh the labels, so every slot change passes through updateProbability. Awake wires card taps
 * and presses to handlers, and the gev methods forward button presses to whatever delegates the
 * owner has assigned. The result effects are toggled on their own through setShowEffectResult and
 * resetEffectResult.
 */
using UnityEngine;


namespace Rs2
{
    public class UIPetSkill : UIPetBase
    {
        /// <summary>
        /// Scene references for the base slot: its card and the button that clears it, which is
        /// shown only while a base pet is set.
        /// </summary>
        [System.Serializable]
        public struct GUISkillBase
        {
            public PetCardGridItem petIcon;
            public GameObject releaseButton;
        }


        /// <summary>
        /// Material slot references; preventSelect is an optional overlay that setSelectable shows
        /// when the candidate is the account's main or sub pet.
        /// </summary>
        [System.Serializable]
        public struct GUISkillMaterial
        {
            public PetCardGridItem petIcon;
            public GameObject releaseButton;
            public GameObject preventSelect;
        }


        /// <summary>
        /// Three labels describing one skill level; resetPetOption blanks them and updatePetOption
        /// fills them.
        /// </summary>
        [System.Serializable]
        public struct GUISkillOption 
        {
            public UILabel levelAndName;
            public UILabel cooltime;
            public UILabel desc;
        }


        /// <summary>
        /// Success and failure effect objects; setShowEffectResult leaves exactly one active,
        /// resetEffectResult hides both.
        /// </summary>
        [System.Serializable]
        public struct GUIFxResult
        {
            public GameObject fxSuccess;
            public GameObject fxFailure;
        }


        /// <summary>
        /// Top-level group of Inspector references; currSkill describes the base pet's skill at its
        /// level and nextSkill the level above.
        /// </summary>
        [System.Serializable]
        public struct GUISkill
        {
            public GUISkillBase uiBase;
            public GUISkillMaterial uiMaterial;

            public UILabel successProbability;
            public GUISkillOption currSkill;
            public GUISkillOption nextSkill;
            public GUIFxResult fxResult;
        }


        [SerializeField]
        private GUISkill guiLink;
        public onSkillLevelUp OnSkillLevelUp;
        public onShowEffectResult OnShowEffectResult;


        public delegate void onSkillLevelUp();
        public delegate void onShowEffectResult();


        private void Awake()
        {
            // Taps on each card go to the select handlers and long presses to the tooltip handlers
            // inherited from UIPetBase.
            guiLink.uiMaterial.petIcon.OnSelected = selectToMaterial;
            guiLink.uiMaterial.petIcon.OnCardPressed = showMaterialPetTooltip;

            guiLink.uiBase.petIcon.OnSelected = selectToBase;
            guiLink.uiBase.petIcon.OnCardPressed = showBasePetTooltip;
        }

        
        /// <summary>
        /// Clears the base slot and both skill descriptions; the probability falls back to "- %"
        /// because _basePet is now null.
        /// </summary>
        public void resetBasePet()
        {
            _basePet = null;

            guiLink.uiBase.petIcon.reset();

            guiLink.uiBase.releaseButton.SetActive(false);

            resetPetOptions();

            updateProbability();
        }


        /// <summary>
        /// A null petData clears the slot. Otherwise the card is filled, the skill labels are
        /// rebuilt from the new pet's skill level, and the probability is recomputed against
        /// whatever material pet is already set.
        /// </summary>
        public void setBasePet(PetData petData, bool isEquiped)
        {
            if(petData != null)
            {
                _basePet = petData;

                guiLink.uiBase.petIcon.setPetData(_basePet, isEquiped);
                // _basePet was just set from a non-null argument, so this always shows the release
                // button.
                guiLink.uiBase.releaseButton.SetActive(null != _basePet);

                updatePetOptions();

                updateProbability();
            }
            else
            {
                resetBasePet();
            }
        }

 
        /// <summary>
        /// Leaves the base pet and its skill labels as they are and only blanks the probability.
        /// </summary>
        public void resetMaterialPet()
        {
            guiLink.uiMaterial.petIcon.reset(); 
            guiLink.uiMaterial.releaseButton.SetActive(false);

            _materialPet = null;
            updateProbability();
        }


        public void setMaterialPet(PetData petData, bool isEquiped)
        {
            if(petData != null)
            {
                _materialPet = petData;

                guiLink.uiMaterial.petIcon.setPetData(_materialPet, isEquiped);
                guiLink.uiMaterial.releaseButton.SetActive(true);

                updateProbability();
            }
            else
            {
                resetMaterialPet();
            }
        }


        /// <summary>
        /// The base card always gets petData, but the material card gets it only when its petId
        /// matches neither the account's main pet nor its sub pet; a null petData clears both
        /// cards. Example: if subPet has the same petId as petData, preventSelect becomes true, the
        /// material card gets null and the overlay is shown.
        /// </summary>
        public void setSelectable(PetData petData)
        {
            bool preventSelect = false;

            guiLink.uiBase.petIcon.setSelectable(petData);

            if(petData == null)
            {
                guiLink.uiMaterial.petIcon.setSelectable(null);
            }
            else
            {
                Account acc = Singleton<Account>.instance;

                if(acc.mainPet != null && acc.mainPet.petId == petData.petId)
                {
                    preventSelect = true;
                }
                else if(acc.subPet != null && acc.subPet.petId == petData.petId)
                {
                    preventSelect = true;
                }

                if(preventSelect)
                {
                    guiLink.uiMaterial.petIcon.setSelectable(null);
                }
                else
                {
                    guiLink.uiMaterial.petIcon.setSelectable(petData);
                }
            }

            // The overlay reference is optional, so it is toggled only when assigned; it is hidden
            // whenever petData is null or not the main or sub pet.
            if(null != guiLink.uiMaterial.preventSelect)
            {
                guiLink.uiMaterial.preventSelect.SetActive(preventSelect);
            }
        }


        public void resetEffectResult()
        {
            guiLink.fxResult.fxSuccess.SetActive(false);
            guiLink.fxResult.fxFailure.SetActive(false);
        }


        public void setShowEffectResult(bool isSuccess)
        {
            guiLink.fxResult.fxSuccess.SetActive(isSuccess);
            guiLink.fxResult.fxFailure.SetActive(!isSuccess);
        }


        /// <summary>
        /// GUISkillOption is passed by value, but its fields are UILabel references, so the labels
        /// in the scene are still cleared.
        /// </summary>
        private void resetPetOption(GUISkillOption option)
        {            
            option.levelAndName.text = string.Empty;
            option.cooltime.text = string.Empty;
            option.desc.text = string.Empty;
        }

        /// <summary>
        /// Builds the skill code for one level of the group, looks up its template for the
        /// cooldown, then writes level and name, cooldown and description. Example: level 3 shows
        /// "Lv.3 " followed by the localized group name.
        /// </summary>
        private void updatePetOption(GUISkillOption option, DataCode.Value aSkillGroupCode, int skillLevel)
        {
            DataCode.Value skillCode = SkillCode.make(aSkillGroupCode, skillLevel);
            SkillTemplate skillTemp = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(skillCode);

            option.levelAndName.text = string.Format("Lv.{0} {1}", skillLevel, L10n.getDataCodeName(aSkillGroupCode));
            option.cooltime.text = string.Format("{0} {1}", L10n.getText("txt_ui_cool_time"), skillTemp.entry.cooldown_time);
            option.desc.text = L10n.parseSubDescText(aSkillGroupCode, skillLevel, Colors.normalColor, 1, 4);
        }


        private void resetPetOptions()
        {
            resetPetOption(guiLink.currSkill);
            resetPetOption(guiLink.nextSkill);
        }


        /// <summary>
        /// The next-skill panel is filled only while skillLevel is below 20 and is blanked at 20 or
        /// above. Example: level 19 shows levels 19 and 20, level 20 shows only level 20. With no
        /// base pet only nextSkill is blanked here.
        /// </summary>
        private void updatePetOptions()
        {
            if(null != _basePet)
            {
                updatePetOption(guiLink.currSkill, (DataCode.Value)_basePet.petTemplate.activeSkillGroup, _basePet.skillLevel);

                if(_basePet.skillLevel < 20)
                {
                    updatePetOption(guiLink.nextSkill, (DataCode.Value)_basePet.petTemplate.activeSkillGroup, _basePet.skillLevel + 1);
                }
                else
                {
                    resetPetOption(guiLink.nextSkill);
                }
            }
            else
            {
                resetPetOption(guiLink.nextSkill);
            }
        }


        /// <summary>
        /// Needs both slots; with either pet missing the label reads "- %". Otherwise the rate is
        /// looked up from the material pet's grade and the base pet's current skill level and
        /// written as the raw float followed by " %".
        /// </summary>
        private void updateProbability()
        {
            if(null == _materialPet || null == _basePet)
            {
                guiLink.successProbability.text = "- %";
            }
            else
            {
                float levelUpProbability = BaseDataTable<PetSkillLvUpTable, PetSkillLvUpTemplate, string>.instance.getLevelUpProbability(_materialPet.grade , _basePet.skillLevel);

                guiLink.successProbability.text = string.Format("{0} %", levelUpProbability);
            }
        }


        /// <summary>
        /// Button handlers forward to the owner's delegates; each checks for null, so an unassigned
        /// delegate makes the press do nothing.
        /// </summary>
        public void gevRemoveBasePet()
        {
            if(null != OnRemoveBasePet)
            {
                OnRemoveBasePet();
            }
        }


        public void gevRemoveMaterialPet()
        {
            if(null != OnRemoveMaterialPet)
            {
                OnRemoveMaterialPet();
            }
        }


        public void gevSkillLevelUp()
        {
            if(null != OnSkillLevelUp)
            {
                OnSkillLevelUp();
            }
        }


        public void gavShowEffectResult()
        {
            if(null != OnShowEffectResult)
            {
                OnShowEffectResult();
            }
        }
    }
}
