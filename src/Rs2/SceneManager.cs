/*
 * Serializes scene changes for the game and loads each scene either from the built-in build list
 * or from an asset bundle. The public entry points queue their work through
 * doWaitLoadingAndCallback, which waits until _loadingSceneType is Unknown, marks the requested
 * type, and lets sceneLoadingFinished clear the mark. Lobby, guild hall and play stages load the
 * Loading scene first and then the target with a progress controller, while other scenes load
 * directly behind a black screen or waiting overlay. Stage type, scene template and the current
 * scene type are shared state that the many is* properties read.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;



namespace Rs2
{
    public class SceneManager : MonoSingleton<SceneManager>
    {
		private StageType.Value _currentStageType;
		private SceneTemplate _currentSceneTemplate;
		private SceneType _currentSceneType;
		private SceneSubType _sceneSubType;
		/// <summary>
		/// Marks the scene type whose load holds the queue; any value other than Unknown makes new
		/// requests wait, and it is reset in sceneLoadingFinished.
		/// </summary>
		private SceneType _loadingSceneType;
		/// <summary>
		/// Set only for asset bundle loads, so unloadLoadedAssets can release that bundle at the
		/// start of the next load.
		/// </summary>
		private SceneType _previousSceneType;
		private string _previousSceneBundleName;

		/// <summary>
		/// Created on first use by showGuiWaiting, then destroyed and cleared when the overlay is
		/// hidden.
		/// </summary>
		private GuiWaiting _guiWaiting;

		public SceneType currentSceneType
		{
			get
			{
				return _currentSceneType;
			}
		}

		public DataCode.Value currentSceneCode
		{
			get
			{
				// Gives Invalid whenever no template is set, for example after a gymnasium load,
				// which clears the template.
				return (currentSceneTemplate != null) ? currentSceneTemplate.sceneCode : DataCode.Value.Invalid;
			}
		}

		public StageType.Value currentStageType
		{
			get
			{
				return _currentStageType;
			}
			private set
			{
				_currentStageType = value;
			}
		}

		public SceneTemplate currentSceneTemplate
		{
			get
			{
				return _currentSceneTemplate;
			}
			private set
			{
				_currentSceneTemplate = value;
			}
		}

		/// <summary>
		/// Goes by scene type rather than stage type, so during a load it describes the scene being
		/// left until sceneLoadingFinished updates _currentSceneType.
		/// </summary>
		public bool isSquare
		{
			get
			{
				return _currentSceneType == SceneType.Lobby
					|| _currentSceneType == SceneType.GuildHall;
			}
		}

		public bool isLoading
		{
			get
			{
				return _currentSceneType == SceneType.Loading;
			}
		}

		public bool isSelectAvatar
		{
			get
			{
				return _currentSceneType == SceneType.CharacterCreate
					|| _currentSceneType == SceneType.CharacterSelect;
			}
		}

		public bool isTutorial
		{
			get
			{
				return currentStageType == StageType.Value.Tutorial;
			}
		}

		public bool isJobPreview
		{
			get
			{
				return StageType.isJobPreview(currentStageType);
			}
		}

		public bool isDuals
		{
			get
			{
				return StageType.isDuals(currentStageType);
			}
		}

		public bool isMultiPlayDual
		{
			get
			{
				return StageType.isMultiPlayDual(currentStageType);
			}
		}

		public bool isFriendlyDual
		{
			get
			{
				return StageType.isFriendlyDual(currentStageType);
			}
		}

		public bool isTower
		{
			get
			{
				return StageType.isTower(currentStageType);
			}
		}

		public bool isMultiPlayRaid
		{
			get
			{
				return StageType.isMultiPlayRaid(currentStageType);
			}
		}

		public bool isMultiPlay
		{
			get
			{
				return StageType.isMultiPlay(currentStageType);
			}
		}

		public bool isTotalWar
		{
			get
			{
				return StageType.isTotalWar(currentStageType);
			}
		}

		public bool isGuildTotalWar
		{
			get
			{
				return StageType.isGuildTotalWar(currentStageType);
			}
		}

		public bool canPartyChat
		{
			get
			{
				return StageType.canPartyChat(currentStageType);
			}
		}

		public override void Init()
		{
			// Keeps the object across scene loads, because the load coroutines run on this
			// component.
			DontDestroyOnLoad(this);
		}

		private void onActiveSceneChanged(Scene scene1, Scene scene2)
		{
		}

		private void onSceneLoaded(Scene scene, LoadSceneMode mode)
		{
		}

		private void onSceneUnloaded(Scene scene)
		{
		}

		public void ChangeScene(SceneType type, SceneSubType subType = SceneSubType.None, System.Action callback = null, bool isSceneReplaceable = true)
		{
			// A request for the scene already shown is ignored, except gymnasium_1 and GuildHall,
			// which can be reloaded.
			if (type == _currentSceneType && _currentSceneType != SceneType.gymnasium_1 && _currentSceneType != SceneType.GuildHall) return;

			if (!isValid(type)) return;

			// Everything inside the lambda runs only when the queue is free, so stage and sub type
			// change then and not at call time.
			StartCoroutine(doWaitLoadingAndCallback(type, () =>
			{
				this.sceneLoadingStarted();
				this.currentStageType = StageType.Value.Unknown;
				_sceneSubType = subType;

				if (type == SceneType.Lobby)
				{
					AudioManager.playBgm("BGMs_Lobby_001");

					// A lobby request becomes a guild hall load when the account is in the guild
					// hall and guild info exists; the queue mark stays Lobby, and loadLobbyScene
					// passes false to force the real lobby.
					if (isSceneReplaceable)
					{
						Account account = Singleton<Account>.instance;
						if (account.isInGuildHall && account.guild != null && account.guild.guildInfo != null)
						{
							type = SceneType.GuildHall;
						}
					}
				}
				else if (type == SceneType.CharacterSelect)
				{
					// _currentSceneType still holds the scene being left here, so the disconnects
					// happen only when moving from lobby or guild hall to character select.
					if (isSquare)
					{
						MonoSingleton<MatchingManager>.instance.disconnect();
						MonoSingleton<ChatManager>.instance.disconnect();
					}
				}
				else if (type == SceneType.gymnasium_1)
				{
					// Clears the template and overrides the Unknown stage type set above.
					this.setSceneTemplate(null, StageType.Value.JobExperience);
				}

				if (Singleton<DialogBaseOrderController>.hasInstance())
				{
					Singleton<DialogBaseOrderController>.instance.clear();
				}

				if (type == SceneType.Lobby)
				{
					this.currentStageType = StageType.Value.Lobby;
					string sceneName = type.ToString();
					string bundleName = SceneTable.makeBundleName(type, sceneName, null);
					this.loadSceneAsyncWithLoading(type, bundleName, sceneName, callback);
				}
				else if (type == SceneType.GuildHall)
				{
					this.currentStageType = StageType.Value.GuildHall;
					Account account = Singleton<Account>.instance;
					// The scene to load is the asset name of the guild hall template built from
					// the hall's current level with variant 0.
					int guildHallLevel = account.guild.guildInfo.guildObjectInfo[GuildHallItemType.GuildHall].lv;
					DataCode.Value guildHallCode = GuildHallCode.makeCode(GuildHallItemType.GuildHall, guildHallLevel, 0);
					GuildHallTemplate guildHallTemplate = BaseDataTable<GuildHallTable, GuildHallTemplate, DataCode.Value>.instance.getTemplate(guildHallCode);
					string sceneName = guildHallTemplate.assetName;
					string bundleName = SceneTable.makeBundleName(type, sceneName, null);
					this.loadSceneAsyncWithLoading(type, bundleName, sceneName, callback);
				}
				else
				{
					// Any other type loads directly, using the enum name as both scene and bundle
					// base name, with no loading screen.
					this.loadScene(type, callback);
				}
			}));
		}

		public void loadLobbyScene()
		{
			this.ChangeScene(SceneType.Lobby, SceneSubType.None, null, false);
		}

		public void loadGuildHallScene()
		{
			this.ChangeScene(SceneType.GuildHall);
		}

		public void loadPlayScene(DataCode.Value sceneCode)
		{
			if (Singleton<DialogBaseOrderController>.hasInstance())
			{
				Singleton<DialogBaseOrderController>.instance.clear();
			}

			if (MonoSingleton<GameManager>.hasInstance())
			{
				MonoSingleton<GameManager>.instance.clearShowWindowAvatar();
			}

			SceneTemplate sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(sceneCode);
			// An unknown scene code returns before anything is queued.
			if (sceneTemplate == null) return;

			// Queued under ScenarioStage, so a second play request made while that mark is held is
			// dropped by doWaitLoadingAndCallback.
			this.StartCoroutine(this.doWaitLoadingAndCallback(SceneType.ScenarioStage, delegate
			{
				// Template and stage type are set before loading starts, so the Loading scene's
				// tip and the is* properties already reflect the new stage.
				this.setSceneTemplate(sceneTemplate, sceneTemplate.stageType);
				this.sceneLoadingStarted();

				string assetName = this.currentSceneTemplate.entry.asset_name;
				string bundleSuffix = this.currentSceneTemplate.entry.bundle_suffix;
				string bundleName = SceneTable.makeBundleName(SceneType.ScenarioStage, assetName, bundleSuffix);
				this.loadSceneAsyncWithLoading(SceneType.ScenarioStage, bundleName, assetName, null);
			}));
		}

		public void setSceneTemplate(SceneTemplate sceneTemplate, StageType.Value stageType)
		{
			currentSceneTemplate = sceneTemplate;
			currentStageType = stageType;
		}

		public void resetSceneSubType()
		{
			_sceneSubType = SceneSubType.None;
		}

		public void playSceneBgm()
		{
			if(currentSceneTemplate == null)
			{
				// Fallback track when no scene template is set, as in lobby or gymnasium scenes.
				AudioManager.playBgm("BGM_001");
			}
			else
			{
				AudioManager.playBgm(currentSceneTemplate.entry.bgm_name);
			}
		}

		public SceneSubType getSceneSubType()
		{
			return _sceneSubType;
		}

		public bool isInitialScene(SceneType type)
		{
			// Types in this inclusive range always load from the build list, even when asset
			// bundles are usable.
			return type >= SceneType.First && type <= SceneType.Lobby2;
		}

		public bool isPlayScene(SceneType type)
		{
			return (_currentSceneType == SceneType.ScenarioStage || _currentSceneType == SceneType.gymnasium_1);
		}

		/// <summary>
		/// Passes no loading controller, so loadSceneAsync covers the change with the black screen
		/// and waiting overlay instead of a progress bar.
		/// </summary>
		private void loadScene(SceneType type, System.Action callback)
		{
			if (MonoSingleton<GameManager>.hasInstance())
			{
				MonoSingleton<GameManager>.instance.clearShowWindowAvatar();
			}

			string sceneName = type.ToString();
			string bundleName = SceneTable.makeBundleName(type, sceneName, null);
			StartCoroutine(loadSceneAsync(type, bundleName, sceneName, null, delegate
			{
				sceneLoadingFinished(type);
				if (callback != null)
				{
					callback();
				}
			}));
		}

		/// <summary>
		/// Two steps: the Loading scene loads first, and its completion starts the target load with
		/// the LoadingSceneController reporting progress. The Loading scene's own finish resets
		/// _loadingSceneType, so the queue is free again while the target is still loading.
		/// </summary>
		private void loadSceneAsyncWithLoading(SceneType type, string bundleName, string sceneName, System.Action callback = null)
		{
			this.loadScene(SceneType.Loading, delegate
			{
				LoadingSceneController controller = MonoSingleton<LoadingSceneController>.instance;
				StartCoroutine(loadSceneAsync(type, bundleName, sceneName, controller, delegate
				{
					sceneLoadingFinished(type);
					if (callback != null)
					{
						callback();
					}
				}));
			});
		}

		private IEnumerator loadSceneAsync(SceneType type, string bundleName, string sceneName, LoadingSceneController loadingController, System.Action callback)
		{
			GameManager.entityTicker.reset();

			// 큰 리소스 먼저 해제
			unloadLoadedAssets();

			if (loadingController != null)
			{
				loadingController.loadTip(getStageType(type));
			}
			else
			{
				if (Lanroto.AssetUpdater.canUseAssetBundle)
				{
					makeBlackScreen();
				}

				showGuiWaiting(true);
			}

			AsyncOperation oper = null;
			bool isBuiltInScene = true;

			if (!isInitialScene(type))
			{
				// Non-initial scenes come from bundles whenever bundles are usable; the bundle
				// name is lower-cased for the bundle system.
				isBuiltInScene = !Lanroto.AssetUpdater.canUseAssetBundle;
				if (!isBuiltInScene)
				{
					oper = Lanroto.AssetUpdater.instance.loadLevelAsync(bundleName.ToLower(), sceneName);
					_previousSceneType = type;
					_previousSceneBundleName = bundleName;
				}
			}

			if (isBuiltInScene)
			{
				oper = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
			}

			// Neither path produced an operation: the player sees an error box that resets the
			// application, and the callback is not run.
			if (oper == null)
			{
				string message = string.Format(L10n.getText("txt_msg_scene_error_loading"), type, bundleName, sceneName);
				CommonMessageBox.showNativeOkPoup(message, delegate () { GameManager.resetApplication(); });
				yield break;
			}

			while (!oper.isDone)
			{
				// Yields before each progress report, so progress is sent once per frame until the
				// load is done.
				yield return null;

				if (loadingController != null)
				{
					loadingController.setProgress(oper.progress);
				}
			}

			if (loadingController != null)
			{
				loadingController.sceneLoaded();
			}

			MonoSingleton<ResourceManager>.instance.unloadUnusedAssets(null);

			// Waits one frame after unloading unused assets before running the completion
			// callback.
			yield return null;

			if (callback != null)
			{
				callback();
			}

			// The callback has already set _currentSceneType to the new scene, so this tests the
			// scene just loaded.
			if (isSquare)
			{
				MonoSingleton<GameManager>.instance.lobbySceneReadied();
			}

			showGuiWaiting(false);

			QualityManager.setFrameRate();
			QualityManager.setFixedTimestep(MonoSingleton<PlayManager>.hasInstance());
		}

		private void showGuiWaiting(bool on)
		{
			if (on)
			{
				// Reuses the existing overlay rather than creating a second one.
				if (_guiWaiting != null)
				{
					_guiWaiting.show(false);
				}
				else if (MonoSingleton<WaitingController>.hasInstance())
				{
					_guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.loading, false);
					if (_guiWaiting != null)
					{
						_guiWaiting.setBlackBackground();
					}
				}
			}
			else
			{
				if (_guiWaiting != null)
				{
					_guiWaiting.hide();
					Destroy(_guiWaiting.gameObject);
					_guiWaiting = null;
				}
			}
		}

		private void makeBlackScreen()
		{
			// Non-GUI cameras are turned off; GUI cameras clear to black and, with a culling mask
			// of 0, draw no layer at all.
			Camera[] cams = new Camera[Camera.allCamerasCount];
			int cntCam = Camera.GetAllCameras(cams);
			for (int i = 0; i < cntCam; i++)
			{
				Camera cam = cams[i];

				if (cam.gameObject.layer != Layers.guiLayer)
				{
					cam.enabled = false;
					continue;
				}

				cam.clearFlags = CameraClearFlags.SolidColor;
				cam.backgroundColor = Color.black;

				// 혹시 몰라서 전부 비추지 않는다.
				cam.cullingMask = 0;
			}
		}

		private void sceneLoadingStarted()
		{
			Mobile.setScreenDimming(false);
		}

		/// <summary>
		/// Created on first use and reused for every later hide call.
		/// </summary>
		private static System.Action _playSceneBgmAction;

		private void sceneLoadingFinished(SceneType newSceneType)
		{
			// Screen dimming is restored from settings unless a continuous battle is running.
			if (!MonoSingleton<ContinuousBattleManager>.hasInstance() || !MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
			{
				Mobile.setScreenDimmingBySettings();
			}

			// Checked before _currentSceneType is overwritten, so it holds only when the target
			// load that followed the Loading scene finishes in a multiplayer stage; the loading
			// screen then hides and starts the scene music.
			if (_currentSceneType == SceneType.Loading && isMultiPlay)
			{
				if ((object)_playSceneBgmAction == null)
				{
					_playSceneBgmAction = playCurrentSceneBgm;
				}

				LoadingSceneController.hide(_playSceneBgmAction);
			}

			_currentSceneType = newSceneType;
			// Frees the queue for the next waiting request.
			_loadingSceneType = SceneType.Unknown;

			if (isPlayScene(_currentSceneType))
			{
				MonoSingleton<GameManager>.instance.playSceneLoaded();
			}
			else if (isSquare)
			{
				MonoSingleton<GameManager>.instance.lobbySceneLoaded();
			}
		}

		private void unloadLoadedAssets()
		{
			if (Lanroto.AssetUpdater.canUseAssetBundle)
			{
				// 이전 씬에서 로딩했던 씬 번들 해제
				if (!string.IsNullOrEmpty(_previousSceneBundleName))
				{
					// The Loading scene's bundle is kept loaded, but the name is cleared either
					// way so the release is attempted only once.
					if (_previousSceneType != SceneType.Loading)
					{
						Lanroto.AssetUpdater.instance.unloadAssetBundle(_previousSceneBundleName.ToLower(), false);
					}

					_previousSceneBundleName = null;
				}
			}

			if (MonoSingleton<ObjectPoolManager>.hasInstance())
			{
				MonoSingleton<ObjectPoolManager>.instance.clear();
			}

			MonoSingleton<ResourceManager>.instance.collectCaches();
			MonoSingleton<ResourceManager>.instance.unloadAssetBundles();
			MonoSingleton<ResourceManager>.instance.unloadUnusedAssets(null);
		}

		private IEnumerator doWaitLoadingAndCallback(SceneType sceneTypeToLoad, System.Action callback)
		{
			// A request for the type that already holds the mark is dropped, and its callback
			// never runs.
			if (sceneTypeToLoad == _loadingSceneType)
			{
				yield break;
			}

			// Polls once per frame until the current load clears the mark.
			while (_loadingSceneType != SceneType.Unknown)
			{
				yield return null;
			}

			_loadingSceneType = sceneTypeToLoad;

			callback();
		}

		private StageType.Value getStageType(SceneType sceneType)
		{
			// isSquare tests the current scene, not the argument; other types with no match fall
			// through to Mission.
			if (isSquare)
			{
				return StageType.Value.Lobby;
			}
			else if (sceneType == SceneType.ScenarioStage)
			{
				return currentStageType;
			}
			else if (sceneType == SceneType.GuildHall)
			{
				return StageType.Value.GuildHall;
			}
			else if (sceneType == SceneType.Lobby)
			{
				return StageType.Value.Lobby;
			}

			return StageType.Value.Mission;
		}

		private bool isValid(SceneType type)
		{
			// Both ends of the range, Unknown and End, count as valid.
			return (type >= SceneType.Unknown && type <= SceneType.End);
		}

		public static string getCurrentSceneName()
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		}

		private static void playCurrentSceneBgm()
		{
			MonoSingleton<SceneManager>.instance.playSceneBgm();
		}
   }
}
