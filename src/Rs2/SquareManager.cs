/*
 * Runs a shared square or guild-hall scene. It spawns the local player with supporters and pets,
 * spawns and removes other users as chat-server callbacks arrive, and keeps registries of live
 * entities by kind. EntitySpawner is built in Init with this manager as its events receiver;
 * entitySpawned feeds addEntity, and despawn always ends in removeEntity, so the dictionary and
 * sets stay in step. The isGuildHall flag picks the guild or channel form of most chat calls.
 * initialize depends on the spawner and NPC controller that Init creates. It either spawns others
 * at once or registers for chat callbacks and asks for a connection check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2;
using Rs2.Protocol;

/// <summary>
/// Capacity hints for setHierarchyCapacity in Init: Squares for the HUD root transform, Entities
/// for the parent of spawned entities.
/// </summary>
class HierarchyCapacity
{
	public const int Squares = 256;
	public const int Entities = 64;
}

namespace Rs2
{

/// <summary>
/// Implements the spawner, chat and square movement-sync callback interfaces, so all three report
/// back here. Most chat callbacks look the player up by avatar id and ignore ids that are not
/// spawned.
/// </summary>
public class SquareManager : MonoSingleton<SquareManager>, IEntitySpawnerEvents, IChatManagerCallback, PlayerMovementSyncInSquare.ICallback
{
	/// <summary>
	/// Signature for eventMoveToSquareNpc: the transform to walk toward plus the point to aim at,
	/// which for fishing areas may differ from the transform's position.
	/// </summary>
	public delegate void MoveToSquareNpc(Transform target, Vector3 hitPosition);
	/// <summary>
	/// Parameterless hook type for the showLobbyUI and hideLobbyUI fields.
	/// </summary>
	public delegate void SetLobbyUIAlpha();

	/// <summary>
	/// Set per scene. It selects guild or channel chat calls and guild hall items or menu icons and
	/// fishing areas. Campfire setup and other players' fishing events are skipped when it is true.
	/// </summary>
	public bool isGuildHall;
	public GameObject hudRoot;
	public GameObject hudTextPrefab;
	[SerializeField] private SquareBonfireController squareBonfireCtrl;
	[SerializeField] private SquareMenuEventController squareMenuCtrl;
	[SerializeField] private FishingAreaEventController fishingAreaCtrl;
	[SerializeField] private GameObject lobbyTutorial;
	[SerializeField] private GuildHallItemController guildHallItemCtrl;
	/// <summary>
	/// Resource name passed to ResourceManager in loadSquareNpcsController; the instantiated prefab
	/// supplies squareNpcsCtrl.
	/// </summary>
	[SerializeField] private string squareNpcsPrefab;
	private SquareNpcsController squareNpcsCtrl = null;

	public Transform inventoryPlayerTransform;
	public Transform inventorySupporterTransform;

	public SetLobbyUIAlpha showLobbyUI;
	public SetLobbyUIAlpha hideLobbyUI;

	/// <summary>
	/// Set in Init when a GameManager exists whose isFirst is false.
	/// </summary>
	public bool isPlayedByEditor { get; private set; } = false;
	/// <summary>
	/// Assigned only inside the spawner's load callback in spawnPlayer, and cleared by removeEntity
	/// when the local player is removed.
	/// </summary>
	public Player localPlayer { get; private set; } = null;

	/// <summary>
	/// Returns the live set itself, so callers see additions and removals as they happen.
	/// </summary>
	public IEnumerable<BaseEntity> entities
	{
		get { return _entities; }
	}

	/// <summary>
	/// Every registered entity. Players are also keyed by avatar.id in _players, and supporters and
	/// pets each get their own set, which the level checks read.
	/// </summary>
	private HashSet<BaseEntity> _entities = new HashSet<BaseEntity>();
	private Dictionary<ulong, Player> _players = new Dictionary<ulong, Player>();
	private HashSet<Npc> _supporters = new HashSet<Npc>();
	private HashSet<PetEntity> _pets = new HashSet<PetEntity>();

	private EntitySpawner _spawner;
	private Transform _entitiesParent;
	/// <summary>
	/// Last spawn pose of the local player. respawnLocalPlayer can overwrite it with the current
	/// pose, and spawnLocalPlayer then keeps it instead of recomputing it.
	/// </summary>
	private Vector3 _currentPosition;
	private Quaternion _currentRotation;
	
	private Avatar _localAvatar;
	private GameObject __questNewFlag;

	public GameObject questNewFlag
	{
		get { return __questNewFlag; }
		set { __questNewFlag = value; }
	}

	/// <summary>
	/// 스퀘어오 타운에 무덤이 생긴 유저의 머리에 표시될 메시지 리턴
	/// 없으면 null
	/// </summary>
	public HeadMessage getPlayersHeadMessage(ulong avatarID)
	{
		// Searches only the player registry, so only players currently spawned in this scene are
		// found.
		Player tmp = null;
		if(_players.TryGetValue(avatarID, out tmp))
			return tmp.headMessage;
		return null;
	}

	public SquareNpcsController squareNpcsController { get { return squareNpcsCtrl; } }
	public SquareMenuEventController squareMenuController { get { return squareMenuCtrl; } }
	public FishingAreaEventController fishingAreaController { get { return fishingAreaCtrl; } }
	public GuildHallItemController guildHallItemController { get { return guildHallItemCtrl; } }

	public event MoveToSquareNpc eventMoveToSquareNpc;

	/// <summary>
	/// Creates the Entities child that parents everything the spawner creates, then builds the
	/// spawner around it. squareNpcsCtrl stays null until the last step of Init has run.
	/// </summary>
	public override void Init()
	{
		if (MonoSingleton<GameManager>.hasInstance() && MonoSingleton<GameManager>.instance.isFirst == false)
		{
			isPlayedByEditor = true;
		}

		GameObject go = NGUITools.AddChild(base.gameObject);
		go.name = "Entities";
		_entitiesParent = go.transform;

		_spawner = new EntitySpawner(this, _entitiesParent);

		_entitiesParent.setHierarchyCapacity(HierarchyCapacity.Entities);

		if (hudRoot != null)
		{
			hudRoot.transform.setHierarchyCapacity(HierarchyCapacity.Squares);
		}
		
		loadSquareNpcsController();
	}

	/// <summary>
	/// The lobby type is written only for accounts that are in a guild.
	/// </summary>
	private void Start()
	{
		if(Singleton<Account>.instance.isGuildJoined())
			Singleton<Account>.instance.setLobbyType(this.isGuildHall);
    }

	/// <summary>
	/// Registers for chat callbacks only when already connected. When not connected, initialize
	/// registers instead.
	/// </summary>
	private void OnEnable()
	{
		if (MonoSingleton<ChatManager>.instance.isConnected)
		{
			MonoSingleton<ChatManager>.instance.setCallback(this);
		}

		if (MonoSingleton<InputManager>.hasInstance())
		{
			MonoSingleton<InputManager>.instance.setEventHandlers(true, true);
		}
	}

	/// <summary>
	/// Announces that the player is leaving the square or guild hall, passing the local player's
	/// transform if one exists and null otherwise. It then drops the chat callback and the input
	/// handlers.
	/// </summary>
	private void OnDisable()
	{
		Transform ownTransform = null;

		if (MonoSingleton<ChatManager>.hasInstance())
		{
			if(localPlayer != null)
				ownTransform = this.localPlayer.cachedTransform;
			
			if (isGuildHall)
				MonoSingleton<ChatManager>.instance.setGuildAppearance(false, ownTransform);
			else
				MonoSingleton<ChatManager>.instance.setSquareAppearance(false, ownTransform);

			MonoSingleton<ChatManager>.instance.setCallback(null);
		}

		if (MonoSingleton<InputManager>.hasInstance())
		{
			MonoSingleton<InputManager>.instance.setEventHandlers(false, false);
		}
	}

	/// <summary>
	/// Spawner callback for each created entity. It is the only caller of addEntity here.
	/// </summary>
	public virtual void entitySpawned(BaseEntity entity)
	{
		addEntity(entity);
	}

	/// <summary>
	/// Returns layer 9 for every player, whatever isLocalPlayer is.
	/// </summary>
	public virtual int getPlayerLayer(Player player, bool isLocalPlayer)
	{
		return 9;
	}

	/// <summary>
	/// A sameChannel error leaves the fires lit; any other chat error turns them off.
	/// </summary>
	public virtual void onChatError(ChatCode code)
	{
		if(code != ChatCode.sameChannel)
			squareBonfireCtrl.deactiveFires();
	}

	/// <summary>
	/// Remote players are removed but the local player stays. Fires are only turned off here,
	/// whereas onChannelChanged removes them and reloads them through setupCampfires.
	/// </summary>
	public virtual void onDisconnected()
	{
		despawnOtherPlayers();
		squareBonfireCtrl.deactiveFires();
	}

	public virtual void onChannelChanged()
	{
		despawnOtherPlayers();
		setupCampfires();
	}

	public virtual void onAvatarEntered(OtherUserInfo userInfo, int index)
	{
		// Delay grows with the index: index 3 waits 2.1 seconds. Participation is checked again
		// after the wait.
		StartCoroutine(doLazySpawnOtherPlayer(userInfo, index * 0.7f));
	}

	public virtual void onAvatarLeft(Participant p)
	{
		Player player = getPlayer(p.avatarId);
		if (player != null)
		{
			despawn(player);
		}
	}

	/// <summary>
	/// Forwards to the PlayerMovementSyncInSquare component that spawnPlayer attaches to every
	/// player.
	/// </summary>
	public virtual void onAvatarMovedTo(ulong avatarId, Vector3 position)
	{
		Player player = getPlayer(avatarId);
		if (player != null)
		{
			player.movementSyncInSquare.movedTo(position);
		}
	}

	public virtual void onAvatarEvaded(ulong avatarId, int angle, bool backward)
	{
		Player player = getPlayer(avatarId);
		if (player != null)
		{
			player.movementSyncInSquare.evaded(angle, backward);
		}
	}

	/// <summary>
	/// Sets the pose directly instead of going through the movement-sync component.
	/// </summary>
	public virtual void onAvatarTransformSynced(ulong avatarId, Vector3 position, Quaternion rotation)
	{
		Player player = getPlayer(avatarId);
		if (player != null)
		{
			player.setPosition(position);
			player.setRotation(rotation);
		}
	}
#region DataTransfer

	/// <summary>
	/// Skipped while disconnected or for players not spawned here. Otherwise it fetches the
	/// campfire for this channel and slot and adds the first list entry. A big fire also posts a
	/// localized chat notice with the nickname of the player who lit it. campfireSlot is narrowed
	/// to a byte, so 257 becomes slot 1.
	/// </summary>
	public virtual void onCampfired(Participant p, int campfireSlot, bool big)
	{
		if (MonoSingleton<ChatManager>.instance.isConnected == false)
			return;

		Player player = getPlayer(p.avatarId);
		if(player != null)
		{
			MonoSingleton<SessionManager>.instance.getCampfire(Singleton<Account>.instance.id,
				(uint)MonoSingleton<ChatManager>.instance.currentChannelId, (byte)campfireSlot, (requestResultCode, value, retryCallback) =>
			{
				if (!SessionManager.isOK(requestResultCode))
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
					return;
				}
				squareBonfireCtrl.addFire(value.list[0]);

				if (big)
				{
					string msg = string.Format(L10n.getText("txt_alert_campfire_makebigfire"), p.accountNickname);
					MonoSingleton<ChatManager>.instance.addBonfireMessage(msg, true);
				}
			});
		}
	}

	/// <summary>
	/// Sends the destination to the chat server by the guild or the channel route, depending on
	/// isGuildHall.
	/// </summary>
	public virtual void moveTo(Vector3 destination, Quaternion rotation)
	{
		if (isGuildHall)
        {
            MonoSingleton<ChatManager>.instance.guildMoveTo(destination, rotation);
        }
        else
        {
            MonoSingleton<ChatManager>.instance.moveTo(destination, rotation);
        }
	}

#endregion

	/// <summary>
	/// Builds the scene's interactive objects, then spawns the local player. Connected: other
	/// players and campfires are set up now. Not connected: registers for callbacks and asks
	/// ChatManager to check the connection. The loading screen is hidden in both cases.
	/// </summary>
	public void initialize(Avatar localAvatar)
	{
		_localAvatar = localAvatar;

		if (isGuildHall)
		{
			guildHallItemCtrl.createGuillHallItems();
		}
		else
		{
			squareMenuCtrl.createMenuIcons();
			fishingAreaCtrl.createFishingAreas();
		}

		spawnLocalPlayer();

		if (MonoSingleton<ChatManager>.instance.isConnected)
		{
			spawnOtherPlayers();
			setupCampfires();
		}
		else
		{
			MonoSingleton<ChatManager>.instance.setCallback(this);
			MonoSingleton<ChatManager>.instance.checkConnection();
		}

		LoadingSceneController.hide();
	}

    /// <summary>
    /// Does nothing until the local player and its supporter formation exist. A fishing player is
    /// not rebuilt: the player gets fresh formations and a flag to respawn when fishing ends.
    /// Otherwise the player is despawned and spawned again, and a previous sell or sit state is
    /// replayed by trigger.
    /// </summary>
    public void respawnLocalPlayer(bool spawnSamePosition = false)
	{
		if (localPlayer == null)
		{
			return;
		}

		if (localPlayer.supporterFormation == null)
		{
			return;
		}

		localPlayer.supporterFormation.dismiss();
		localPlayer.petFormation.dismiss();

		// spawnLocalPlayer overwrites _currentPosition only when spawnSamePosition is false, so
		// the pose captured here is the one reused.
		if (spawnSamePosition)
		{
			_currentPosition = localPlayer.cachedTransform.position;
			_currentRotation = localPlayer.cachedTransform.rotation;
		}

		// Read before despawn, because removeEntity sets localPlayer to null.
		CharacterState.Code prevState = localPlayer.currentState.getCode();
		if (localPlayer.currentState.isFishing())
		{
			Account account = Singleton<Account>.instance;
			Supporter mainSupporter = account.mainSupporter;
			Supporter subSupporter = account.subSupporter;
			localPlayer.supporterFormation.formUp(mainSupporter, subSupporter);

			PetData mainPet = account.mainPet;
			PetData subPet = account.subPet;
			localPlayer.petFormation.formUp(mainPet, subPet);

			localPlayer.setRespawnWhenExitFishing(true);
			return;
		}

		despawn(localPlayer);
		spawnLocalPlayer(spawnSamePosition);

		if (prevState == CharacterState.Code.sell)
		{
			localPlayer.trigger(CharacterTriggerId.sell);
		}
		else if (prevState == CharacterState.Code.sit)
		{
			// The sit-respawn flag is set before the sit trigger fires.
			localPlayer.respawnWhenSitState(true);
			localPlayer.trigger(CharacterTriggerId.sit);
		}
    }

	/// <summary>
	/// Rebuilds the formation only when the main or sub supporter group code differs from the
	/// account's. If both codes match, the formation is left as it is.
	/// </summary>
	public void respawnSupporters()
	{
		if (localPlayer == null)
		{
			return;
		}

		SupporterFormation supporterFormation = localPlayer.supporterFormation;
		if (supporterFormation != null)
		{
			Account account = Singleton<Account>.instance;

			if (supporterFormation.getMainSupporterGroupCode() == account.mainSupporterGroupCode &&
				supporterFormation.getSubSupporterGroupCode() == account.subSupporterGroupCode)
			{
				return;
			}
			else
			{
				supporterFormation.dismiss();
				Supporter mainSupporter = account.mainSupporter;
				Supporter subSupporter = account.subSupporter;
				supporterFormation.formUp(mainSupporter, subSupporter);
			}
		}
	}

	public void respawnPets(bool force = false)
	{
		if (localPlayer == null)
		{
			return;
		}
		
		PetFormation petFormation = localPlayer.petFormation;
		if (petFormation != null)
		{
			Account account = Singleton<Account>.instance;

			// Skips the rebuild only when force is false and both pet codes match. Example: main
			// codes match but sub codes differ, so the formation is dismissed and formed again.
			if (force == false && petFormation.getMainPetCode() == account.mainPetDataCode)
			{
				if (petFormation.getSubPetCode() == account.subPetDataCode)
				{
					return;
				}
			}

			petFormation.dismiss();
			PetData mainPet = account.mainPet;
			PetData subPet = account.subPet;
			localPlayer.petFormation.formUp(mainPet, subPet);
		}
	}

	/// <summary>
	/// True when the spawned player's level, or any spawned supporter's level, differs from the
	/// account's.
	/// </summary>
	public bool isInventoryAvatarLevelChanged()
	{
		return isPlayerLevelChanged() || isSupporterLevelChanged();
	}

	public bool isPlayerLevelChanged()
	{
		Account account = Singleton<Account>.instance;
		// Needs localPlayer set. It compares the account's active avatar level with the spawned
		// player's level.
		return (account.activeAvatar.currentLevel != localPlayer.currentLevel);
	}

	/// <summary>
	/// Passes the call to the spawner, which was built with this manager as its events receiver.
	/// </summary>
	public Npc spawnSupporter(Supporter supporter, Vector3 position, Quaternion rotation, BaseEntity summoner)
	{
		Npc npc = _spawner.spawnSupporter(supporter, position, rotation, summoner);
		return npc;
	}
	
	public PetEntity spawnPet(PetData petData, Vector3 position, Quaternion rotation, BaseEntity summoner)
	{
		PetEntity pet = _spawner.spawnPet(petData, position, rotation, summoner);
		return pet;
	}

	/// <summary>
	/// Players are never handed back to the spawner; remote players only play the spawn effect
	/// before removal. All other entity kinds are despawned by the spawner. Every kind then leaves
	/// the registries through removeEntity.
	/// </summary>
	public void despawn(BaseEntity entity)
	{
		if (entity.isPlayer)
		{
			if (entity.isLocalPlayer() == false)
			{
				entity.cachedFx.playSpawnEffect();
			}
		}
		else
		{
			_spawner.despawn(entity);
		}

		removeEntity(entity);
	}

	/// <summary>
	/// Returns null for unknown ids; callers null-check the result.
	/// </summary>
	public Player getPlayer(ulong avatarId)
	{
		Player player = null;
		_players.TryGetValue(avatarId, out player);
		return player;
	}

	public int getPlayerCount()
	{
		return _players.Count;
	}

	/// <summary>
	/// Skipped when no dialog menu manager exists. Otherwise it fetches the user's info and opens
	/// the user-info dialog on success; on failure the session manager's error handling gets the
	/// retry callback.
	/// </summary>
	public void openDetailView(ulong avatarId)
	{
		if (!MonoSingleton<DialogMenuManager>.hasInstance())
		{
			return;
		}

		MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(avatarId, (requestResultCode, value, retryCallback) =>
		{
			if (!SessionManager.isOK(requestResultCode))
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
				return;
			}

			MonoSingleton<DialogMenuManager>.instance.openUserInfo(value);
		});
	}

	/// <summary>
	/// Acts only when an NPC exists for the event type and eventMoveToSquareNpc has subscribers.
	/// The NPC's trigger collider is enabled before the move request is raised.
	/// </summary>
	public void tryToGoToEventNpc(SquareEventType eventType)
	{
		SquareNpc targetSquareNpc = squareNpcsCtrl.getSquareNpc(eventType);

		if (null == targetSquareNpc)
		{
			return;
		}

		if (eventMoveToSquareNpc != null)
		{
			targetSquareNpc.enableTriggerCollider(true);

			Transform target = targetSquareNpc.gameObject.transform;
			eventMoveToSquareNpc(target, target.position);
		}
	}

	public void tryToGoToBonfire(SquareBonfire bonfire)
	{
		Transform target = bonfire.gameObject.transform;

		eventMoveToSquareNpc(target, target.position);
	}

	/// <summary>
	/// Finds the tutorial bonfire by object name, requests a move to it, then starts polling the
	/// distance so the tutorial can advance once the player is near.
	/// </summary>
	public void tryToGoToTutorialBonFire()
	{
		GameObject objBonFire = GameObject.Find("bonfire_2");

		if (null == objBonFire)
		{
			return;
		}

		Transform target = objBonFire.transform;

		eventMoveToSquareNpc(target, target.position);

		StartCoroutine(checkDistanceTutorialBonfire(objBonFire));
	}

	public void tryToGoToTargetTransform(SquareMenuObject target)
	{
		Transform targetTransform = target.gameObject.transform;

		eventMoveToSquareNpc(targetTransform, targetTransform.position);
	}

	public void tryToGoToTargetTransform(GuildHallItem target)
	{
		Transform targetTransform = target.gameObject.transform;

		eventMoveToSquareNpc(targetTransform, targetTransform.position);
	}

	/// <summary>
	/// Compares squared x-z distances from the area's position: to the player, and to the spot
	/// getTargetPos picks for this player. Example: player 3 units away (9) and spot 5 units away
	/// (25), so the player is closer and the area's own position is the target. Otherwise the
	/// picked spot is the target.
	/// </summary>
	public void tryToGoToTargetTransform(FishingArea target)
	{
		Vector3 pcPos = localPlayer.cachedPlayerMovement.transform.position;
        float distPC = Vector2.SqrMagnitude(new Vector2(pcPos.x - target.transform.position.x, pcPos.z - target.transform.position.z));

		Vector3 targetPos = target.getTargetPos(localPlayer.cachedPlayerMovement.transform);

		float distPos = Vector2.SqrMagnitude(new Vector2(targetPos.x - target.transform.position.x, targetPos.z - target.transform.position.z));

		Transform targetTransform = target.gameObject.transform;

        if (distPC < distPos)
        {
            eventMoveToSquareNpc(targetTransform, targetTransform.position);
        }
        else
        {
            eventMoveToSquareNpc(targetTransform, targetPos);
        }
	}
	public void tryToGoToTutorialTownQuest()
	{
		tryToGoToEventNpc(SquareEventType.DailyQuest);
	}

	/// <summary>
	/// Measures x-z distance, waits 0.1 s, then tests it. Once the player is within 1.75 units the
	/// loop ends after that tick, and the tutorial is asked to advance if a tutorial manager
	/// exists.
	/// </summary>
	IEnumerator checkDistanceTutorialBonfire(GameObject objBonFire)
	{
		Transform playerTransform = localPlayer.cachedTransform;
		Transform bonfireTransform = objBonFire.transform;
		WaitForSeconds checkTick = new WaitForSeconds(0.1f);
		Vector2 posPC;
		Vector2 posTarget;
		float distanceCO;
		do {
			posPC = new Vector2(playerTransform.position.x, playerTransform.position.z);
			posTarget = new Vector2(bonfireTransform.position.x, bonfireTransform.position.z);
			distanceCO = distanceCO = Vector2.Distance(posPC, posTarget);
			yield return checkTick;
		} while(distanceCO >= 1.75f);

		if(MonoSingleton<TutorialManager>.hasInstance())
			MonoSingleton<TutorialManager>.instance.tryNextStep();
	}
	
	/// <summary>
	/// Needs squareNpcsCtrl, which loadSquareNpcsController sets during Init.
	/// </summary>
	public SquareNpcGenInfo getSquareNpcGenInfo(SquareEventType eventType)
	{
		return squareNpcsCtrl.getSquareNpcGenInfo(eventType);
	}

	public void resetAllSquareNpcCollider()
	{
		squareNpcsCtrl.resetAllCollider();
	}

	/// <summary>
	/// A null argument keeps the stored flag object. NPC flags are refreshed only when the
	/// controller exists, and the quest button flag is refreshed after them.
	/// </summary>
	public void updateQuestNewFlags(GameObject questNewFlag)
	{
		if (null != questNewFlag)
			this.questNewFlag = questNewFlag;

		if (squareNpcsCtrl!= null)
			squareNpcsCtrl.updateQuestNewFlags();

		updateQuestButtonNewFlag();
	}

	/// <summary>
	/// Shows the flag when a job-change or town quest is new, a job, town or challenge quest is
	/// cleared, or a new season bundle exists. The sprite depends on the clear condition. A new
	/// season bundle counts as both new and clear, so it selects the clear sprite.
	/// </summary>
	public void updateQuestButtonNewFlag()
	{
		if (null == questNewFlag)
			return;

		QuestManager questMgr = Singleton<Account>.instance.questMgr;
		if (questMgr == null)
			return;
		
		bool isNewFlag = false;
		bool isClearFlag = false;

		isNewFlag |= questMgr.hasJobChangeQuest;
		isClearFlag |= questMgr.hasClearQuest(QuestType.JobQuest1);
		isClearFlag |= questMgr.hasClearQuest(QuestType.JobQuest2);
		isClearFlag |= questMgr.hasClearQuest(QuestType.JobQuest3);

		isNewFlag |= questMgr.hasNewTownQuest;
		isClearFlag |= questMgr.hasClearQuest(QuestType.TownQuest);

		isClearFlag |= questMgr.hasClearQuest(QuestType.ChallengeQuest);

		isNewFlag |= Singleton<Account>.instance.seasonBundleController.hasNewSeasonBundle;
		isClearFlag |= Singleton<Account>.instance.seasonBundleController.hasNewSeasonBundle;

		questNewFlag.SetActive(isNewFlag || isClearFlag);

		if (questNewFlag.activeSelf)
			questNewFlag.gameObject.GetComponent<UISprite>().spriteName = isClearFlag ? "N_EVO" : "C_N";
	}
	
	/// <summary>
	/// Creates the lobby tutorial under this object only when no TutorialController exists, so
	/// repeated calls add no second copy.
	/// </summary>
	public void instantiateTutorialController()
	{
		if (false == MonoSingleton<TutorialController>.hasInstance())
		{
			GameObject tutorialCtrl = Instantiate(lobbyTutorial, transform);
		}
	}
	
#region Spawn

	/// <summary>
	/// The position comes from the chat server's stored transform for the square or the guild hall,
	/// or from a random spawn point when there is none. Guild labels stay empty for accounts
	/// without a guild. In the square, square appearance is sent as true and guild appearance as
	/// false; in the guild hall only guild appearance true is sent.
	/// </summary>
	private void spawnLocalPlayer(bool spawnSamePosition = false)
	{
		Vector3 position = Vector.zero3;
		Quaternion rotation = Rotation.identity;
		ChatManager chatManager = MonoSingleton<ChatManager>.instance;

		Rs2.Protocol.ChatTransform chatTransfrom = null;
		if (isGuildHall)
			chatTransfrom = chatManager.localPlayerTransformOnGuild;
		else
			chatTransfrom = chatManager.localPlayerTransformOnSquare;

		if (chatTransfrom == null)
		{
			SpawnPoint spawnPoint = MonoSingleton<PlayerSpawnPoints>.instance.getRandomSpawnPoint();
			position = spawnPoint.getSpawnPosition();
			rotation = spawnPoint.getSpawnRotation();
		}
		else
		{
			position = chatTransfrom.getPosition();
			rotation = chatTransfrom.getRotation();
		}

		// With spawnSamePosition the pose captured by respawnLocalPlayer wins, and the pose
		// computed above is discarded.
		if (spawnSamePosition == false)
		{
			_currentPosition = position;
			_currentRotation = rotation;
		}

		Account account = Singleton<Account>.instance;
		string accountNickname = account.accountNick;
		string guildName = string.Empty;
		string guildMarkName = string.Empty;
		
		if (account.isGuildJoined())
		{
			guildName = account.guild.guildInfo.guildName;
			guildMarkName = account.guild.guildInfo.guildEmblem;
		}

		// Works on _currentPosition, so with spawnSamePosition it adjusts the captured pose rather
		// than the server's. The adjusted position is written back to the chat transform.
		if (chatTransfrom != null)
		{
			_currentPosition = Position.navigatablePosition(_currentPosition, 120.0f, -1);
			chatTransfrom.set(_currentPosition);
		}

		Player player = spawnPlayer(_localAvatar, _currentPosition, _currentRotation, accountNickname, guildName, guildMarkName);

		Supporter supporter = account.mainSupporter;
		Supporter subSupporter = account.subSupporter;
		player.supporterFormation.formUp(supporter, subSupporter);

		PetData mainPet = account.mainPet;
		PetData subPet = account.subPet;
		player.petFormation.formUp(mainPet, subPet);

		if (isGuildHall == false)
			chatManager.setSquareAppearance(true, player.cachedTransform);

		chatManager.setGuildAppearance(isGuildHall, player.cachedTransform);
	}

	/// <summary>
	/// Skipped when not logged in. Each listed user other than the local avatar gets a delayed
	/// spawn 0.7 s apart, starting at 0.7 s, so the third such user waits 2.1 s.
	/// </summary>
	private void spawnOtherPlayers()
	{
		if (MonoSingleton<SessionManager>.instance.isLoggedIn == false)
		{
			return;
		}

		float delay = 0.7f;
		var e = isGuildHall ? MonoSingleton<ChatManager>.instance.guildUserInfos : MonoSingleton<ChatManager>.instance.channelUserInfos;
		foreach (KeyValuePair<ulong, OtherUserInfo> pair in e)
		{
			OtherUserInfo userInfo = pair.Value;
			if (userInfo.avatarId == localPlayer.avatar.id)
			{
				continue;
			}

			StartCoroutine(doLazySpawnOtherPlayer(userInfo, delay));
			delay += 0.7f;
		}
	}

	/// <summary>
	/// After the wait, the user is spawned only if still on the guild or channel roster.
	/// </summary>
	private IEnumerator doLazySpawnOtherPlayer(OtherUserInfo userInfo, float delay)
	{
		if (userInfo != null)
		{
			var waitTime = new WaitForSeconds(delay);
			yield return waitTime;

			if (userInfo != null)
			{
				if (isGuildHall)
				{
					if (MonoSingleton<ChatManager>.instance.isGuildParticipatingByAvatarId(userInfo.avatarId))
						spawnOtherPlayer(userInfo);
				}
				else
				{
					if (MonoSingleton<ChatManager>.instance.isChannelParticipatingByAvatarId(userInfo.avatarId))
						spawnOtherPlayer(userInfo);
				}
			}
		}
	}

	private void despawnOtherPlayers()
	{
		// Copies the players into a list first, because despawn removes entries from _players, and
		// a Dictionary cannot change while it is being enumerated.
		List<Player> targetList = new List<Player>(_players.Count);
		foreach (KeyValuePair<ulong, Player> pair in _players)
		{
			targetList.Add(pair.Value);
		}
		
		int count = targetList.Count;
		for (int i = 0; i < count; i++)
		{
			Player targetPlayer = targetList[i];
			if (targetPlayer == localPlayer)
			{
				continue;
			}
			despawn(targetPlayer);
		}
	}
	
	/// <summary>
	/// Ignored in the guild hall, without a local player, for id 0, for the local avatar, or for
	/// ids not spawned here. Otherwise the fishing controller plays the rod throw on that player.
	/// </summary>
	public void startFishingOtherPlayer(ulong avatarId, float rotation)
	{
		if (isGuildHall)
		{
			return;
		}
		if (null == localPlayer)
		{
			return;
		}
		if (avatarId == 0)
		{
			return;
		}
		if (localPlayer.avatar.avatarId == avatarId)
		{
			return;
		}
		if (_players.ContainsKey(avatarId) == false)
		{
			return;
		}
		
		Player player = getPlayer(avatarId);
		MonoSingleton<FishingController>.instance.throwRodOtherPlayer(player, rotation);
	}
	
	/// <summary>
	/// Same guards as startFishingOtherPlayer, plus an invalid fish code. Passing all of them shows
	/// the catch on that player.
	/// </summary>
	public void catchFishOtherPlayer(ulong avatarId, DataCode.Value fishCode)
	{
		if (isGuildHall)
		{
			return;
		}
		if (false == DataCode.isValid(fishCode))
		{
			return;
		}
		if (null == localPlayer)
		{
			return;
		}
		if (avatarId == 0)
		{
			return;
		}
		if (localPlayer.avatar.avatarId == avatarId)
		{
			return;
		}
		if (_players.ContainsKey(avatarId) == false)
		{
			return;
		}
		
		Player player = getPlayer(avatarId);
		MonoSingleton<FishingController>.instance.showFishUpOtherPlayer(player, fishCode);
	}

	/// <summary>
	/// 타유저 부활통신
	/// </summary>
	public void respawnOtherPlayer(ulong avatarId)
	{
		// Same guards as the fishing handlers, except the guild-hall check. A failed fetch is only
		// logged and not retried. The player is looked up again inside the callback, because the
		// registry may have changed while the request was pending.
		if (null == localPlayer)
		{
			return;
		}
		if (avatarId == 0)
		{
			return;
		}
		if (localPlayer.avatar.avatarId == avatarId)
		{
			return;
		}
		if (_players.ContainsKey(avatarId) == false)
		{
			return;
		}
		
		MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(avatarId, (requestResultCode, otherUserInfo,
			retryCallback) =>
		{
			if (SessionManager.isOK(requestResultCode) == false)
			{
				MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
				return;
			}
			
			if (null == otherUserInfo)
			{
				return;
			}

			Player player = getPlayer(avatarId);
			if (null == player)
				return;

			// 낚시중일때는 낚시 끝난후 리스폰하도록
			if (player.currentState.isFishing())
			{
				player.setRespawnWhenExitFishing(true);
			}
			else
			{
				despawn(player);
				spawnOtherPlayer(otherUserInfo);
			}
		});
	}

	/// <summary>
	/// No-op until the local player and its head message exist.
	/// </summary>
	public void setForceLocalPlayerGuildInfo(string name, string markName)
	{
		if (null == localPlayer)
		{
			return;
		}

		if (null == localPlayer.headMessage)
		{
			return;
		}

		localPlayer.headMessage.setGuildInfo(name, markName);
	}

	/// <summary>
	/// Falls back to the account's active avatar as the local avatar, and treats a spawned avatar
	/// as local when its name matches. Every player gets nickname and guild labels and a
	/// movement-sync component that calls back here, and is muted. Remote players also receive the
	/// sell trigger.
	/// </summary>
	private Player spawnPlayer(Avatar avatar, Vector3 position, Quaternion rotation, string accoutNickname, string guildName, string guildMarkName)
	{
		if (_localAvatar == null)
		{
			_localAvatar = Singleton<Account>.instance.activeAvatar;
		}

		bool isLocalPlayer = avatar.name == _localAvatar.name;

		Player player = _spawner.spawnPlayer(avatar, position, rotation, isLocalPlayer, (loadedPlayer) =>
		{
			if (isLocalPlayer)
			{
				localPlayer = loadedPlayer;
			}
		});

		player.headMessage.setAccountNickname(accoutNickname);
		player.headMessage.setGuildInfo(guildName, guildMarkName);

		PlayerMovementSyncInSquare syncMovement = player.gameObject.AddComponent<PlayerMovementSyncInSquare>();
		syncMovement.setCallback(this);

		if (isLocalPlayer == false)
		{
			player.trigger(CharacterTriggerId.sell);
		}

		player.muteEntity();
		
		return player;
	}

	/// <summary>
	/// An avatar that is already spawned only refreshes the chat manager's cached info. A new
	/// player needs a guild member or channel participant record with a transform. Its stored
	/// position is adjusted, written back to the participant, and used with the participant's
	/// rotation and the user's guild labels.
	/// </summary>
	private void spawnOtherPlayer(OtherUserInfo userInfo)
	{
		ChatManager chatManager = MonoSingleton<ChatManager>.instance;

		if (getPlayer(userInfo.avatarId) != null)
		{
			if (isGuildHall)
				chatManager.updateGuildUserInfo(userInfo.avatarId, userInfo);
			else
				chatManager.updateUserInfo(userInfo.avatarId, userInfo);
			return;
		}

		Participant p = null;
		if (isGuildHall)
		{
			p = chatManager.getGuildMemberByAvatarId(userInfo.avatarId);
		}
		else
		{
			p = chatManager.getChannelParticipantByAvatarId(userInfo.avatarId);
		}
		if (p == null)
		{
			return;
		}

		if (isGuildHall)
			chatManager.updateGuildUserInfo(p.avatarId, userInfo);
		else
			chatManager.updateUserInfo(p.avatarId, userInfo);
		
		Avatar avatar = createOtherPlayerAvatar(p, userInfo);

		if (p.transform == null)
		{
			return;
		}

		Vector3 position = p.transform.getPosition();
		
		position = Position.navigatablePosition(position, 20.0f, -1);
		p.transform.set(position);
		
		spawnPlayer(avatar, position, p.transform.getRotation(), p.accountNickname, userInfo.guildName, userInfo.guildMark);
	}

	/// <summary>
	/// Uses the server info when it carries avatarInfo. Otherwise a new AvatarInfo is filled from
	/// the participant, with the local avatar's data code and a random level. Random.Range with
	/// ints excludes the upper bound, so the level is 1 to 99.
	/// </summary>
	private Avatar createOtherPlayerAvatar(Participant p, OtherUserInfo userInfo)
	{
		if (userInfo != null && userInfo.avatarInfo != null)
		{
			return new Avatar(userInfo);
		}

		AvatarInfo avatarInfo = new AvatarInfo();
		if (avatarInfo.asAvatarId == 0)
		{
			avatarInfo.avatarId = p.aid;
			avatarInfo.playerCode = (uint)_localAvatar.dataCode;
			avatarInfo.level = (ushort)UnityEngine.Random.Range(1, 100);
			avatarInfo.name = p.username;
		}
		return new Avatar(avatarInfo);
	}

	private Npc spawnNpc(DataCode.Value npcCode, EntityType.Value entityType, int level, Vector3 position, Quaternion rotation, BaseEntity summoner = null)
	{
		Npc npc = _spawner.spawnNpc(npcCode, entityType, level, position, rotation, summoner);
		return npc;
	}

	private BaseEntity summon(SummonEntityInfo entityInfo, BaseEntity summoner)
	{
		BaseEntity summoned = _spawner.summonEntity(entityInfo, summoner);
		return summoned;
	}

	/// <summary>
	/// A player whose avatar id is already registered is dropped, and is not added to _entities
	/// either. Supporters and pets also go into their own sets; any other entity goes only into
	/// _entities.
	/// </summary>
	private void addEntity(BaseEntity entity)
	{
		if (entity.isPlayer)
		{
			Player player = entity as Player;
			if (_players.ContainsKey(player.avatar.id) == true)
			{
                return;
			}
			_players.Add(player.avatar.id, player);
		}
		else if (entity.isSupporter)
		{
			_supporters.Add(entity as Npc);
		}
		else if (entity.isPet)
		{
			_pets.Add(entity as PetEntity);
		}
		
		_entities.Add(entity);
	}

	/// <summary>
	/// Clears localPlayer when it is the entity leaving, then removes it from the matching registry
	/// and from _entities. despawned is called last.
	/// </summary>
	private void removeEntity(BaseEntity entity)
	{
		if (entity.isPlayer)
		{
			if (entity == localPlayer)
			{
				localPlayer = null;
			}

			Player player = entity as Player;
			_players.Remove(player.avatar.id);
		}
		else if (entity.isSupporter)
		{
			_supporters.Remove(entity as Npc);
		}
		else if (entity.isPet)
		{
			_pets.Remove(entity as PetEntity);
		}

		_entities.Remove(entity);
		entity.despawned();
	}

#endregion

	/// <summary>
	/// Clears existing fires first, so in the guild hall or while disconnected no fires remain.
	/// Otherwise it requests this channel's campfire list and hands it to the bonfire controller
	/// once it arrives.
	/// </summary>
	private void setupCampfires()
	{
		squareBonfireCtrl.removeFires();

		if(isGuildHall || MonoSingleton<ChatManager>.instance.isConnected == false)
		{
			return;
		}

		MonoSingleton<SessionManager>.instance.getCampfireList(Singleton<Account>.instance.id,
			(uint)MonoSingleton<ChatManager>.instance.currentChannelId, (requestResultCode, value, retryCallback) =>
			{
				if (!SessionManager.isOK(requestResultCode))
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
					return;
				}

				if (squareBonfireCtrl != null)
					squareBonfireCtrl.setFire(value);
		});
	}

	/// <summary>
	/// Hides the local player and the input object, empties the player, supporter and pet
	/// registries, then changes to the given scene, the lobby by default.
	/// </summary>
	private void stopPlay(SceneType nextScene = SceneType.Lobby)
	{
		localPlayer.gameObject.SetActive(false);
		MonoSingleton<InputManager>.instance.gameObject.SetActive(false);

		_players.Clear();
		_supporters.Clear();
		_pets.Clear();

		MonoSingleton<SceneManager>.instance.ChangeScene(nextScene, SceneSubType.None, null, true);
	}

#region Levels

	/// <summary>
	/// Matches each spawned supporter to the account's main or sub supporter by group code against
	/// supporterId, and returns true at the first level mismatch. An empty set gives false.
	/// </summary>
	private bool isSupporterLevelChanged()
	{
		if (_supporters == null)
		{
			return false;
		}
		else if (_supporters.Count == 0)
		{
			return false;
		}

		Account account = Singleton<Account>.instance;

		foreach (Npc supporter in _supporters)
		{
			Supporter mainSupporter = account.mainSupporter;
			if (mainSupporter != null &&
				supporter.npcTemplate.npcGroupCode == mainSupporter.supporterId &&
				supporter.npcLevel != mainSupporter.currentLevel)
			{
				return true;
			}

			Supporter subSupporter = account.subSupporter;
			if (subSupporter != null &&
				supporter.npcTemplate.npcGroupCode == subSupporter.supporterId &&
				supporter.npcLevel != subSupporter.currentLevel)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Matches each spawned pet to the account's main or sub pet by petId, and returns true at the
	/// first grade mismatch. An empty set gives false.
	/// </summary>
	private bool isPetGradeChanged()
	{
		if (_pets == null)
		{
			return false;
		}
		else if (_pets.Count == 0)
		{
			return false;
		}

		Account account = Singleton<Account>.instance;

		foreach (PetEntity pet in _pets)
		{
			PetData mainPet = account.mainPet;
			if (mainPet != null &&
				pet.petData.petId == mainPet.petId &&
				pet.petData.grade != mainPet.grade)
			{
				return true;
			}

			PetData subPet = account.subPet;
			if (subPet != null &&
				pet.petData.petId == subPet.petId &&
				pet.petData.grade != subPet.grade)
			{
				return true;
			}
		}

		return false;
	}

#endregion

	/// <summary>
	/// Loads the prefab by name, instantiates it under this object, and spawns the square event
	/// NPCs only outside the guild hall.
	/// </summary>
	private void loadSquareNpcsController()
	{
		GameObject original = MonoSingleton<ResourceManager>.instance.loadSquareNpcsController(squareNpcsPrefab);

		GameObject go = Unity.instantiate(original, base.gameObject.transform);

		squareNpcsCtrl = go.GetComponent<SquareNpcsController>();
		if (!isGuildHall)
		{
			squareNpcsCtrl.spawnSquareEventNpcs();
		}
	}
}

}
