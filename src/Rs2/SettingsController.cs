/*
 * Drives the settings screen: each time the object is enabled, or when the settingsUpdate message
 * arrives, it reads stored settings, audio state, push options, linked platforms and notification
 * flags into NGUI toggles, sliders, labels and buttons. The graphics, sound, dimming, push,
 * portrait effect and battle-stop controls only change on-screen state while the screen is open,
 * while notification toggles are written through at once. Closing the screen hides the object and,
 * when a GameManager exists, runs applySettings on it as a coroutine, which writes those choices
 * back to Settings, AudioManager, QualityManager and the server. Push option changes are stored on
 * the account only after a successful server reply. Opening and closing are announced through the
 * settingsOpened and settingsClosed messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2;
using Rs2.Protocol;

// 설정 화면
namespace Rs2
{
    /// <summary>
    /// Needs a GUIDepthObject on the same GameObject; the serialized fields are NGUI widgets
    /// assigned in the inspector, and most toggles come in on/off pairs that the code keeps
    /// opposite to each other.
    /// </summary>
    public class SettingsController : MonoBehaviour
    {
        /// <summary>
        /// Message names: settingsOpened is broadcast from OnEnable, settingsClosed on close or
        /// after a confirmed logout, and settingsUpdate is listened for so other code can make the
        /// open screen reread stored state.
        /// </summary>
        public const string msgSettingsOpened = "settingsOpened";
        public const string msgSettingsClosed = "settingsClosed";
        public const string msgSettingsUpdate = "settingsUpdate";
        
        /// <summary>
        /// Both this and accountPortrait are filled from the active avatar in initCharacter.
        /// </summary>
        [SerializeField, Header("Character")]            private SettingsPortrait gamePortrait;
        [SerializeField]                                 private UIButton characterSelect;
        [SerializeField]                                 private UIButton nicknameChange;
        
        [SerializeField, Header("Language")]             private UIButton languageChange;
        
        [SerializeField, Header("Graphic")]              private UIToggle graphicLow;
        [SerializeField]                                 private UIToggle graphicMedium;
        [SerializeField]                                 private UIToggle graphicHigh;
        /// <summary>
        /// Optional; initGraphicOptions checks it for null and, when assigned, hides its parent
        /// object instead of showing the toggle.
        /// </summary>
        [SerializeField]									private UIToggle lowResolutionTextures;
        
        [Header("Sound")]
        [SerializeField]                                 private UILabel bgmVolume;
        /// <summary>
        /// Slider value runs from 0 to 1 and is stepped in tenths by the up and down handlers; a
        /// value of 0 switches BGM off when settings are applied.
        /// </summary>
        [SerializeField]                                 private UISlider bgmSlider;
        [SerializeField]                                 private UILabel sfxVolume;
        [SerializeField]                                 private UISlider sfxSlider;
        
        [SerializeField, Header("ScreenDimming")]        private UIToggle dimmingOn;
        [SerializeField]                                 private UIToggle dimmingOff;
        
        [Header("Push")]
        [SerializeField]                                 private UIToggle pushOn;
        [SerializeField]                                 private UIToggle pushOff;
        [SerializeField]                                 private UIToggle nightPushOn;
        [SerializeField]                                 private UIToggle nightPushOff;

        [Header("Effect")]
        [SerializeField] private UIToggle portraitBuffFxOn;
        [SerializeField] private UIToggle portraitBuffFxOff;

        [SerializeField, Header("BattleStop")] private UIToggle battleStopByHiddenOn;
        [SerializeField]                       private UIToggle battleStopByHiddenOff;

        [Header("Account")]
        [SerializeField]                                 private SettingsPortrait accountPortrait;
        [SerializeField]                                 private UIButton logoutButton;
        [SerializeField]                                 private PlatformLink googlePlatform;
        [SerializeField]                                 private PlatformLink gameCenterPlatform;
        [SerializeField]                                 private PlatformLink facebookPlatform;
        [SerializeField]                                 private PlatformLink naverPlatform;
        
        [SerializeField, Header("Support")]              private UILabel gameVersion;
        [SerializeField]                                 private UILabel accountId;
        [SerializeField]                                 private UIButton aosPrologue;
        [SerializeField]                                 private UIButton iosPrologue;
		[SerializeField]                                 private SettingsCouponPopup couponPopup;
		/// <summary>
		/// initAccount hides the iOS group; the AOS group is left as authored.
		/// </summary>
		[SerializeField]                                 private GameObject etcBtns_AOS;
		[SerializeField]                                 private GameObject etcBtns_IOS;

        [SerializeField, Header("Notification")]         private UIToggle notice;
        [SerializeField]                                 private UIToggle fatigue;
        [SerializeField]                                 private UIToggle pvpTicket;
        [SerializeField]                                 private UIToggle expansion;
        [SerializeField]                                 private UIToggle continuousBattleAlarm;
        [SerializeField]                                 private UIToggle fiveTowerKeyNotify;
        [SerializeField]                                 private UIToggle hiddenStageAlarm;

        // 기본 연동 플랫폼
        private PlatformLink _defaultPlatform;
        // Forum Push
        private PushOptionInfo _pushOptions;
        // 그래픽 퀄리티
        private Quality _prevQuality;
        // 저해상도 여부
        private bool _prevLowResolutionTextures;
        // 설정으로 인해 재시작이 필요할 시
        private bool _isRestartNeeded;

        void Awake()
        {
            // Routes settingsUpdate to onSettingsUpdate, which rebuilds every section from stored
            // values.
            Messenger.AddListener(msgSettingsUpdate, new Callback(this.onSettingsUpdate));

            // GetComponent returns null when no GUIDepthObject is attached, which would throw on
            // the next line; routing its close event to gevClose makes that close path apply
            // settings just like the close button.
            GUIDepthObject obj = gameObject.GetComponent<GUIDepthObject>();
            obj.closeEvent = this.gevClose;
        }

        void OnEnable()
        {
            // initialize runs on every enable, so any edits left on the controls from a previous
            // opening are replaced by the stored values.
            Messenger.Broadcast(msgSettingsOpened);
            this.initialize();
        }

        void OnDisable()
        {
            // RemoveListener is only attempted when the message still has an entry in Messenger's
            // event table.
            if (Messenger.eventTable.ContainsKey(msgSettingsUpdate))
            {
                Messenger.RemoveListener(msgSettingsUpdate, new Callback(this.onSettingsUpdate));
            }
        }

        // 닫기 버튼 이벤트
        public void gevClose()
        {
            // Deactivating first triggers OnDisable; the coroutine is started on GameManager
            // because Unity cannot run a coroutine on an inactive GameObject. Without a
            // GameManager nothing is applied and no close message is sent.
            gameObject.SetActive(false);
            if (MonoSingleton<GameManager>.hasInstance())
            {
                Messenger.Broadcast(msgSettingsClosed);
                MonoSingleton<GameManager>.instance.StartCoroutine(applySettings());
            }
        }

        // 캐릭터 변경 버튼 이벤트
        public void gevSelectCharacter()
        {
            // 캐릭터 선택 화면으로이동
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterSelect, SceneSubType.None, null, true);
        }

        // 닉네임 변경 버튼 이벤트
        public void gevChangeNickname()
        {
        }

        // 시나리오 음성 다운로드
        public void gevDownloadScenarioVoices()
        {
            // When voices are already present, an OK box is shown and the downloader is not
            // opened.
            if (Settings.wasScenarioVoicesDownloaded())
            {
                var txtAlreadyInstalled = L10n.getText("txt_msg_voice_installed");
                MonoSingleton<CommonMessageBox>.instance.showOk(txtAlreadyInstalled, null);
                return;
            }
            
            // The downloader is shown under the nearest UIRoot above this screen.
            var root = NGUITools.FindInParents<UIRoot>(gameObject);
            ScenarioVoicesDownloader.show(root);
        }

        // BGM 볼륨 감소 버튼 이벤트
        public void gevBgmVolumeDown()
        {
            // The ceiling snaps the slider up to a whole tenth before stepping: 0.35 gives 4,
            // minus 1 gives 3, so the slider becomes 0.3; at 0 the clamp keeps it at 0.
            var volume = Mathf.CeilToInt(bgmSlider.value * 10f);
            volume = Mathf.Clamp(volume - 1, 0, 10);
            bgmSlider.value = volume / 10f;
        }

        // BGM 볼륨 증가 버튼 이벤트
        public void gevBgmVolumeUp()
        {
            // Same stepping upward: 0.35 rounds up to 4, plus 1 gives 5, so the slider jumps to
            // 0.5; at 1.0 the step gives 11, which is clamped back to 10.
            var volume = Mathf.CeilToInt(bgmSlider.value * 10f);
            volume = Mathf.Clamp(volume + 1, 0, 10);
            bgmSlider.value = volume / 10f;
        }

        // BGM 볼륨 변경 Changed 이벤트
        public void gevBgmVolumeChanged()
        {
            var volume = bgmSlider.value;
            // Shows the volume on a 0 to 10 scale with the same ceiling, so a slider value of 0.25
            // is displayed as 3.
            bgmVolume.text = Mathf.CeilToInt(volume * 10f).ToString();
        }

        // SFX 볼륨 감소 버튼 이벤트
        public void gevSfxVolumeDown()
        {
            // Same tenth stepping as the BGM buttons, applied to the SFX slider.
            var volume = Mathf.CeilToInt(sfxSlider.value * 10f);
            volume = Mathf.Clamp(volume - 1, 0, 10);
            sfxSlider.value = volume / 10f;
        }

        // SFX 볼륨 증가 버튼 이벤트
        public void gevSfxVolumeUp()
        {
            var volume = Mathf.CeilToInt(sfxSlider.value * 10f);
            volume = Mathf.Clamp(volume + 1, 0, 10);
            sfxSlider.value = volume / 10f;
        }

        // SFX 볼륨 변경 Changed 이벤트
        public void gevSfxVolumeChanged()
        {
            var volume = sfxSlider.value;
            // Same 0 to 10 display rule as the BGM label.
            sfxVolume.text = Mathf.CeilToInt(volume * 10f).ToString();
        }

        // 화면 밝기 유지 켜짐 이벤트
        public void gevDimmingOnClicked()
        {
            // 게임중에는 바로 적용하지 않고 설정값만 저장하고 플레이가 종료될 때 해당 설정값에 맞게 자동으로 변경
        }

        // 화면 밝기 유지 꺼짐 이벤트
        public void gevDimmingOffClicked()
        {
            // 게임중에는 바로 적용하지 않고 설정값만 저장하고 플레이가 종료될 때 해당 설정값에 맞게 자동으로 변경
        }

        // Push 켜짐 이벤트
        public void gevPushOnClicked()
        {
            // Acts only while the day push toggle still reads off: shows the consent message
            // filled with today's local date as yyyy/MM/dd and switches night push on with it.
            // Nothing is sent until close.
            if (pushOn.value == false)
            {
                var txtPermission = L10n.getText("txt_msg_setting_permission_push");
                var currentTime = DateTime.Now;
                var txtMsg = string.Format(txtPermission, currentTime.ToString("yyyy/MM/dd"));
                MonoSingleton<CommonMessageBox>.instance.showOk(txtMsg, null);
                nightPushOn.value = true;
                nightPushOff.value = false;
            }

        }

        // Push 꺼짐 이벤트
        public void gevPushOffClicked()
        {
            // Mirror of the on handler: when day push was on, shows the refusal message with
            // today's date and forces night push off as well.
            if (pushOn.value == true)
            {
                var txtRefusal = L10n.getText("txt_msg_setting_refusal_push");
                var currentTime = DateTime.Now;
                var txtMsg = string.Format(txtRefusal, currentTime.ToString("yyyy/MM/dd"));
                MonoSingleton<CommonMessageBox>.instance.showOk(txtMsg, null);
                nightPushOn.value = false;
                nightPushOff.value = true;
            }

        }

        //야간 푸쉬 On 이벤트
        public void gevNightPushOnClicked()
        {
            string txtMsg = null;
            // Night push messages are built only while day push is on; otherwise txtMsg stays null
            // and no box appears. The night toggles themselves are not changed here.
            if (pushOn.value == true)
            {
                var txtPermission = L10n.getText("txt_msg_setting_permission_nightpush");
                var currentTime = DateTime.Now;
                txtMsg = string.Format(txtPermission, currentTime.ToString("yyyy/MM/dd"));
            }

            if (txtMsg != null)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(txtMsg, null);
            }
        }

        //야간 푸쉬 Off 이벤트
        public void gevNightPushOffClicked()
        {
            string txtMsg = null;
            // Same rule as the night-on handler, with the refusal text.
            if (pushOn.value == true)
            {
                var txtRefusal = L10n.getText("txt_msg_setting_refusal_nightpush");
                var currentTime = DateTime.Now;
                txtMsg = string.Format(txtRefusal, currentTime.ToString("yyyy/MM/dd"));
            }

            if (txtMsg != null)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(txtMsg, null);
            }
        }

        public void gevPortraitBuffFxOnClicked()
        {
            // Writes the pair only when it is not already in the on state, keeping exactly one of
            // the two toggles on; the value reaches Settings only when the screen closes.
            if (!this.portraitBuffFxOn.value || this.portraitBuffFxOff.value)
            {
                this.portraitBuffFxOn.value = true;
                this.portraitBuffFxOff.value = false;
            }
        }

        public void gevPortraitBuffFxOffClicked()
        {
            // Same pairing rule in the off direction.
            if (this.portraitBuffFxOn.value || !this.portraitBuffFxOff.value)
            {
                this.portraitBuffFxOn.value = false;
                this.portraitBuffFxOff.value = true;
            }
        }
        
        public void gevBattleStopByHiddenOnClicked()
        {
            // Same pairing rule as the portrait effect toggles; the choice is saved through
            // applyBattleStopOptions on close.
            if (!this.battleStopByHiddenOn.value || this.battleStopByHiddenOff.value)
			{
				this.battleStopByHiddenOn.value = true;
                this.battleStopByHiddenOff.value = false;
            }
        }

		public void gevBattleStopByHiddenOffClicked()
		{
            if (this.battleStopByHiddenOn.value || !this.battleStopByHiddenOff.value)
			{
                this.battleStopByHiddenOn.value = false;
                this.battleStopByHiddenOff.value = true;
            }
        }

        // 약관 및 서비스 이용방침 이벤트
        public void gevTerms() 
		{
			// Opens the terms view under the nearest UIRoot with no close callback.
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            Four33Terms.show(root, null);
        }
		
        // 개인정보 수집 동의 이벤트
        public void gevPersonalInfo() 
		{
			// Opens the same terms view as gevTerms.
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            Four33Terms.show(root, null);
        }

        // 공지사항 이벤트
        public void gevNotice() 
        {
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            // The close callback is empty; the notice opens as the main notice type.
            Four33Notice.show(root, () => 
			{
            }, Four33Notice.NoticeType.Main);
        }

        // 고객센터 이벤트
        public void gevServiceCenter() 
		{
            // The service center URL is built from the active avatar's name, so a null
            // activeAvatar would throw here.
            var activeAvatar = Singleton<Account>.instance.activeAvatar;
            string url = Pelvedex.getServiceCenterUrl(activeAvatar.name);
            Application.OpenURL(url);
        }

        // 크레딧
        public void gevCredits() 
		{
        }

        // 프롤로그 이벤트
        public void gevPrologue() 
		{
			Mobile.playFullscreenMovie("prologue.mp4", true, false);
        }

        // 네이버 카페 이벤트
        public void gevCafe() 
		{
			NaverCafeManager.cafeHome(); 
        }

		public void gevCoupon()
		{
			couponPopup.openCouponPopup();
		}

        public void gevDefaultPlatformLink()
        {
            PlatFormService.linkDefaultPlatform(null);
        }

        public void gevFacebookPlatformLink()
        {
            // The callback runs after the Facebook link attempt; the confirmation and account
            // refresh happen only if the account now reports Facebook as linked.
            MonoSingleton<FacebookService>.instance.link(() =>
            {
                var platform = Rs2AppInfo.PlatformCode.Facebook;
                if (Singleton<Account>.instance.isPlatformLinked(platform))
                {
                    string msg = L10n.getText("txt_msg_setting_facebook_connect");
                    platformLinked(platform, msg);
                }
            });
        }

        // Naver Platform 은 AOS 전용
        public void gevNaverPlatformLink()
        {
        }

        // 로그아웃 버튼 이벤트
        public void gevLogout()
        {
            // settingsClosed is broadcast from the callback handed to logoutWithPrompt, not
            // directly here.
            MonoSingleton<GameManager>.instance.logoutWithPrompt(() =>
            {
                Messenger.Broadcast(msgSettingsClosed);
            } );
        }

        public void gevWithdrawAccount()
        {
            string msg;
            // The playing variant of the message is chosen only when both the default platform and
            // Facebook are linked; in both cases the account nickname fills the template.
            if (Singleton<Account>.instance.isDefaultPlatformLinked() &&
                Singleton<Account>.instance.isPlatformLinked(Rs2AppInfo.PlatformCode.Facebook))
            {
                msg = string.Format(L10n.getText("txt_msg_setting_dropout_account_playing"), Singleton<Account>.instance.accountNick);
            }
            else
            {
                msg = string.Format(L10n.getText("txt_msg_setting_dropout_account"), Singleton<Account>.instance.accountNick);
            }
            // Flow: Yes leads to withdrawAccount, whose completion shows a success OK box, and
            // dismissing that box logs out; any other answer does nothing.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(msg, (yesNoAction) =>
            {
                if (yesNoAction == MessageBoxAction.Yes)
                {
                    Singleton<Account>.instance.withdrawAccount(()=>
                    {
                        string withdrawSuccessMsg = L10n.getText("txt_msg_setting_dropout");
                        MonoSingleton<CommonMessageBox>.instance.showOk(withdrawSuccessMsg, msgBoxAction =>
                        {
                            MonoSingleton<GameManager>.instance.logout();
                        });
                    });
                }
            });
        }

        // 계정 번호 복사 버튼 이벤트
        public void gevCopyAccountId()
        {
            // Copies the label text, which initSupport fills with the account id.
            AndroidClipBoard.setText(accountId.text);
        }

        // (Toggle) 공지사항 알림
        public void gevNoticeToggle()
        {
            // UIToggle.current is NGUI's toggle that raised the change event, so these handlers
            // must be wired to their own toggle's change notification; the new value is written to
            // NotificationService at once rather than on close.
            MonoSingleton<NotificationService>.instance.setSettingNotification(
                NotificationType.Notice, UIToggle.current.value
            );
        }

        // (Toggle) 피로도 알림
        public void gevFatigueToggle()
        {
            MonoSingleton<NotificationService>.instance.setSettingNotification(
                NotificationType.Fatigue, UIToggle.current.value
            );
        }

        // (Toggle) PVP 이용권 알림
        public void gevPvPTicketToggle()
        {
            MonoSingleton<NotificationService>.instance.setSettingNotification(
                NotificationType.PvPTicket, UIToggle.current.value
            );
        }

        // (Toggle) 캐릭터 확장 알림
        public void gevExpansionToggle()
        {
            MonoSingleton<NotificationService>.instance.setSettingNotification(
                NotificationType.Expansion, UIToggle.current.value
            );
        }

        // (Toggle) 연속전투 알림
        public void gevContinulsBattleAlarmToggle()
        {
            Settings.setContinuousBattleAlarm(!continuousBattleAlarm.value);
        }

        public void gevFiveTowerKeyToggle()
        {
            MonoSingleton<NotificationService>.instance.setSettingNotification(
                NotificationType.FiveTowerKeyAlarm, UIToggle.current.value
            );
        }

        public void gevHiddenStageAlarmToggle()
        {
            Settings.setHiddenStageAlarm(!hiddenStageAlarm.value);
        }

        public void onSettingsUpdate()
        {
            // Rebuilds every section from stored state, discarding edits not yet applied.
            this.initialize();
        }

        // 초기화
        private void initialize()
        {
            // 캐릭터
            this.initCharacter();
            // 언어 선택
            this.initLanguage();
            // 그래픽 퀄리티 선택
            this.initGraphicOptions();
            // 사운드 볼륨 및 BGM 선택
            this.initSoundOptions();
            // 화면 밝기 유지
            this.initScreenDimming();
            // Push
            this.initPush();
            // Effect
            this.initPortraitBuffFx();
            // BattleStop
            inintBattleStop();
            // 계정 연동
            this.initAccount();
            // 기타 지원
            this.initSupport();
            // 푸쉬 알람
            this.initAlarm();
        }

        private void initCharacter()
        {
            // Both portraits show the active avatar; character selection is disabled while a
            // PlayManager exists, and nickname change is switched off.
            Avatar account = Singleton<Account>.instance.activeAvatar; 
            var hasPlayManager = MonoSingleton<PlayManager>.hasInstance();
            characterSelect.isEnabled = !hasPlayManager;
			accountPortrait.init(account);
			gamePortrait.init(account);
            nicknameChange.isEnabled = false;
        }

        private void initLanguage()
        {
            languageChange.isEnabled = false;
        }

        private void initGraphicOptions()
        {
            // The stored quality is kept in _prevQuality so applyGraphicOptions can skip
            // setQuality when nothing changed; a stored value outside the three levels leaves all
            // three toggles off.
            _prevQuality = (Quality) Settings.getQuality();
            graphicLow.value = (_prevQuality == Quality.Low);
            graphicMedium.value = (_prevQuality == Quality.Medium);
            graphicHigh.value = (_prevQuality == Quality.High);

            if (lowResolutionTextures != null)
            {
                // 기존 로우리소스 토글을 숨긴다.
                lowResolutionTextures.transform.parent.gameObject.SetActive(false);
            }
        }

        private void initSoundOptions()
        {
            // A muted channel shows as 0 whatever its stored volume, and applySoundOptions treats
            // 0 as off, so closing keeps it muted. Example: BGM off with volume 0.7 shows 0, and
            // on close setBgm(false) runs and bgmVolume is written as 0.
            var isBgmOn = AudioManager.isBgmOn();
            bgmSlider.value = isBgmOn ? AudioManager.bgmVolume : 0f;
            var isSfxOn = AudioManager.isSfxOn();
            sfxSlider.value = isSfxOn ? AudioManager.sfxVolume : 0f;
        }

        private void initScreenDimming()
        {
            var screenDimming = Settings.shouldDimScreen();
            dimmingOn.value = screenDimming;
            dimmingOff.value = !screenDimming;
        }

        private void initPush()
        {
            // A missing push option object is replaced by a default PushOptionInfo, so the toggles
            // and applyPushOptions always have an object to read and change.
            _pushOptions = Singleton<Account>.instance.pushOptions;
            if (_pushOptions == null)
            {
                _pushOptions = new PushOptionInfo();
            }
            pushOn.value = _pushOptions.isDayOn;
            pushOff.value = !_pushOptions.isDayOn;
            nightPushOn.value = _pushOptions.isNightOn;
            nightPushOff.value = !_pushOptions.isNightOn;
        }

        private void initPortraitBuffFx()
        {
            // Portrait effect and battle-stop pairs are set from Settings so exactly one toggle of
            // each pair is on.
            var result = Settings.isPortraitBuffFxOn();
            portraitBuffFxOn.value = result;
            portraitBuffFxOff.value = !result;
        }

        private void inintBattleStop()
        {
            var result = Settings.isBattleStopByHiddenStageOn();
            battleStopByHiddenOn.value = result;
            battleStopByHiddenOff.value = !result;
        }

        private void initAccount()
        {
            Account account = Singleton<Account>.instance;

            // Google is used as the default platform; the Game Center button and the iOS-only
            // group are hidden here, as is the Naver button further down.
            _defaultPlatform = googlePlatform;
            gameCenterPlatform.button.gameObject.SetActive(false);
            etcBtns_IOS.SetActive(false);
            _defaultPlatform.button.gameObject.SetActive(true);

            var platform = Rs2AppInfo.PlatformCode.googlePlus;
            var linkedDefaultPlatform = account.isPlatformLinked(platform);
            _defaultPlatform.update(linkedDefaultPlatform);

            var linkedFacebook = account.isPlatformLinked(Rs2AppInfo.PlatformCode.Facebook);
            facebookPlatform.update(linkedFacebook);

            // Logout is disabled for a guest account with neither Google nor Facebook linked.
            if (account.isPlatformLinked(Rs2AppInfo.PlatformCode.Guest) && !linkedDefaultPlatform && !linkedFacebook)
            {
                logoutButton.isEnabled = false;
            }

            naverPlatform.button.gameObject.SetActive(false);
        }
        
        private void initSupport()
        {
            var hasPlayManager = MonoSingleton<PlayManager>.hasInstance();
            // Prologue buttons are disabled during play, in the same way as character selection.
            gameVersion.text = CurrentBundleVersion.version;
            aosPrologue.isEnabled = !hasPlayManager;
            iosPrologue.isEnabled = !hasPlayManager;
            accountId.text = Singleton<Account>.instance.id.ToString();
        }

        private void initAlarm()
        {
            // All notification toggles are read here: five come from NotificationService, while
            // the continuous battle and hidden stage alarms come from Settings.
            notice.value = MonoSingleton<NotificationService>.instance.getSettingNotification(NotificationType.Notice);
            fatigue.value = MonoSingleton<NotificationService>.instance.getSettingNotification(NotificationType.Fatigue);
            pvpTicket.value = MonoSingleton<NotificationService>.instance.getSettingNotification(NotificationType.PvPTicket);
            expansion.value = MonoSingleton<NotificationService>.instance.getSettingNotification(NotificationType.Expansion);
            continuousBattleAlarm.value = Settings.isContinuousBattleAlarmOn();
            fiveTowerKeyNotify.value = MonoSingleton<NotificationService>.instance.getSettingNotification(NotificationType.FiveTowerKeyAlarm);
            hiddenStageAlarm.value = Settings.isHiddenStageAlarmOn();
        }

        // 각각 설정에 맞게 동작
        private IEnumerator applySettings()
        {
            // The flag is reset first; the yield waits one frame after the screen is hidden before
            // the apply steps run.
            _isRestartNeeded = false;
            yield return null;

            // 그래픽 적용
            this.applyGraphicOptions();

            // 사운드 적용
            this.applySoundOptions();
            
            // 화면 밝기 유지 적용
            this.applyDimmingOptions();

            // Push 적용
            this.applyPushOptions();

            // Effect 적용
            this.applyPortraitBuffFxOptions();

            // BattleStop 적용
            this.applyBattleStopOptions();

            // The restart prompt appears only when _isRestartNeeded is true after all apply steps;
            // answering Yes resets the application.
            if (_isRestartNeeded)
            {
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_query_restart_to_apply_settings"), (action) =>
                {
                    if (action == MessageBoxAction.Yes)
                    {
                        GameManager.resetApplication();
                    }
                });
            }
        }

        // 그래픽 설정 적용
        private void applyGraphicOptions()
        {
            // Priority is High, then Medium, with Low as the fallback, so a state where neither of
            // those two toggles is on also counts as Low.
            var quality = Quality.Low;
            if (graphicHigh.value)
            {
                quality = Quality.High;
            }
            else if (graphicMedium.value)
            {
                quality = Quality.Medium;
            }

            // setQuality runs only when the result differs from the quality read at initialize,
            // for example Medium stored and High chosen.
            if (quality != _prevQuality)
            {
                QualityManager.setQuality(quality);
            }
        }

        // 사운드 설정 적용
        private void applySoundOptions()
        {
            var bgmValue = bgmSlider.value;
            var sfxValue = sfxSlider.value;
            // A slider at 0 switches the channel off while still storing volume 0; any positive
            // value turns it on at that volume.
            AudioManager.setBgm(bgmValue > 0f);
            AudioManager.bgmVolume = bgmValue;
            AudioManager.setSfx(sfxValue > 0f);
            AudioManager.sfxVolume = sfxValue;
        }

        // 화면 밝기 유지 적용
        private void applyDimmingOptions()
        {
            Settings.setScreenDimming(dimmingOn.value);
            // The setting is always stored, but it is pushed to the device here only when no play
            // is active; during play this method leaves the screen as it is.
            if (!MonoSingleton<PlayManager>.hasInstance() || !MonoSingleton<PlayManager>.instance.isPlaying)
            {
                Mobile.setScreenDimmingBySettings();
            }
        }

        // Push 설정 적용
        private void applyPushOptions()
        {
            // optionValue is compared before and after copying the toggles in, so nothing is sent
            // when the combined value is unchanged or the game is offline.
            var optionBeforeChange = _pushOptions.optionValue;

            // 서버로 보낼 옵션 값 변경
            _pushOptions.isDayOn = pushOn.value;
            _pushOptions.isNightOn = nightPushOn.value;

            if (_pushOptions.optionValue == optionBeforeChange)
            {
                return;
            }

            if (MonoSingleton<GameManager>.instance.isOnline == false)
            {
                return;
            }

            var account = Singleton<Account>.instance;
            // On success the account stores _pushOptions; on failure only the error is logged
            // through SessionManager.
            MonoSingleton<SessionManager>.instance.changePushAlarmOption(account.id, _pushOptions.optionValue, (requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    account.setPushOptions(_pushOptions);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
                }
            });
        }

        private void applyPortraitBuffFxOptions()
        {
            // Stored from the On toggle alone; the click handlers keep the Off toggle its
            // opposite.
            Settings.setPortraitBuffFxOn(this.portraitBuffFxOn.value);
        }
        
        private void applyBattleStopOptions()
        {
            Settings.setBattleStopByHiddenStage(this.battleStopByHiddenOn.value);
        }

        private void platformLinked(Rs2AppInfo.PlatformCode platform, string msg)
        {
            // After the confirmation, initAccount runs again to refresh link states and button
            // visibility.
            MonoSingleton<CommonMessageBox>.instance.showOk(msg, null);
            this.initAccount();
        }
    }
}
