using System;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;
using Rs2.Detail;

namespace Rs2
{
	/// <summary>
	/// 게임 HUD(Head-Up Display - 조작 관련 GUI외 각종 표시들) 제어 컨트롤러
	/// </summary>
	public partial class HudController : MonoSingleton< HudController >
	{
		// Editor Setting Variables
		public HudWidgets hudWidgets;
		public PlayerPortrait playerPortrait;
		public TargetPortrait targetPortrait;
		public UILabel stageName;
		private ClearResultMenu _clearResultMenu;
		private GameObject _clearResultMenuObject;
		/// <summary>
		/// 용병 <see cref="DragAttack">드래그 공격</see> 프리팹
		/// </summary>
		public GameObject supporterDragAttackPrefab;
		[SerializeField] private SupporterPortrait[] supporters;
		[SerializeField] private SupporterPortrait[] party;
		[SerializeField] private PetPortrait[] pets;
		public PotionButton hpPotionButton;
		public PotionButton cpPotionButton;
		public TransformButton transformButton;
		/// <summary>
		/// 플레이어 스킬 <see cref="DragAttack">드래그 공격</see> 프리팹
		/// </summary>
		public GameObject skillDragAttackPrefab;
		public SkillButton[] skillButtons;
		public GrabButton grabButton;
		public GameObject[] skillNumber;
		public UILabel[] skillNumberLabel;
		public GameObject[] skillNumberLock;
		public GameObject hudRoot;
		public GameObject hudTextPrefab;
		public GameObject damageBorder;
		public Transform evadeMarker;
		public UILabel playTime;
		public UISprite hourGlass;
		public TweenColor tcPlayTime;
		public UILabel goldLabel;
		[SerializeField] private GameObject chatNew;
		public UIToggle autoToggle;
		public UILabel autoButtonName;
		public UILabel stageNameInfo;
		/// <summary>
		/// Auto toggle fx object. when auto moving, fx will play.<para/>
		/// Must setting by inspecter.
		/// </summary>
		public GameObject autoToggleFx;
		/// <summary>
		/// Auto toggle trans
		/// </summary>
		public Transform autoToggleTrans;
		/// <summary>
		/// Auto Toggle Move up position object. Must be empty but includes Transform Component.
		/// </summary>
		public Transform autoToggleDefaultPosition;
		// pvp상태일 때 UI 위치 조절 필요
		public Transform autoTogglePvpPosition;
		public UIButton pauseButton;
		public GameObject pauseMenu;
		[SerializeField] UIButton quitButton;
		[SerializeField] GameObject quitLimitMent;
		public DeathPopup deathPopup;
		public bool isSettingOpen { get; private set; }
		public UILabel deathLabel;
		public UILabel revivePotionCount;
		public UIButton useReviveButton;
		public UIButton deathPopupQuitButton;
		public UILabel reviveTowerMent;
		public string bossEncounterPrefabName;
		public JobChangeGui jobChangeGui;
		public ContinuousBattleGUI continuousBattleUI;

		[SerializeField] private GameObject playControls;
		[SerializeField] private GameObject screenDim; // NOTE: See SceneManager.moveToTemporary()
		[SerializeField] private Animation startAnimation;// strageStart UI Animation.
		/// <summary>
		/// 드래그 공격 타겟 선정 이펙트를 표시할 프리팹
		/// </summary>
		[SerializeField] private GameObject _dragTargetSelectorPrefab;
		[SerializeField] private TutorialGUI tutorialGui;//튜토리얼 GUI
		/// <summary>
		/// 튜토리얼 끝난후 보상 팝업 띄우기.<para/>
		/// </summary>
		[SerializeField] private string tutorialRewardPopup;
		[SerializeField] private GameObject[] hideThirdSkillObject;
		public Transform invitationParent;
		public SettingsController settingsController;

		// Memory Variable & Local Variables

