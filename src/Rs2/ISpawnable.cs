/*
 * Spawn lifecycle calls and queries, including supporter and drone notices and a spawned-state
 * check.
 */
using UnityEngine;

namespace Rs2
{
	public interface ISpawnable
	{
		/// <summary>
		/// The 5f default is fixed at each call made through this interface type, whatever default
		/// an implementing class declares.
		/// </summary>
		Vector3 navigatablePosition(Vector3 position, float maxDistance = 5f);

		void spawned();

		void despawned();

		void supporterSpawned(BaseEntity supporter);

		void supporterRevived(BaseEntity supporter);

		void droneSpawned(BaseEntity drone);

		bool isSpawned();
	}
}
