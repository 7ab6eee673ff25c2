/*
 * Lets a summoner manage its summonees: fill sets with allies or summonees, clear or despawn them,
 * react to summon, death and despawn, place them, and check ownership.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public interface ISummonable
	{
		/// <summary>
		/// These methods get a caller-owned HashSet and return nothing, so results come back only
		/// through that set, where duplicates collapse.
		/// </summary>
		void fillAllies(HashSet<BaseEntity> entities);

		void fillSummonees(HashSet<BaseEntity> entities);

		void clearSummonees();

		/// <summary>
		/// maxEntityCount is a byte, so it ranges from 0 to 255.
		/// </summary>
		void despawnSummonee(DataCode.Value entityCode, byte maxEntityCount);

		void entitySummoned(BaseEntity summonee);

		void summoneeDied(BaseEntity summonee);

		void summoneeDespawned(BaseEntity summonee);

		Vector3 getSummoneePosition(EntityPart.Value entityPart, float formationAngle, float keepDistance);

		bool isSummonerOf(BaseEntity entity);
	}
}