		private Camera _guiCamera;
		private Player _localPlayer;
		private PlayerSkill _localPlayerSkill;
		/// <summary>
		/// Resolves the skill component lazily on the first read after _localPlayer is set; it
		/// stays null while _localPlayer is null, so callers that skip the null check depend on the
		/// player having been assigned first.
		/// </summary>
		private PlayerSkill localPlayerSkill
		{
			get
			{
				// Caches only once: after a non-null value is stored, later changes to
				// _localPlayer.cachedPlayerSkill are not picked up here.
				if (_localPlayer != null && _localPlayerSkill == null)
					_localPlayerSkill = _localPlayer.cachedPlayerSkill;

				return _localPlayerSkill;
			}
		}
		private Dictionary< BaseEntity, SupporterPortrait> _supporterPortraitMap = new Dictionary< BaseEntity, SupporterPortrait>();
		private Dictionary< PetEntity, PetPortrait > _petPortraitMap = new Dictionary< PetEntity, PetPortrait >();
		private bool _isPartyAvailable = false;
		private StageType.Value currentStageType { get { return MonoSingleton<SceneManager>.instance.currentStageType; } }
		private SkillButton _queueingButton = null;
		/// <summary>
		/// 회피 마커의 초기 지역 위치
		/// </summary>
		private Vector3 _evadeMarkerPosition;
		private bool _isEmergency = false; // 유저가 4분의 1 이하 남았을때
		/// <summary>
		/// 용병 드래그 공격 데이터 관리 컨트롤러
		/// </summary>
		private DragAttackController _dragAttackerPlayer = null;
		private DialogBossEncounter _bossEncounterDialog = null;
		private static GuiWaiting _guiWaiting = null; // Don't blackOut when this activated.
		private Coroutine _doFireStartCoroutine;
		private bool _isReviveRequesting = false;
		private GameObject _cutSceneObject;
		private bool _isGamePaused;

		/// <summary>
		/// sprint UI관련 처리는 모두 이걸 거쳐야 한다.<para/>
		/// 함수태우지 말고 쓰세요!!!
		/// </summary>
		public TutorialStepGUI[] tutorialGuiSteps
		{
			get{ return tutorialGui._tutorialGuiSteps;}
		}
		// 튜토리얼 Invitation이 포함된 Add Root.
		public GameObject tutorialGuiAddRoot
		{
			get{ return tutorialGui.addRoot;}
		}
		/// <summary>
		/// 용병 버튼
		/// </summary>
		public SupporterPortrait[] supporterButtons
		{
			get{ return supporters;}
		}
		/// <summary>
		/// 파티 버튼
		/// </summary>
		public SupporterPortrait[] partyButtons
		{
			get{ return party;}
		}
		/// <summary>
		/// UI에서 사용하는 베이스 카메라 - New GUI또는 다이얼로그에서 사용해야할 일이 있는지 몰라서 퍼블릭으로 오픈
		/// </summary>
		public Camera guiCamera { get { return _guiCamera; } }

		/// <summary>
		/// 드래그 공격 타겟 선정 이펙트를 표시할 프리팹
		/// </summary>
		public GameObject dragTargetSelectorPrefab
		{
			get
			{
				return _dragTargetSelectorPrefab;
			}
		}
		public bool isGrabButtonPressing { get; private set; }
		
		/// <summary>
		/// Runs before Start: the GUI camera is looked up on layer 30, all supporter, party and pet
		/// portraits start hidden, and the screen starts blacked out.
		/// </summary>
		public override void Init()
		{
			// UI Camera
			_guiCamera = NGUITools.FindCameraForLayer(30);
			// Player Portrait initialize
			playerPortrait.initialize();
			
			// Damage border setting
			if (damageBorder != null)
				damageBorder.SetActive(false);
			
			// Supporter Portrait initialize
			for (int i = 0; i < supporters.Length; ++i)
			{
				supporters[i].setActive(false);
			}
			for (int i = 0; i < party.Length; i++)
			{
				party[ i ].setActive( false );
			}
			for (int i = 0; i < pets.Length; i++)
			{
				pets[i].setActive(false);
			}
			
			blackOut(true);
		}

		public void togglePauseBtn()
		{
			// Pausing is refused while controls are hidden, during a boss encounter, in duels, or
			// while the death popup is shown.
			if (playControls.activeInHierarchy == false ||
			    MonoSingleton<PlayManager>.instance.isBossEncountered
			    || MonoSingleton<SceneManager>.instance.isDuals
			    || deathPopup.isActive
			    )
			{
				return;
			}

			// An open auto-skill settings dialog takes priority: the first press closes it and
			// leaves the pause state unchanged.
			if (MonoSingleton<AutoSkillSettingController>.instance.isOpenAutoSkillSetting)
			{
				MonoSingleton<AutoSkillSettingController>.instance.dialogSkillSetting.gevClose();
				return;
			}

			updatePauseState(!_isGamePaused);
		}
		
