/*
 * Shows one avatar's equipment, status, prefix and supporter views in one of three modes held in
 * _inventoryType: the local account's inventory, another user's info, or supporter info. The entry
 * points setInventoryMenu, setSupporterInfo and setOtherUserInfoMenu load the avatar into
 * _currentAvatar, wire characterSlot and teamInfoView, then call setUI, which reaches
 * updateByCategory. updateByCategory toggles tab and button states and starts a coroutine that
 * creates the matching sub-view from its bundle name one frame later, behind a waiting indicator.
 * The other-user paths read _otherUserInfo, so setOtherUserInfo must be called before them. On
 * deactivation the dialog drops any drag in progress, stops a pending tab coroutine, sends the
 * current party to ContentManager and respawns the square player or its supporters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// Most state is per dialog instance and persists between openings; sub-views are created on
    /// demand and then kept, being hidden rather than destroyed, except the rank-up field, which is
    /// destroyed on deactivation.
    /// </summary>
    public class DialogEquipment : DialogBase
    {
        public enum OpenType
        {
            Player,
            Supporter,
        }

        public delegate void dBattlePowerUpdate();
        public delegate void dClickOpenSupporter(PartyType partyType);
        public delegate InfoTabType dGetInfoTabType();
        public delegate void dGotoOtherMenu();
        public delegate void dGotoSkillMenu(SkillEditTab skillEditTab = SkillEditTab.Normal, int index = 0);
        public delegate void dLoadSelectedAvatar(DataCode.Value avatarCode);
        public delegate void dSelectInfoTab(InfoTabType type);

        [SerializeField]
        private UIDragDropRoot dragDropRoot;
        [SerializeField]
        private UILabel exName;
        [SerializeField]
        private UILabel levelName;
        [SerializeField]
        private GameObject representativeSupporterIcon;
        [SerializeField]
        private UILabel battlePower;
        [SerializeField]
        private UIWidget avatarInfo;
        [SerializeField]
        private GameObject tabs;
        [SerializeField]
        private GameObject goToSupporterMenuButton;
        [SerializeField]
        private GameObject prevSupporterButton;
        [SerializeField]
        private GameObject nextSupporterButton;
        [SerializeField]
        private GameObject whisperButton;
        [SerializeField]
        private GameObject requestFriendButton;
        [SerializeField]
        private GameObject friendlyDualButton;
        [SerializeField]
        private GameObject inviteRaidButton;
        [SerializeField]
        private GameObject allUnEquipButton;
        [SerializeField]
        private GameObject goToPetMenuButton;
        [SerializeField]
        private PartySelectPopupList partySelectPopup;

        /// <summary>
        /// These three delegates are invoked without a null check, so whoever opens the dialog must
        /// assign them before the job change, skill or supporter-menu buttons are used.
        /// </summary>
        public DialogEquipment.dGotoOtherMenu openJobChange;
        public DialogEquipment.dGotoSkillMenu openSkill;
        public DialogEquipment.dClickOpenSupporter openSupporter;
        [SerializeField]
        private UIToggle[] infoTabs;
        [SerializeField]
        private GameObject[] tabNewIcons;

        /// <summary>
        /// Each bundle-name field is paired with an object field and a component field;
        /// GUIObject.activate receives the object field by ref, and later code checks that field
        /// for null and activeInHierarchy to decide whether the view needs creating again.
        /// </summary>
        [SerializeField]
        private string prefabCharacterStatusViewBundleName;
        private GameObject _characterStatusViewObject;
        private CharacterStatusView _characterStatusView;
        [SerializeField]
        private string prefabInventoryControllerBundleName;
        private GameObject _inventoryControllerObject;
        private InventoryController _inventoryController;
        [SerializeField]
        private string prefabPrefixRankUpBundleName;
        private GameObject _prefixRankUpObject;
        private PrefixRankUp _prefixRankUp;
        [SerializeField]
        private string prefabPrefixRankUpFieldBundleName;
        private GameObject _prefixRankUpFieldObject;
        private PrefixRankUpField _prefixRankUpField;
        [SerializeField]
        private string prefabSupporterListControllerBundleName;
        private GameObject _supporterControllerObject;
        private SupporterController _supporterController;
        /// <summary>
        /// The exp potion popup has no serialized bundle name; createDialogExpPotion passes a fixed
        /// prefab name instead.
        /// </summary>
        private GameObject _dialogExpPotionObject;
        private DialogExpPotion _dialogExpPotion;

        [SerializeField]
        private TeamInfoView teamInfoView;
        [SerializeField]
        private GameObject avatarsTabs;
        [SerializeField]
        private GameObject avatarsTabsDim;
        [SerializeField]
        private CharacterSlot characterSlot;
        [SerializeField]
        private ToolTipController tooltipController;
        [SerializeField]
        private Transform subMenu;
        [SerializeField]
        private SupporterController quickSupporterController;

        /// <summary>
        /// _prevAvatar and _dataCode hold the avatar and its data code from the last full
        /// updateByCategory run, so a repeated call for the same avatar and tab can return early.
        /// </summary>
        private AvatarBase _currentAvatar;
        private AvatarBase _prevAvatar;
        private DataCode.Value _dataCode;
        private InfoTabType _tabType;
        private PartyType _partyType;
        /// <summary>
        /// Set by loadAvatar and loadOtherUserAvatar; true selects the supporter id and flag 1 in
        /// reqAllUnEquip and hides the pet slot in inventory and supporter-info modes.
        /// </summary>
        private bool _isNpc;
        /// <summary>
        /// Set true on deactivation and cleared at the end of backFromOtherDialogMenu, so the first
        /// updateByCategory after returning always rebuilds even when the avatar and tab are
        /// unchanged.
        /// </summary>
        private bool _isBackFromOtherMenu;
        /// <summary>
        /// True only while reloadAvatar runs setUI, forcing updateByCategory past its early return.
        /// </summary>
        private bool _needReload;
        private Rs2.Protocol.OtherUserInfo _otherUserInfo;
        private InventoryType _inventoryType;
        /// <summary>
        /// Position of the current avatar in the normal party, recorded just before opening the
        /// supporter menu; backFromOtherDialogMenu treats -1 as not in the party and falls back to
        /// the player avatar.
        /// </summary>
        private int _selectedAvatarIndex;
        /// <summary>
        /// Tells backFromOtherDialogMenu to rebuild from the supporter manager's selected normal
        /// party instead of reloading the current avatar.
        /// </summary>
        private bool _backFromSupporterMenu;
        private List<Rs2.Protocol.SupporterInfo> _supporterList = new List<Rs2.Protocol.SupporterInfo>();
        private GuiWaiting _guiWaiting;
        /// <summary>
        /// Only one tab-opening coroutine is tracked; starting a new tab or deactivating stops the
        /// previous one and hides the waiting indicator it may have left shown.
        /// </summary>
        private Coroutine _waitMenuCoroutine;
        private Account _account;
        private SupporterManager _supporterManager;
        /// <summary>
        /// Records the normal party that was selected when the dialog was activated.
        /// </summary>
        private PartyType _selectedNormalPartyWhenMenuOpened;
        /// <summary>
        /// Bottom anchor offsets for avatarInfo: the Up value is applied for every tab, and
        /// supporter-info mode then replaces it with the Down value because the avatar tabs are
        /// hidden in that mode.
        /// </summary>
        private float _avatarInfoPosUp;
        private float _avatarInfoPosDown;
        /// <summary>
        /// Index of the current supporter in the account's sorted party members; it equals the
        /// member count when the avatar is not in that list, which hides the next button.
        /// </summary>
        private int _supporterMemberIndex;

        public InfoTabType currentTabType
        {
            get
            {
                return _tabType;
            }
        }

        public PartyType currentPartyType
        {
            get
            {
                return _partyType;
            }
        }

        /// <summary>
        /// Reads the character loaded in the character slot's show window, not _currentAvatar, so
        /// it reflects whatever that slot last applied.
        /// </summary>
        public BaseCharacter baseCharacter
        {
            get
            {
                return characterSlot.showWindowAvatar.loadedCharacter;
            }
        }

        public AvatarBase currentAvatar
        {
            get
            {
                return _currentAvatar;
            }
        }

        /// <summary>
        /// Losing application focus mid-drag would leave dragged team items detached, so they are
        /// released as soon as focus is lost.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            if (!focusStatus)
            {
                releaseDropItems();
            }
        }

        /// <summary>
        /// A second finger on the screen cancels any drag in progress by releasing all dragged
        /// items.
        /// </summary>
        void Update()
        {
            if (Input.touchCount > 1)
            {
                releaseDropItems();
            }
        }

        /// <summary>
        /// The title is reset to empty here and filled in by uiUpdate once a mode is chosen; the
        /// singletons are cached because later handlers use _account and _supporterManager without
        /// fetching them again.
        /// </summary>
        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            dragDropRoot.enabled = true;
            init(string.Empty, gameObject);
            _account = Singleton<Account>.instance;
            _supporterManager = Singleton<SupporterManager>.instance;
            _selectedNormalPartyWhenMenuOpened = _supporterManager.selectedNormalPartyType;
            // If the exp potion popup was still visible when the dialog was reactivated, it is
            // reopened so it binds to the current avatar.
            if (_dialogExpPotion != null && _dialogExpPotion.gameObject.activeInHierarchy == true)
            {
                _dialogExpPotion.openDialogExpPotion(_currentAvatar, this);
            }
        }

        /// <summary>
        /// Called when another dialog closes back onto this one. After the supporter menu, the
        /// avatar is looked up again by its saved party index, because membership may have changed
        /// there; an empty slot or index -1 falls back to the player avatar. Otherwise the current
        /// avatar is reloaded through the handler for the current mode.
        /// </summary>
        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();
            if (_backFromSupporterMenu)
            {
                _inventoryType = InventoryType.Inventory;
                allUnEquipButton.SetActive(true);
                if (_selectedAvatarIndex != -1)
                {
                    // The party is read through selectedNormalPartyType, not _partyType, so a
                    // party switch made inside the supporter menu is respected.
                    Supporter _supporter = _supporterManager.getNormalParty(_supporterManager.selectedNormalPartyType).getMember(_selectedAvatarIndex);

                    if (_supporter != null)
                    {
                        setInventoryMenu(_supporter.dataCode, _supporterManager.selectedNormalPartyType, _tabType);
                    }
                    else
                    {
                        setInventoryMenu(_account.activeAvatar.dataCode, _supporterManager.selectedNormalPartyType, _tabType);
                    }
                }
                else
                {
                    setInventoryMenu(_account.activeAvatar.dataCode, _supporterManager.selectedNormalPartyType, _tabType);
                }
                // The flag is cleared only after setInventoryMenu has run, so a later return from
                // a different menu takes the plain reload path.
                _backFromSupporterMenu = false;
            }
            else
            {
                loadAvatarByInventoryType(_currentAvatar.dataCode);
            }
            // Cleared after the reload so that updateByCategory, called during it, still sees true
            // and rebuilds once.
            _isBackFromOtherMenu = false;
        }

        public override void onDeactivateDialogMenu()
        {
            releaseDropItems();
            dragDropRoot.enabled = false;
            _isBackFromOtherMenu = true;
            if (_prefixRankUpFieldObject != null)
            {
                Destroy(_prefixRankUpFieldObject);
            }
            // Stopping the coroutine after it shows the waiting indicator but before it hides it
            // would leave the indicator visible, so it is hidden here explicitly.
            if (_waitMenuCoroutine != null)
            {
                StopCoroutine(_waitMenuCoroutine);
                _waitMenuCoroutine = null;
                showGuiWaiting(false);
            }
            if (_prefixRankUpFieldObject != null && _prefixRankUpObject.activeInHierarchy == true)
            {
                closeRankUpField();
            }
            // The quick supporter panel is always closed on deactivation, so the next opening
            // starts without it until the team info view asks for it again.
            quickSupporterController.gameObject.SetActive(false);
            if (_supporterControllerObject != null)
            {
                _supporterControllerObject.SetActive(false);
            }
            base.onDeactivateDialogMenu();
            // The party shown in the dialog is sent as the active party every time the dialog
            // closes, whatever mode it was in.
            MonoSingleton<ContentManager>.instance.reqSetParty(_partyType, null, "Equipment deactivate");
            // A level change needs the local player respawned (passing true); otherwise only the
            // supporters are respawned, because party edits here can change them.
            if (MonoSingleton<SquareManager>.hasInstance())
            {
                if (MonoSingleton<SquareManager>.instance.isPlayerLevelChanged() == true)
                {
                    MonoSingleton<SquareManager>.instance.respawnLocalPlayer(true);
                }
                else
                {
                    MonoSingleton<SquareManager>.instance.respawnSupporters();
                }
            }
            if (_characterStatusView != null)
            {
                _characterStatusView.hideFullInfo();
            }
            // Battle power changes are reported only for the account's own player avatar, never
            // for another user's avatar or a supporter.
            if (_currentAvatar.isPlayer == true && _inventoryType != InventoryType.OtherUserInfo)
            {
                MonoSingleton<ContentManager>.instance.changedBattlePower(_currentAvatar);
            }
        }

        /// <summary>
        /// Forces the supporter-menu return path so the view is rebuilt from the supporter
        /// manager's selected party and the saved member index.
        /// </summary>
        public override void revertPartyInfo()
        {
            base.revertPartyInfo();
            _backFromSupporterMenu = true;
            backFromOtherDialogMenu();
        }

        /// <summary>
        /// Picks the dialog title from the current mode; a mode outside these three leaves the
        /// title as it was.
        /// </summary>
        protected override void uiUpdate()
        {
            base.uiUpdate();

            if (_inventoryType == InventoryType.Inventory)
            {
                init(L10n.getText("txt_ui_inventory"), gameObject);
            }
            else if (_inventoryType == InventoryType.OtherUserInfo)
            {
                init(L10n.getText("txt_ui_user_info"), gameObject);
            }
            else if (_inventoryType == InventoryType.SupporterInfo)
            {
                init(L10n.getText("txt_ui_supporter_info"), gameObject);
            }
        }

        /// <summary>
        /// Dispatches to the loader for the current mode, so callers that only hold a data code
        /// reopen the avatar in the same mode.
        /// </summary>
        public void loadAvatarByInventoryType(DataCode.Value dataCode)
        {
            if (_inventoryType == InventoryType.Inventory)
            {
                loadSelectedAvatar(dataCode);
            }
            else if (_inventoryType == InventoryType.OtherUserInfo)
            {
                loadSelectedOtherUsersAvatar(dataCode);
            }
            else if (_inventoryType == InventoryType.SupporterInfo)
            {
                loadSelectedSupporterInfo(dataCode);
            }
        }

        /// <summary>
        /// Forwards straight to the openSkill delegate, which must already be assigned.
        /// </summary>
        public void goToSkillMenu(SkillEditTab skillEditTab, int index)
        {
            openSkill(skillEditTab, index);
        }

        public void goToJobChange()
        {
            openJobChange();
        }

        /// <summary>
        /// 초기 셋팅. 무조건 로드해서 보여줘야 함.
        /// </summary>
        public void setInventoryMenu(DataCode.Value avatarCode, PartyType partyType, InfoTabType tabType)
        {
            // The mode is set first because loadAvatar, setUI and the button layout in
            // updateByCategory all branch on _inventoryType.
            _inventoryType = InventoryType.Inventory;
            allUnEquipButton.SetActive(true);
            // loadAvatar must run before characterSlot.apply and setUI, because it sets
            // _currentAvatar, which both read.
            loadAvatar(avatarCode);
            teamInfoView.open();
            // The team info view callbacks are rebound on every call, so selecting an avatar there
            // re-enters setInventoryMenu through loadSelectedAvatar with the current party and
            // tab.
            teamInfoView.setOpenSupporterListAction(openQuickSupporterSetting);
            teamInfoView.setRefreshMemberInfoListAction(refreshTeamInfoView);
            teamInfoView.setLoadAvatarDelegate(loadSelectedAvatar);
            characterSlot.setBattlePowerLabel(updateBattlePower);
            characterSlot.apply(_currentAvatar, true, true);
            characterSlot.setCurrentTabType(getCurrentTabType);
            // selectParty sets _partyType before setUI, so the team view refreshes and the later
            // deactivation request use the party passed in.
            selectParty(partyType);
            partySelectPopup.setPartyType(partyType);
            partySelectPopup.setSelectParty(selectParty);
            setUI(tabType);
            if (_currentAvatar.isPlayer == true)
            {
                MonoSingleton<AudioManager>.instance.stopVoices();
                MonoSingleton<AudioManager>.instance.stopAndPlayEffectSound("Voice_Inventory");
            }
            // Focusing happens after the party is selected and the UI built, so the focused member
            // is in the list that was just shown.
            teamInfoView.focusAvatar(avatarCode);
            if (quickSupporterController.gameObject.activeInHierarchy == true)
            {
                quickSupporterController.focusAvatar(avatarCode);
            }
        }

        /// <summary>
        /// Enters supporter-info mode: no team info view wiring and no party, and the previous and
        /// next buttons step through the account's sorted party members.
        /// </summary>
        public void setSupporterInfo(DataCode.Value avatarCode, InfoTabType tabType)
        {
            _inventoryType = InventoryType.SupporterInfo;
            allUnEquipButton.SetActive(true);
            loadAvatar(avatarCode);
            characterSlot.setBattlePowerLabel(updateBattlePower);
            characterSlot.apply(_currentAvatar, true, true);
            characterSlot.setCurrentTabType(getCurrentTabType);
            // Computed after loadAvatar because the lookup compares each member with
            // _currentAvatar.dataCode; a supporter absent from the list gets the member count as
            // its index.
            _supporterMemberIndex = getSupporerMemberIndex();
            if (_currentAvatar.isPlayer == true)
            {
                MonoSingleton<AudioManager>.instance.stopVoices();
                MonoSingleton<AudioManager>.instance.stopAndPlayEffectSound("Voice_Inventory");
            }
            // Passing PartyType.None sets _partyType to None, which is also what reqSetParty sends
            // when this dialog is deactivated.
            selectParty(PartyType.None);
            setUI(tabType);
        }

        public void setOtherUserInfo(Rs2.Protocol.OtherUserInfo userInfo)
        {
            // The stored info is read by the other-user loaders, showSupporterTab, the battle
            // power request and the whisper, friend and duel handlers, so it must be set before
            // any of them run.
            _otherUserInfo = userInfo;
        }

        /// <summary>
        /// Loading a supporter waits for a server reply, so the slot and UI setup runs in the
        /// callback only once the avatar exists; if no supporter is found the callback never runs
        /// and the previous view stays.
        /// </summary>
        public void setOtherUserInfoMenu(DataCode.Value avatarCode, PartyType partyType, InfoTabType tabType)
        {
            _inventoryType = InventoryType.OtherUserInfo;
            allUnEquipButton.SetActive(false);
            loadOtherUserAvatar(avatarCode, delegate ()
            {
                teamInfoView.setLoadAvatarDelegate(loadSelectedOtherUsersAvatar);
                CodeType.Value _codeType;
                _codeType = DataCode.getCodeType(avatarCode);
                // A player's battle power is fetched from the server, while a supporter's is
                // computed locally by updateBattlePower.
                if (_codeType == CodeType.Value.Player)
                {
                    characterSlot.setBattlePowerLabel(updateOtherUserBattlePower);
                }
                else
                {
                    characterSlot.setBattlePowerLabel(updateBattlePower);
                }
                // The second argument differs from the own-inventory paths, which pass true; here
                // another user's equipment is applied with false.
                characterSlot.apply(_currentAvatar, false, true);
                characterSlot.setCurrentTabType(getCurrentTabType);
                setUI(tabType);
            });
        }
        

        /// <summary>
        /// Does nothing unless the drag root has children. Supporter drag items are collected first
        /// and then destroyed from last to first, so the destroy loop does not depend on the
        /// hierarchy it is changing; team member items are then sent back to their original
        /// positions instead of being destroyed.
        /// </summary>
        private void releaseDropItems()
        {
            if (dragDropRoot.transform.childCount > 0)
            {
                SupporterDragDropItem[] _supporterItems = dragDropRoot.transform.GetComponentsInChildren<SupporterDragDropItem>();
                List<GameObject> _movedDropBoxes = new List<GameObject>();
                int _cnt = 0;
                while (_cnt < _supporterItems.Length)
                {
                    _movedDropBoxes.Add(_supporterItems[_cnt].gameObject);
                    _cnt++;
                }

                int j = _movedDropBoxes.Count - 1;
                while (j >= 0)
                {
                    NGUITools.Destroy(_movedDropBoxes[j]);
                    j--;
                }

                int i = 0;

                TeamMemberDragDropItem[] _item = dragDropRoot.transform.GetComponentsInChildren<TeamMemberDragDropItem>();
                int _max = _item.Length;

                while (i < _max)
                {
                    _item[i].backToOriginPos();
                    i++;
                }
            }
        }

        /// <summary>
        /// Linear search of the other user's supporter list by NPC data code; returns a new
        /// Supporter built from the first match, or null for the Player code or when nothing
        /// matches.
        /// </summary>
        private Supporter getOtherUserSupporter(DataCode.Value value)
        {
            if (value != DataCode.Value.Player)
            {
                int i = 0;
                int _cnt = _otherUserInfo.supporterList.Count;
                while (true)
                {
                    if (i >= _cnt)
                        break;

                    if (_otherUserInfo.supporterList[i].npcDataCode == value)
                    {
                        return new Supporter(_otherUserInfo.supporterList[i]);
                    }
                    i++;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as getOtherUserSupporter but returns the raw protocol entry, which the
        /// equipment request wraps and fills with the fetched equipment.
        /// </summary>
        private SupporterInfo getOtherUserSupporterInfo(DataCode.Value value)
        {
            if (value != DataCode.Value.Player)
            {
                int i = 0;
                int _cnt = _otherUserInfo.supporterList.Count;
                while (true)
                {
                    if (i >= _cnt)
                        break;

                    if (_otherUserInfo.supporterList[i].npcDataCode == value)
                    {
                        return _otherUserInfo.supporterList[i];
                    }
                    i++;
                }
            }
            return null;
        }

        /// <summary>
        /// Refreshes both the team view for the current party and the quick supporter panel's
        /// member states, and serves as the callback once a party selection completes.
        /// </summary>
        public void refreshTeamInfoView()
        {
            teamInfoView.updateParty(_partyType);
            quickSupporterController.updateSupporterStates();
        }

        public void refreshTeamInfoViewLevel()
        {
            // Builds the label the same way setUI does: level 35 gives "Lv35" passed through the
            // level colour format, followed by a space and the avatar name.
            string _upLevelString = string.Format(Colors.characterLevelColor, "Lv" + _currentAvatar.currentLevel);
            levelName.text = string.Format("{0} {1}", _upLevelString, _currentAvatar.name);
            setRepresentativeSupporterIcon();
            characterSlot.updateSlot();
            updateBattlePower();
            teamInfoView.updateMembersLevel();
        }

        public void refreshStatusView()
        {
            if (_characterStatusView != null)
            {
                _characterStatusView.setCurrentAvatar(_currentAvatar);
            }
        }

        public void refreshInventory()
        {
            if (_inventoryController != null)
            {
                _inventoryController.updateInventory(false);
            }
        }

        /// <summary>
        /// Both registration handlers forward to the same readyToInsert call on the team info view.
        /// </summary>
        public void registSupporter(DataCode.Value supporterCode)
        {
            teamInfoView.readyToInsert(supporterCode);
        }

        public void registParty(DataCode.Value supporterCode)
        {
            teamInfoView.readyToInsert(supporterCode);
        }

        /// <summary>
        /// The rank-up field is parented to the dialog's own transform, not subMenu, so it is not
        /// among the tab objects that hideAllTab deactivates directly.
        /// </summary>
        public PrefixRankUpField openRankUpField()
        {
            createPrefixRankUpField();
            return _prefixRankUpField;
        }

        /// <summary>
        /// Requires both the prefix view and the rank-up field to exist; the prefix view is told
        /// first, then the field's items are reset and the field hidden.
        /// </summary>
        public void closeRankUpField()
        {
            _prefixRankUp.closeRankUpField();
            _prefixRankUpField.resetItems();
            _prefixRankUpFieldObject.SetActive(false);
        }

        public void resetPrefixInventory()
        {
            _prefixRankUp.refreshPrefixInventory();
            _prefixRankUpField.resetItems();
        }

        public void removeSelectScroll(int index)
        {
            _prefixRankUp.removeSelectedScroll(index);
        }

        public void helpTutorial_EquipEquipment()
        {
            base.openHelpPage(TutorialCategory.equipEquipment);
        }

        public void helpTutorial_EquipEnchant()
        {
            base.openHelpPage(TutorialCategory.equipEnchant);
        }

        public void helpTutorial_PrefixAttach()
        {
            base.openHelpPage(TutorialCategory.prefixAttach);
        }

        public void helpTutorial_PrefixComposition()
        {
            base.openHelpPage(TutorialCategory.prefixComposite);
        }

        public void helpTutorial_EvolveSupporter()
        {
            base.openHelpPage(TutorialCategory.supporterEvolve);
        }

        public void updateCharacterSlot()
        {
            characterSlot.updateSlot();
        }

        public void enableCharacterSlotAttachEffect(bool enable)
        {
            characterSlot.enableAttachEffect(enable);
        }

        /// <summary>
        /// Rebuilds the slot, team view and tab for the same avatar. _needReload is raised only
        /// around setUI so updateByCategory does not take its early return when the avatar and tab
        /// are unchanged.
        /// </summary>
        public void reloadAvatar(DataCode.Value avatarCode)
        {
            loadAvatar(avatarCode);
            characterSlot.setBattlePowerLabel(updateBattlePower);
            characterSlot.apply(_currentAvatar, true, true);
            _needReload = true;
            teamInfoView.updateParty(_partyType);
            setUI(_tabType);
            _needReload = false;
        }

        /// <summary>
        /// Shown only for the account's own supporters; the player avatar and every avatar in
        /// other-user mode hide the icon.
        /// </summary>
        public void setRepresentativeSupporterIcon()
        {
            if (_currentAvatar.isSupporter == false || _inventoryType == InventoryType.OtherUserInfo)
            {
                representativeSupporterIcon.SetActive(false);
            }
            else
            {
                bool _isRepSupporter = _account.isRepresentativeSupporter(_currentAvatar as Supporter);
                representativeSupporterIcon.SetActive(_isRepSupporter);
            }
        }

        /// <summary>
        /// Sets the party first, then tells the team info view, so _partyType already holds the new
        /// party when the view updates.
        /// </summary>
        private void selectParty(PartyType partyType)
        {
            setPartyType(partyType);
            teamInfoView.selectParty(partyType);
        }

        /// <summary>
        /// A Player code selects the account's active avatar and an Npc code looks up the account's
        /// supporter; any other code type leaves _currentAvatar unchanged. The inventory
        /// controller, once created, is pointed at the result.
        /// </summary>
        private void loadAvatar(DataCode.Value avatarCode)
        {
            Supporter _supporter = null;
            CodeType.Value type = DataCode.getCodeType(avatarCode);
            if (type == CodeType.Value.Player)
            {
                _currentAvatar = _account.activeAvatar;
                exName.text = string.Format(Colors.accountNameColor, _account.accountNick);
                _isNpc = false;
            }
            else if (type == CodeType.Value.Npc)
            {
                _supporter = _account.getSupporter(avatarCode);
                _currentAvatar = _supporter;
                exName.text = string.Format(Colors.supporterTitleNameColor, L10n.getDataCodeSubDesc(avatarCode));
                _isNpc = true;
            }

            if (null != _inventoryController)
            {
                _inventoryController.setCurrentAvatar(_currentAvatar);
            }
        }

        /// <summary>
        /// The Player branch completes at once, building a new Avatar from _otherUserInfo and
        /// applying the costume only when costumeGroup is non-zero. The Npc branch completes later
        /// in the equipment request callback, and only when a supporter was found. In both branches
        /// callBack runs before focusing, so the slot and UI are set up first.
        /// </summary>
        private void loadOtherUserAvatar(DataCode.Value avatarCode, Action callBack)
        {
            CodeType.Value type = DataCode.getCodeType(avatarCode);
            if (type == CodeType.Value.Player)
            {
                _currentAvatar = new Avatar(_otherUserInfo);
                exName.text = string.Format(Colors.accountNameColor, _otherUserInfo.nickname);
                _isNpc = false;
                if (_otherUserInfo.avatarInfo.costumeGroup != 0)
                {
                    _currentAvatar.setCurrentCostumeByItemInfo(_otherUserInfo.costumeInfo);
                }
                teamInfoView.open();
                teamInfoView.setOtherUserInfo(_currentAvatar);
                callBack();
                teamInfoView.focusAvatar(avatarCode);
                if (null != _supporterController)
                {
                    if (true == _supporterControllerObject.activeInHierarchy)
                    {
                        _supporterController.focusAvatar(avatarCode);
                    }
                }
            }
            else if (type == CodeType.Value.Npc)
            {
                getOtherUserSupporterWithEquips(_otherUserInfo.avatarInfo.asAccountId, avatarCode, delegate
                    (Supporter supporter)
                    {
                        if (supporter != null)
                        {
                            _currentAvatar = supporter;
                            exName.text = string.Format(Colors.supporterTitleNameColor, L10n.getDataCodeSubDesc(avatarCode));
                            _isNpc = true;
                            callBack();
                            teamInfoView.focusAvatar(avatarCode);
                            if (null != _supporterController)
                            {
                                if (true == _supporterControllerObject.activeInHierarchy)
                                {
                                    _supporterController.focusAvatar(avatarCode);
                                }
                            }
                        }
                    }
                );
            }
            if (null != _inventoryController)
            {
                _inventoryController.setCurrentAvatar(_currentAvatar);
            }
        }

        /// <summary>
        /// A reply that arrives after the user has left this menu is dropped without calling
        /// callBack. A failed request falls back to a supporter built from the cached info, without
        /// the fetched equipment; a successful one builds it from the cached info and applies the
        /// returned equipment. A code missing from the cached list yields null.
        /// </summary>
        private void getOtherUserSupporterWithEquips(ulong accountId, DataCode.Value supporterCode, Action<Supporter> callBack)
        {
            Supporter _supporter = null;
            MonoSingleton<SessionManager>.instance.getOtherUserSupporterEquips(accountId, (uint)supporterCode, delegate (RequestResultCode requestResultCode, OtherUserSupporterEquips value, System.Action retryCallback )
                {
                    if (MonoSingleton<DialogMenuManager>.instance.currnetMenu != menuType)
                    {
                        return;
                    }
                    if (SessionManager.isOK(requestResultCode) == false)
                    {
                        _supporter = getOtherUserSupporter(supporterCode);
                    }
                    else
                    {
                        SupporterInfo _supporterInfo = getOtherUserSupporterInfo(supporterCode);

                        if (_supporterInfo != null)
                        {
                            _supporter = new Supporter(_supporterInfo);
                            _supporter.setEquipmentList(value.equipments);
                        }
                    }
                    callBack(_supporter);
                }
            );
        }

        /// <summary>
        /// uiUpdate runs last so the title reflects the mode that was just chosen.
        /// </summary>
        private void setUI(InfoTabType tabType)
        {
            string _upLevelString = string.Format(Colors.characterLevelColor, "Lv" + _currentAvatar.currentLevel);
            levelName.text = string.Format("{0} {1}", _upLevelString, _currentAvatar.name);
            setRepresentativeSupporterIcon();
            updateByCategory(tabType);
            uiUpdate();
        }

        /// <summary>
        /// Opening is skipped when the panel is already active, so its sort type and list are not
        /// reset. An open rank-up field is closed so the two do not show at once.
        /// </summary>
        private void openQuickSupporterSetting()
        {
            if (quickSupporterController.gameObject.activeInHierarchy)
            {
                return;
            }
            quickSupporterController.gameObject.SetActive(true);
            quickSupporterController.setTeamInfoView(teamInfoView);
            quickSupporterController.resetSortType();
            quickSupporterController.setSupporterList(PartyType.None);
            quickSupporterController.openUserInfo = loadSelectedAvatar;

            if (_prefixRankUpFieldObject != null && _prefixRankUpObject.activeInHierarchy)
            {
                closeRankUpField();
            }
        }

        /// <summary>
        /// Normal and raid parties are selected through the supporter manager with a refresh
        /// callback, and the square's supporters are respawned only for normal parties. Any other
        /// party type only updates _partyType.
        /// </summary>
        private void setPartyType(PartyType partyType)
        {
            if (PartyDef.isNormalParty(partyType))
            {
                if (MonoSingleton<SquareManager>.hasInstance())
                {
                    MonoSingleton<SquareManager>.instance.respawnSupporters();
                }
                _supporterManager.selectNormalParty(
                    partyType
                    , delegate
                    {
                        refreshTeamInfoView();
                    }
                    , "Equipment select"
                );
            }
            else if (PartyDef.isRaidParty(partyType))
            {
                _supporterManager.selectRaidParty(
                    partyType
                    , delegate
                    {
                        refreshTeamInfoView();
                    }
                    , "Equipment select"
                );
            }
            _partyType = partyType;
        }

        /// <summary>
        /// Central tab switch. It returns early when the tab, the avatar object and its data code
        /// all match the last run and neither a menu return nor a reload is pending; clicking the
        /// open tab again therefore only closes the status description. Otherwise it records the
        /// new state, updates toggles and new-item icons, hides other tab views, and starts the
        /// coroutine for the tab.
        /// </summary>
        private void updateByCategory(InfoTabType type)
        {
            if (type != InfoTabType.InfoTab && _characterStatusView != null)
            {
                _characterStatusView.gevCloseDescription();
            }
            if (_tabType == type && _currentAvatar == _prevAvatar && _currentAvatar.dataCode == _dataCode
                && _isBackFromOtherMenu == false && _needReload == false)
            {
                return;
            }
            _tabType = type;
            _prevAvatar = _currentAvatar;
            _dataCode = _currentAvatar.dataCode;

            // Only the first three toggles are set; each is switched on when its index, cast to
            // InfoTabType, equals the chosen tab.
            for (int i = 0; i < 3; ++i)
            {
                infoTabs[i].Set((InfoTabType)i == _tabType, true);
            }

            // Icon 0 flags a possible job change or unspent skill points for the player, or a
            // possible evolution for a supporter; for any other avatar it keeps its previous
            // state.
            if (_currentAvatar.isPlayer == true)
            {
                tabNewIcons[0].SetActive(_account.activeAvatar.isJobChangable || _account.activeAvatar.remainSkillPoint);
            }
            else if (_currentAvatar.isSupporter)
            {
                tabNewIcons[0].SetActive((_currentAvatar as Supporter).isEvolutionable());
            }
            tabNewIcons[1].SetActive(_account.inventory.hasNewItem);

            teamInfoView.hideSupportersInfo(_tabType == InfoTabType.SupporterTab);
            // hideAllTab reads _tabType, which was updated above, so it keeps only the newly
            // chosen tab's view.
            hideAllTab();

            // A pending coroutine from a quick earlier tab switch is stopped so it cannot create
            // that tab's view after this one.
            if (_waitMenuCoroutine != null)
            {
                StopCoroutine(_waitMenuCoroutine);
                _waitMenuCoroutine = null;
                showGuiWaiting(false);
            }

            switch (type)
            {
                case InfoTabType.InfoTab:
                    tabs.SetActive(true);
                    avatarInfo.bottomAnchor.Set(0, _avatarInfoPosUp);
                    _waitMenuCoroutine = StartCoroutine(showInfoTab());
                    break;
                case InfoTabType.BagTab:
                    tabs.SetActive(true);
                    avatarInfo.bottomAnchor.Set(0, _avatarInfoPosUp);
                    _waitMenuCoroutine = StartCoroutine(showBagTab());
                    break;
                case InfoTabType.PrefixTab:
                    tabs.SetActive(true);
                    avatarInfo.bottomAnchor.Set(0, _avatarInfoPosUp);
                    _waitMenuCoroutine = StartCoroutine(showPrefixTab());
                    break;
                case InfoTabType.SupporterTab:
                    tabs.SetActive(false);
                    avatarInfo.bottomAnchor.Set(0, _avatarInfoPosUp);
                    _waitMenuCoroutine = StartCoroutine(showSupporterTab());
                    break;
            }

            // The button set depends on the mode: own inventory shows the supporter-menu and pet
            // buttons, other-user mode shows the social buttons, and supporter-info mode shows
            // previous and next.
            if (_inventoryType == InventoryType.Inventory)
            {
                avatarsTabs.SetActive(true);
                avatarsTabsDim.SetActive(true);
                goToSupporterMenuButton.SetActive(true);
                prevSupporterButton.SetActive(false);
                nextSupporterButton.SetActive(false);
                whisperButton.SetActive(false);
                requestFriendButton.SetActive(false);
                friendlyDualButton.SetActive(false);
                inviteRaidButton.SetActive(false);
                goToPetMenuButton.SetActive(PropertyTable.enablePetContent);
                characterSlot.showPetSlot(!_isNpc);
            }
            else if (_inventoryType == InventoryType.OtherUserInfo)
            {
                avatarsTabs.SetActive(true);
                avatarsTabsDim.SetActive(true);
                goToSupporterMenuButton.SetActive(false);
                prevSupporterButton.SetActive(false);
                nextSupporterButton.SetActive(false);
                whisperButton.SetActive(true);
                requestFriendButton.SetActive(true);
                friendlyDualButton.SetActive(true);
                inviteRaidButton.SetActive(true);
                goToPetMenuButton.SetActive(false);
                characterSlot.showPetSlot(false);
            }
            else if (_inventoryType == InventoryType.SupporterInfo)
            {
                avatarsTabs.SetActive(false);
                avatarsTabsDim.SetActive(false);
                // Overrides the Up offset set in the switch above, because the avatar tabs are
                // hidden in this mode.
                avatarInfo.bottomAnchor.Set(0, _avatarInfoPosDown);
                goToSupporterMenuButton.SetActive(false);
                // With three sorted members, index 0 shows only next, index 1 shows both and index
                // 2 shows only previous.
                prevSupporterButton.SetActive(_supporterMemberIndex > 0);
                nextSupporterButton.SetActive(_supporterMemberIndex < _account.sortedPartyMembers.Count - 1);
                whisperButton.SetActive(false);
                requestFriendButton.SetActive(false);
                friendlyDualButton.SetActive(false);
                inviteRaidButton.SetActive(false);
                goToPetMenuButton.SetActive(false);
                characterSlot.showPetSlot(!_isNpc);
            }

            StartCoroutine(updateAnchor());
        }

        /// <summary>
        /// Disables avatarInfo for one frame and enables it again after the anchor changes made in
        /// updateByCategory.
        /// </summary>
        private IEnumerator updateAnchor()
        {
            avatarInfo.enabled = false;
            yield return null;
            avatarInfo.enabled = true;
        }
        
        private void createInfoTab()
        {
            _characterStatusView = GUIObject.activate<CharacterStatusView>(ref _characterStatusViewObject, prefabCharacterStatusViewBundleName, subMenu);
            _characterStatusView.setDialogEquipment(this);
            _characterStatusView.setCurrentAvatar(_currentAvatar);
        }

        /// <summary>
        /// The inventory is given updateByCategory so it can switch this dialog's tab itself.
        /// </summary>
        private void createBagTab()
        {
            _inventoryController = GUIObject.activate<InventoryController>(ref _inventoryControllerObject, prefabInventoryControllerBundleName, subMenu);
            _inventoryController.setCharacterSlot(characterSlot);
            _inventoryController.setTooltipController(tooltipController);
            _inventoryController.setSelectInfoTab(updateByCategory);
        }

        private void createPrefixTab()
        {
            _prefixRankUp = GUIObject.activate<PrefixRankUp>(ref _prefixRankUpObject, prefabPrefixRankUpBundleName, subMenu);
            _prefixRankUp.setDialogEquipment(this);
            _prefixRankUp.openPrefixInventory();
            tooltipController.setTargetPrefixRankup(_prefixRankUp);
        }

        private void createPrefixRankUpField()
        {
            _prefixRankUpField = GUIObject.activate<PrefixRankUpField>(ref _prefixRankUpFieldObject, prefabPrefixRankUpFieldBundleName, transform);
            _prefixRankUpField.open(this);
        }

        /// <summary>
        /// Avatars picked in this supporter list open through the other-user loader.
        /// </summary>
        private void createSupporterTab()
        {
            _supporterController = GUIObject.activate<SupporterController>(ref _supporterControllerObject, prefabSupporterListControllerBundleName, subMenu);
            _supporterController.openUserInfo = loadSelectedOtherUsersAvatar;
        }

        /// <summary>
        /// Public so another component can open the exp potion popup for the current avatar;
        /// onActivateDialogMenu reopens it when the dialog returns.
        /// </summary>
        public void createDialogExpPotion()
        {
            _dialogExpPotion = GUIObject.activate<DialogExpPotion>(ref _dialogExpPotionObject, "DialogExpPotion_Popup", transform);
            _dialogExpPotion.openDialogExpPotion(_currentAvatar, this);
        }

        /// <summary>
        /// Keeps the current party and tab when another avatar is picked in own-inventory mode.
        /// </summary>
        private void loadSelectedAvatar(DataCode.Value avatarCode)
        {
            setInventoryMenu(avatarCode, _partyType, _tabType);
        }

        private InfoTabType getCurrentTabType()
        {
            return currentTabType;
        }

        /// <summary>
        /// Every pick in another user's lists reopens that user's avatar with
        /// PartyType.RaidBoundary on the supporter tab.
        /// </summary>
        private void loadSelectedOtherUsersAvatar(DataCode.Value avatarCode)
        {
            setOtherUserInfoMenu(avatarCode, PartyType.RaidBoundary, InfoTabType.SupporterTab);
        }

        private void loadSelectedSupporterInfo(DataCode.Value avatarCode)
        {
            setSupporterInfo(avatarCode, _tabType);
        }



        /// <summary>
        /// Each show coroutine shows the waiting indicator, yields one frame and hides it before
        /// creating the view. The info tab also creates the inventory controller but deactivates it
        /// right away, so the tooltip controller has a target even while the bag tab is closed.
        /// </summary>
        private IEnumerator showInfoTab()
        {
            showGuiWaiting(true);
            yield return null;
            showGuiWaiting(false);
            // A view is created again when it was never created or when its object is inactive, so
            // hidden views pass through GUIObject.activate on every reopen.
            if (null == _characterStatusView || _characterStatusViewObject.activeInHierarchy == false)
            {
                createInfoTab();
            }
            if (null == _inventoryController || _inventoryControllerObject.activeInHierarchy == false)
            {
                createBagTab();
                _inventoryControllerObject.SetActive(false);
            }
            _inventoryController.setCurrentAvatar(_currentAvatar);
            tooltipController.setTargetController(_inventoryController);
        }

        private IEnumerator showBagTab()
        {
            showGuiWaiting(true);
            yield return null;
            showGuiWaiting(false);
            // Creates or reactivates the inventory controller, then points it at the current
            // avatar before opening it.
            if (null == _inventoryController || _inventoryControllerObject.activeInHierarchy == false)
            {
                createBagTab();
            }
            _inventoryController.setCurrentAvatar(_currentAvatar);
            _inventoryController.openInventory();
        }

        private IEnumerator showPrefixTab()
        {
            showGuiWaiting(true);
            yield return null;
            showGuiWaiting(false);
            if (null == _prefixRankUp || _prefixRankUpObject.activeInHierarchy == false)
            {
                createPrefixTab();
            }
        }

        /// <summary>
        /// The supporter list is filled from _otherUserInfo only when the controller is created or
        /// reactivated; this reads _otherUserInfo, so that must already be set.
        /// </summary>
        private IEnumerator showSupporterTab()
        {
            showGuiWaiting(true);
            yield return null;
            showGuiWaiting(false);
            if (null == _supporterController || _supporterControllerObject.activeInHierarchy == false)
            {
                createSupporterTab();
                _supporterController.resetSortType();
                _supporterController.setOtherUserSupporterList(_otherUserInfo.supporterList);
            }
        }

        /// <summary>
        /// Hides the status, inventory and prefix views that do not belong to _tabType. The rank-up
        /// field is closed before the prefix object is deactivated. The supporter list controller
        /// is not handled here.
        /// </summary>
        private void hideAllTab()
        {
            if (_characterStatusViewObject != null && _tabType != InfoTabType.InfoTab)
            {
                _characterStatusViewObject.SetActive(false);
            }
            if (_inventoryControllerObject != null && _tabType != InfoTabType.BagTab)
            {
                _inventoryControllerObject.SetActive(false);
            }
            if (_prefixRankUpFieldObject != null && _prefixRankUpObject.activeInHierarchy == true && _tabType != InfoTabType.PrefixTab)
            {
                closeRankUpField();
            }
            if (_prefixRankUpObject != null && _tabType != InfoTabType.PrefixTab)
            {
                _prefixRankUpObject.SetActive(false);
            }
        }

        private void updateBattlePower()
        {
            // The N0 format adds group separators and no decimals, so 1234567 shows as "1,234,567"
            // under a culture that groups with commas.
            battlePower.text = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_currentAvatar));
            refreshStatusView();
        }

        /// <summary>
        /// The label is cleared while the request is pending. A failed request falls back to the
        /// locally computed value for _currentAvatar; a successful one shows the server's result.
        /// </summary>
        private void updateOtherUserBattlePower()
        {
            battlePower.text = string.Empty;
            MonoSingleton<SessionManager>.instance.getOtherBattlePower(_otherUserInfo.avatarInfo.asAvatarId, delegate (RequestResultCode requestResultCode, PublicResult value, System.Action retryCallback)
            {
                if (SessionManager.isOK(requestResultCode) == false)
                {
                    battlePower.text = string.Format("{0} {1:N0}",
                        L10n.getText("txt_ui_battlepower"), MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_currentAvatar));
                }
                else
                {
                    battlePower.text = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), value.result);
                }
            }, true);
        }

        /// <summary>
        /// The waiting indicator is created from WaitingController once and then reused by showing
        /// and hiding the same instance.
        /// </summary>
        private void showGuiWaiting(bool on)
        {
            if (on)
            {
                if (_guiWaiting == null)
                {
                    _guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.waiting, true);
                }
                else
                {
                    _guiWaiting.show(true);
                }
            }
            else
            {
                if (_guiWaiting != null)
                {
                    _guiWaiting.hide();
                }
            }
        }

        /// <summary>
        /// Members [A, B, C] with B as the current avatar give 1; an avatar missing from the list
        /// gives 3, the count, rather than -1.
        /// </summary>
        private int getSupporerMemberIndex()
        {
            List<DataCode.Value> _members = _account.sortedPartyMembers;

            for(int i = 0, cnt = _members.Count; i < cnt; ++i)
            {
                if(_members[i] == _currentAvatar.dataCode)
                {
                    return i;
                }
            }
            return _members.Count;
        }


        /// <summary>
        /// Refuses when free inventory space cannot hold every equipped item: 100 slots with 97
        /// items leave 3, so 4 equipped items show the message and send no request. Supporters are
        /// identified by supporterId with flag 1, the player by avatar id with flag 0.
        /// </summary>
        private void reqAllUnEquip()
        {
            Account _account = Singleton<Account>.instance;
            List<EquipmentItem> _equips = _currentAvatar.getEquipments();
            int _availableCount = _account.inventory.getEquipSlotCount() - _account.inventory.getItemCount();
            if (_availableCount < _equips.Count)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_inventory"), null);
                return;
            }
            long _avatarId;
            if (_isNpc)
            {
                _avatarId = ((Supporter)_currentAvatar).supporterId;
            }
            else
            {
                _avatarId = (long)_currentAvatar.id;
            }
            MonoSingleton<SessionManager>.instance.unequipAll(_account.id, _avatarId, _isNpc ? 1 : 0, delegate (RequestResultCode requestResultCode, UnEquipAllResult value, System.Action retryCallback)
            {
                if (false == SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    return;
                }
                // Only the items the server reports as unequipped are moved to the inventory, each
                // located by its uid; then the slot, stats, status view and inventory are
                // refreshed.
                int i = 0;
                for (; i < value.unequips.Count; ++i)
                {
                    Rs2.Protocol.ItemIdStruct _unquipItem = value.unequips[i];
                    currentAvatar.unequip(currentAvatar.getItemSlot(_unquipItem.uid), _account.inventory);
                }
                characterSlot.apply(currentAvatar, true, true);
                currentAvatar.updateStats(null);
                refreshStatusView();
                refreshInventory();
            }
            );
        }

        private void reqProposeFriend(ulong id)
        {
            // Only failures are handled, through the session manager's error action with its retry
            // callback; success changes nothing here.
            MonoSingleton<SessionManager>.instance.requestFriend(Singleton<Account>.instance.id, id, delegate (RequestResultCode requestResultCode, Rs2.Protocol.PublicResult value, System.Action retryCallback)
            {
                if (!SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            }
            );
        }

        public void gevCategoryInfo()
        {
            updateByCategory(InfoTabType.InfoTab);
        }

        public void gevCategoryBag()
        {
            updateByCategory(InfoTabType.BagTab);
        }

        public void gevCategoryPrefix()
        {
            updateByCategory(InfoTabType.PrefixTab);
        }

        public void gevTransJob()
        {
            openJobChange();
        }

        public void gevSelectParty1()
        {
            selectParty(PartyType.NormalParty1);
        }

        public void gevSelectParty2()
        {
            selectParty(PartyType.NormalParty2);
        }

        /// <summary>
        /// The index is saved before leaving so backFromOtherDialogMenu can reopen whichever avatar
        /// then holds that slot in the party.
        /// </summary>
        public void gevGotoSupporterMenu()
        {
            _selectedAvatarIndex = _supporterManager.getNormalParty(_partyType).indexOf(_currentAvatar.dataCode);
            _backFromSupporterMenu = true;
            openSupporter(_partyType);
        }

        public void gevGotoPetMenu()
        {
            MonoSingleton<DialogMenuManager>.instance.openPetManagement(null);
        }

        public void gevNextSupporter()
        {
            // At or past the last member, including the member count used when the avatar is
            // absent, the last member is reloaded; otherwise the next one is loaded.
            List<DataCode.Value> _members = _account.sortedPartyMembers;

            if (_supporterMemberIndex < _members.Count - 1)
            {
                loadSelectedSupporterInfo(_members[_supporterMemberIndex + 1]);
            }
            else
            {
                loadSelectedSupporterInfo(_members[_members.Count - 1]);
            }
        }

        public void gevPrevSupporter()
        {
            List<DataCode.Value> _members = _account.sortedPartyMembers;

            // At index 0 the first member is reloaded; otherwise the previous one is loaded.
            if (_supporterMemberIndex > 0)
            {
                loadSelectedSupporterInfo(_members[_supporterMemberIndex - 1]);
            }
            else
            {
                loadSelectedSupporterInfo(_members[0]);
            }
        }

        public void gevWhisper()
        {
            MonoSingleton<ChatDialogManager>.instance.prepareWhisper(_otherUserInfo.nickname);
        }

        /// <summary>
        /// Checks the existing friendship first, then the request limit: with a maximum of 20 and
        /// 19 pending requests the new total of 20 is allowed, while 20 pending gives 21 and shows
        /// the limit message.
        /// </summary>
        public void gevRequestFriend()
        {
            ulong _accountId = _otherUserInfo.accountId;
            string _name = _otherUserInfo.nickname;

            if (Singleton<Account>.instance.isFriend(_accountId))
            {
                string _alertMessage = string.Format("{0}\n{1}", _name, L10n.getText("txt_msg_friends_already"));
                MonoSingleton<CommonMessageBox>.instance.showOk(_alertMessage, null);
                return;
            }

            int _friendRequestMax = (int)PropertyTable.getUint32("count.max.propose.friend.count");
            int _friendRequestAfter = Singleton<Account>.instance.requestFriendsByMe.Count + 1;

            if (_friendRequestAfter > _friendRequestMax)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_friends_full_request"), _friendRequestMax), null);
            }
            else
            {
                // The request is sent only after the user confirms, using the account id captured
                // before the prompt opened.
                MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_friends_request"), _name), delegate (MessageBoxAction clickedType)
                {
                    if (clickedType == MessageBoxAction.Yes)
                    {
                        reqProposeFriend(_accountId);
                    }
                });
            }
        }

        public void gevFriendlyDual()
        {
            // Friendly duels are refused while the raid party matching menu has been opened, with
            // a bottom alert instead of a message box.
            if (Singleton<DialogBaseOrderController>.instance.hadOpenedMenu(SceneSubType.RaidPartyMatchingMenu))
            {
                string errMessage = L10n.getText("txt_msg_do_not_dual_on_raid");
                AlertMessage.showBottomMessage(errMessage, Colors.alertCampfireEffectColor, 0.8f);
                return;
            }
            ulong _accountId = _otherUserInfo.accountId;
            string _name = _otherUserInfo.nickname;
            // The requester is attached to the UIRoot found above the camera that renders layer
            // 30.
            Camera _myUICamera = NGUITools.FindCameraForLayer(30);
            UIRoot _uiRoot = NGUITools.FindInParents<UIRoot>(_myUICamera.gameObject);
            FriendlyDualRequester.show(_uiRoot, _accountId, _name);
        }

        public void gevInviteRaid()
        {
            if (MonoSingleton<DialogMenuManager>.hasInstance() == false)
            {
                return;
            }

            // The level requirement is checked before the raid matching check, so a low-level
            // account always sees the level message.
            if (ContentHelper.Avatar.enoughLevelLimit(SceneSubType.RaidMenu) == false)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_do_not_enter_raid_low_level"), null);
                return;
            }

            string _alertMessage = L10n.getText("txt_msg_userinfo_allowed_in_raidmatching");

            // The same text is used both as the notice when raid matching is already open and as
            // the confirmation prompt below.
            if(Singleton<DialogBaseOrderController>.instance.hadOpenedMenu(SceneSubType.RaidPartyMatchingMenu))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(_alertMessage, null);
                return;
            }

            string _titleMessage = L10n.getText("txt_ui_userinfo_enter_raid");
            MonoSingleton<CommonMessageBox>.instance.showYesNo(_alertMessage, _titleMessage, string.Empty, delegate (MessageBoxAction action)
            {
                if (action == MessageBoxAction.Yes)
                {
                    MonoSingleton<DialogMenuManager>.instance.openRaid();
                }
            });
        }

        public void gevAllUnEquip()
        {
            // Asks for confirmation first; reqAllUnEquip still checks inventory space before
            // sending anything.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_ui_allunequip"), delegate (MessageBoxAction message)
            {
                if (message == MessageBoxAction.Yes)
                {
                    reqAllUnEquip();
                }
            });
        }
    }
}
