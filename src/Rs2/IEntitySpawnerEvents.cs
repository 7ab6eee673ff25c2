/*
 * A spawner listener that hears about each spawned entity and gives the layer for a player, local
 * or not.
 */
using UnityEngine;

namespace Rs2
{
	public interface IEntitySpawnerEvents
	{
		void entitySpawned(BaseEntity entity);

		int getPlayerLayer(Player player, bool isLocalPlayer);
	}
}