		private void Start()
		{
			setStageName();
			initGold();
			// Default value, unknown target.
			setTarget(null);
			// 시작 시 연전 횟수 설정
			updateContinuousBattleCount();
			setPauseStageInfo();
			StartCoroutine(doUpdateStates());
			deathPopup.initialize();
			
			// The GUI camera found in Init is registered for input, so Init must have run first.
			MonoSingleton<InputManager>.instance.addUICamera(_guiCamera);
			// 보스등장, 파이널피니쉬 대비, LW_MAIN 큐에 문제의 소지를 차단하기 위해 추가
			Unity.setHierarchyCapacity(hudRoot.transform, 1024);
		}
		
		private void OnEnable()
		{
			if (null != _guiCamera)
			{
				if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
				{
					MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios(_guiCamera);
				}
			}
			
			if (MonoSingleton<ContinuousBattleManager>.hasInstance())
				autoToggle.enabled = !MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
			
			// Listeners are added on every enable and removed on every disable, so enable and
			// disable must stay paired to avoid registering the same callback twice.
			Messenger.AddListener( "settingsOpened", new Callback( msgSettingsOpened ) );
			Messenger.AddListener( "settingsClosed", new Callback( msgSettingsClosed ) );
			
			isGrabButtonPressing = false;
			
			autoButtonName.text = L10n.getText("txt_ui_auto_move");
			
			// pvp 조작버튼 메소드
			if(MonoSingleton<SceneManager>.instance.isDuals == true){
				//pvp이면
				autoToggleTrans.parent = autoTogglePvpPosition;
			}else{
				//pvp 아니면
				autoToggleTrans.parent = autoToggleDefaultPosition;
			}
			autoToggleTrans.localPosition = Vector.zero3;
			autoToggleTrans.localScale = Vector.one3;
			// The auto toggle is hidden entirely in total war.
			autoToggleTrans.gameObject.SetActive(!MonoSingleton<SceneManager>.instance.isTotalWar);
			
			// The chat dialog is reopened here if it was open before, so it survives the HUD being
			// disabled and re-enabled.
			if( MonoSingleton<ChatManager>.instance.wasChatWindowOpened )
			{
				// 채팅창 원인모를 자동종료되어 닫지 않고 next를 넘나 들면 문제가 되어 OnEnble()에서 오픈하도록 수정합니다.
				MonoSingleton<ChatDialogManager>.instance.gevOpenChatDialog();
			}
		}

		private void OnDisable()
		{
			// RemoveListener is guarded by ContainsKey because the event table may no longer hold
			// the key when disabling, for example after the messenger has been cleared; unguarded
			// removal would be attempted on a missing key.
			if( Messenger.eventTable.ContainsKey( "settingsOpened" ) )
				Messenger.RemoveListener( "settingsOpened", new Callback( msgSettingsOpened ) );
			
			if( Messenger.eventTable.ContainsKey( "settingsClosed" ) )
				Messenger.RemoveListener( "settingsClosed", new Callback( msgSettingsClosed ) );
		}

		public void gevAutoClicked()
		{
			// During a continuous battle the toggle is ignored, except in a multiplayer raid,
			// which keeps manual auto-move control. This matches OnEnable, which disables the
			// toggle when a continuous battle is running.
			if (MonoSingleton<ContinuousBattleManager>.hasInstance()
			    && MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle()
			    && StageType.Value.MultiPlayRaid != MonoSingleton<SceneManager>.instance.currentStageType)
				return;
			
			var playManager = MonoSingleton< PlayManager >.instance;
			var isAutoMove = playManager.isAutoMoving;
			// The new state is the inverse of the current one; the same value is both applied and
			// saved per stage type, so the saved choice follows what was actually requested.
			isAutoMove = !isAutoMove;
			
			var sceneManager = MonoSingleton<SceneManager>.instance;
			if (sceneManager.isMultiPlayRaid)
			{
				// In a multiplayer raid, auto mode is forced to Fully before auto-moving is
				// toggled, and the move button's name is updated; other stages leave it as it is.
				playManager.setAutoMode( AutoMode.Fully );
				playManager.changeAutoMoving( isAutoMove, false, shouldUpdateButtonName: true );
			}
			else
			{
				playManager.changeAutoMoving( isAutoMove, false, shouldUpdateButtonName: false );
			}
			
			Account.instance.saveAutoMove(sceneManager.currentStageType, isAutoMove);
			
			// Skill number badges are refreshed because the auto-move state changes what is shown.
			// This dereferences _localPlayer, so it must already be assigned.
			setSkillNumber(_localPlayer.isTransformActivated());
		}

