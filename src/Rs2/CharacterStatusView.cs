/*
 * Fills a character status panel from an AvatarBase, with one layout for player avatars and
 * another for supporters, picked from isPlayer. setCurrentAvatar is the entry point. It runs
 * setStatus, which writes the type-specific fields and then the stats both kinds share. It then
 * shows exactly one of the two sub-views and opens it with the same avatar. setDialogEquipment
 * stores the dialog the exp-potion button uses and hands it to both sub-views. The expandable
 * full-info section and the description popup are linked, because collapsing the section also
 * closes the popup.
 */
using UnityEngine;

namespace Rs2
{
    public class CharacterStatusView : MonoBehaviour
    {
        /// <summary>
        /// Pairs the description popup's root, which the open and close handlers toggle, with its
        /// label, which is filled once by setCommonStatus.
        /// </summary>
        [System.Serializable]
        private struct GUIharacterAbilityDesc
        {
            public GameObject rootObject;
            public UILabel    description;
        }

        [SerializeField]
        private CharacterStatusUI characterStatusUI;

        [SerializeField]
        private GameObject fullInfo;

        [SerializeField]
        private GameObject fullInfoButton;

        [SerializeField]
        private GUIharacterAbilityDesc descPopup;

        [SerializeField]
        private PlayerSkillInfoView _playerSkillInfoView;

        [SerializeField]
        private SupporterEvolView _supporterEvolView;

        [SerializeField]
        private GameObject[] hideThirdSkillObject;

        private DialogEquipment _dialogEquipment;
        /// <summary>
        /// Guards the one-time setup of the description text and collider; it stays true for the
        /// component's lifetime, so later avatars skip that work.
        /// </summary>
        private bool appliedDesc = false;

        private void Awake()
        {
        }

        public
        void setCurrentAvatar(AvatarBase avatarBase)
        {            
            // Every non-player avatar takes the supporter path and is later cast to Supporter.
            bool isNpc = !avatarBase.isPlayer;

            setStatus(avatarBase, isNpc);

            // The two SetActive calls take opposite values, so only the sub-view matching the
            // avatar kind is visible.
            _playerSkillInfoView.gameObject.SetActive(!isNpc);
            _supporterEvolView.gameObject.SetActive(isNpc);

            if (!isNpc)
            {
                _playerSkillInfoView.openPlayerInfo(avatarBase);
            }
            else
            {
                _supporterEvolView.openSupporterInfo(avatarBase);
            }

            // One localized template is filled with the stage number as {0}, and both labels are
            // rewritten on every call.
            characterStatusUI.jobChange1.text = string.Format(L10n.getText("txt_ui_status_job_change"), 1); // 1차 전직
            characterStatusUI.jobChange2.text = string.Format(L10n.getText("txt_ui_status_job_change"), 2); // 2차 전직
        }

        public
        void setDialogEquipment(DialogEquipment dialogEquipment)
        {
            // Kept for gevOpenExpPotionDialog and also passed to both sub-views so they share the
            // same dialog.
            _dialogEquipment = dialogEquipment;
            _playerSkillInfoView.setDialogEquipment(dialogEquipment);
            _supporterEvolView.setDialogEquipment(dialogEquipment);
        }

        public
        void hideFullInfo()
        {
            fullInfo.SetActive(false);
            fullInfoButton.SetActive(true);
            // Closing the popup here keeps it from staying open while the section it belongs to is
            // hidden.
            gevCloseDescription();
        }

        private
        void setStatus(AvatarBase avatarBase, bool isNpc)
        {
            // Type-specific fields are written first; setCommonStatus reads only stats, level and
            // experience, so it works for both kinds. Only players get the job-change badge
            // update.
            if (isNpc == false)
            {
                setPlayerStatus(avatarBase);
                updateNewFlagJobChange(avatarBase);
            }
            else
            {
                setNpcStatus(avatarBase);
            }

            setCommonStatus(avatarBase);
        }

        private
        void setCommonStatus(AvatarBase avatarBase)
        {            
            characterStatusUI.hpLabelValue.text         = L10n.toIntString(avatarBase.avatarStats.maxHp);
            characterStatusUI.physicalAttackValue.text  = L10n.toIntString(avatarBase.avatarStats.physicalAp);
            characterStatusUI.magicalAttackValue.text   = L10n.toIntString(avatarBase.avatarStats.magicAp);
            characterStatusUI.defenceValue.text         = L10n.toIntString(avatarBase.avatarStats.defense);
            characterStatusUI.battlePower.text          = L10n.toIntString(MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatarBase));

            // The increased stats are computed once and reused by all four ability text helpers
            // below.
            BaseStats increaseOption                    = avatarBase.avatarStats.increasedStats();

            ContentHelper.Avatar.getTextAttackAbility(avatarBase.avatarStats, increaseOption, characterStatusUI.characterAttackAbility);
            ContentHelper.Avatar.getTextBasicAbility(avatarBase.avatarStats, increaseOption, characterStatusUI.characterBasicAbility);
            ContentHelper.Avatar.getTextDefenceAbility(avatarBase.avatarStats, increaseOption, characterStatusUI.characterDefenceAbility);
            characterStatusUI.characterEtcAbility.text  = ContentHelper.Avatar.getTextEtcAbility(avatarBase.avatarStats, increaseOption);

