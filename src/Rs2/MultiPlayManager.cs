/*
 * Runs the client side of a multiplayer PvP or raid match. It owns one network session and three
 * RPC controllers, and implements the three callback interfaces it hands to those controllers. It
 * turns their callbacks into calls on PlayManager, GameManager, WaveManager and the UI. A match
 * moves through login, the server-driven loadLevel and spawn callbacks, and the local levelLoaded
 * and hudReadied calls; spawn coroutines count finished players until, with the HUD ready,
 * c2g_readyToPlay is sent. Shared state (the user-info map, the local and host avatar ids, the
 * spawn counters and the real-player count) decides authority and loopback, and reset clears it on
 * login, logout and disconnect. Incoming messages are only handled when tick is called.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;
using sne;

namespace Rs2
{
	namespace Multi
	{
		public class MultiPlayManager : MonoSingleton<MultiPlayManager>, GameSessionCallback, GamePlayCallback, GameSyncCallback
		{
			[SerializeField] private bool showBandwidth;
			/// <summary>
			/// Passed to the ClientSession constructor once in initSession, so a change after Init
			/// does not reach the existing session.
			/// </summary>
			[SerializeField] private float heartbeatInterval;

			private ClientSession<OutputStream, InputStream> _session;
			private GameSessionRpcController _gameSessionRpcController;
			private GamePlayRpcController _gamePlayRpcController;
			private GameSyncRpcController _gameSyncRpcController;

			/// <summary>
			/// Keyed by avatar id and holding the local user plus each user delivered by
			/// syncUserInfo; Dictionary.Add throws on a repeated id, and reset empties it. Its
			/// Count is the number of players that must finish spawning before play is readied.
			/// </summary>
			private Dictionary<ulong, MultiPlayUserInfo> _gameUserInfoMap = new Dictionary<ulong, MultiPlayUserInfo>();
			private StageType.Value _stageType;

			/// <summary>
			/// Both ids are zero after reset, which makes isHost false until login sets them; login
			/// starts with the local user as host, and syncUserInfo or hostMigrated may then change
			/// the host id.
			/// </summary>
			private ulong _localAvatarId;
			private ulong _hostAvatarId;

			/// <summary>
			/// Read by loadLevel when it starts the game, so setAutoSkill must run before the
			/// server triggers loadLevel.
			/// </summary>
			private bool _useAutoSkill;
			/// <summary>
			/// Nonzero while one spawn coroutine is creating a player, supporters or pets; the
			/// other spawn coroutines wait for it to return to zero, so these spawns run one at a
			/// time.
			/// </summary>
			private int _playerOrSupporterOrPetLoadingCount;
			private bool _isHudReadied;
			/// <summary>
			/// Counts players whose body and valid supporters have finished spawning; compared with
			/// the user-info map count to decide when play can be readied.
			/// </summary>
			private int _spawnedPlayerCount;

			/// <summary>
			/// Holds the most recent error passed to sessionError, including non-critical ones;
			/// reset returns it to ecOk.
			/// </summary>
			private ErrorCode.Value _lastErrorCode;
			private GuiWaiting _guiWaiting;

			/// <summary>
			/// Handle of the five-second timeout started by multiPlayStopped, kept so playFinished
			/// can stop it when a result arrives in time.
			/// </summary>
			private Coroutine _waitPlayFinishCoroutine;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool __isNetworkOverloaded;
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private MultiPlayManagerCallback __callback;
			/// <summary>
			/// Counts non-bot players that finished spawning, minus those that left; a value of one
			/// or less turns loopback on.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int __realPlayerCount;

			public delegate void ErrorDelegate(ErrorCode.Value errorCode);
			/// <summary>
			/// Raised only for critical errors, after the message box is shown and before the
			/// session is disconnected.
			/// </summary>
			public static event ErrorDelegate eventSessionError;

			#region UNITY_EVENT_FUNCTIONS
						
			/// <summary>
			/// Keeps the manager across scene loads and creates MainThreadManager before the
			/// session, since the session's disconnect and error handlers post their work through
			/// MainThreadManager.Run.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void Init()
			{
				DontDestroyOnLoad (this);

				MainThreadManager.Create ();
				initSession ();
			}

			/// <summary>
			/// Disconnects when the component is disabled; the session object is kept, so a later
			/// login can connect it again.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			void OnDisable()
			{
				if (_session != null)
				{
					_session.disconnect ();
				}
			}

			#endregion // UNITY_EVENT_FUNCTIONS

			#region OVERRIDE_FUNCTIONS

			/// <summary>
			/// Every error hides the waiting indicator and is recorded, but only critical ones go
			/// further. Connection errors show the cannot-start text and refresh the PvP dialog;
			/// other critical errors show the generic error text. Both then raise eventSessionError
			/// and disconnect. Non-critical errors leave the session connected.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void sessionError (ErrorCode.Value errorCode)
			{
				hideWaiting ();
				_lastErrorCode = errorCode;

				if (!ErrorCode.isCriticalError (errorCode))
				{
					return;
				}

				// The mode name and the error code fill the placeholders of the localized text;
				// the mode is empty for stages that are neither dual nor raid.
				string gameMode = getGameModeText ();
				string content = string.Empty;

				if (ErrorCode.isConnectionError (errorCode))
				{
					content = string.Format (L10n.getText ("txt_msg_pvp_cant_start"), gameMode, errorCode);
					MonoSingleton<CommonMessageBox>.instance.showOk (content, null);
					DialogPVP.refresh (false);
				}
				else
				{
					content = string.Format (L10n.getText ("txt_msg_pvp_error"), gameMode, errorCode);
					MonoSingleton<CommonMessageBox>.instance.showOk (content, null);
				}

				if (eventSessionError != null)
				{
					eventSessionError (errorCode);
				}

				_session.disconnect ();
			}

			/// <summary>
			/// Marks the session validated and hands the room id to callback, which initSession
			/// sets to GameManager only when GameManager.isFirst; any open chat dialog is then
			/// closed.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual void sessionLoggedIn(uint gameRoomId)
			{
				_session.validated ();

				callback.multiPlayLoggedIn (gameRoomId);

				if (MonoSingleton<ChatDialogManager>.hasInstance ())
				{
					MonoSingleton<ChatDialogManager>.instance.closeChatDialog ();
				}
			}

			/// <summary>
			/// Adds a remote user to the map and takes the server's host id; a user already in the
			/// map makes Dictionary.Add throw.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void syncUserInfo (MultiPlayUserInfo userInfo, ulong hostAvatarId)
			{
				addGameUserInfo (userInfo);
				_hostAvatarId = hostAvatarId;
			}

			/// <summary>
			/// Starts the scene with the auto-skill choice made earlier through setAutoSkill and
			/// the team the server assigned.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual void loadLevel (DataCode.Value sceneCode, TeamType teamType)
			{
				hideWaiting ();
				MonoSingleton<GameManager>.instance.playGame (sceneCode, _useAutoSkill, teamType);
			}

			/// <summary>
			/// Once GameManager hands back the prepared local player, its current position and
			/// rotation are sent with c2g_spawnPlayer.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void playPrepared()
			{
				MonoSingleton<GameManager>.instance.multiPlayPrepared ((localPlayer) => {
					Vector3 spawnPosition = localPlayer.cachedTransform.position;
					Quaternion spawnRotation = localPlayer.cachedTransform.rotation;

					_gamePlayRpcController.c2g_spawnPlayer (spawnPosition, spawnRotation);
				});
			}

			/// <summary>
			/// Spawning runs as a coroutine because it waits for other spawns and for the next
			/// frame; the user info comes from entries added by login or syncUserInfo.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual void playerSpawned(EntityId entityId, ulong avatarId, TeamType teamType, Vector3 spawnPosition, Quaternion spawnRotation)
			{
				MultiPlayUserInfo userInfo = getGameUserInfo (avatarId);
				StartCoroutine (spawnRemotePlayer (userInfo, teamType, spawnPosition, spawnRotation, entityId));
			}
			
			/// <summary>
			/// Supporters and pets attach to an existing player, so their coroutines look the
			/// player up by entity id and give up if it is not found.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual void supportersSpawned(ulong avatarId, EntityId playerEntityId, EntityId mainSupporterEntityId, EntityId subSupporterEntityId)
			{
				MultiPlayUserInfo userInfo = getGameUserInfo (avatarId);
				StartCoroutine (spawnRemoteSupporters(userInfo, playerEntityId, mainSupporterEntityId, subSupporterEntityId));
			}

			/// <summary>
			/// Same flow as supportersSpawned, applied to the pet formation.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual void petsSpawned(ulong avatarId, EntityId playerEntityId, EntityId mainPetEntityId, EntityId subPetEntityId)
			{
				MultiPlayUserInfo userInfo = getGameUserInfo (avatarId);
				StartCoroutine (spawnRemotePets (userInfo, playerEntityId, mainPetEntityId, subPetEntityId));
			}

			/// <summary>
			/// The leaving player's character stays in the scene; aiReplaced receives true only
			/// when the local client is host. realPlayerCount drops by one, and going from 2 to 1
			/// makes shouldLoopback true, so PlayManager is switched to loopback here, never back
			/// off.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void playerLeft(ulong avatarId, EntityInfo entityInfo)
			{
				MultiPlayUserInfo userInfo = getGameUserInfo (avatarId);

				if (userInfo != null)
				{
					string message = string.Format (L10n.getText("txt_msg_multi_exit_player"), userInfo.avatarInfo.name);
					AlertMessage.showBottomMessage(message, Color.white, 1f);
				}

				Player player = MonoSingleton<PlayManager>.instance.getEntity (entityInfo) as Player;

				if (player != null)
				{
					bool aiReplaced = isHost;
					player.aiReplaced (aiReplaced);
					player.supporterFormation.aiReplaced (aiReplaced);

					--realPlayerCount;
				}

				if (shouldLoopback ())
				{
					MonoSingleton<PlayManager>.instance.setLoopback (true);
				}
			}

			/// <summary>
			/// _hostAvatarId is updated before isHost is read, so every isHost below refers to the
			/// new host. A client that has just become host marks the previous host's player as
			/// AI-replaced. Then, if the new host's player exists locally, that player, its
			/// supporters and PlayManager are told of the migration, again only on the new host.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void hostMigrated(ulong hostAvatarId, EntityInfo hostEntityInfo)
			{
				ulong prevHostAvatarId = _hostAvatarId;

				_hostAvatarId = hostAvatarId;

				if (isHost)
				{
					Player player = MonoSingleton<PlayManager>.instance.getPlayer (prevHostAvatarId);

					if (player != null)
					{
						bool aiReplaced = true;
						player.aiReplaced (aiReplaced);
						player.supporterFormation.aiReplaced (aiReplaced);
					}
				}

				Player hostPlayer = MonoSingleton<PlayManager>.instance.getPlayer (hostEntityInfo.asEntityId);

				if (hostPlayer == null)
				{
					return;
				}

				if (isHost)
				{
					hostPlayer.hostMigrated ();
					hostPlayer.supporterFormation.hostMigrated ();

					MonoSingleton<PlayManager>.instance.hostMigrated ();
				}
			}

			/// <summary>
			/// Loopback is set both ways here from the current real-player count, unlike
			/// playerLeft, which only turns it on.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public virtual void multiPlayStarted()
			{
				MonoSingleton<GameManager>.instance.multiPlayStarted ();

				PlayManager playManager = MonoSingleton<PlayManager>.instance;
				playManager.setLoopback (shouldLoopback ());

				playManager.activateLocalPlayerPassiveSkillsToPlayers(byRevive: false);
			}

			/// <summary>
			/// PlayManager stops at once and a five-second timeout starts. A pvpFinished or
			/// raidFinished arriving first cancels it through playFinished; otherwise
			/// doWaitPlayFinish logs out and leaves to the lobby.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void multiPlayStopped()
			{
				hideWaiting ();
				MonoSingleton<PlayManager>.instance.stopPlay ();

				_waitPlayFinishCoroutine = StartCoroutine(doWaitPlayFinish ());
			}

			/// <summary>
			/// Logs out before showing the notice. On confirmation the friendly stage returns to
			/// the plain lobby and other stages to the PvP menu, unless PlayManager no longer
			/// exists.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void multiPlayCancelled()
			{
				hideWaiting ();
				logout ();

				MonoSingleton<CommonMessageBox>.instance.showOk (L10n.getText ("txt_msg_multi_cancel_play"), (actionType) => {
					if (MonoSingleton<PlayManager>.hasInstance () == false)
					{
						return;
					}

					if (_stageType == StageType.Value.MultiPlayFriendly)
					{
						MonoSingleton<PlayManager>.instance.quit (SceneType.Lobby, SceneSubType.None);
					}
					else
					{
						MonoSingleton<PlayManager>.instance.quit (SceneType.Lobby, SceneSubType.PvPMenu);
					}
				});
			}

			/// <summary>
			/// playFinished runs first, so the session is closed and any open message box is hidden
			/// before the result is handled. When PlayManager exists and pvpRewarded turns a
			/// not-yet-rewarded play into a rewarded one, the method stops there. Otherwise a
			/// rewarded result shows a win, cancel or lose notice, and the PvP dialog is refreshed.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void pvpFinished(PlayResult pvpResult, PvpReward pvpReward)
			{
				playFinished ();

				bool rewarded = false;

				if (MonoSingleton<PlayManager>.hasInstance ())
				{
					PlayManager playManager = MonoSingleton<PlayManager>.instance;
					// Read before pvpRewarded so the early return happens only for the call that
					// first grants the reward.
					bool isRewarded = playManager.isRewarded;

					rewarded = playManager.pvpRewarded (pvpResult, pvpReward);

					if (!isRewarded && rewarded)
					{
						return;
					}
				}

				// For instance, with no PlayManager and a rewarded PlayResult.win, the
				// win-by-timeout text is shown; any result other than win or cancel falls to the
				// lose text.
				if (pvpReward != null && pvpReward.isRewarded ())
				{
					string message = null;

					if (pvpResult == PlayResult.win)
					{
						message = "txt_msg_pvp_win_by_timeout";
					}
					else if (pvpResult == PlayResult.cancel)
					{
						message = "txt_msg_pvp_cancel";
					}
					else
					{
						message = "txt_msg_pvp_lose_by_timeout";
					}

					MonoSingleton<CommonMessageBox>.instance.showOk (L10n.getText (message), null);
				}

				DialogPVP.refresh(false);
			}
			
			/// <summary>
			/// With PlayManager present, the reward is applied and a ticket is consumed: the raid
			/// template's ticketCount on a win, zero otherwise. Without PlayManager, only a cancel
			/// result shows a notice.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void raidFinished(PlayResult raidResult, RaidReward raidReward)
			{
				playFinished ();

				if (MonoSingleton<PlayManager>.hasInstance())
				{
					MonoSingleton<PlayManager>.instance.multiRaidRewarded (raidResult, raidReward);

					bool isSucceeded = (raidResult == PlayResult.win) ? true : false;

					consumeRaidTicket (isSucceeded);
				}
				else if (raidResult == PlayResult.cancel)
				{
					string message = L10n.getText ("txt_msg_multi_cancel_cant_enterplayer");

					MonoSingleton<CommonMessageBox>.instance.showOk (message, null);
				}
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void waveLaunched(string waveName)
			{
				MonoSingleton<WaveManager>.instance.waveLaunched (waveName);
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void chatted(ulong avatarId, string message)
			{
				MonoSingleton<ChatManager>.instance.partyChatted (avatarId, message);
			}

			/// <summary>
			/// Stores the reported ping on the player and passes it to the HUD. In multiplayer
			/// raids only, it then recomputes the overload flag: false while not playing, otherwise
			/// true when the highest non-bot ping exceeds 300. For example, pings of 120 and 340
			/// give 340 and set the flag.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void pong(ulong avatarId, uint pingTime)
			{
				if (!MonoSingleton<PlayManager>.hasInstance())
					return;

				Player player = MonoSingleton<PlayManager>.instance.getPlayer (avatarId);

				if (player == null)
					return;
				
				player.cachedCharacterNetwork.pingTime = (int) pingTime;
				MonoSingleton<HudController>.instance.pong (player, pingTime);

				if (!MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
					return;

				if (!MonoSingleton<PlayManager>.instance.isPlaying)
				{
					isNetworkOverloaded = false;
					return;
				}

				int maxPingTime = getMaxPingTime();
				isNetworkOverloaded = (maxPingTime > 300);
			}

			/// <summary>
			/// Summons whose summoner is not found locally are dropped.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void entitySummoned(EntityInfo summonerEntityInfo, SummonEntityInfo summonEntityInfo, EntityId entityId)
			{
				BaseEntity summoner = MonoSingleton<PlayManager>.instance.getEntity (summonerEntityInfo);

				if (summoner == null)
					return;

				summonRemoteEntity (summoner, summonEntityInfo, entityId);
			}

			/// <summary>
			/// The wave entity is created locally from the server's spawn data and registered under
			/// the server's entity id; characters also get loopback when at most one real player
			/// remains.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void waveEntitySpawned(EntityId entityId, string waveName, SpawnInfo spawnInfo, Vector3 spawnPosition, Quaternion spawnRotation)
			{
				BaseEntity entity = MonoSingleton<WaveManager>.instance.entitySpawned (waveName, spawnInfo, spawnPosition, spawnRotation);

				remoteEntitySpawned (entity, entityId, true);

				if (entity.isCharacter)
				{
					if (shouldLoopback ())
					{
						(entity as BaseCharacter).setLoopback (true);
					}
				}
			}

			/// <summary>
			/// Entities that are not known locally are ignored.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public virtual void entityDespawned(EntityInfo entityInfo)
			{
				BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity (entityInfo);

				if (entity == null)
					return;

				MonoSingleton<PlayManager>.instance.despawn (entity);
			}

			#endregion // OVERRIDE_FUNCTIONS

			/// <summary>
			/// Wired to the session's disconnect delegate in initSession; the handling is passed
			/// through MainThreadManager.Run rather than done inline.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void sessionDisconnected()
			{
				MainThreadManager.Run (() => {
					disconnectedFromPlayServer ();
				});
			}

			/// <summary>
			/// Wired to the session's error delegate; shows the session's message text with the
			/// mode name, without disconnecting or resetting.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void sessionErrorOccurred(string msg)
			{
				MainThreadManager.Run(() => {
					string gameMode = getGameModeText ();
					string message = string.Format(L10n.getText ("txt_msg_multi_error"), gameMode, msg);
					MonoSingleton<CommonMessageBox>.instance.showOk (message, null);
				});
			}

			/// <summary>
			/// Incoming messages are handled only when this is called, and only while connected.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public void tick()
			{
				if (!isConnected)
					return;

				_session.handleMessages();
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public void setAutoSkill(bool isAutoSkill)
			{
				_useAutoSkill = isAutoSkill;
			}

			/// <summary>
			/// Stage type is stored before reset, which does not clear it, so later handlers still
			/// know the mode. After a successful connect, the local user is added and treated as
			/// host until the server says otherwise, and raids start with the HUD counted as ready.
			/// A valid sceneCode skips c2g_login, leaving a connected session with no login sent. A
			/// failed connect shows an error and leaves the state reset.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public void login(string serverAddress, ushort serverPort, uint gameRoomId, uint secret, StageType.Value stageType, DataCode.Value sceneCode = DataCode.Value.Invalid)
			{
				_stageType = stageType;

				showWaiting ();

				reset ();

				string errorMessage;
				MultiPlayUserInfo userInfo;

				if (_session.connect(serverAddress, serverPort) == false)
				{
					errorMessage = L10n.getText("txt_msg_multi_cant_connect");
					MonoSingleton<CommonMessageBox>.instance.showOk (errorMessage, null);
					hideWaiting ();
					return;
				}

				userInfo = Account.instance.makeMultiPlayUserInfo (stageType);

				addGameUserInfo (userInfo);

				_localAvatarId = userInfo.avatarInfo.asAvatarId;
				_hostAvatarId = _localAvatarId;

				if (stageType == StageType.Value.MultiPlayRaid)
				{
					_isHudReadied = true;
				}

				if (DataCode.isValid (sceneCode))
				{
					return;
				}

				_gameSessionRpcController.c2g_login(gameRoomId, secret, _localAvatarId);
			}

			/// <summary>
			/// A raid given up consumes ticket count zero, the same as a failed raid.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public void giveUp()
			{
				if (_stageType == StageType.Value.MultiPlayRaid)
				{
					consumeRaidTicket (false);
				}

				logout ();
			}

			/// <summary>
			/// Disconnects and clears all per-match state, which includes stopping every coroutine
			/// on this component.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public void logout()
			{
				_session.disconnect ();
				reset ();
			}
			
			[MethodImpl (MethodImplOptions.NoInlining)]
			public void startRaid()
			{
				_gamePlayRpcController.c2g_startRaid ();
			}

			/// <summary>
			/// If the session dropped while the level loaded and the play is not finished, a cancel
			/// result is delivered locally instead of notifying the server. Otherwise
			/// c2g_levelLoaded is sent through MainThreadManager.Run.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public void levelLoaded()
			{
				if (!isConnected)
				{
					if (MonoSingleton<PlayManager>.instance.isFinished == false)
					{
						if (StageType.isMultiPlayDual(_stageType))
						{
							pvpFinished(PlayResult.cancel, null);
						}
						else if (StageType.isMultiPlayRaid(_stageType))
						{
							raidFinished(PlayResult.cancel, null);
						}

						return;
					}
				}

				MainThreadManager.Run (() => {
					_gamePlayRpcController.c2g_levelLoaded ();
				});
			}

			/// <summary>
			/// hudReadied and doWaitPlayerSpawnFinished each start playReadied when they find the
			/// other condition already met, so whichever finishes last triggers it.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public void hudReadied()
			{
				_isHudReadied = true;

				if (isAllPlayerAndSupportersSpawned())
					StartCoroutine (playReadied ());
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public void finishPlay(PlayResult playResult)
			{
				_gamePlayRpcController.c2g_finishPlay (playResult);
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public void launchWave(string waveName)
			{
				_gamePlayRpcController.c2g_launchWave (waveName);
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public void chat(string message)
			{
				_gamePlayRpcController.c2g_chat (message);
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			public void setObserverState()
			{
				_gamePlayRpcController.c2g_setObserverState ();
			}

			#region GETTERS_AND_SETTERS

			public bool isConnected
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return _session != null && _session.isConnected; }
			}

			/// <summary>
			/// False after reset because both ids are zero; true only when the local id is nonzero
			/// and matches the host id.
			/// </summary>
			public bool isHost
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return (_localAvatarId != 0 && _localAvatarId == _hostAvatarId); }
			}

			public bool isLoopback
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return shouldLoopback (); }
			}

			public bool isNetworkOverloaded
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return __isNetworkOverloaded; }
				[MethodImpl (MethodImplOptions.NoInlining)]
				private set { __isNetworkOverloaded = value; }
			}

			public MultiPlayManagerCallback callback
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return __callback; }
				[MethodImpl (MethodImplOptions.NoInlining)]
				set { __callback = value; }
			}

			/// <summary>
			/// The session counters read as zero before a session exists and are cast to ulong.
			/// </summary>
			public ulong bandwidthIn
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return (ulong) (_session == null ? 0 : _session.bandwidthIn); }
			}

			public ulong bandwidthOut
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return (ulong) (_session == null ? 0 : _session.bandwidthOut); }
			}

			public int sendQueueSize
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return (_session == null ? 0 : _session.sendQueueSize); }
			}

			public int receiveQueueSize
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return (_session == null ? 0 : _session.receiveQueueSize); }
			}

			public int sendPacketCount
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return (_session == null ? 0 : _session.sendPacketCount); }
			}

			public int receivePacketCount
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return (_session == null ? 0 : _session.receivePacketCount); }
			}

			public int realPlayerCount
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return __realPlayerCount; }
				[MethodImpl (MethodImplOptions.NoInlining)]
				private set { __realPlayerCount = value; }
			}

			/// <summary>
			/// Returns the live map, so a caller's changes affect spawn counting and user lookups.
			/// </summary>
			public Dictionary<ulong, MultiPlayUserInfo> gameUserInfos
			{
				[MethodImpl (MethodImplOptions.NoInlining)]
				get { return _gameUserInfoMap; }
			}

			#endregion // GETTERS_AND_SETTERS

			#region VARIOUS_FUNCTIONS

			/// <summary>
			/// Returns null for an avatar id that is not in the map.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			public MultiPlayUserInfo getGameUserInfo(ulong avatarId)
			{
				MultiPlayUserInfo userInfo = null;
				_gameUserInfoMap.TryGetValue(avatarId, out userInfo);
				return userInfo;
			}

			/// <summary>
			/// Runs once from Init. The serializers are registered before the RPC controllers are
			/// built, and all three controllers share the one session, with this object as their
			/// callback.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void initSession()
			{
				if (MonoSingleton<GameManager>.instance.isFirst)
				{
					callback = MonoSingleton<GameManager>.instance;
				}

				_session = new ClientSession<OutputStream, InputStream>(heartbeatInterval);
				_session.delDisconnected += sessionDisconnected;
				_session.delError += sessionErrorOccurred;

				registerCustomSerializers ();

				_gameSessionRpcController = new GameSessionRpcController(_session, this);
				_gamePlayRpcController = new GamePlayRpcController(_session, this);
				_gameSyncRpcController = new GameSyncRpcController(_session, this);
			}

			/// <summary>
			/// Counters must be zeroed together with StopAllCoroutines: a spawn coroutine stopped
			/// midway never decrements the loading counter, which would otherwise block all later
			/// spawns. Stage type, auto-skill choice, callback and the session itself survive a
			/// reset.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void reset()
			{
				_localAvatarId = 0;
				_hostAvatarId = 0;
				realPlayerCount = 0;
				_spawnedPlayerCount = 0;
				_playerOrSupporterOrPetLoadingCount = 0;
				_isHudReadied = false;

				_lastErrorCode = ErrorCode.Value.ecOk;
				_gameUserInfoMap.Clear ();

				StopAllCoroutines ();
				_waitPlayFinishCoroutine = null;
			}

			/// <summary>
			/// Each handler both reads and writes. On an input stream, the value returned by
			/// serialize replaces obj, because for Vector2, Vector3 and Quaternion the unboxed
			/// struct is a copy and changes to it would not reach the boxed object. On output, the
			/// returned value is discarded.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void registerCustomSerializers()
			{
				_session.registerSerializer (typeof(Vector2), (object stream, ref object obj) => {
					if (((ByteStream) stream).isInput ())
					{
						obj = ((Vector2) obj).serialize ((ByteStream) stream);
					}
					else
					{
						((Vector2) obj).serialize ((ByteStream) stream);
					}
				});

				_session.registerSerializer (typeof(Vector3), (object stream, ref object obj) => {
					if (((ByteStream) stream).isInput ())
					{
						obj = ((Vector3) obj).serialize ((ByteStream) stream);
					}
					else
					{
						((Vector3) obj).serialize ((ByteStream) stream);
					}
				});

				_session.registerSerializer (typeof(Quaternion), (object stream, ref object obj) => {
					if (((ByteStream) stream).isInput ())
					{
						obj = ((Quaternion) obj).serialize ((ByteStream) stream);
					}
					else
					{
						((Quaternion) obj).serialize ((ByteStream) stream);
					}
				});

				_session.registerSerializer (typeof(EntityInfo), (object stream, ref object obj) => {
					if (((ByteStream) stream).isInput ())
					{
						obj = ((EntityInfo) obj).serialize ((ByteStream) stream);
					}
					else
					{
						((EntityInfo) obj).serialize ((ByteStream) stream);
					}
				});
			}

			/// <summary>
			/// Waits for the loading counter to reach zero and increments it with no yield in
			/// between. Since coroutines resume one at a time on Unity's main loop, only one spawn
			/// proceeds at a time. The counter is released after registration, and a separate
			/// coroutine then waits for the full spawn.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private IEnumerator spawnRemotePlayer(MultiPlayUserInfo userInfo, TeamType teamType, Vector3 spawnPosition, Quaternion spawnRotation, EntityId entityId)
			{
				while (_playerOrSupporterOrPetLoadingCount > 0)
				{
					yield return null;
				}

				++_playerOrSupporterOrPetLoadingCount;

				Player player = null;

				player = MonoSingleton<PlayManager>.instance.spawnRemotePlayer (userInfo, teamType, spawnPosition, spawnRotation);

				// One frame passes between creating the player and registering it under the
				// server's entity id.
				yield return null;

				remoteEntitySpawned (player, entityId, userInfo.isBot);

				--_playerOrSupporterOrPetLoadingCount;

				StartCoroutine (doWaitPlayerSpawnFinished (player, userInfo));
			}

			/// <summary>
			/// Entity id 0 means that supporter slot was not sent; each present supporter is
			/// registered one frame after the formation is spawned. A missing player ends the
			/// coroutine before the counter is taken, so nothing needs releasing.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private IEnumerator spawnRemoteSupporters(MultiPlayUserInfo userInfo, EntityId playerEntityId, EntityId mainSupporterEntityId, EntityId subSupporterEntityId)
			{
				while (_playerOrSupporterOrPetLoadingCount > 0)
				{
					yield return null;
				}

				Player player = MonoSingleton<PlayManager>.instance.getPlayer (playerEntityId);

				if (player == null)
				{
					yield break;
				}

				++_playerOrSupporterOrPetLoadingCount;

				MonoSingleton<PlayManager>.instance.spawnSupporters (player, userInfo);

				var supporterFormation = player.supporterFormation;

				if (mainSupporterEntityId != 0)
				{
					Npc mainSupporterNpc = supporterFormation.mainSupporterNpc;

					if (mainSupporterNpc != null)
					{
						yield return null;

						remoteEntitySpawned (mainSupporterNpc, mainSupporterEntityId, userInfo.isBot);
					}
				}

				if (subSupporterEntityId != 0)
				{
					Npc subSupporterNpc = supporterFormation.subSupporterNpc;

					if (subSupporterNpc != null)
					{
						yield return null;

						remoteEntitySpawned (subSupporterNpc, subSupporterEntityId, userInfo.isBot);
					}
				}

				--_playerOrSupporterOrPetLoadingCount;
			}

			/// <summary>
			/// Mirrors spawnRemoteSupporters for pets, with the same id-zero and missing-player
			/// rules.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private IEnumerator spawnRemotePets(MultiPlayUserInfo userInfo, EntityId playerEntityId, EntityId mainPetEntityId, EntityId subPetEntityId)
			{
				while (_playerOrSupporterOrPetLoadingCount > 0)
				{
					yield return null;
				}

				Player player = MonoSingleton<PlayManager>.instance.getPlayer (playerEntityId);

				if (player == null)
				{
					yield break;
				}

				++_playerOrSupporterOrPetLoadingCount;

				MonoSingleton<PlayManager>.instance.spawnPets (player, userInfo);

				var petFormation = player.petFormation;

				if (mainPetEntityId != 0)
				{
					Npc mainPetNpc = petFormation.mainPetEntity;

					if (mainPetNpc != null)
					{
						yield return null;

						remoteEntitySpawned (mainPetNpc, mainPetEntityId, userInfo.isBot);
					}
				}

				if (subPetEntityId != 0)
				{
					Npc subPetNpc = petFormation.subPetEntity;

					if (subPetNpc != null)
					{
						yield return null;

						remoteEntitySpawned (subPetNpc, subPetEntityId, userInfo.isBot);
					}
				}

				--_playerOrSupporterOrPetLoadingCount;
			}

			/// <summary>
			/// Drones and other summons are created through different PlayManager calls, then
			/// linked to the summoner before being registered with isBot true.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void summonRemoteEntity(BaseEntity summoner, SummonEntityInfo summonEntityInfo, EntityId entityId)
			{
				BaseEntity entity = null;

				if (summonEntityInfo.isDrone)
				{
					entity = MonoSingleton<PlayManager>.instance.summonDrone (summonEntityInfo, summoner);
				}
				else
				{
					entity = MonoSingleton<PlayManager>.instance.summonEntity (summonEntityInfo, summoner);
				}

				summoner.entitySummoned (entity);
				remoteEntitySpawned (entity, entityId, true);
			}

			/// <summary>
			/// Decides who owns an entity. Players are owned by their own client, or by the host
			/// when they are bots, and entities with no summoner belong to the host. Summoned
			/// entities inherit ownership from the nearest summoner up the chain that has
			/// authority, taking its host flag. If no summoner in the chain has authority, both
			/// flags stay false.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void remoteEntitySpawned(BaseEntity entity, EntityId entityId, bool isBot)
			{
				BaseCharacter character = entity as BaseCharacter;

				bool isHostAiReplaced = false;
				bool hasAuthority = false;

				if (character != null && character.isPlayer)
				{
					ulong avatarId = (character as Player).avatar.id;
					bool isLocal = avatarId == _localAvatarId;

					if (isBot)
					{
						isHostAiReplaced = isHost;
						hasAuthority = isHost;
					}
					else
					{
						// Example: a human player on the host's own client gets authority and the
						// host flag; the same player seen on another client gets neither.
						isHostAiReplaced = isHost ? isLocal : false;
						hasAuthority = isLocal;
					}
				}
				else if (entity.summoner == null)
				{
					isHostAiReplaced = isHost;
					hasAuthority = isHost;
				}
				else
				{
					BaseCharacter summoner = entity.summoner as BaseCharacter;

					while (summoner != null)
					{
						if (summoner.cachedCharacterNetwork.hasAuthority)
						{
							isHostAiReplaced = summoner.cachedCharacterNetwork.isHost;
							hasAuthority = true;
							break;
						}

						summoner = summoner.summoner as BaseCharacter;
					}
				}

				// Only characters receive the network flags; other entities are just registered
				// with PlayManager.
				if (character != null)
				{
					character.cachedCharacterNetwork.spawned(hasAuthority, isHostAiReplaced, _gameSyncRpcController, isBot);
				}

				MonoSingleton<PlayManager>.instance.remoteEntitySpawned(entity, entityId);
			}

			/// <summary>
			/// Waits ten frames before telling the server this client is ready.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private IEnumerator playReadied()
			{
				for (int i = 0; i < 10; ++i)
				{
					yield return null;
				}

				_gamePlayRpcController.c2g_readyToPlay ();
			}

			/// <summary>
			/// Shared cleanup for pvp and raid results: logs out (which also stops coroutines and
			/// clears the timeout handle), closes any open message box and hides the waiting
			/// indicator before the caller handles the result.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void playFinished()
			{
				logout ();

				if (_waitPlayFinishCoroutine != null)
				{
					StopCoroutine (_waitPlayFinishCoroutine);
					_waitPlayFinishCoroutine = null;
				}

				if (MonoSingleton<CommonMessageBox>.hasInstance ())
				{
					MonoSingleton<CommonMessageBox>.instance.hide ();
				}

				hideWaiting ();
			}

			/// <summary>
			/// Time scale is set to zero while a PlayManager exists and restored to one when the
			/// notice is confirmed. reset runs right away, before the user confirms, so the confirm
			/// handlers rely on _stageType, which reset keeps. Duals return to the PvP menu for
			/// MultiPlayDual and to the plain lobby for other dual types; raids first consume zero
			/// tickets and return to party matching.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void disconnectedFromPlayServer()
			{
				string message = string.Empty;

				hideWaiting ();

				if (MonoSingleton<PlayManager>.hasInstance())
				{
					TimeManager.setTimeScale (0.0f, 3.0f);
				}

				// 다시 연결이 어려우므로 경고창으로 알려준다.
				if (StageType.isMultiPlayDual(_stageType))
				{
					message = L10n.getText ("txt_msg_error_dual_fail");

					MonoSingleton<CommonMessageBox>.instance.showOk (message, (actionType) => {
						if (MonoSingleton<PlayManager>.hasInstance() == false)
						{
							return;
						}

						TimeManager.setTimeScale (1.0f, 3.0f);

						if (_stageType == StageType.Value.MultiPlayDual)
						{
							MonoSingleton<PlayManager>.instance.quit (SceneType.Lobby, SceneSubType.PvPMenu);
						}
						else
						{
							MonoSingleton<PlayManager>.instance.quit (SceneType.Lobby, SceneSubType.None);
						}
					});
				}
				else if (StageType.isMultiPlayRaid(_stageType))
				{
					consumeRaidTicket (false);

					message = L10n.getText ("txt_msg_error_multiraid_fail");

					MonoSingleton<CommonMessageBox>.instance.showOk (message, (actionType) => {
						if (MonoSingleton<PlayManager>.hasInstance() == false)
						{
							return;
						}

						TimeManager.setTimeScale (1.0f, 3.0f);

						MonoSingleton<PlayManager>.instance.quit (SceneType.Lobby, SceneSubType.RaidPartyMatchingMenu);
					});
				}

				reset ();
			}

			/// <summary>
			/// Uses the raid chosen in GameManager. A win consumes the template's ticketCount and
			/// any other outcome passes zero; for example, a template with ticketCount 2 gives 2 on
			/// success and 0 on failure.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void consumeRaidTicket(bool isSucceeded)
			{
				DataCode.Value raidDataCode = MonoSingleton<GameManager>.instance.raidTableCode;
				RaidTemplate raidTemplate = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate (raidDataCode);
				uint ticketUsedCount = isSucceeded ? raidTemplate.ticketCount : 0;

				Account.instance.decreaseRaidTicket (ticketUsedCount);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void addGameUserInfo(MultiPlayUserInfo userInfo)
			{
				ulong avatarId = userInfo.avatarInfo.asAvatarId;
				_gameUserInfoMap.Add (avatarId, userInfo);
			}

			/// <summary>
			/// Runs after spawnRemotePlayer releases the loading counter. It waits each frame for
			/// the player, then for each valid supporter in turn, before counting the player. If
			/// every map entry has then been counted and the HUD is ready, it starts playReadied.
			/// Bots raise the spawned count but not realPlayerCount.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private IEnumerator doWaitPlayerSpawnFinished(Player player, MultiPlayUserInfo userInfo)
			{
				while (player.isSpawned () == false)
				{
					yield return null;
				}

				if (userInfo.isValidSupporter1)
				{
					yield return StartCoroutine (doWaitSupporterSpawnFinished (player, userInfo.supporter1));
				}

				if (userInfo.isValidSupporter2)
				{
					yield return StartCoroutine (doWaitSupporterSpawnFinished (player, userInfo.supporter2));
				}

				_spawnedPlayerCount++;

				if (userInfo.isBot == false)
				{
					++realPlayerCount;
				}

				if (isAllPlayerAndSupportersSpawned () && _isHudReadied)
				{
					StartCoroutine (playReadied ());
				}
			}

			/// <summary>
			/// Each frame, finds the first supporter whose npc code matches and stops once it has
			/// spawned; if it has not spawned, or no supporter matches, it tries again on the next
			/// frame.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private IEnumerator doWaitSupporterSpawnFinished(Player player, BaseSupporterInfo supporterInfo)
			{
				SupporterFormation supporterFormation = player.supporterFormation;

				while (true)
				{
					yield return null;

					foreach (Npc npc in supporterFormation.supporters)
					{
						if (npc.npcTemplate.npcCode != supporterInfo.npcDataCode)
						{
							continue;
						}

						if (npc.isSpawned ())
						{
							yield break;
						}

						break;
					}
				}
			}

			/// <summary>
			/// Example: with three users in the map, this is true only after
			/// doWaitPlayerSpawnFinished has counted three players; supporters are covered because
			/// that coroutine waits for them before counting.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private bool isAllPlayerAndSupportersSpawned()
			{
				if (_spawnedPlayerCount != _gameUserInfoMap.Count)
				{
					return false;
				}
				
				return true;
			}

			/// <summary>
			/// Returns the first entry whose avatar id differs from the given one; Dictionary order
			/// is unspecified, so with more than two users any of the others may come back.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private MultiPlayUserInfo getOtherGameUserInfo(ulong avatarId)
			{
				var enumerator = _gameUserInfoMap.GetEnumerator ();

				while (enumerator.MoveNext ())
				{
					var pair = enumerator.Current;
					var userInfo = pair.Value;

					if (userInfo.avatarInfo.asAvatarId == avatarId)
						continue;

					return userInfo;
				}

				return null;
			}

			/// <summary>
			/// The waiting widget is created on the first call and reused by later calls.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private void showWaiting()
			{
				if (_guiWaiting == null)
				{
					_guiWaiting = MonoSingleton<WaitingController>.instance.show (GuiWaiting.TextType.waiting, false);
				}
				else
				{
					_guiWaiting.show (false);
				}
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			private void hideWaiting()
			{
				if (_guiWaiting != null)
				{
					_guiWaiting.hide ();
				}
			}

			/// <summary>
			/// True with zero or one real player, e.g. one human against a bot, or after the only
			/// other human leaves.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private bool shouldLoopback()
			{
				return (realPlayerCount <= 1);
			}

			[MethodImpl (MethodImplOptions.NoInlining)]
			private string getGameModeText()
			{
				string gameMode;

				if (StageType.isMultiPlayDual(_stageType))
				{
					gameMode = L10n.getText ("txt_msg_multi_mode_pvp");
				}
				else if (StageType.isMultiPlayRaid(_stageType))
				{
					gameMode = L10n.getText ("txt_msg_multi_mode_raid");
				}
				else
				{
					gameMode = string.Empty;
				}

				return gameMode;
			}

			/// <summary>
			/// Bots are skipped; returns zero when there are no non-bot players.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private int getMaxPingTime()
			{
				int maxPingTime = 0;

				var enumerator = MonoSingleton<PlayManager>.instance.players.GetEnumerator ();

				while (enumerator.MoveNext ())
				{
					var pair = enumerator.Current;
					Player player = pair.Value;

					if (player.cachedCharacterNetwork.isBot)
						continue;

					int pingTime = player.cachedCharacterNetwork.pingTime;

					if (pingTime > maxPingTime)
					{
						maxPingTime = pingTime;
					}
				}

				return maxPingTime;
			}

			/// <summary>
			/// Uses WaitForSeconds, so the five seconds follow the game's time scale. On expiry it
			/// logs out and, after the notice, returns to the PvP or raid menu by stage type, or to
			/// the plain lobby otherwise.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			private IEnumerator doWaitPlayFinish()
			{
				yield return new WaitForSeconds (5.0f);

				logout();

				string textMsgNotResponse = L10n.getText("txt_msg_multi_notting_response");

				MonoSingleton<CommonMessageBox>.instance.showOk(textMsgNotResponse, (actionType) => {
					SceneSubType sceneSubType = SceneSubType.None;

					if (StageType.isDuals(_stageType))
					{
						sceneSubType = SceneSubType.PvPMenu;
					}
					else if (StageType.isRaids(_stageType))
					{
						sceneSubType = SceneSubType.RaidMenu;
					}

					MonoSingleton<PlayManager>.instance.quit (SceneType.Lobby, sceneSubType);
				});

				_waitPlayFinishCoroutine = null;
			}

			#endregion VARIOUS_FUNCTIONS
						
		}
	}
}
