using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.Detectors;
using DarkTonic.MasterAudio;
using Ionic.Zip;
using Rs2;
using Rs2.Detail;
using Rs2.Protocol;
using Rs2.Multi;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Rs2
{
    public class GameManager : MonoSingleton<GameManager>, MultiPlayManagerCallback
    {
        private enum ErrorActionType
        {
            restart,
            retry
        }

        private enum GameState
        {
            LoggedOut,
            LoggedIn
        }

        public static EntityTicker entityTicker = new EntityTicker();

        public const bool usingAssetUpdater = true;

        public bool isFirst;

        private GameState _currentLoginState;
        private bool _isOnline;
        private DateTime _remainTime;
        private bool _useAutoSkill;
        private TeamType _teamType;
        private MultiPlayUserInfo _pvpUserInfo;
        private TotalWarUserInfo _allyTotalWarUserInfo;
        private TotalWarUserInfo _enemyTotalWarUserInfo;
        private GuildTotalWarUserInfo _guildTotalWarUserInfo;
        private List<LimitedContents> limitedContents = new List<LimitedContents>();
        private DateTime lastLimitedContentsUpdateTime;
        private Player _dummyPlayer;
        private Npc _dummyNpc;
        private List<BuffInfo> _buffInfoList = new List<BuffInfo>();
    
        public bool isLoggedIn
        {
            get { return _currentLoginState == GameState.LoggedIn; }
        }
        
        public bool isOnline
        {
            get { return _isOnline; }
        }

        public bool isCinemaPlaying { get; private set; }

        public DateTime fatigueRefreshRemainTime
        {
            get { return _remainTime; }
        }

        public bool useAutoSkill
        {
            get { return _useAutoSkill; }
        }

        public ShowWindowAvatar showWindowAvatar;

        public DataCode.Value raidTableCode { get; set; }
        public bool raidUseAutoSkill { get; set; }

        public DataCode.Value previewPlayerCode { get; set; }
        public DataCode.Value pvpCode { get; set; }
        public DataCode.Value currentTowerCode { get; set; }
        public DataCode.Value currentGuildTotalWarCode { get; set; }
        
        public DataCode.Value hiddenStageCode { get; set; }
        public bool useAutoSkillHiddenStage { get; set; }
        public bool isHiddenStage { get; set; }

        public PlayTryType playTryType { get; set; }
        public bool wasLobbySceneLoadedOnce { get; private set; }
        public BackButtonManager backButtonManager { get; set; }
        public AttendanceCheckManager attendanceCheckManager { get; set; }

        public TeamType teamType
        {
            get { return _teamType; }
        }

        public bool playingBossEncounter { get; set; }
        public bool needForceCameraRatio { get; private set; }

        public override void Init() {
            UnityEngine.Object.DontDestroyOnLoad(this);

            MainThreadManager.Create();

            if (isFirst) {
                setupCrashReporter();
                setupAntiCheatDetector();
                setupErrorHandler();
            } else {
                Singleton<DataTableLoader>.instance.loadAll();
                setOnlineMode(isOnline);
            }

            gameObject.AddComponent<FpsCounter>();

            MonoSingleton<Four33Manager>.instance.nop();
            MonoSingleton<AndroidManager>.instance.nop();

            backButtonManager = new BackButtonManager();
            attendanceCheckManager = new AttendanceCheckManager();
        }

        private void Update()
        {
            TimeManager.tick();
            entityTicker.tick();
            if (backButtonManager != null) {
                backButtonManager.Update();
            }
            if (MonoSingleton<Multi.MultiPlayManager>.hasInstance())
            {
                MonoSingleton<Multi.MultiPlayManager>.instance.tick();
            }
        }

        private void OnApplicationQuit() {
#if UNITY_EDITOR
            if (UnityEditor.EditorApplication.isPlaying) {
                UnityEditor.EditorApplication.isPlaying = false;
            }
#endif
        }

        private void OnApplicationPause(bool pauseState) {
            if (pauseState && MonoSingleton<PlayManager>.hasInstance())
            {
                var stageType = MonoSingleton<SceneManager>.instance.currentStageType;
                if (StageType.isMultiPlayDual(stageType) && !MonoSingleton<PlayManager>.instance.isFinished)
                {
                    if (MonoSingleton<Multi.MultiPlayManager>.hasInstance())
                    {
                        MonoSingleton<Multi.MultiPlayManager>.instance.pvpFinished(PlayResult.cancel, null);
                    }
                }
            }

            pausePlay(pauseState);

            if (!pauseState) {
                TimeManager.syncServerTimeAndInitialize(null);
            }
        }

        public void nop() {}
        
        /// <param name="isOnline">true면 온라인, false면 오프라인</param>
        public void setOnlineMode(bool isOnline) {
            _isOnline = isOnline;
        }

        public void playGame(DataCode.Value sceneCode, bool useAutoSkill, TeamType teamType = TeamType.none)
        {
            var account = Singleton<Account>.instance;
            _useAutoSkill = useAutoSkill;
            _teamType = teamType;

            var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(sceneCode);
            if (sceneTemplate == null) {
                return;
            }

            if (_useAutoSkill && !sceneTemplate.isMultiPlay) {
                account.decreaseGold(PropertyTable.autoSkillCost);
            }

            if (!StageType.canPlayWithFriendSupporter(sceneTemplate.stageType)) {
                account.releaseFriendSupporter();
            }

            MonoSingleton<SceneManager>.instance.loadPlayScene(sceneCode);
        }

        public void playGameWithFriendSupporter(DataCode.Value sceneCode, bool useAutoSkill, DateTime lastUseTimeUTC)
        {
            var account = Singleton<Account>.instance;
            
            if (account.canUseFriendSupporter()) {
                setFriendSupporterEquipment(() => {
                    account.updateFriendSupporterUseTime(lastUseTimeUTC);
                    playGame(sceneCode, useAutoSkill, TeamType.none);   
                });
            } else {
                account.releaseFriendSupporter();
                playGame(sceneCode, useAutoSkill, TeamType.none);
            }
        }

        public void playGame(DataCode.Value sceneCode, int expeditionKey, sbyte eventNumber, bool useAutoSkill) {
            var avatar = Singleton<Account>.instance.activeAvatar;
            avatar.expeditionKey = expeditionKey;
            avatar.eventNumber = eventNumber;
            playGame(sceneCode, useAutoSkill, TeamType.none);
        }

        public void reqGameStartNormal(MapConfig mapConfig, ContinuousBattleOption option)
        {
            MonoSingleton<ContinuousBattleManager>.instance.setContinuousBattleOption(option);
            reqGameStart(mapConfig, option.useAutoSkill);
        }

        public void reqGameStartDaily(DataCode.Value dailyDungeonCode, ContinuousBattleOption option)
        {
            MonoSingleton<ContinuousBattleManager>.instance.setContinuousBattleOption(option);
            reqDailyDungeonGameStart(dailyDungeonCode, option.useAutoSkill);
        }

        public void reqGameStart(MapConfig mapConfig, bool useAutoSkill, bool isHidden = false)
        {
            var sceneCode = mapConfig.sceneCode;
            var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(sceneCode);

            if (!enableFatigue(sceneTemplate.enterFatigueCost)) {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_fatigue"));
                return;
            }

            bool isContinuousBattle = false;
            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(isContinuousBattle, () =>
            {
                if (!isOnline) {
                    useFatigue(sceneTemplate.enterFatigueCost);
                    playGame(sceneCode, useAutoSkill, TeamType.none);
                    return;
                }

                var account = Singleton<Account>.instance;
                var friendId = 0ul;
                var npcCode = DataCode.Value.Invalid;
                if (account.canUseFriendSupporter()) {
                    friendId = account.selectedFriendSupporterAccountId();
                    npcCode = account.friendSupporterData.info.representSupporterId;
                }

                MonoSingleton<SessionManager>.instance.startStage(account.id, account.activeAvatar.id,
                                                        sceneCode, useAutoSkill, (byte)((int)Singleton<SupporterManager>.instance.selectedNormalPartyType % 10),
                                                        isContinuousBattle, friendId, npcCode,
                                                        (code, startStageResult, retryCallback) =>
                {
                    if (SessionManager.isOK(code)) {
                        useFatigue(sceneTemplate.enterFatigueCost);
                        if (isContinuousBattle)
                        {
                            MonoSingleton<ContinuousBattleManager>.instance.increaseContinuousBattleCount(1);
                            Mobile.setScreenDimming(false);
                        }

                        account.setInGamePet(startStageResult.pet);
                        playGameWithFriendSupporter(startStageResult.sceneCode, useAutoSkill, startStageResult.lastUseTimeUTC);
                    } else {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(code, retryCallback, null);
                    }
                });
            });
        }
        
        public void reqDailyDungeonGameStart(DataCode.Value dailyDungeonCode, bool autoSkill)
        {
            var account = Singleton<Account>.instance;
            var supporterManager = Singleton<SupporterManager>.instance;
            dailyBattleStart = TimeManager.serverTime;

            bool isContinuousBattle = false;
            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
            }

            MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(isContinuousBattle, () =>
            {
                if (isOnline) {
                    var friendId = 0ul;
                    var npcCode = DataCode.Value.Invalid;
                    if (account.canUseFriendSupporter()) {
                        friendId = account.selectedFriendSupporterAccountId();
                        npcCode = account.friendSupporterData.info.representSupporterId;
                    }

                    MonoSingleton<SessionManager>.instance.startDailyDungeon(account.id, account.activeAvatar.id, 
                                                                   dailyDungeonCode, autoSkill, (byte)((int)supporterManager.selectedNormalPartyType % 10),
                                                                   friendId, npcCode,
                                                                   (code, startStageResult, retryCallback) =>
                    {
                        if (SessionManager.isOK(code)) {
                            var dailyDungeonTemplate = BaseDataTable<DailyDungeonTable, DailyDungeonTemplate, DataCode.Value>.instance.getTemplate(dailyDungeonCode);
                            var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(dailyDungeonTemplate.sceneCode);

                            useFatigue(sceneTemplate.enterFatigueCost);
                            if (isContinuousBattle)
                            {
                                MonoSingleton<ContinuousBattleManager>.instance.increaseContinuousBattleCount(1);
                                //로딩화면 보여주는 순간 화면 캡쳐 유출 될 수 있어서 여기서 화면 캡쳐 켜줌
                                Mobile.setScreenDimming(false);
                            }

                            account.setInGamePet(startStageResult.pet);
                            playGameWithFriendSupporter(sceneTemplate.sceneCode, autoSkill, startStageResult.lastUseTimeUTC);
                        } else {
                            MonoSingleton<SessionManager>.instance.requestErrorAction(code, retryCallback, null);
                        }
                    });
                } else {
                    var dailyDungeonTemplate = BaseDataTable<DailyDungeonTable, DailyDungeonTemplate, DataCode.Value>.instance.getTemplate(dailyDungeonCode);
                    var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(dailyDungeonTemplate.sceneCode);
                    
                    useFatigue(sceneTemplate.enterFatigueCost);
                    if (isContinuousBattle)
                    {
                        MonoSingleton<ContinuousBattleManager>.instance.increaseContinuousBattleCount(1);
                    }

                    playGame(sceneTemplate.sceneCode, autoSkill, TeamType.none);
                }
            });
        }

        public DateTime dailyBattleStart = new DateTime();

        public void reqTowerGameStart(DataCode.Value towerCode, bool autoSkill) {
            var friendId = 0ul;
            var npcCode = DataCode.Value.Invalid;
            
            var account = Singleton<Account>.instance;
            if (account.canUseFriendSupporter()) {
                friendId = account.selectedFriendSupporterAccountId();
                npcCode = account.friendSupporterData.info.representSupporterId;
            }

            MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, () =>
            {
                MonoSingleton<SessionManager>.instance.startTowerScene(account.id, account.activeAvatar.id, towerCode, autoSkill,
                                                                                   (byte)((int)Singleton<SupporterManager>.instance.selectedNormalPartyType % 10), 
                                                                                   friendId, npcCode, 
                                                                                   (code, towerStartResult, retryCallback) =>
                {
                    if (SessionManager.isOK(code)) {
                        var towerTemplate = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTemplate(towerCode);
                        if (towerTemplate != null) {
                            currentTowerCode = towerCode;
                            MonoSingleton<TowerKeyManager>.instance.updateKeys(towerStartResult.keyInfo);
                            account.setInGamePet(towerStartResult.pet);
                            playGameWithFriendSupporter(towerTemplate.sceneCode, autoSkill, towerStartResult.lastUseTimeUTC);
                        }
                    } else {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(code, retryCallback, null);
                    }
                });
            });
        }

        public void resetFatigueRefreshRemainTime() {
            _remainTime = DateTime.MinValue;
        }

        public void reqUpdateFatigue() {
            if (!Singleton<Account>.hasInstance()) {
                return;
            }

            var account = Singleton<Account>.instance;
            var avatarId = account.selectedAvatarId;
            if (avatarId == 0) {
                return;
            }

            if (MonoSingleton<SceneManager>.instance.isSelectAvatar) {
                return;
            }

            MonoSingleton<SessionManager>.instance.updateFatigue(account.id, avatarId, (code, fatiguInfo, retryCallback) => {
                if (SessionManager.isOK(code)) {//조회 성공
                    if (fatiguInfo != null) {
                        var avatar = account.findAvatarFromID(avatarId);

                        if (avatar != null) {
                            resetFatigueRefreshRemainTime();
                            avatar.setFatigue(fatiguInfo.fatigue);
                            avatar.setFatigueUpdateTime(fatiguInfo.fatigueUpdateTime);
                            _remainTime = _remainTime.AddSeconds(fatiguInfo.leftTime);
                        }
                    }
                } else {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(code, retryCallback, null);
                }
            });
        }

        public string updateFatigue() {
            var avatar = Singleton<Account>.instance.activeAvatar;
            if (avatar == null) {
                return string.Empty;
            }

            var maxFatigue = avatar.getMaxFatigueLimit();

            if (avatar.fatigue >= maxFatigue) {
                resetFatigueRefreshRemainTime();
                avatar.setFatigueUpdateTime(DateTime.MinValue);
                return string.Empty;
            }

            if (_remainTime.Ticks <= 0) {
                return string.Empty;
            }

            var serverTimeUTC = TimeManager.serverTimeUTC;
            var serverTime = serverTimeUTC.ToLocalTime();
            var lastUpdateTime = TimeManager.toServerLocalTime(avatar.fatigueUpdateTime);
            var elapsedTime = TimeManager.serverTime - lastUpdateTime;

            if (10 > elapsedTime.TotalMinutes) {
                var leftMinute = 10 - elapsedTime.Minutes - 1;
                var leftSecond = 60 - elapsedTime.Seconds - 1;
                return string.Format("{0:D2}:{1:D2}", leftMinute, leftSecond);
            }

            if (MonoSingleton<GameManager>.instance.isOnline) {
                avatar.setFatigueUpdateTime(serverTime);
                reqUpdateFatigue();
                return "00:00";
            }

            avatar.increaseFatigue(1u);
            if (avatar.fatigue < maxFatigue) {
                avatar.setFatigueUpdateTime(serverTime);
                _remainTime = new DateTime().AddMinutes(Common.FATIGUE_UPDATE_TERM);
            } else {
                resetFatigueRefreshRemainTime();
                avatar.setFatigueUpdateTime(DateTime.MinValue);
            }

            return updateFatigue();
        }

        public void useFatigue(ushort needPoint) {
            var avatar = Singleton<Account>.instance.activeAvatar;

            avatar.decreaseFatigue(needPoint);
            MonoSingleton<NotificationService>.instance.scheduleLocalNotification(NotificationType.Fatigue, null);

            if (avatar.getMaxFatigueLimit() <= avatar.fatigue) {
                return;
            }

            if (System.DateTime.MinValue == _remainTime) {
                _remainTime = new DateTime().AddMinutes(Common.FATIGUE_UPDATE_TERM);
                avatar.setFatigueUpdateTime(TimeManager.serverTimeUTC.ToLocalTime());
            }
        }

        public bool enableFatigue(ushort needPoint) {
            var avatar = Singleton<Account>.instance.activeAvatar;
            if (avatar.fatigue < needPoint) {
                return false;
            }

            return true;
        }

        public void login() {
            transitState(GameState.LoggedIn);

            MonoSingleton<TimeManager>.instance.initialize();
        }

        public void logoutWithPrompt(Action noCallback) {
            string content, messageYes, messageNo, message;

            content = L10n.getText("txt_ui_setting_notice");
            messageYes = L10n.getText("txt_ui_logout");
            messageNo = L10n.getText("txt_ui_cancel");
            message = L10n.getText("txt_msg_setting_logout");

            var canLinkGameCenter = (Application.platform == RuntimePlatform.IPhonePlayer && !Singleton<Account>.instance.isDefaultPlatformLinked());
            if (canLinkGameCenter) {
                message = L10n.getText("txt_msg_setting_link_gamecenter");
                messageNo = L10n.getText("txt_msg_setting_connect_gamecenter");
            }

            CommonMessageBox.showNativeYesNoPoup(message, (isYes) => {
                if (isYes) {
                    logout();
                    return;
                }

                if (canLinkGameCenter) {
                    PlatFormService.linkDefaultPlatform(null);
                }

                noCallback();
            }, content, messageYes, messageNo);
        }

        public void logout() {
            if (MonoSingleton<SessionManager>.instance.isLoggedIn) {
                MonoSingleton<SessionManager>.instance.logout(onLogoutResponse);
            }

            Settings.disableAutoLogin();
            
            PlatFormService.logout();
            
            resetApplication();
        }

        public void playSceneLoaded() {
            readyPlay();

            if (MonoSingleton<BuffIconListInLobby>.hasInstance())
            {
                MonoSingleton<BuffIconListInLobby>.instance.reqBuffList();
            }

            if (MonoSingleton<SceneManager>.instance.isMultiPlayRaid) {
                QualityManager.turnOffRealtimeShadow();
            }
        }

        public void lobbySceneLoaded() {
            if (!isOnline) {
                setOnlineMode(false);
            }

            wasLobbySceneLoadedOnce = true;
        }

        public void lobbySceneReadied()
        {
            MainThreadManager.Run(initializeSquare);
        }

        public void multiPlayPrepared(Action<Player> callback) {
            var localPlayer = MonoSingleton<PlayManager>.instance.spawnLocalPlayerForMultiPlay(_teamType);
            callback(localPlayer);
        }

        public void multiPlayStarted() {
            if (_useAutoSkill) {
                Singleton<Account>.instance.decreaseGold(PropertyTable.autoSkillCost);
            }

            MonoSingleton<PlayManager>.instance.startPlay(_teamType);
        }

        public void cinemaCutSceneStarted()
        {
            isCinemaPlaying = true;

            TimeManager.pause();

            MonoSingleton<TargetIndicator>.instance.activate(false);
            MonoSingleton<WayPointManager>.instance.enableGateEffects(false);

            var player = getLocalPlayer();
            if (player != null)
            {
                player.hideAllyMark();
                MonoSingleton<ForwardIndicator>.instance.activate(null);
                MonoSingleton<DestinationMarker>.instance.hideMark();
                player.cachedPlayerFx.enableComboRangeEffect(false);
            }

            StartCoroutine(waitBlackOut());
        }

        public void cinemaCutSceneStopped() {
            isCinemaPlaying = false;

            if (TimeManager.isPaused) {
                TimeManager.resume();
            }

            MonoSingleton<TargetIndicator>.instance.activate(true);
            MonoSingleton<WayPointManager>.instance.enableGateEffects(true);

            var player = getLocalPlayer();
            if (player != null) {
                player.showAllyMark();
                MonoSingleton<ForwardIndicator>.instance.activate(player.cachedTransform);
                player.cachedPlayerFx.enableComboRangeEffect(true);
            }
        }

        public Player getLocalPlayer() {
            if (MonoSingleton<PlayManager>.hasInstance()) {
                return MonoSingleton<PlayManager>.instance.localPlayer;
            }else if (MonoSingleton<SquareManager>.hasInstance()) {
                return MonoSingleton<SquareManager>.instance.localPlayer;
            }

            return null;
        }

        public bool isMultiPlaying()
        {
            if (!MonoSingleton<Multi.MultiPlayManager>.hasInstance())
            {
                return false;
            }

            return MonoSingleton<Multi.MultiPlayManager>.instance.isConnected;
        }

        public bool canActivatePauseOrBackButton() {
            if (MonoSingleton<SceneManager>.instance.isTutorial)
            {
                return false;
            }

            if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying()) {
                return false;
            }

            if (MonoSingleton<CinemaManager>.hasInstance() && MonoSingleton<CinemaManager>.instance.isPlayingCutScene()) {
                return false;
            }

            if (MonoSingleton<DialogEventManager>.hasInstance() && MonoSingleton<DialogEventManager>.instance.isPlaying)
            {
                return false;
            }

            if (playingBossEncounter)
            {
                return false;
            }

            return true;
        }

        private void transitState(GameState newState)
        {
            _currentLoginState = newState;
        }

        private void readyPlay() {
            bool useAvailabilityMoving;

            if (isMultiPlaying())
            {
                useAvailabilityMoving = MonoSingleton<Multi.MultiPlayManager>.instance.isHost;
            }
            else
            {
                useAvailabilityMoving = true;
            }

            if (MonoSingleton<SceneManager>.instance.isJobPreview) {
                _useAutoSkill = false;
            }

            var stageType = MonoSingleton<SceneManager>.instance.currentStageType;
            var avatar = initAvatar(stageType);
            var playManager = MonoSingleton<PlayManager>.instance;

            playManager.initialize(avatar, useAvailabilityMoving);
            playManager.preparePlay(() => {
                setAutoMode(stageType);

                if (StageType.isMultiPlay(stageType)) {
                    return;
                }

                if (StageType.isDual(stageType)) {
                    var dualGameMode = playManager.currentGameMode as DualGameMode;
                    dualGameMode.setPvpPlayer(_pvpUserInfo);
                } else if (StageType.isTotalWar(stageType)) {
                    var totalWarGameMode = playManager.currentGameMode as TotalWarGameMode;
                    totalWarGameMode.setUserInfos(_allyTotalWarUserInfo, _enemyTotalWarUserInfo);
                } else if (StageType.isGuildTotalWar(stageType)) {
                    var guildTotalWarGameMode = playManager.currentGameMode as GuildTotalWarGameMode;
                    guildTotalWarGameMode.setUserInfo(_guildTotalWarUserInfo);
                }

                MonoSingleton<PlayManager>.instance.startPlay(_teamType);
            });
        }

        private void pausePlay(bool pauseState)
        {
            if (!MonoSingleton<PlayManager>.hasInstance())
            {
                return;
            }

            var playManager = MonoSingleton<PlayManager>.instance;
            if (!playManager.isPlaying)
            {
                return;
            }
            if (playManager.isMultiPlaying)
            {
                return;
            }

            if (!canActivatePauseOrBackButton())
            {
                return;
            }

            if (pauseState)
            {
                playManager.pausePlay();
            }
            else
            {
                MonoSingleton<HudController>.instance.gevPauseClicked();
            }
        }

        private Avatar initAvatar(StageType.Value stageType) {
            if (!isOnline) {
                setOnlineMode(false);
            }
            else if (StageType.isTotalWar(stageType))
            {
                var supporterMgr = Singleton<SupporterManager>.instance;
                _allyTotalWarUserInfo = supporterMgr.localTotalWarInfo;
                _enemyTotalWarUserInfo = supporterMgr.targetTotalWarInfo;
            }
            else if (StageType.isGuildTotalWar(stageType))
            {
                _guildTotalWarUserInfo = Singleton<SupporterManager>.instance.guildTotalWarUserInfo;
            }

            if (StageType.isJobPreview(stageType)) {
                var canPlayerValue = Rs2.Protocol.AvatarInfo.createForJobChange(previewPlayerCode);
                return canPlayerValue;
            }

            var acount = Singleton<Account>.instance;
            return acount.activeAvatar;
        }

        private void setAutoMode(StageType.Value stageType) {
            var playManager = MonoSingleton<PlayManager>.instance;
            var autoMode = AutoMode.Semi;
            var isAutoMoving = false;

            if (_useAutoSkill && stageType != StageType.Value.MultiPlayRaid) {
                autoMode = AutoMode.Fully;
                isAutoMoving = true;
            } else {
                if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying()) { //튜토리얼
                    isAutoMoving = false;
                } else {
                    isAutoMoving = Singleton<Account>.instance.isUseAutoMove(stageType);
                }

                if (StageType.canPlayContinuousBattle(stageType) && MonoSingleton<ContinuousBattleManager>.hasInstance() 
                    && MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
                {
                    isAutoMoving = playManager.isAutoMoving;
                }
            }

            playManager.setAutoMode(autoMode);
            playManager.changeAutoMoving(isAutoMoving, true, true);
        }

        private void setFriendSupporterEquipment(Action callback) {
            var account = Singleton<Account>.instance;
            var friendUserId = account.selectedFriendSupporterAccountId();
            var npcCode = (int)account.friendSupporterData.info.representSupporterId;
            account.setFriendSupporter();
            MonoSingleton<SessionManager>.instance.getOtherUserSupporterEquips(friendUserId, (uint)npcCode,
                                                          (code, value, retryCallback) =>
                                                          {
                                                              if (SessionManager.isOK(code)) {
                                                                  account.friendSupporter.setEquipmentList(value.equipments);
                                                              }

                                                              if (callback != null) {
                                                                  callback();
                                                              }
                                                          });
        }

        private IEnumerator waitBlackOut() {
            yield return new WaitForSeconds(0.5f);

            HudController.blackOut(false);
        }

        private void ackStartRaid(RequestResultCode requestResultCode, RaidStartInfo value, Action retryCallback) {
            if (SessionManager.isOK(requestResultCode)) {
				MonoSingleton<GameManager>.instance.playGame(value.sceneDataCode, MonoSingleton<GameManager>.instance.raidUseAutoSkill, TeamType.none);

                var raidTemplate = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(raidTableCode);
                if (raidTemplate != null) {
                    Singleton<Account>.instance.decreaseRaidTicket(raidTemplate.ticketCount);
                }
            } else {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
            }
        }

        public void reqStartRaid() {
            MonoSingleton<GameManager>.instance.isHiddenStage = false;
        }

        public bool checkFullInvenAndRun(Action callback) {
            if (Singleton<Account>.instance.isFullEquip()) {
                if (MonoSingleton<GameManager>.instance.playTryType == PlayTryType.RetryStage) {
                    var dialogMenuMgr = MonoSingleton<DialogMenuManager>.instance;
                    var beforeStageType = MonoSingleton<SceneManager>.instance.currentStageType;
                    if ((byte)beforeStageType == 0) {
                        dialogMenuMgr.openWorldMap(StageType.Value.Mission);
                    } else if (beforeStageType == StageType.Value.DailyDungeon) {
                        dialogMenuMgr.openDailyDungeonsMenu();
                        dialogMenuMgr.openWorldMap(StageType.Value.DailyDungeon);
                    }
                } else {
                    MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_inven_equip_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, (actionType) =>
                    {
                        if (actionType == MessageBoxAction.Yes) {
                            MonoSingleton<DialogMenuManager>.instance.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
                        }
                    });
                }
                return false;
            } else if (Singleton<Account>.instance.isFullPrefix()) {
                if (MonoSingleton<GameManager>.instance.playTryType == PlayTryType.RetryStage) {
                    MonoSingleton<DialogMenuManager>.instance.openWorldMap(MonoSingleton<SceneManager>.instance.currentStageType);
                } else {
                    MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, (actionType) =>
                    {
                        if (actionType == MessageBoxAction.Yes) {
                            MonoSingleton<DialogMenuManager>.instance.openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.PrefixTab);
                        }
                    });
                }
                return false;
            }

            if (callback != null) {
                callback();
            }

            return true;
        }

        private void ackStartHiddenStage(RequestResultCode requestResultCode, RaidStartInfo value, Action retryCallback) {
            if (SessionManager.isOK(requestResultCode)) {
                Singleton<Account>.instance.setInGamePet(value.pet);

                MonoSingleton<GameManager>.instance.playGame(value.sceneDataCode, useAutoSkillHiddenStage, TeamType.none);

                var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(value.sceneDataCode);
                if (sceneTemplate != null) {
                    useFatigue(sceneTemplate.enterFatigueCost);
                }
            } else {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                if (requestResultCode.errorCode == PropertyTable.getUint32("code.error.expired.hidden.stage")) {
                    Singleton<Account>.instance.activeAvatar.reqHiddenStageList(null);
                }
            }
        }

        public void reqStartHiddenStage() {
            var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(hiddenStageCode);
            if (!enableFatigue(sceneTemplate.enterFatigueCost)) {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_fatigue"));
                return;
            }

            isHiddenStage = true;
            var account = Singleton<Account>.instance;
            var supporterManager = Singleton<SupporterManager>.instance;
            MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, () =>
            {
                MonoSingleton<SessionManager>.instance.startHiddenStage(account.id, account.activeAvatar.id, 
                                                    hiddenStageCode, useAutoSkillHiddenStage, 
                                                    (byte)((int)supporterManager.selectedRaidPartyType % 10), ackStartHiddenStage);
            });
        }

        public void clearShowWindowAvatar() {
            if (null == showWindowAvatar) {
                return;
            }

            if (null == showWindowAvatar.gameObject) {
                return;
            }

            Transform[] transformArray = showWindowAvatar.gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transformArray.Length; i++) {
                if (transformArray[i].gameObject == showWindowAvatar.gameObject) {
                    continue;
                }

                UnityEngine.Object.Destroy(transformArray[i].gameObject);
            }
        }

        private void setupCrashReporter() {
        }

        private void setupAntiCheatDetector() {
            ObscuredCheatingDetector.StartDetection(onCheatDectected);

            DateTime now = DateTime.Now;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredBool.SetNewCryptoKey((byte) now.Ticks);
            now = DateTime.Now;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.SetNewCryptoKey((int) now.Ticks);
            now = DateTime.Now;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredUInt.SetNewCryptoKey((uint) now.Ticks);
            now = DateTime.Now;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat.SetNewCryptoKey((int) now.Ticks);
            now = DateTime.Now;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredULong.SetNewCryptoKey((ulong) now.Ticks);
            now = DateTime.Now;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredUShort.SetNewCryptoKey((ushort) now.Ticks);
        }

        private void onCheatDectected() {
        }

        private void setupErrorHandler() {
        }

        public int getAvatarBaseBattlePower(AvatarBase avatarBase) {
            if (avatarBase == null) {
                return 0;
            }

            if (avatarBase.isPlayer) {
                return getPlayerBattlePower(avatarBase as Avatar);
            }

            return getSupporterBattlePower(avatarBase as Supporter);
        }

        private int getPlayerBattlePower(Avatar avatar) {
            var battlePower = 0;
            loadDummyPlayer();
            _dummyPlayer.enabled = true;
            battlePower = setDummyPlayerAvatar(avatar).getCurrentBattlePower();
            _dummyPlayer.enabled = false;
            
            return battlePower;
        }

        public int comparePlayerEquipmentBattlePower(Avatar avatar, EquipmentItem item, EquipSlot.Value equipSlot) {
            var results = 0;
            loadDummyPlayer();
            _dummyPlayer.enabled = true;
            results = setDummyPlayerAvatar(avatar).compareEquipmentBattlePower(_dummyPlayer, item, equipSlot);
            _dummyPlayer.enabled = false;
            return results;
        }

        public int comparePlayerRingBattlePower(Avatar avatar, EquipmentItem item, ref EquipSlot.Value equipSlot) {
            var results = 0;
            loadDummyPlayer();
            _dummyPlayer.enabled = true;
            var dummyPlayerAvatar = setDummyPlayerAvatar(avatar);
            var result = dummyPlayerAvatar.compareEquipmentBattlePower(_dummyPlayer, item, EquipSlot.Value.LeftRing);

            var basePower = dummyPlayerAvatar.compareEquipmentBattlePower(_dummyPlayer, item, EquipSlot.Value.RightRing);
            if (result >= basePower) {
                results = result;
                equipSlot = EquipSlot.Value.LeftRing;
            } else {
                results = basePower;
                equipSlot = EquipSlot.Value.RightRing;
            }

            _dummyPlayer.enabled = false;
            return results;
        }

        private int getSupporterBattlePower(Supporter supporter) {
            var battlePower = 0;
            loadDummyNpc();
            _dummyNpc.enabled = true;
            battlePower = setDummyNpcSupporter(supporter).getCurrentBattlePower();
            _dummyNpc.enabled = false;
            return battlePower;
        }

        public int compareNpcEquipmentBattlePower(Supporter supporter, EquipmentItem item, EquipSlot.Value equipSlot) {
            var results = 0;
            loadDummyNpc();
            _dummyNpc.enabled = true;
            results = setDummyNpcSupporter(supporter).compareEquipmentBattlePower(_dummyNpc, item, equipSlot);
            _dummyNpc.enabled = false;
            return results;
        }

        public int compareNpcRingBattlePower(Supporter supporter, EquipmentItem item, ref EquipSlot.Value equipSlot) {
            var results = 0;
            loadDummyNpc();
            _dummyNpc.enabled = true;
            var dummyNpcSupporter = setDummyNpcSupporter(supporter);
            var result = dummyNpcSupporter.compareEquipmentBattlePower(_dummyNpc, item, EquipSlot.Value.LeftRing);
 
            var basePower = dummyNpcSupporter.compareEquipmentBattlePower(_dummyNpc, item, EquipSlot.Value.RightRing);
            if (result >= basePower) {
                results = result;
                equipSlot = EquipSlot.Value.LeftRing;
            } else {
                results = basePower;
                equipSlot = EquipSlot.Value.RightRing;
            }

            _dummyNpc.enabled = false;
            return results;
        }

        public int compareTanker(Supporter lhs, Supporter rhs) {
            loadDummyNpc();
            _dummyNpc.enabled = true;
            var l = setDummyNpcSupporter(lhs);
            var r = setDummyNpcSupporter(rhs);
            _dummyNpc.enabled = false;
            return sortTankerHP(l, r);
        }

        public int compareDealer(Supporter lhs, Supporter rhs) {
            loadDummyNpc();
            _dummyNpc.enabled = true;
            var l = setDummyNpcSupporter(lhs);
            var r = setDummyNpcSupporter(rhs);
            _dummyNpc.enabled = false;
            return sortDealerAttack(l, r);
        }

        public int compareHealer(Supporter lhs, Supporter rhs) {
            loadDummyNpc();
            _dummyNpc.enabled = true;
            var l = setDummyNpcSupporter(lhs);
            var r = setDummyNpcSupporter(rhs);
            _dummyNpc.enabled = false;
            return sortHealerAttack(l, r);
        }

        private int sortTankerHP(Supporter lhs, Supporter rhs) {
            var c = (int)rhs.avatarStats.maxHp - (int)lhs.avatarStats.maxHp;
            if (c == 0) {
                return sortTankerDefence(lhs, rhs);
            }

            return c;
        }

        private int sortTankerDefence(Supporter lhs, Supporter rhs) {
            var c = (int)rhs.avatarStats.defense - (int)lhs.avatarStats.defense;
            return c;
        }

        private int sortDealerAttack(Supporter lhs, Supporter rhs) {
            int l = (rhs.avatarStats.physicalAp > rhs.avatarStats.magicAp) ? rhs.avatarStats.physicalAp : rhs.avatarStats.magicAp;
            int r = (lhs.avatarStats.physicalAp > lhs.avatarStats.magicAp) ? lhs.avatarStats.physicalAp : lhs.avatarStats.magicAp;
            var c = l - r;
            if (c == 0) {
                return sortDealerHP(lhs, rhs);
            }

            return c;
        }

        private int sortDealerHP(Supporter lhs, Supporter rhs) {
            var c = (int)rhs.avatarStats.maxHp - (int)lhs.avatarStats.maxHp;
            return c;
        }

        private int sortHealerAttack(Supporter lhs, Supporter rhs) {
            var c = (int)rhs.avatarStats.magicAp - (int)lhs.avatarStats.magicAp;
            if (c == 0) {
                return sortHealerHP(lhs, rhs);
            }

            return c;
        }

        private int sortHealerHP(Supporter lhs, Supporter rhs) {
            var c = (int)rhs.avatarStats.maxHp - (int)lhs.avatarStats.maxHp;
            return c;
        }

        private Avatar setDummyPlayerAvatar(Avatar avatar) {
            var cloneAvatar = new Avatar(avatar);
            _dummyPlayer.initializeForBattlePower(cloneAvatar);
            cloneAvatar.updateStats(_dummyPlayer, true, false);
            return cloneAvatar;
        }

        private Supporter setDummyNpcSupporter(Supporter supporter) {
            var cloneSupporter = new Supporter(supporter);
            _dummyNpc.initializeForBattlePower(cloneSupporter.dataCode);
            cloneSupporter.updateStats(_dummyNpc, true, false);
            return cloneSupporter;
        }

        private void loadDummyPlayer() {
            if (_dummyPlayer != null) {
                return;
            }

            var prefab = MonoSingleton<ResourceManager>.instance.loadDummyPlayerPrefab();
            if (prefab == null) {
                return;
            }

            var player = Unity.instantiate(prefab, transform);
            _dummyPlayer = player.GetComponent<Player>();
            _dummyPlayer.enabled = false;
        }

        private void loadDummyNpc() {
            if(_dummyNpc != null){
                return;
            }

            var prefab = MonoSingleton<ResourceManager>.instance.loadDummyNpcPrefab();
            if(prefab == null){
                return;
            }

            var npc = Unity.instantiate(prefab, transform);
            _dummyNpc = npc.GetComponent<Npc>();
            _dummyNpc.enabled = false;
        }

        public virtual void multiPlayLoggedIn(uint gameRoomId) {
            return;
        }
        
        public List<BuffInfo> getBuffList()
        {
            _buffInfoList.Clear();

            var list = Singleton<Account>.instance.buffList;
            for (var i = 0; i < list.Count; ++i) {
                if (list[i].asAvatarId != 0 && list[i].asAvatarId != Singleton<Account>.instance.activeAvatar.id) {
                    continue;
                }
                _buffInfoList.Add(list[i]);
            }

            var events = Singleton<Account>.instance.gameEventInfoList;
            for (int i = 0, count = events.Count; i < count; ++i) {
                var gameEvent = events[i];
                if (gameEvent.getType != GameEventType.Buff) {
                    continue;
                }

                if (!gameEvent.isEnabled()) {
                    continue;
                }

                var bf = new BuffInfo();
                bf.buffCode = (int)gameEvent.buffDataCode;
                bf.startTime = gameEvent.getStartTime;
                bf.endTime = gameEvent.getEndTime;
                _buffInfoList.Add(bf);
            }

            if (_buffInfoList.Count <= 0) {
                return null;
            }

            return _buffInfoList;
        }

        public bool isLimitedContents(LimitedContentsType contentType)
        {
            var now = TimeManager.serverTimeUTC;
            for (int i = 0; i < limitedContents.Count; i++) {
                var contents = limitedContents[i];
                if (contents.getType != contentType) {
                    continue;
                }

                if (contents.openTime == DateTime.MinValue && contents.closeTime == DateTime.MinValue) {
                    return false;
                }

                if (contents.openTimeUTC >= now) {
                    return true;
                }
                
                if (contents.closeTimeUTC == DateTime.MinValue) {
                    return false;
                }

                if (contents.closeTimeUTC > now) {
                    return false;
                }

                return true;
            }

            return false;
        }

        public bool isLimitedContents(QuestTargetType targetType)
        {
            if (targetType == QuestTargetType.PvPCompleteCount || targetType == QuestTargetType.PvPWinPointCount) {
                if (isLimitedContents(LimitedContentsType.PvP)) {
                    return true;
                }
            }

            if (targetType == QuestTargetType.RaidWinCount) {
                if (isLimitedContents(LimitedContentsType.Raid)) {
                    return true;
                }
            }
            
            return false;
        }

        public bool isLimitedContents(SceneSubType sceneSubType)
        {
            if (sceneSubType == SceneSubType.TotalWarLobby) {
                if (isLimitedContents(LimitedContentsType.TotalWar)) {
                    return true;
                }
            }

            if (sceneSubType == SceneSubType.PvPMenu) {
                if (isLimitedContents(LimitedContentsType.PvP)) {
                    return true;
                }
            }

            if (sceneSubType == SceneSubType.RaidMenu) {
                if (isLimitedContents(LimitedContentsType.Raid)) {
                    return true;
                }
            }
            
            return false;
        }

        public int getLimitedContentsFilteredCount(List<QuestInfo> list)
        {
            var count = 0;
            for (int i = 0; i < list.Count; i++) {
                if (isLimitedContents((QuestTargetType)list[i].targetType)) {//제거될 퀘스트 타입
                    continue;
                }
                count++;
            }

            return count;
        }

        public short getLimitedContentsVersion(LimitedContentsType targetType)
        {
            LimitedContents latest = null;
            for (int i = 0; i < limitedContents.Count; i++) {
                if (targetType != limitedContents[i].getType) {
                    continue;
                }

                if (limitedContents[i].openTime >= DateTime.Now) {
                    continue;
                }

                if (latest == null) {
                    latest = limitedContents[i];
                    continue;
                }

                if (latest.openTime < limitedContents[i].openTime) {
                    latest = limitedContents[i];
                }
            }

            if (latest != null) {
                return latest.version;
            }

            return 1;
        }

        public void reqLimitedContents() {
            if (PropertyTable.limitContentsRefreshTerm > (TimeManager.serverTime - lastLimitedContentsUpdateTime).TotalSeconds) {
                return;
            }

            MonoSingleton<SessionManager>.instance.getLimitedContents((code, value, retryCallback) => {
                if (SessionManager.isOK(code)) {
                    limitedContents.Clear();
                    limitedContents.AddRange(value.list);
                    lastLimitedContentsUpdateTime = TimeManager.serverTime;
                } else {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(code, retryCallback, null);
                }
            });
        }

        public void setForceUpdateCameraRatio(bool value)
        {
            needForceCameraRatio = value;
            MonoSingleton<ForceCameraRatioManager>.instance.setUse(needForceCameraRatio);
        }

        public void forceUpdateCameraRatio()
        {
            if (needForceCameraRatio == false) { return; }

            MonoSingleton<ForceCameraRatioManager>.instance.forceUpdateCameraRatio();
        }

        public static void queryAndQuitApplication(DialogMessageBox messageBox = null) {
            var uiRootCamera = NGUITools.FindCameraForLayer(Layers.guiLayer);
            if (uiRootCamera != null) {
                var uiRoot = uiRootCamera.GetComponentInParent<UIRoot>();

                if (uiRoot != null) {
                    if (Four33Quit.show(uiRoot)) {
                        return;
                    }
                }
            }

            if (messageBox == null) {
                messageBox = MonoSingleton<CommonMessageBox>.instance.messageBox;
            }

            if (messageBox != null) {
                messageBox.showYesNo(L10n.getText("txt_msg_do_you_want_to_quit"), (MessageBoxAction value) => {
                    if (value == MessageBoxAction.Yes) {
                        GameManager.quitApplication();
                    }
                });
            } else {
                GameManager.quitApplication();
            }
        }

        public static void quitApplication() {
            Application.Quit();
        }

        public static void resetApplication() {
            MainThreadManager.Reset();

            if (MonoSingleton<SessionManager>.hasInstance() && MonoSingleton<SessionManager>.instance.isSessionTimeOut()) {
                MonoSingleton<SessionManager>.instance.resetSessionTimeOut();
            }

            if (TimeManager.isPaused) {
                TimeManager.resume();
            }

            AudioManager.reset();
            Singleton<DataTableLoader>.instance.unloadAll();
            ResourceManager.unloadNguiAtlases();
            MonoSingleton<ResourceManager>.destroy();
            Lanroto.AssetUpdater.destroy();
            MonoSingleton<GameManager>.destroy();

            var ma = MasterAudio.SafeInstance;
            GameObject masterAudio = null;
            if (ma != null) {
                masterAudio = ma.gameObject;
            }

            var gameObjs = UnityEngine.Object.FindObjectsOfType<GameObject>();
            var i = 0;
            var count = gameObjs.Length;
            while (i < count) {
                var gameObj = gameObjs[i];
                if (gameObj.name == "UnityFacebookSDKPlugin") {
                    i++;
                    continue;
                }

                if (gameObj.name == "IAPUtil") {
                    i++;
                    continue;
                }
                bool isMasterAudio = (masterAudio == gameObj);
                if (isMasterAudio) {
                    i++;
                    continue;
                }

                if (gameObj.transform.parent == null) {
                    UnityEngine.Object.Destroy(gameObj);
                } else if (gameObj.activeInHierarchy) {
                    gameObj.SetActive(false);
                }

                i++;
            }

            if (masterAudio != null) {
                UnityEngine.Object.Destroy(masterAudio);
            }

            Singleton<Account>.destroy();
            Singleton<AccountSettingManager>.destroy();
            Singleton<SupporterManager>.destroy();

            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        public static string getSignature() {
#if UNITY_ANDROID
            var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            var packageName = currentActivity.Call<AndroidJavaObject>("getPackageName");
            var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64);

            var signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
            var raw = signatures[0].Call<byte[]>("toByteArray");

            //raw값을 Hex String으로 변환
            System.Security.Cryptography.SHA1CryptoServiceProvider sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            var result = sha1.ComputeHash(raw);
            string hashString = BitConverter.ToString(result);
            hashString = hashString.Replace("-", string.Empty);
            return hashString;
#else
            return string.Empty;
#endif
        }

        public static bool isConnectToLiveOnEditor()
        {
            if (Application.isEditor)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk("에디터에서 라이브 접속은 금지 행위입니다.\n게임을 종료합니다.", (unused) =>
                {
                    quitApplication();
                });
                return true;
            }

            return false;
        }

        private static void onLogoutResponse(RequestResultCode requestResultCode, object retryCallback) {
            if (!SessionManager.isOK(requestResultCode)) {
                MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
            }
        }

        private static void initializeSquare() {
            MonoSingleton<SquareManager>.instance.initialize(Singleton<Account>.instance.activeAvatar);
            if (MonoSingleton<BuffIconListInLobby>.hasInstance())
            {
                MonoSingleton<BuffIconListInLobby>.instance.reqBuffList();
            }
        }
    }
}
