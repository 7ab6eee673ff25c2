/*
 * Receives multiplayer match events: user sync with the host's avatar id, level load and play
 * readiness, player, supporter and pet spawns, departures and host migration, start, stop or
 * cancel, PvP and raid results with rewards, wave launches, chat and pong replies.
 */
using UnityEngine;
using Rs2.Protocol;

namespace Rs2.Multi
{
	public interface GamePlayCallback
	{
		void syncUserInfo(MultiPlayUserInfo userInfo, ulong hostAvatarId);

		void loadLevel(DataCode.Value sceneCode, TeamType teamType);
		void playPrepared();

		void playerSpawned(EntityId entityId, ulong avatarId, TeamType teamType, Vector3 spawnPosition, Quaternion spawnRotation);
		void supportersSpawned(ulong avatarId, EntityId playerEntityId, EntityId mainSupporterEntityId, EntityId subSupporterEntityId);
		void petsSpawned(ulong avatarId, EntityId playerEntityId, EntityId mainPetEntityId, EntityId subPetEntityId);

		void playerLeft(ulong avatarId, EntityInfo entityInfo);
		/// <summary>
		/// The new host is given as an avatar id, the same kind of id that syncUserInfo takes as
		/// hostAvatarId.
		/// </summary>
		void hostMigrated(ulong hostAvatarId, EntityInfo hostEntityInfo);

		void multiPlayStarted();
		void multiPlayStopped();
		void multiPlayCancelled();

		void pvpFinished(PlayResult pvpResult, PvpReward pvpReward);
		void raidFinished(PlayResult raidResult, RaidReward raidReward);

		void waveLaunched(string waveName);

		void chatted(ulong avatarId, string message);
		void pong(ulong avatarId, uint pingTime);
	}
}
