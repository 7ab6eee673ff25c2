/*
 * Spawns the local, remote, bot and total-war players, builds each player's supporter and pet
 * formations, and hands NPC, summon, drone and pet creation to _spawner. It also drives auto-move,
 * revival, AI regrouping, timeout and the end of a play. The local player lives in localPlayer,
 * and the other players are tracked in _players. _playState gates the finish flow: once it reaches
 * Finished, later calls to playFinished return early.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;
using Rs2.Multi;

namespace Rs2
{
	public partial class PlayManager : MonoSingleton<PlayManager> , IEntitySpawnerEvents
	{
		/// <summary>
		/// The flag is set first, and a running action of a real (non-dummy) local player is
		/// stopped so the new mode takes effect at once. The HUD steps are skipped when no
		/// HudController exists. shouldToggleButton lets the HUD toggle by itself; otherwise the
		/// HUD effect is set from isAutoMoving.
		/// </summary>
		public void changeAutoMoving(bool on, bool shouldToggleButton = false, bool shouldUpdateButtonName = false)
		{
			isAutoMoving = on;

			if (localPlayer && !localPlayer.isDummy)
			{
				if (localPlayer.currentState.isRunning())
				{
					localPlayer.stopAction();
				}
			}

			if (!MonoSingleton<HudController>.hasInstance())
			{
				return;
			}

			if (shouldToggleButton)
			{
				MonoSingleton<HudController>.instance.autoMoveChanged();
			}
			else
			{
				MonoSingleton<HudController>.instance.setAutoMoveFx(isAutoMoving);
			}

			if (shouldUpdateButtonName)
			{
				MonoSingleton<HudController>.instance.updateMoveButtonName();
			}
		}

		/// <summary>
		/// The player is spawned before any formation is built. The tutorial is checked first, so
		/// its property-table supporter type overrides the mode's shouldSpawnParty and
		/// shouldSpawnSupporters. Only the supporters branch adds the friend supporter, so the
		/// tutorial NormalParty passes null as the third slot.
		/// </summary>
		public Player spawnLocalPlayerAndSupporters(TeamType teamType)
		{
			Account account = Singleton<Account>.instance;

			Player result = spawnPlayer(_localAvatar, teamType, string.Empty);

			RaidParty raidParty = null;
			Supporter mainSupporter = null;
			Supporter subSupporter = null;
			Supporter playerSpawnTimeSupporter = null;

			if (currentGameMode.getType() == StageType.Value.Tutorial)
			{
				TutorialManager.BasicTutorialSupporterType basicTutorialSupporterType =
					(TutorialManager.BasicTutorialSupporterType)PropertyTable.getUint32("type.tutorial.supporters");

				MonoSingleton<TutorialManager>.instance.setTemporaryPartyForBasicTutorial(true, basicTutorialSupporterType);

				if (basicTutorialSupporterType == TutorialManager.BasicTutorialSupporterType.RaidParty)
				{
					SupporterManager supporterManager = Singleton<SupporterManager>.instance;

					raidParty = supporterManager.getRaidParty(supporterManager.selectedRaidPartyType);
				}
				else if (basicTutorialSupporterType == TutorialManager.BasicTutorialSupporterType.NormalParty)
				{
					mainSupporter = account.mainSupporter;
					subSupporter = account.subSupporter;
				}
			}
			else if (currentGameMode.shouldSpawnParty())
			{
				SupporterManager supporterManager = Singleton<SupporterManager>.instance;

				raidParty = supporterManager.getRaidParty(supporterManager.selectedRaidPartyType);
			}
			else if (currentGameMode.shouldSpawnSupporters())
			{
				mainSupporter = account.mainSupporter;
				subSupporter = account.subSupporter;
				playerSpawnTimeSupporter = account.friendSupporter;
			}

			// Any path that leaves raidParty null falls through to the three-slot form. When the
			// mode spawns neither a party nor supporters, all three slots are null.
			if (raidParty != null)
			{
				result.supporterFormation.formUp(raidParty);
			}
			else
			{
				result.supporterFormation.formUp(mainSupporter, subSupporter, playerSpawnTimeSupporter);
			}

			// Pets depend on the scene code, not the game mode, so they are skipped only in the
			// tutorial scene.
			if (MonoSingleton<SceneManager>.instance.currentSceneCode != PropertyTable.tutorialSceneCode)
			{
				result.petFormation.formUp(account.ingameMainPet, account.ingameSubPet);
			}

			return result;
		}
		
		/// <summary>
		/// Only the player is spawned here, with no supporters or pets. The account nickname is
		/// shown in duals; every other mode passes an empty name.
		/// </summary>
		public Player spawnLocalPlayerForMultiPlay(TeamType teamType)
		{
			string accountNick = MonoSingleton<SceneManager>.instance.isDuals
				? Singleton<Account>.instance.accountNick
				: string.Empty;

			Player result = spawnPlayer(_localAvatar, teamType, accountNick);

			return result;
		}

		public Player spawnRemotePlayer(MultiPlayUserInfo userInfo,
		                                TeamType teamType,
		                                Vector3 spawnPosition,
		                                Quaternion spawnRotation)
		{
			// A user entry that carries our own avatar id returns the existing local player, so no
			// duplicate is spawned.
			if (userInfo.avatarInfo.asAvatarId == _localAvatar.id)
			{
				return localPlayer;
			}

			// Bots ignore the position and rotation passed in and use their team's spawn point.
			if (userInfo.isBot)
			{
				SpawnPoint playerSpawnPoint = getPlayerSpawnPoint(teamType);
				spawnPosition = playerSpawnPoint.getSpawnPosition();
				spawnRotation = playerSpawnPoint.getSpawnRotation();
			}

			Avatar remoteAvatar = new Avatar(userInfo);

			remoteAvatar.setCostumeHide(!userInfo.isCostumeVisible);

			string accountNick = string.Empty;

			// In duals the nickname falls back to the avatar name when it is null or empty.
			// Outside duals no name is passed.
			if (MonoSingleton<SceneManager>.instance.isDuals)
			{
				accountNick = userInfo.nickname;

				if (string.IsNullOrEmpty(accountNick))
				{
					accountNick = remoteAvatar.name;
				}
			}

			Player result = spawnPlayer(remoteAvatar, teamType, spawnPosition, spawnRotation, accountNick);
			return result;
		}

		/// <summary>
		/// This bypasses spawnPlayer: it clears _roundResult and builds a bare GameObject with a
		/// Player component. localPlayer is replaced only for the local side.
		/// </summary>
		public Player spawnTotalWarLeader(bool isLocalPlayer)
		{
			_roundResult = string.Empty;

			GameObject playerObject = new GameObject(isLocalPlayer ? "local_player" : "enemy_player", typeof(Player));
			Player result = playerObject.GetComponent<Player>();

			result.initialize(isLocalPlayer);

			if (isLocalPlayer)
			{
				localPlayer = result;
			}

			return result;
		}

		/// <summary>
		/// The player must exist before its supporter and pet formations can be formed.
		/// </summary>
		public void spawnPlayerAndSupporters(MultiPlayUserInfo userInfo, TeamType teamType)
		{
			Player player = spawnPlayer(userInfo, teamType);

			spawnSupporters(player, userInfo);

			spawnPets(player, userInfo);
		}
		
		public Player spawnPlayer(MultiPlayUserInfo userInfo, TeamType teamType)
		{
			Avatar userAvatar = new Avatar(userInfo);
			Player result = spawnPlayer(userAvatar, teamType, string.Empty);

			return result;
		}
		
		/// <summary>
		/// Each slot is null when its info is missing or invalid. The third slot is always null, so
		/// players built from user info get no friend supporter.
		/// </summary>
		public void spawnSupporters(Player player, MultiPlayUserInfo userInfo)
		{
			Supporter mainSupporter;
			if (userInfo.supporter1 != null && userInfo.supporter1.isValid())
			{
				mainSupporter = new Supporter(userInfo.supporter1);
			}
			else
			{
				mainSupporter = null;
			}

			Supporter subSupporter;
			if (userInfo.supporter2 != null && userInfo.supporter2.isValid())
			{
				subSupporter = new Supporter(userInfo.supporter2);
			}
			else
			{
				subSupporter = null;
			}

			player.supporterFormation.formUp(mainSupporter, subSupporter, null);
		}
		
		public void spawnPets(Player player, MultiPlayUserInfo userInfo)
		{
			PetData mainPetData;
			
			// A pet is built only when its info is valid and its activePoint is above zero, so a
			// pet with 0 is left out. Both pets get the same userInfo.petSkills.
			if (userInfo.mainPetInfo != null && userInfo.mainPetInfo.isValid() && userInfo.mainPetInfo.activePoint > 0)
			{
				mainPetData = new PetData(userInfo.mainPetInfo);				
				mainPetData.setPassiveSkills(userInfo.petSkills);
			}
			else
			{
				mainPetData = null;
			}
			
			PetData subPetData;
			if (userInfo.subPetInfo != null && userInfo.subPetInfo.isValid())
			{
				if (userInfo.subPetInfo.activePoint > 0)
				{
					subPetData = new PetData(userInfo.subPetInfo);
					subPetData.setPassiveSkills(userInfo.petSkills);					
				}
				else
				{
					subPetData = null;
				}
			}
			else
			{
				subPetData = null;
			}
			
			player.petFormation.formUp(mainPetData, subPetData);

		}

		public Npc spawnSupporter(Supporter supporter,
		                          Vector3 position,
		                          Quaternion rotation,
		                          BaseEntity summoner)
		{
			Npc result = _spawner.spawnSupporter(supporter, position, rotation, summoner);
			return result;
		}
		
		public Npc spawnNpc(DataCode.Value npcCode,
		                    EntityType.Value entityType,
		                    int level,
		                    Vector3 position,
		                    Quaternion rotation,
		                    BaseEntity summoner = null,
		                    int navMeshLayer = 0)
		{
			Npc result = _spawner.spawnNpc(npcCode, entityType, level, position, rotation, summoner, navMeshLayer);
			return result;
		}
		
		public BaseEntity summonEntity(SummonEntityInfo entityInfo, BaseEntity summoner)
		{
			// The code and maxEntityCount are passed to the summoner before the new entity is
			// created, so existing summonees of that code are handled against the cap first.
			summoner.despawnSummonee(entityInfo.entityCode, entityInfo.maxEntityCount);
			
			BaseEntity result = _spawner.summonEntity(entityInfo, summoner);
			return result;
		}	
		
		public Drone summonDrone(Rs2.DataCode.Value droneCode, BaseEntity summoner)
		{
			Drone result = _spawner.summonDrone(droneCode, summoner);
			return result;
		}

		public Drone summonDrone(SummonEntityInfo summonEntityInfo, BaseEntity summoner)
		{
			Drone result = _spawner.summonDrone(summonEntityInfo, summoner);
			return result;
		}

		public PetEntity spawnPet(PetData petData, Vector3 position, Quaternion rotation, BaseEntity summoner)
		{
			PetEntity result = _spawner.spawnPet(petData, position, rotation, summoner);
			return result;
		}
		
		/// <summary>
		/// Despawning goes through the same handler as entityDespawned.
		/// </summary>
		public void despawn(BaseEntity entity)
		{
			entityDespawned(entity);
		}

		public void addNamedEntity(BaseEntity entity)
		{
			// The id is the name's hash reinterpreted as unsigned, so a hash of -1 becomes
			// 4294967295. Two entities with the same name get the same id.
			EntityId entityId = (EntityId)(uint)entity.name.GetHashCode();
			addEntity(entity, entityId);
		}

		public void activateLocalPlayerPassiveSkillsToPlayers(bool byRevive = false)
		{
			// In single play this does nothing.
			if (!isMultiPlaying)
			{
				return;
			}
			
			activatePlayerPassiveSkillsToPlayers(localPlayer, byRevive);
		}
		
		public void reviveCharacter(EntityInfo entityInfo, float hpRate)
		{
			// The entity is expected to be a BaseCharacter. Otherwise the cast yields null before
			// revive is called.
			BaseCharacter targetCharacter = getEntity(entityInfo) as BaseCharacter;
			
			targetCharacter.revive(hpRate);
		}

		public void reviveLocalPlayer(bool isItemUsed = true)
		{
			// The revive is announced at full HP (1.0) before the local revive is applied.
			if (localPlayer.shouldSynchronize())
			{
				localPlayer.cachedCharacterNetwork.reqSyncReviveEntity(ReviveType.Target, 1.0f, localPlayer);
			}
			
			localPlayer.revive(1.0f);

			// Supporter points are refilled only for item revives.
			if (isItemUsed && localPlayer.supporterFormation != null)
			{
				localPlayer.supporterFormation.refillPoints();
			}

			continuePlay();
			
			if (isItemUsed)
			{
				// 기존 시놀로직의 연출에서 아이템을 사용할 경우 사용 아이템의 UI 갱신을 위해 이벤트를 호출한다.
				// '자동 부활'(Auto-Revival) 스킬의 경우는 '부활무효 강화 코인'을 구현하기 전에는 액티브 스킬로 사용했던 '부활의 코인'을
				// 자동으로 사용하는 패시브 스킬로 변경된 상태라 '부활의 코인'에 대한 갱신 이벤트를 처리하지 않는다.
				clearResultAnalysis.useRessurection();
			}

			// Every revive is counted, whether an item was used or not. The passives are then
			// re-applied with byRevive set.
			_revivalCount++;

			activateLocalPlayerPassiveSkillsToPlayers(true);
		}

		/// <summary>
		/// Gathers living AI-controlled players at the local player's position and facing, and
		/// brings their summonees along. Human-controlled and dead players are skipped.
		/// </summary>
		public void teleportAiPlayersToLocalPlayer()
		{
			Vector3 localPlayerPosition = localPlayer.cachedTransform.position;
			
			Quaternion localPlayerRotation = localPlayer.cachedTransform.rotation;
			
			foreach (KeyValuePair<EntityId, Player> keyValue in _players)
			{
				Player player = keyValue.Value;
				
				if (!player.isAiControlling())
				{
					continue;
				}
				
				if (player.isDead())
				{
					continue;
				}
				
				player.cachedPlayerMovement.teleportTo(localPlayerPosition, localPlayerRotation);
				
				player.teleportSummonees(true);
			}
		}

		public void remoteEntitySpawned(BaseEntity entity, EntityId entityId)
		{
			// Remote spawns are registered under the id they arrive with rather than a derived
			// one.
			addEntity(entity, entityId);
		}
		
		/// <summary>
		/// Only the host acts, and only before the play is finished. In a tower a timeout counts as
		/// the local player's death, with no call if they are already dead; elsewhere it finishes
		/// with an unknown result so the game mode decides.
		/// </summary>
		public void playTimeout()
		{
			if (isFinished)
			{
				return;
			}
			
			if (!isHost)
			{
				return;
			}

			if (MonoSingleton<SceneManager>.instance.isTower)
			{
				if (!localPlayer.isDead())
				{
					MonoSingleton<PlayManager>.instance.characterDied(localPlayer);
				}

				return;
			}

			playFinished(PlayResult.unknown);
		}

		public void playFinished(PlayResult playResult = PlayResult.unknown)
		{
			// These HUD steps run before the state guards, so repeated calls still resume
			// dual-ready contents and hide the pause menu.
			if (HudPvPController.instance != null)
			{
				HudPvPController.instance.resumeDualReadyContents();
			}

			if (isMultiPlaying)
			{
				MonoSingleton<HudController>.instance.hidePauseMenu();
			}

			if (_playState == PlayState.Finished)
			{
				return;
			}

			// In multi play, a finish that arrives before Playing is ignored.
			if (isMultiPlaying && _playState < PlayState.Playing)
			{
				return;
			}
			
			PlayState prevState = _playState;
			
			// The state is set to Finished before the remaining work, so a nested call returns at
			// the guard above.
			_playState = PlayState.Finished;

			localPlayer.resetBuff(false);

			// Only a result decided here is reported to MultiPlayManager; a result passed in by
			// the caller is not sent.
			if (playResult == PlayResult.unknown)
			{
				playResult = currentGameMode.decidePlayResult();

				if (isMultiPlaying)
				{
					MonoSingleton<MultiPlayManager>.instance.finishPlay(playResult);
				}
			}
			
			_playResult = playResult;

			// stopPlay is skipped when the play was already Stopped.
			if (prevState != PlayState.Stopped)
			{
				stopPlay();
				// stopPlay marks the play Stopped; it stays Finished, so later calls return above.
				_playState = PlayState.Finished;
			}

			// Surviving NPCs stop thinking and the remaining enemies are killed before the HUD
			// shows the result.
			stopAliveNpcThinking();
			
			killAliveEnemies();
			
			MonoSingleton<HudController>.instance.playFinished(_playResult);

			// The bullet-time coroutine starts only if its cut scene has not started, and it calls
			// onBulletTimeCutSceneFinished when done.
			if (!_isBulletTimeCutSceneStarted)
			{
				base.StartCoroutine(executeBulletTime(onBulletTimeCutSceneFinished));
			}
		}
	}
}
