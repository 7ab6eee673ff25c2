/*
 * PlayManager is the scene singleton that runs one play session. Init builds an "Entities" parent
 * transform, creates the EntitySpawner on it and sets up auto mode. initialize then creates the
 * game mode for the current stage type and sets up the HUD or the tutorial. preparePlay and
 * startPlay use that game mode to spawn entities and start the intro cut scene, so initialize must
 * run before either of them. The other public methods pause, stop, give up, observe or quit the
 * session, and each quit path calls readyToQuit first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rs2.Multi;

namespace Rs2
{
public partial class PlayManager : MonoSingleton<PlayManager>
	, IEntitySpawnerEvents
{
	/// <summary>
	/// Master map of every entity by EntityId; the players and entities properties hand out these
	/// live dictionaries, so callers change this state directly.
	/// </summary>
	private Dictionary<EntityId, BaseEntity> _entities = new Dictionary<EntityId, BaseEntity>();
	private Dictionary<EntityId, Player> _players = new Dictionary<EntityId, Player>();
	private Dictionary<EntityId, Npc> _supporters = new Dictionary<EntityId, Npc>();
	private Dictionary<EntityId, Npc> _monsters = new Dictionary<EntityId, Npc>();
	private Dictionary<EntityId, BaseEntity> _summonees = new Dictionary<EntityId, BaseEntity>();
	private Dictionary<EntityId, BaseEntity> _drones = new Dictionary<EntityId, BaseEntity>();
	private Dictionary<EntityId, BreakableEntity> _breakables = new Dictionary<EntityId, BreakableEntity>();
	private Dictionary<EntityId, BaseEntity> _pets = new Dictionary<EntityId, BaseEntity>();
	private int _lastLocalEntityId;
	private Dictionary<string, GamePlayer> _gamePlayerMap = new Dictionary<string, GamePlayer>();
	private List<GamePlayer> _blueTeamMembers = new List<GamePlayer>();
	private List<GamePlayer> _redTeamMembers = new List<GamePlayer>();
	private List<GamePlayer> _coopMembers = new List<GamePlayer>();
	private List<BaseEntity> _allyEntities = new List<BaseEntity>();
	private List<BaseEntity> _enemyEntities = new List<BaseEntity>();
	private EntitySpawner _spawner;
	private PlayState _playState;
	private float _playStartTime;
	private int _clearTime;
	private Transform _entitiesParent;
	private Avatar _localAvatar;
	private PlayResult _playResult;
	private bool _isBulletTimeCutSceneStarted;
	private bool initialized;
	private string _roundResult;
	private int _revivalCount;
	private bool _isReadiedToQuit;

	public ClearResultAnalysis clearResultAnalysis = new ClearResultAnalysis();

	public bool isHost { get; private set; }
	public bool isMultiPlaying { get { return MonoSingleton<SceneManager>.instance.isMultiPlay; } }
	public bool isPlayedByEditor { get; private set; }
	public bool isWaiting { get { return _playState == PlayState.Waiting; } }
	public bool isPlaying { get { return _playState == PlayState.Playing; } }
	/// <summary>
	/// Uses &gt;=, so any PlayState declared after Finished also counts as finished; reordering the
	/// enum changes this result.
	/// </summary>
	public bool isFinished { get { return _playState >= PlayState.Finished; } }
	public bool isRewarded { get; private set; }

	public Dictionary<EntityId, Player> players { get { return _players; } }
	public Dictionary<EntityId, BaseEntity> entities { get { return _entities; } }
	/// <summary>
	/// Each access returns a new struct enumerator that starts before the first element, so call
	/// MoveNext before reading Current; changing _monsters invalidates it.
	/// </summary>
	public Dictionary<EntityId, Npc>.Enumerator monsters { get { return _monsters.GetEnumerator(); } }

	public int entityCount { get { return _entities.Count; } }
	public int monsterCount { get { return _monsters.Count; } }

	public Player localPlayer { get; private set; }
	public PlayState playState { get { return _playState; } }
	public GameMode currentGameMode { get; private set; }
	public EntitySpawner spawner { get { return _spawner; } }
	public Wave lastWave { get; private set; }

	public Npc currentBoss { get; private set; }
	public bool isBossEncountered { get; private set; }
	public bool isBossBattle { get; private set; }

	public List<GamePlayer> blueTeamMembers { get { return _blueTeamMembers; } }
	public List<GamePlayer> redTeamMembers { get { return _redTeamMembers; } }
	public List<GamePlayer> coopMembers { get { return _coopMembers; } }

	public AutoMode autoMode { get; private set; }
	public bool isAutoMoving { get; private set; }
	/// <summary>
	/// True only when auto moving is on and the mode is Fully; with Semi mode the player auto-moves
	/// but does not auto-cast.
	/// </summary>
	public bool isAutoCasting { get { return isAutoMoving && AutoMode.Fully == autoMode; } }

	public bool isInitialized { get { return initialized; } }
	public bool isObserverMode { get; private set; }
	public int revivalCount { get { return _revivalCount; } }

	/// <summary>
	/// Returns false when no instance exists, so it can be called before or after a play session
	/// without needing a PlayManager.
	/// </summary>
	public static bool shouldStandBy()
	{
		if(MonoSingleton<PlayManager>.hasInstance() && MonoSingleton<PlayManager>.instance.isWaiting)
			return true;
		else
			return false;
	}
	
	public override void Init()
	{
		// A GameManager whose isFirst is false marks this run as started from the editor.
		if(!MonoSingleton<GameManager>.instance.isFirst) isPlayedByEditor = true;

		HudController.load();

		// Every spawned entity goes under this child; the spawner gets its transform as the
		// parent.
		GameObject entityParent = NGUITools.AddChild(gameObject);
		entityParent.name = "Entities";
		_entitiesParent = entityParent.transform;
		
		_spawner = new EntitySpawner(this, _entitiesParent);

		// Auto mode starts as Semi. Auto moving comes from the account setting for this stage type
		// and is forced on during a continuous battle.
		setAutoMode( AutoMode.Semi );
		isAutoMoving = Singleton<Account>.instance.isUseAutoMove(MonoSingleton<SceneManager>.instance.currentStageType);

		if(MonoSingleton<ContinuousBattleManager>.hasInstance() && MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
			isAutoMoving = true;
		
		changeAutoMoving(isAutoMoving, true, false);

		// Input event handlers are turned off here, and stopPlay turns them off again.
		if (MonoSingleton<InputManager>.hasInstance()) MonoSingleton<InputManager>.instance.setEventHandlers(false, false);
	}

	void Start()
	{
		QualityManager.setFixedTimestep( true );
		InvitationMark.hideMark(false);
	}

	/// <summary>
	/// Sets currentGameMode, which preparePlay, startPlay, giveUp and observePlay all dereference.
	/// </summary>
	public void initialize(Avatar localAvatar, bool isHost)
	{
		this.isHost = isHost;
		_localAvatar = localAvatar;

		// for stage
		StageType.Value stageType = MonoSingleton<SceneManager>.instance.currentStageType;

		currentGameMode = GameModeFactory.createGameMode(stageType);
		_playResult = PlayResult.unknown;
		_isBulletTimeCutSceneStarted = false;

		// Tutorial stages initialize the TutorialManager for the stage instead of the HUD.
		if (stageType != StageType.Value.Tutorial)
			MonoSingleton<HudController>.instance.initialize();
		else
			MonoSingleton<TutorialManager>.instance.initializeForStage();

		_isReadiedToQuit = false;

		initialized = true;
	}
	
	public void setLastWave(Wave lastWave)
	{
		this.lastWave = lastWave;
		// Only adds a handler: a wave passed twice gets lastWaveCompleted subscribed twice, and an
		// earlier wave keeps its subscription.
		this.lastWave.eventCompleted += lastWaveCompleted;
	}

	public void preparePlay(Action callback)
	{
		// Turns screen dimming off and clears the boss-battle flag. In multiplayer it tells
		// MultiPlayManager the level is loaded, then hands the callback to prepareRound.
		Mobile.setScreenDimming(false);

		isBossBattle = false;
		MonoSingleton<HudController>.instance.playPrepared();

		if (currentGameMode.isMultiPlay())
		{
			MultiPlayManager multiPlayManager = MonoSingleton<MultiPlayManager>.instance;
			multiPlayManager.levelLoaded();
		}

		prepareRound(true, callback);
	}
	
	public void startPlay(TeamType teamType = TeamType.blue)
	{
		// Single play spawns the local entities for the given team and then the others.
		// Multiplayer spawns only the others, so teamType is ignored. Both paths run the
		// controller animation and the intro cut scene after spawning finishes.
		if (!currentGameMode.isMultiPlay())
		{
			currentGameMode.spawnLocalEntities(teamType);
			currentGameMode.spawnOtherEntities(delegate
			{
				HudController.instance.startControllerPositionAnimation();
				playIntroCutScene();
			});
		}
		else
		{
			currentGameMode.spawnOtherEntities(delegate
			{
				HudController.instance.startControllerPositionAnimation();
				playIntroCutScene();
			});
		}
	}

	public void stopPlay()
	{
		// The state goes to Stopped before anything is torn down. In a continuous battle the early
		// return leaves screen dimming as it is rather than restoring the user's setting.
		_playState = PlayState.Stopped;

		resetAnimationAndNetwork();
		changeAutoMoving(false, false, false);

		if (MonoSingleton<InputManager>.hasInstance()) MonoSingleton<InputManager>.instance.setEventHandlers(false, false);
			
		hidePlayGui();

		if(MonoSingleton<ContinuousBattleManager>.hasInstance() && MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
			return;

		Mobile.setScreenDimmingBySettings();
	}
	
	public void pausePlay()
	{
		MonoSingleton<MainPlayCamera>.instance.stopShake();

		// In multiplayer the pause only stops camera shake; time scale and sound keep running.
		if(isMultiPlaying)
			return;

		TimeManager.setTimeScale(0.0f, 3.0f);

		AudioManager.pauseSfx(true);
	}
	
	public void continuePlay()
	{
		// Unlike pausePlay, this has no multiplayer check; it always restores time scale 1 and
		// resumes sound.
		TimeManager.setTimeScale(1.0f, 3.0f);

		AudioManager.pauseSfx(false);
	}
	
	public void giveUp()
	{
		// The session is readied to quit and the retire message is sent with the mode type before
		// the multiplayer give-up is reported.
		readyToQuit();

		sendRetireMessage( currentGameMode.getType() );

		if(isMultiPlaying)
		{
			MonoSingleton<MultiPlayManager>.instance.giveUp();
		}
	}
	
	public void observePlay(Player player)
	{
		isObserverMode = true;

		MonoSingleton<MainPlayCamera>.instance.setTarget( player.cachedTransform );

		if(isMultiPlaying)
		{
			// In multiplayer, if the game mode can already decide the result, the match is
			// finished with it; otherwise this client only switches to observer state.
			PlayResult playResult = currentGameMode.decidePlayResult();
			if (playResult != PlayResult.unknown)
			{
				MonoSingleton<MultiPlayManager>.instance.finishPlay(playResult);
			}
			else
			{
				MonoSingleton<MultiPlayManager>.instance.setObserverState();
			}
		}
	}
	
	public void quit(SceneType goScene, SceneSubType subType = SceneSubType.None )
	{
		readyToQuit();

		// None and ReviewSurvey both change scene. Any other subtype opens a dialog in the game
		// scene and leaves the scene unchanged.
		if (subType == SceneSubType.None)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene( goScene, subType, null, true );
		}
		else if( subType != SceneSubType.ReviewSurvey )
		{
			MonoSingleton<DialogMenuManager>.instance.openDialogMenuInGameScene( subType );
		}
		else
		{
			MonoSingleton<SceneManager>.instance.ChangeScene( goScene, subType, null, true );
		}
	}
	
	/// <summary>
	/// quit with a callback that runs once the scene has changed, or once the dialog has opened in
	/// the game scene. No caller asks for the restart popup (every call passes false), so none is
	/// shown.
	/// </summary>
	public void quit(SceneType sceneType, SceneSubType sceneSubType, bool showRestartPopup = false, System.Action callback = null)
	{
		readyToQuit();

		if (sceneSubType == SceneSubType.None || sceneSubType == SceneSubType.ReviewSurvey)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene( sceneType, sceneSubType, callback, true );
		}
		else
		{
			MonoSingleton<DialogMenuManager>.instance.openDialogMenuInGameScene( sceneSubType );
			// In the dialog path the callback runs straight away, once the open call returns, not
			// after the dialog closes.
			if (callback != null)
			{
				callback();
			}
		}
	}
	
	/// <summary>
	/// Stores the mode only; isAutoMoving and the auto-move state are left untouched.
	/// </summary>
	public void setAutoMode(AutoMode mode)
	{
		autoMode = mode;
	}	
}

}
