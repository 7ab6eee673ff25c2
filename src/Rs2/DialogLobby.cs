using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class DialogLobby : DialogBase
    {
        DialogMenuManager menuManager => MonoSingleton<DialogMenuManager>.instance;

        public static DialogLobby instance { get; private set; }

        [SerializeField] LobbySceneController lobbySceneController;

        public DialogGameInfoUI ex_dialogGameInfoUI => dialogGameInfoUI;
        [SerializeField] DialogGameInfoUI dialogGameInfoUI;
        [SerializeField] DialogGameInfoLobby dialogGameInfo;

        [SerializeField] UIRoot uiRoot;
        [SerializeField] GUILobbyContents guiLinker;
        [SerializeField] AccountInfoPopup guiAccountInfo;
        [SerializeField] DialogQuestMiniPopup qusetMiniPopup;
        [SerializeField] CloseUpCameraContents closeUpContents;
        [SerializeField] Animation sideMenuAnimation;
        [SerializeField] UISprite sideMenuArrow;
        [SerializeField] GameObject[] unnecessaryObjectWhenCloseUp;
        [SerializeField] ChatLobbyMessage chatLobbyMessage;
        [SerializeField] DetailCameraMode detailCameraDepth;
        [SerializeField] GameObject platformAOSUI;
        [SerializeField] GameObject platformIOSUI;
        [SerializeField] GameObject platformAOSPopup;
        [SerializeField] GameObject raidEventEffect;
        [SerializeField] GameObject eventQuestIcon;
        [SerializeField] GameObject eventQuestNew;
        [SerializeField] GUIHelpPage guiGuildHallHelpPage;
        [SerializeField] GameObject[] enablePetContent;
        [SerializeField] GameObject[] enableGuildContent;
        [SerializeField] GameObject _eventDungeon;
        [SerializeField] UILabel _seasonEventName;

        HelpPage guildHAllHelpPage;

        GameObject _dialogEventQuestObject;
        DialogEventQuestPopup _dialogEventQuest;
        
        GameObject levelupPackage;
        GameObject adventurePackage;

        public Transform invitationParent;

        bool _isSideMenuOpen;

        UIPanel _lobbyPanel;

        Coroutine _hideLobbyUICoroutine;
        Coroutine _showLobbyUICoroutine;
        Coroutine _newflag;

        float _hideUITimerTime = 10f;
        float elapsedTime;

        Coroutine _showSquareHUDIconsCoroutine;
        Coroutine _equipPetActivePointUpdate;
        bool _isTouched;
        bool _isUIHided;

        bool _isExitGuildHall;

        static Action requestGetGuildInfo;

        enum LobbyZoomType
        {
            none,
            shortType,
            normalType
        }
        LobbyZoomType currZoomType;

        public MainPlayCamera ex_lobbyCamera { set { guiLinker.lobbyCamera = value; } }
        public GameObject ex_addRootCloseUp { set { closeUpContents.addRootCloseUp = value; } }
        public LobbySceneController ex_lobbySceneController { set { lobbySceneController = value; } }
        public UICamera ex_entityCamera { set { closeUpContents.entityCamera = value; } }
        public UnityEngine.Transform ex_invitationParent { set { invitationParent = value; } }
        public UIRoot ex_uiRoot { set { uiRoot = value; } }

        void Awake()
        {
            if (enablePetContent == null)
            {
                return;
            }

            for (int i = 0; i < enablePetContent.Length; i++)
            {
                enablePetContent[i].SetActive(PropertyTable.enablePetContent);
            }
        }

        void Start()
        {
            instance = this;

            _lobbyPanel = gameObject.GetComponent<UIPanel>();
            dialogGameInfo.setChatLobbyMessage(chatLobbyMessage);
            detailCameraDepth.setCameraFunc(showLobbyCamera, showDetailCamera);
            Singleton<DialogBaseOrderController>.instance.push(this, false);

            platformAOSUI.SetActive(Application.platform == RuntimePlatform.Android);
            platformIOSUI.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);

            _isExitGuildHall = false;
        }

        void Update()
        {
            if (!isActive)
            {
                return;
            }

            if (MonoSingleton<SquareManager>.hasInstance()
                && MonoSingleton<SquareManager>.instance.isGuildHall
                && Singleton<DialogBaseOrderController>.instance.hasOpenedPopup())
            {
                return;
            }

            if (Input.touchCount > 0)
            {
                _isTouched = true;
            }
            else
            {
                _isTouched = false;
            }

            if (currZoomType == LobbyZoomType.shortType)
            {
                elapsedTime = 0f;
                MonoSingleton<InputManager>.instance.setEventHandlers(false, true);
                setLobbyUIAlpha(1f);
                _isUIHided = false;
                return;
            }

            if (_isTouched)
            {
                elapsedTime = 0f;

                if (_isUIHided)
                {
                    MonoSingleton<InputManager>.instance.setEventHandlers(true, true);
                }

                if (MonoSingleton<SquareManager>.hasInstance()
                    && MonoSingleton<SquareManager>.instance.localPlayer != null
                    && !MonoSingleton<SquareManager>.instance.localPlayer.currentState.isRunning())
                {
                    setLobbyUIAlpha(1f);
                    _isUIHided = false;
                }
            }
            else
            {
                elapsedTime += Time.deltaTime;
                if (elapsedTime >= _hideUITimerTime)
                {
                    elapsedTime = _hideUITimerTime;
                    if (_hideLobbyUICoroutine == null)
                    {
                        hideLobbyUI();
                        MonoSingleton<InputManager>.instance.setEventHandlers(false, true);
                    }
                }
            }
        }


        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            guiLinker.newFlags.postNew.SetActive(false);
            guiLinker.newFlags.chatNew.SetActive(false);
            guiLinker.newFlags.clearedAchievementNew.SetActive(false);
            guiLinker.newFlags.remainSkillNew.SetActive(false);

            guiLinker.newFlags.supporterNew.SetActive(Singleton<Account>.instance.hasNewSupporter());
            guiLinker.newFlags.supporterEvol.SetActive(Singleton<Account>.instance.hasEvolSupporter());

            guiAccountInfo.updateCurrentInfo();

            StartCoroutine(setLobbyZoomStart());
            StartCoroutine(setLobbyUIControlToSquareManager());

            updateContents();

            _lobbyPanel.alpha = 1f;
            dialogGameInfo.isLobbyMenu(true);

            guiLinker.newFlags.scenarioMenuNew.SetActive(Singleton<Account>.instance.activeAvatar.hiddenStages.Count > 0);

            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                Singleton<Account>.instance.reqGetShopItemsEnterLobby(checkAttendanceTutorialsAndSubDialogs);
            }
            else
            {
                checkAttendanceTutorialsAndSubDialogs();
            }

            MonoSingleton<ResourceManager>.instance.loadSfxForUI(Singleton<Account>.instance.activeAvatar.playerTemplate);
            MonoSingleton<ResourceManager>.instance.loadSfxForEmotion(Singleton<Account>.instance.activeAvatar.playerTemplate);

            InvitationMark.showMark();

            dialogGameInfo.enableUIUpdate();

            Singleton<Account>.instance.isGuildExist();


            _equipPetActivePointUpdate = StartCoroutine(updateEquipPetActivePoint());

            lobbySceneController.updateDatailViewPosition();
        }

        public override void onDeactivateDialogMenu()
        {
            setDetailCamera(false);
            dialogGameInfo.isLobbyMenu(false);

            stopNewFlagCorutine();

            if (_showSquareHUDIconsCoroutine != null)
            {
                StopCoroutine(_showSquareHUDIconsCoroutine);
                _showSquareHUDIconsCoroutine = null;
            }

            if (MonoSingleton<SquareManager>.hasInstance())
            {
                SquareManager squareManager = MonoSingleton<SquareManager>.instance;
                if (squareManager.isGuildHall == false)
                {
                    squareManager.fishingAreaController.hideHeadMessageHelper();
                    squareManager.squareMenuController.hideHeadMessageHelper();
                }
                squareManager.squareNpcsController.showNpcIconAlwaysPopup(false);
            }

            if (_equipPetActivePointUpdate != null)
            {
                StopCoroutine(_equipPetActivePointUpdate);
                _equipPetActivePointUpdate = null;
            }

            base.onDeactivateDialogMenu();
        }

        #region CheckMenu
        public void checkAttendanceTutorialsAndSubDialogs()
        {
            if (this == null)
            {
                return;
            }
            if (ContentHelper.Attendance.shouldDisplayAttendance())
            {
                MonoSingleton<DialogMenuManager>.instance.openAttendanceMenu();
            }
            else if (Singleton<Account>.instance.shouldOpenSalesPopup())
            {
                menuManager.openSalesPopupMenu();
            }
            else
            {
                SceneSubType subType = MonoSingleton<SceneManager>.instance.getSceneSubType();

                if (subType != SceneSubType.None)
                {
                    StartCoroutine(updateSceneSub(subType));
                }
                else if (MonoSingleton<TutorialManager>.instance.isPlaying() == false)
                {
                    MonoSingleton<TutorialManager>.instance.checkTutorial_InLobby();
                    if (MonoSingleton<TutorialManager>.instance.isPlaying() == false)
                    {
                        StartCoroutine(updateSceneSub(subType));
                    }
                }
            }
        }

        public void checkEventQuest()
        {
            Account account = Singleton<Account>.instance;

            if (MonoSingleton<SquareManager>.instance.isGuildHall)
            {
                return;
            }

            bool isExistQuest = account.questMgr.eventQuestCount > 0;
            bool isRewardEvent = account.questMgr.isRewardEvent;

            if (eventQuestIcon == null)
            {
                return;
            }

            eventQuestIcon.SetActive(isExistQuest);
            eventQuestNew.SetActive(isRewardEvent);
        }

        public void openAvatarInfo()
        {
            PartyType partyType = Singleton<SupporterManager>.instance.selectedNormalPartyType;
            menuManager.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, partyType, InfoTabType.InfoTab);
        }

        public void checkRaidEventEffect()
        {
            if (raidEventEffect == null)
            {
                return;
            }
            raidEventEffect.SetActive(Singleton<Account>.instance.isRaidEvent());
        }

        public void googleLoggedOut()
        {
            platformAOSPopup.SetActive(false);
        }

        public void updateChat()
        {
            updateChatNewFlag();
        }
        #endregion

        #region CloseUpCamera
        // 디테일 카메라 모드
        public void detailCameraOpen()
        {
            qusetMiniPopup.gameObject.SetActive(false);

            detailCameraDepth.open();
        }

        // 디테일 카메라 모드 해제
        public void detailCameraClose()
        {
            detailCameraDepth.close();
        }

        public void closeupCameraMove(CloseupCameraType type, Action callback = null, bool force = false)
        {
            lobbySceneController.cameraMove(type, callback, force);
        }

        public Camera getCloseupCamera()
        {
            return lobbySceneController.closeupCamera;
        }

        public Player getCloseupPlayer()
        {
            return lobbySceneController.closeupPlayer;
        }
        #endregion

        #region LobbyButtonNewFlag
        public void updateRouletteNewFlag(bool check)
        {
            guiLinker.newFlags.rouletteNew.SetActive(check);
            updateSideMenuNewFlag();
        }
        void updateAvatarNewFlag()
        {
            Account account = Singleton<Account>.instance;
            guiLinker.newFlags.avatarManagementNew.SetActive(account.activeAvatar.isJobChangable || account.activeAvatar.remainSkillPoint);
        }

        void updateInventoryNewFlag()
        {
            guiLinker.newFlags.inventoryNew.SetActive(Singleton<Account>.instance.inventory.hasNewItem);
        }

        void updatePetNewFlag()
        {
            bool petCaution = false;
            if (Singleton<Account>.instance.mainPet != null)
            {
                petCaution |= Singleton<Account>.instance.mainPet.activePoint <= 3;
            }
            if (Singleton<Account>.instance.subPet != null)
            {
                petCaution |= Singleton<Account>.instance.subPet.activePoint <= 3;
            }
            guiLinker.newFlags.petNew.SetActive(Singleton<Account>.instance.petInventory.hasNewPet);
            guiLinker.newFlags.petCautionAP.SetActive(petCaution);
        }

        void updateCostumeNewFlag()
        {

        }

        void updateAvatarManagementNewFlag()
        {
            updateAvatarNewFlag();
            updateInventoryNewFlag();
        }

        void updateAvatarCostumeNewFlag()
        {
            updateCostumeNewFlag();
        }

        void updatePostsNewFlag()
        {
            bool hasNewPost = Singleton<Account>.instance.hasNewPosts() || Singleton<Account>.instance.hasNewGmMsg();
            guiLinker.newFlags.postNew.SetActive(hasNewPost);
        }

        void updateChatNewFlag()
        {
            guiLinker.newFlags.chatNew.SetActive(MonoSingleton<ChatManager>.instance.hasNewWhisper);
        }

        void updateAchievementsNewFlag()
        {
            guiLinker.newFlags.clearedAchievementNew.SetActive(Singleton<Account>.instance.achieveMgr.isClearedAchievements());
            updateSideMenuNewFlag();
        }

        void updateRelationshipNewFlag()
        {
            guiLinker.newFlags.relationshipNew.SetActive(Singleton<Account>.instance.relationshipMgr.hasActivatableRelationship());
            updateSideMenuNewFlag();
        }

        void updateFriendsNewFlag()
        {
            Account account = Singleton<Account>.instance;

            guiLinker.newFlags.friendNew.SetActive(account.hasFriendReqeust || account.sendableFatigueToFriends);
        }

        void updateExpeditionNewFlag()
        {
            guiLinker.newFlags.clearedExpeditionNew.SetActive(Singleton<Account>.instance.expeditionFlag);
        }

        void updateCashFarmNewFlag()
        {
            guiLinker.newFlags.cashFarmNew.SetActive(Singleton<Account>.instance.enableRecieveCashPoint);
            updateSideMenuNewFlag();
        }

        void updateShopNewFlag(bool check)
        {
            guiLinker.newFlags.shopNew.SetActive(check);
        }

        void updateBattleNewFlag()
        {
            Account account = Singleton<Account>.instance;
            bool isClearedEnoughLevelToBattleContents = ContentHelper.Avatar.enoughLevelLimit(SceneSubType.PvPMenu);
            bool isExpeditionReward = (isClearedEnoughLevelToBattleContents && account.pvpRankInfo != null) ? account.pvpRankInfo.isRewarded : false;
            bool isClearedTowerSR_R2_S1_25 = account.expeditionFlag && account.activeAvatar.isClearedStageBySceneCode(DataCode.Value.SceneCode_1_2);

            if (gameObject != null)
            {
                guiLinker.newFlags.battleNew.SetActive(isExpeditionReward || isClearedTowerSR_R2_S1_25);
            }

        }

        IEnumerator updateQuestNewFlag()
        {
            WaitForSeconds delay = new WaitForSeconds(0.5f);

            while (MonoSingleton<SquareManager>.hasInstance() == false)
            {
                yield return delay;
            }

            MonoSingleton<SquareManager>.instance.updateQuestNewFlags(guiLinker.newFlags.questMenuNew);
        }

        void updateCatalogNewFlag()
        {
            guiLinker.newFlags.catalogNew.SetActive(Singleton<Account>.instance.hasCatalogReward());
            updateSideMenuNewFlag();
        }

        public void updateAttainmentNewFlag()
        {
            bool isLevelUp = false;
            bool isADV = false;
            List<AttainmentTemplate> levelupTable;
            List<AttainmentTemplate> ADVTable;

            if (Singleton<Account>.instance.shopbuyItemList.ContainsKey(PropertyTable.levelupPackage) == true)
            {
                levelupTable = BaseDataTable<AttainmentTable, AttainmentTemplate, DataCode.Value>.instance.getPackageType(AttainmentPackage.LevelUp);
                for (int i = 0; i < levelupTable.Count; i++)
                {
                    isLevelUp = isAttainment(levelupTable[i]);
                    if (isLevelUp == true)
                    {
                        break;
                    }
                }
            }
            else
            {
                isLevelUp = false;
            }

            guiLinker.newFlags.levelupPackage.SetActive(isLevelUp);

            if (Singleton<Account>.instance.shopbuyItemList.ContainsKey(PropertyTable.adventurePackage) == true)
            {
                ADVTable = BaseDataTable<AttainmentTable, AttainmentTemplate, DataCode.Value>.instance.getPackageType(AttainmentPackage.Adventure);
                for (int i = 0; i < ADVTable.Count; i++)
                {
                    isADV = isAttainment(ADVTable[i]);
                    if (isADV == true)
                    {
                        break;
                    }
                }
            }
            else
            {
                isADV = false;
            }

            guiLinker.newFlags.adventurePackage.SetActive(isADV);
        }

        IEnumerator showSquareHUDIcons()
        {
            WaitForSeconds delay = new WaitForSeconds(0.5f);

            while (MonoSingleton<SquareManager>.hasInstance() == false)
            {
                yield return delay;
            }

            SquareManager squareManager = MonoSingleton<SquareManager>.instance;
            if (squareManager.isGuildHall == false)
            {
                squareManager.fishingAreaController.showHeadMessageHelper();
                squareManager.squareMenuController.showHeadMessageHelper();
            }
            squareManager.squareNpcsController.showNpcIconAlwaysPopup(true);
        }

        void updateSideMenuNewFlag()
        {
            bool check = guiLinker.newFlags.rouletteNew.activeInHierarchy ||
                         guiLinker.newFlags.friendNew.activeInHierarchy ||
                         guiLinker.newFlags.clearedAchievementNew.activeInHierarchy ||
                         guiLinker.newFlags.catalogNew.activeInHierarchy ||
                         guiLinker.newFlags.eventNew.activeInHierarchy ||
                         guiLinker.newFlags.cashFarmNew.activeInHierarchy;
            guiLinker.newFlags.sideMenuNew.SetActive(check);
        }

        void updateEventDungeonIcon()
        {
            if (_eventDungeon == null)
            {
                return;
            }

            List<Protocol.SeasonEventCommonInfo> infoList = Singleton<Account>.instance.seasonEventInfo;
            bool isOpen = false;

            for (int i = 0; i < infoList.Count; ++i)
            {
                if (infoList[i].startDate <= TimeManager.serverTime && TimeManager.serverTime <= infoList[i].endDate)
                {
                    isOpen = true;

                    DataCode.Value code = (DataCode.Value)infoList[i].eventGroup;
                    Singleton<Account>.instance.currentEventGroupCode = code;
                    _seasonEventName.text = L10n.getDataCodeName(code);
                }
            }

            _eventDungeon.SetActive(isOpen);
        }

        void updateContents()
        {
            Account account = Singleton<Account>.instance;

            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                account.updateCashPointInfo(updateCashFarmNewFlag);
                account.reqInventoryInfoEnterLobby(() => { if (this != null) { updateAvatarManagementNewFlag(); } });
                account.reqPrefixInventoryInfo();
                account.reqCostumeInfo(updateAvatarCostumeNewFlag);
                account.reqUpdateGmMsgList();
                account.reqUpdateMailList(() => { if (this != null) { updatePostsNewFlag(); } });
                account.achieveMgr.checkAllAchievementClearable();
                updateAchievementsNewFlag();
                account.relationshipMgr.checkAllRelationshipActivatable();
                updateRelationshipNewFlag();
                account.reqFriendList(() => { if (this != null) { updateFriendsNewFlag(); } });
                account.reqFriendRequestedList(() => { if (this != null) { updateFriendsNewFlag(); } }, false);
                account.reqExpeditionInfo(() => { if (this != null) { updateExpeditionNewFlag(); } });
                account.reqTowerClearLlist();
                account.questMgr.reqQuestList(() => { if (this != null) { StartCoroutine(updateQuestNewFlag()); } }, false);
                account.seasonBundleController.checkSeasonBundleUpdateTime(true);
                account.questMgr.reqEventQuest(true, () => checkEventQuest());
                account.reqMyPvPRank(() => { if (this != null) { updateBattleNewFlag(); } }, false, false);
                account.reqCatalogData(() => { if (this != null) { updateCatalogNewFlag(); } });
                MonoSingleton<GameManager>.instance.reqLimitedContents();
                MonoSingleton<TowerKeyManager>.instance.reqUpdateTowerKeyCounts();

                if (_showSquareHUDIconsCoroutine != null)
                {
                    StopCoroutine(_showSquareHUDIconsCoroutine);
                    _showSquareHUDIconsCoroutine = null;
                }
                _showSquareHUDIconsCoroutine = StartCoroutine(showSquareHUDIcons());

                updateChatNewFlag();
                account.reqRouletteAccrueTimeUpdate();

                if (PropertyTable.enablePetContent)
                {
                    account.reqPetList(updatePetNewFlag);
                }
                if (PropertyTable.enableComposeContent)
                {
                    account.reqGetComposeStack();
                }
                account.reqSeasonEventShopInfo();
                account.reqSeasonEventInfo(updateEventDungeonIcon);
            }
            else
            {
                MonoSingleton<GameManager>.instance.reqLimitedContents();
            }

            if (MonoSingleton<SquareManager>.instance.isGuildHall)
            {
                firstHelppageCheck();
            }

            account.reqDailyDungeonData(null);

            dialogGameInfo.updateContent();
            dialogGameInfo.shopCheck = updateShopNewFlag;

            Singleton<Account>.instance.reqGetShopBuyInfos(updateAttainmentNewFlag);
        }

        void firstHelppageCheck()
        {
            if (!PlayerPrefs.HasKey("GUILDHALLHELPPAGE"))
            {
                gevGuildHallHelpPage();
            }
        }

        #endregion

        #region Attainment New Flag
        bool isAttainment(AttainmentTemplate template)
        {
            if (isReceivedReward(template))
            {
                return false;
            }

            if (template.packageType == AttainmentPackage.LevelUp)
            {
                for (int i = 0; i < Singleton<Account>.instance.avatars.Count; i++)
                {
                    if (Singleton<Account>.instance.avatars[i].currentLevel >= template.targetValue)
                    {
                        return true;
                    }
                }
                return false;
            }

            if (Singleton<Account>.instance.clearedRegion >= getSceneClearRegion((DataCode.Value)template.targetValue))
            {
                return true;
            }

            return false;
        }

        bool isReceivedReward(AttainmentTemplate template)
        {
            for (int i = 0; i < Singleton<Account>.instance.attainmentList.Count; i++)
            {
                if (template.packageCode == Singleton<Account>.instance.attainmentList[i])
                {
                    return true;
                }
            }
            return false;
        }

        int getSceneClearRegion(DataCode.Value sceneCode)
        {
            StageNation nation = SceneCode.getNation(sceneCode);
            byte region = SceneCode.getRegion(sceneCode);

            return (byte)nation * 256 + region;
        }

        public void openLevelupPackage()
        {
            AttainmentPackagePopup package = GUIObject.activate<AttainmentPackagePopup>(ref levelupPackage, "DialogLvPackage", transform);
            package.OpenAttainmentPackage();
        }

        public void openAdventurePackage()
        {
            AttainmentPackagePopup package = GUIObject.activate<AttainmentPackagePopup>(ref adventurePackage, "DialogADVPackage", transform);
            package.OpenAttainmentPackage();
        }
        #endregion

        IEnumerator updateSceneSub(SceneSubType sceneSubType)
        {
            if (sceneSubType == SceneSubType.None)
            {
                bool isTutorialIdle = MonoSingleton<TutorialManager>.hasInstance() == false
                    || (MonoSingleton<TutorialManager>.instance.currOrder == 0 && MonoSingleton<TutorialManager>.instance.currCategory == 0);

                if (isTutorialIdle)
                {
                    if (ContentHelper.Attendance.shouldDisplayAttendance())
                    {
                        MonoSingleton<DialogMenuManager>.instance.openAttendanceMenu();
                    }
                    else if (Singleton<Account>.instance.shouldOpenSalesPopup())
                    {
                        menuManager.openSalesPopupMenu();
                    }
                    yield break;
                }
            }

            MonoSingleton<SceneManager>.instance.resetSceneSubType();

            yield return new WaitForSeconds(0.25f);

            switch (sceneSubType)
            {
                case SceneSubType.WorldMapMenu:
                {
                    menuManager.openWorldMap();
                }
                break;

                case SceneSubType.PostMenu:
                {
                    gevPost();
                }
                break;

                case SceneSubType.TowerMenu:
                {
                    menuManager.openTowerMenu();
                }
                break;

                case SceneSubType.RaidMenu:
                {
                    menuManager.openRaid();
                }
                break;

                case SceneSubType.BattleMenu:
                {
                    menuManager.openBattleMenu();
                }
                break;

                case SceneSubType.ShopMenu:
                {
                    gevShop();
                }
                break;

                case SceneSubType.PvPMenu:
                {
                    menuManager.openPvPMenu();
                }
                break;

                case SceneSubType.CashFieldMenu:
                {
                    gevCashField();
                }
                break;

                case SceneSubType.FiveTowerMenu:
                {
                    menuManager.openFiveTowerMenu();
                }
                break;

                case SceneSubType.SalesPopupMenu:
                {
                    if (Singleton<Account>.instance.shouldOpenSalesPopup() == true)
                    {
                        menuManager.openSalesPopupMenu();
                    }
                }
                break;

                case SceneSubType.ExpeditionMenu:
                {
                    gevExpedition();
                }
                break;

                case SceneSubType.ExpeditionRegister:
                {
                    gevRegisterExpedition();
                }
                break;
                case SceneSubType.DailyWorldMapMenu:
                {
                    menuManager.openWorldMap(StageType.Value.DailyDungeon);
                }
                break;
                case SceneSubType.AttendanceMenu:
                {
                    MonoSingleton<DialogMenuManager>.instance.openAttendanceMenu();
                }
                break;
            }

            switch (sceneSubType)
            {
                case SceneSubType.AchievementMenu:
                {
                    gevAchievement();
                }
                break;

                case SceneSubType.FriendsMenu:
                {
                    gevFriends();
                }
                break;

                case SceneSubType.ReviewSurvey:
                {
                    menuManager.openAppReviewSurvey();
                }
                break;

                case SceneSubType.GuildMenu:
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("[ {0} ] {1}", sceneSubType, L10n.getText("txt_msg_will_add_function")), null);
                }
                break;

                case SceneSubType.InventoryMenu:
                {
                    gevAvatarInventory();
                }
                break;

                case SceneSubType.SupporterMenu:
                {
                    gevSupporter();
                }
                break;

                case SceneSubType.JobChangeMenu:
                {
                    gevJobChange();
                }
                break;
            }
        }

        IEnumerator setLobbyZoomStart()
        {
            WaitForSeconds delay = new WaitForSeconds(0.25f);

            while (MonoSingleton<SquareManager>.hasInstance() == false || MonoSingleton<SquareManager>.instance.localPlayer == null)
            {
                yield return delay;
            }

            Player localPlayer = MonoSingleton<SquareManager>.instance.localPlayer;
            if (localPlayer.GetComponent<HomeRotate>() == null)
            {
                localPlayer.gameObject.AddComponent<HomeRotate>();
            }

            setLobbyZoom(LobbyZoomType.normalType);
        }

        IEnumerator setLobbyUIControlToSquareManager()
        {
            WaitForSeconds delay = new WaitForSeconds(0.025f);

            while (MonoSingleton<SquareManager>.hasInstance() == false || MonoSingleton<SquareManager>.instance.localPlayer == null)
            {
                yield return delay;
            }

            MonoSingleton<SquareManager>.instance.showLobbyUI = showLobbyUI;
            MonoSingleton<SquareManager>.instance.hideLobbyUI = hideLobbyUI;
        }

        IEnumerator hideLobbyUIAlpha()
        {
            while (_lobbyPanel.alpha > 0)
            {
                setLobbyUIAlpha(_lobbyPanel.alpha - 0.05f);
                yield return null;
            }
            _isUIHided = true;
        }

        IEnumerator showLobbyUIAlpha()
        {

            while (_lobbyPanel.alpha < 1)
            {
                setLobbyUIAlpha(_lobbyPanel.alpha + 0.1f);
                yield return null;
            }
            _isUIHided = false;
        }

        void setLobbyZoom(LobbyZoomType zoomType)
        {
            switch (zoomType)
            {
                case LobbyZoomType.normalType:
                {
                    setDetailCamera(false);
                    guiLinker.lobbyCamera.zoom(closeUpContents.normalZoomDistance, 0.0f);
                    currZoomType = zoomType;
                }
                break;

                case LobbyZoomType.shortType:
                {
                    setDetailCamera(true);
                    currZoomType = zoomType;
                }
                break;

                default:
                {
                    return;
                }
            }
        }

        IEnumerator updateEquipPetActivePoint()
        {
            WaitForSeconds delay = new WaitForSeconds(30f);
            while (true)
            {
                if (Singleton<Account>.instance.mainPet != null)
                {
                    Singleton<Account>.instance.mainPet.updateActivePoint();
                }
                if (Singleton<Account>.instance.subPet != null)
                {
                    Singleton<Account>.instance.subPet.updateActivePoint();
                }

                updatePetNewFlag();
                yield return delay;
            }
        }

        void setDetailCamera(bool turnOn)
        {
            if (MonoSingleton<SquareManager>.hasInstance() == false)
            {
                return;
            }

            Player closeupPlayer;
            if (turnOn)
            {
                Player localPlayer = MonoSingleton<SquareManager>.instance.localPlayer;
                closeupPlayer = lobbySceneController.showCloseupPlayer(localPlayer, closeUpContents.addRootCloseUp.transform, closeUpContents.entityCamera);
            }
            else
            {
                lobbySceneController.hideCloseupPlayer();
            }

            closeUpContents.entityCamera.gameObject.SetActive(turnOn);
        }

        void hideUIWhenCloseUp(bool hide)
        {
            for (int i = 0; i < unnecessaryObjectWhenCloseUp.Length; i++)
            {
                unnecessaryObjectWhenCloseUp[i].SetActive(!hide);
            }
        }


        void showLobbyCamera()
        {
            setLobbyZoom(LobbyZoomType.normalType);
            hideUIWhenCloseUp(false);
        }

        void showDetailCamera()
        {
            setLobbyZoom(LobbyZoomType.shortType);
            hideUIWhenCloseUp(true);
        }

        void setLobbyUIAlpha(float value)
        {
            _lobbyPanel.alpha = value;

            if (MonoSingleton<BuffIconListInLobby>.hasInstance())
            {
                MonoSingleton<BuffIconListInLobby>.instance.setBuffListAlpha(_lobbyPanel.alpha);
            }
        }


        void showLobbyUI()
        {
            if (_showLobbyUICoroutine != null)
            {
                StopCoroutine(_showLobbyUICoroutine);
                _showLobbyUICoroutine = null;
            }

            if (_hideLobbyUICoroutine != null)
            {
                StopCoroutine(_hideLobbyUICoroutine);
                _hideLobbyUICoroutine = null;
            }

            if (base.gameObject.activeInHierarchy == false)
                return;

            _showLobbyUICoroutine = StartCoroutine(showLobbyUIAlpha());
        }

        void hideLobbyUI()
        {
            if (_showLobbyUICoroutine != null)
            {
                StopCoroutine(_showLobbyUICoroutine);
                _showLobbyUICoroutine = null;
            }

            if (_hideLobbyUICoroutine != null)
            {
                StopCoroutine(_hideLobbyUICoroutine);
                _hideLobbyUICoroutine = null;
            }

            if (base.gameObject.activeInHierarchy == false)
            {
                return;
            }

            _hideLobbyUICoroutine = StartCoroutine(hideLobbyUIAlpha());
        }

        void toggleLeaderInfo()
        {
            bool showAccountInfo = guiAccountInfo.gameObject.activeInHierarchy;
            guiAccountInfo.gameObject.SetActive(!showAccountInfo);
            qusetMiniPopup.gameObject.SetActive(false);
        }

        void toggleQuestMiniPopup(bool showProcessingList)
        {
            bool isShown = qusetMiniPopup.gameObject.activeInHierarchy;
            guiAccountInfo.gameObject.SetActive(false);
            qusetMiniPopup.gameObject.SetActive(!isShown);
            if (showProcessingList && !isShown)
            {
                qusetMiniPopup.gevOpenQuestsInProgress();
            }
        }

        void stopNewFlagCorutine()
        {
            if (_newflag != null)
                StopCoroutine(_newflag);

            _newflag = null;
        }

        #region GuildHall Help Page
        public void gevGuildHallHelpPage()
        {
            if (guildHAllHelpPage == null)
            {
                GameObject helpPageObject = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(guiGuildHallHelpPage.prefabName);
                GameObject helpPageChild = NGUITools.AddChild(guiGuildHallHelpPage.addRoot, helpPageObject);
                if (null != helpPageChild)
                {
                    guildHAllHelpPage = helpPageChild.GetComponent<HelpPage>();
                    guildHAllHelpPage.initialize(Rs2.Protocol.TutorialCategory.guildHall, 0);
                }
            }
            else
            {
                guildHAllHelpPage.setStartPage(0);
                guildHAllHelpPage.gameObject.SetActive(true);
            }

            PlayerPrefs.SetString("GUILDHALLHELPPAGE", "1");
        }
        #endregion

        #region GUI_event_Call_Func
        public void gevShowLeaderInfo()
        {
            guiAccountInfo.gameObject.SetActive(true);
        }

        public void gevAvatarInfo()
        {
            menuManager.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.InfoTab);
        }

        public void gevAvatarInventory()
        {
            menuManager.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
        }

        public void gevSupporter()
        {
            menuManager.openSupporter(Singleton<SupporterManager>.instance.selectedNormalPartyType);
        }

        public void gevFriends()
        {
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                menuManager.openFriends();
            }
            else
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"), null);
            }
        }

        public void gevAchievement()
        {
            menuManager.openAchievement();
        }

        public void gevCatalog()
        {
            menuManager.openCatalogMenu();
        }

        public void gevAvatarSelection()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterSelect, SceneSubType.None, null, true);
        }

        public void gevBattle()
        {
            menuManager.openBattleMenu();
        }

        public void gevExpedition()
        {
            menuManager.openExpedition();
        }

        public void gevRegisterExpedition()
        {
            menuManager.openExpeditionRegister();
        }

        public void gevScenario()
        {
            menuManager.openWorldMap(StageType.Value.Mission);
        }

        public void gevPost()
        {
            menuManager.openPost();
        }

        public void gevJobChange()
        {
            menuManager.openJobChange();
        }

        public void gevRoulette()
        {
            menuManager.openRouletteMenu();
        }

        public void gevAttendance()
        {
            menuManager.openAttendanceMenu();
        }

        public void gevStallMenu()
        {
            menuManager.openStallMenu();
        }

        public void gevShop()
        {
            menuManager.openShopMenu(ShopCategory.Event);
        }

        public void gevFish()
        {
            MonoSingleton<FishingController>.instance.openFishing();
        }

        public void gevCostume()
        {
            menuManager.openCostumeMenu();
        }

        public void gevToggleLeaderInfo()
        {
            toggleLeaderInfo();
        }

        public void gevCashField()
        {
            menuManager.openCarrotPoint();
        }

        public void gev433Event()
        {
            Four33Notice.show(uiRoot, () => { }, Four33Notice.NoticeType.Event);
        }

        public void gevCafe()
        {
            NaverCafeManager.cafeHome();
        }

        public void gevFishShop()
        {
            MonoSingleton<DialogMenuManager>.instance.openFishShop();
        }

        public void gevEquipmentShopNormal()
        {
        }

        public void gevEquipmentShopLegend()
        {
        }

        public void gevSummonShop()
        {
            MonoSingleton<DialogMenuManager>.instance.openSummonShop(SummonShopType.Supporter);
        }

        public void gevPetManegement()
        {
            MonoSingleton<DialogMenuManager>.instance.openPetManagement(null);
        }

        public void gevChangeZoom()
        {
            // 디테일 미니 UI 닫기
            qusetMiniPopup.gameObject.SetActive(false);

            switch (currZoomType)
            {
                case LobbyZoomType.normalType:
                {
                    detailCameraDepth.open();
                }
                break;

                default:
                {
                    detailCameraDepth.close();
                }
                break;
            }
        }

        public void gevQuest()
        {
            toggleQuestMiniPopup(false);
        }

        public void gevFishingNet()
        {
            MonoSingleton<DialogMenuManager>.instance.openFishingNetPopup();
        }

        public void gevToggleSideMenu()
        {
            if (!_isSideMenuOpen)
            {
                sideMenuAnimation.Play("SubMenu_IN");
                sideMenuArrow.flip = UIBasicSprite.Flip.Nothing;
                _isSideMenuOpen = true;
            }
            else
            {
                sideMenuAnimation.Play("SubMenu_OUT");
                sideMenuArrow.flip = UIBasicSprite.Flip.Horizontally;
                _isSideMenuOpen = false;
            }
        }

        public void gevToggleShowPlatformUI()
        {
#if UNITY_ANDROID
            PlatformGameService platformGameService = Singleton<Account>.instance.platformGameService;
            bool isPlatformPopupActive = platformAOSPopup.activeSelf;
            if (isPlatformPopupActive)
            {
                platformAOSPopup.SetActive(false);
            }
            else
            {
                platformGameService.retryConnectPlatform(() => platformAOSPopup.SetActive(true));
            }
#endif //UNITY_ANDROID
        }


        public void gevShowAchievementUI()
        {
            Singleton<Account>.instance.platformGameService.showAchievementUI();
        }

        public void gevShowLeaderboardUI()
        {
            Singleton<Account>.instance.platformGameService.showLeaderboardUI();
        }

        public void gevGuild()
        {
            if (Singleton<Account>.instance.isGuildJoined())
            {
                MonoSingleton<DialogMenuManager>.instance.openGuildMain();
            }
            else
            {
                if (requestGetGuildInfo == null)
                {
                    requestGetGuildInfo = () =>
                    {
                        if (Singleton<Account>.instance.isGuildJoined())
                        {
                            MonoSingleton<DialogMenuManager>.instance.openGuildMain();
                        }
                        else
                        {
                            MonoSingleton<DialogMenuManager>.instance.openGuildEstablish();
                        }

                        if (MonoSingleton<SquareManager>.hasInstance())
                        {
                            Protocol.GuildInfo guildInfo = Singleton<Account>.instance.guild.guildInfo;
                            MonoSingleton<SquareManager>.instance.setForceLocalPlayerGuildInfo(guildInfo.guildName, guildInfo.guildEmblem);
                        }
                    };
                }

                ContentHelper.Guild.reqGetMyGuildInfoAndSetAttendance(requestGetGuildInfo);
            }
        }
        #endregion //GUI_event_Call_Func

        public void gevRelationshipMenu()
        {
            menuManager.openRelationshipMenu();
        }

        public void gevShowGuildHallItemDevelopmentList()
        {
            if (MonoSingleton<SquareManager>.hasInstance() == false)
            {
                return;
            }
            MonoSingleton<SquareManager>.instance.guildHallItemController.openGuildHallItemDevelopmentListPopup();
        }

        /// <summary>
        /// 길드 전용 로비에서 다시 로비로 돌아간다
        /// </summary>
        public void gevReturnToLobby()
        {
            if (_isExitGuildHall == false)
            {
                MonoSingleton<SceneManager>.instance.loadLobbyScene();
                _isExitGuildHall = true;
            }
        }

        public void gevEventQuest()
        {
            _dialogEventQuest = GUIObject.activate<DialogEventQuestPopup>(ref _dialogEventQuestObject, "DialogEventQuest", transform.parent);
            _dialogEventQuest.openEventQuestPopup();
        }

        public void gevCompose()
        {
            MonoSingleton<DialogMenuManager>.instance.openCompose();
        }

        public void gevEventShop()
        {
            MonoSingleton<DialogMenuManager>.instance.openEventShop();
        }

        public void openEventDungeon()
        {
            MonoSingleton<DialogMenuManager>.instance.openEventDungeon();
        }
    }
}