		public void gevPauseClicked()
		{
			if (!deathPopup.isActive)
			{
				updatePauseState(true);
			}
		}
		
		public void gevContinueClicked()
		{
			updatePauseState(false);
		}
		
		// NOTE: Quit 버튼
		public void gevQuitClicked()
		{
			// Total war and guild total war ask for confirmation before quitting; every other
			// stage type quits immediately. The guild message shows the damage dealt so far.
			if (StageType.isTotalWar(currentStageType))
			{
				CommonMessageBox.instance.showYesNo(L10n.getText("txt_msg_totalwar_quit"), (act) =>
				{
					if (act == MessageBoxAction.Yes)
					{
						quitClicked();
					}
				});
			}
			else if (StageType.isGuildTotalWar(currentStageType))
			{
				// The cast result is assumed non-null; the current game mode must be
				// GuildTotalWarGameMode in this branch.
				var gameMode = MonoSingleton<PlayManager>.instance.currentGameMode as GuildTotalWarGameMode;
				
				var msgQuitRealtime = string.Format(L10n.getText("txt_msg_guildtotalwar_retire_1"),
					L10n.toIntString(gameMode.totalDamage));
	
				CommonMessageBox.instance.showYesNo(msgQuitRealtime, (act) =>
				{
					if (act == MessageBoxAction.Yes)
					{
						quitClicked();
					}
				});
			}
			else
			{
				quitClicked();
			}
		}
		
		// NOTE: Settings button
		public void gevSettingsClicked()
		{
		}
		
		public void gevOpenChatDialog()
		{
			MonoSingleton<ChatManager>.instance.toggleChatDialog();
		}

		public void gevReviveClicked()
		{
			requestRevive(true);
		}

		/// <summary>
		/// Buttons one to six map directly to active skill slots 1 to 6.
		/// </summary>
		public void gevSkill1Clicked()
		{
			localPlayerSkill.castOrQueueActiveSkill(1);
		}

		public void gevSkill2Clicked()
		{
			localPlayerSkill.castOrQueueActiveSkill(2);
		}

		public void gevSkill3Clicked()
		{
			localPlayerSkill.castOrQueueActiveSkill(3);
		}

		public void gevSkill4Clicked()
		{
			localPlayerSkill.castOrQueueActiveSkill(4);
		}

		public void gevSkill5Clicked()
		{
			localPlayerSkill.castOrQueueActiveSkill(5);
		}

		public void gevSkill6Clicked()
		{
			localPlayerSkill.castOrQueueActiveSkill(6);
		}

		/// <summary>
		/// Press and release are both skipped when there is no skill component, so
		/// isGrabButtonPressing only changes when grabbing actually starts or stops.
		/// </summary>
		public void gevGrabPressed()
		{
			if (null == localPlayerSkill)
			{
				return;
			}
			
			isGrabButtonPressing = true;
			localPlayerSkill.startGrab(false);
		}

		public void gevGrabReleased()
		{
			if (null == localPlayerSkill)
				return;
			
			isGrabButtonPressing = false;
			grabButton.enableGauge(false);
			localPlayerSkill.stopGrab();
		}

		public void gevTransformClicked()
		{
			// Transforming needs at least one stock. Skill slot 20 is the transform skill cast.
			// Quest progress is reported to the server and counted locally by one per use, and the
			// server reply is ignored.
			if (_localPlayer.transformStockCount > 0)
			{
				localPlayerSkill.castOrQueueActiveSkill(20);
				
				var account = Account.instance;
				MonoSingleton<SessionManager>.instance.transformQuestUpdate(account.id, (result, res, ps) =>
				{
				});
				Account.instance.questMgr.addCount(QuestTargetType.TransformCount, 1);
			}
		}
	}
}
