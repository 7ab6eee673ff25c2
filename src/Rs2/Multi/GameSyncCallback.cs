/*
 * Receives in-match entity changes: summons with summoner and summon info, wave spawns with wave
 * name, spawn info and pose, and despawns.
 */
using UnityEngine;
using Rs2.Protocol;

namespace Rs2.Multi
{
	public interface GameSyncCallback
	{
		void entitySummoned(EntityInfo summonerEntityInfo, SummonEntityInfo summonEntityInfo, EntityId entityId);
		void waveEntitySpawned(EntityId entityId, string waveName, SpawnInfo spawnInfo, Vector3 spawnPosition, Quaternion spawnRotation);
		void entityDespawned(EntityInfo entityInfo);
	}
}