            if (appliedDesc == false)
            {
                var updateDesc                          = descPopup.description;

                updateDesc.text                         = L10n.getText("txt_ui_character_status_description");

                // The collider is resized to the label so the clickable area follows the text. For
                // a 200x40 label, size becomes (200, 40, z) and center (100, -20, z), so the box
                // spans from the label's local origin rightward and downward. Depth is kept.
                var col                                 = updateDesc.GetComponent<BoxCollider>();
               
                if (null != col)
                {
                    col.size  = new Vector3(updateDesc.width,         updateDesc.height, col.size.z);
                    col.center= new Vector3(updateDesc.width / 2.0f, -updateDesc.height / 2.0f, col.center.z);
                }

                appliedDesc = true;
            }

            // At the maximum level the label shows "MAX" instead of the experience number, while
            // the bar still takes currentExpRatio.
            characterStatusUI.expLabel.text         = (avatarBase.currentLevel != PropertyTable.maxAvatarLevel)
                                                        ? L10n.toIntString(avatarBase.currentExperience)
                                                        : "MAX";
            characterStatusUI.expProgressBar.value  = avatarBase.currentExpRatio;
        }

        private
        void setPlayerStatus(AvatarBase avatarBase)
        {
            // Reached only when isPlayer is true, and the player path takes the avatar to be an
            // Avatar.
            Avatar avatar    = avatarBase as Avatar;
            PlayerTemplate p = avatar.playerTemplate;

            characterStatusUI.roleLabel.text        = string.Format("{0} {1}",
                                                                        SubRoleType.getString(avatar.playerTemplate.subRoleType),
                                                                        RoleType.getString(avatar.playerTemplate.roleType));
            characterStatusUI.roleSprite.spriteName = ContentHelper.Supporter.getMarkByType(p.roleType);
            characterStatusUI.mainWeapon.text       = EquipType.getString(p.mainWeaponEquipType);
            characterStatusUI.subWeapon.text        = EquipType.getString(p.subWeaponEquipType);

            // Player avatars always show the neutral element, while supporters show their
            // template's element.
            characterStatusUI.elementLabel.text     = ContentHelper.Etc.getElementName(ElementType.neutral, true);
            characterStatusUI.elementSprite.spriteName = Elements.getIconName(ElementType.neutral);

            characterStatusUI.playerJobNameLabel.gameObject.SetActive(true);
            characterStatusUI.playerJobNameLabel.text = L10n.getDataCodeName(p.playerCode);

            // The job name label and grade star are switched in opposite directions in the two
            // setters, so each layout hides the other's element when the shown avatar changes.
            characterStatusUI.supporterGradeStar.gameObject.SetActive(false);
        }

        private
        void setNpcStatus(AvatarBase avatarBase)
        {
            Supporter supporter = avatarBase as Supporter;
            NpcTemplate n = supporter.npcTemplate;

            characterStatusUI.roleLabel.text        = string.Format("{0} {1}",
                                                                        SubRoleType.getString(n.subRoleType),
                                                                        RoleType.getString(n.roleType));
            characterStatusUI.roleSprite.spriteName = ContentHelper.Supporter.getMarkByType(n.roleType);
            characterStatusUI.mainWeapon.text       = EquipType.getString(n.mainWeaponUseType);
            characterStatusUI.subWeapon.text        = EquipType.getString(n.subWeaponUseType);

            characterStatusUI.elementLabel.text     = ContentHelper.Etc.getElementName(n.elementType, true);
            characterStatusUI.elementSprite.spriteName = Elements.getIconName(n.elementType);

            characterStatusUI.playerJobNameLabel.gameObject.SetActive(false);

            characterStatusUI.supporterGradeStar.gameObject.SetActive(true);
            // The supporter's groupIndex drives both the star display and the grade text below.
            characterStatusUI.supporterGradeStar.setGrade(25, supporter.groupIndex, false);

            characterStatusUI.gradeLabel.text       = NpcCode.getGradeText(supporter.groupIndex);
        }

        private
        void updateNewFlagJobChange(AvatarBase avatarBase)
        {
            GameObject newFlag = characterStatusUI.newFlag_JogChange;

            // The flag is cleared first so each early return leaves it hidden. Only a player
            // Avatar whose isJobChangable is true shows it.
            newFlag.SetActive( false );

            if ( false == avatarBase.isPlayer )
            {
                return;
            }
            
            Avatar avatar = avatarBase as Avatar;
            if ( avatar == null )
            {
                return;
            }

            newFlag.SetActive( avatar.isJobChangable );
        }

        //펼치기 버튼
        public
        void gevToggleFullInfo()
        {
            // The section flips from its current visibility. The button flips from its own state
            // rather than being set to !active, so the two stay opposite only if they started that
            // way.
            bool active = !fullInfo.activeInHierarchy;
            fullInfo.SetActive(active);
            fullInfoButton.SetActive(!fullInfoButton.activeInHierarchy);
            if (!active)
            {
                gevCloseDescription();
            }
        }

        // 경험치 포션 버튼
        public
        void gevOpenExpPotionDialog()
        {
            // Uses the dialog stored by setDialogEquipment.
            _dialogEquipment.createDialogExpPotion();
        }

        public
        void gevOpenDescription()
        {
            descPopup.rootObject.SetActive(true);
        }

        public
        void gevCloseDescription()
        {
            descPopup.rootObject.SetActive(false);
        }
    }
}
