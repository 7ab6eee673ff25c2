/*
 * Keeps breakable level objects inactive until the local player comes near, then activates and
 * wires them up. Start launches a coroutine that waits for the level config to load. That
 * coroutine deactivates each BreakableEntity child under the breakable-object root and records it
 * in a set. A second coroutine then waits for a local player and, every half second, activates at
 * most one recorded entity within its sensing range on the XZ plane.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
	public class BreakableEntityManager : MonoSingleton<BreakableEntityManager> {

		/// <summary>
		/// Entities still waiting for activation; each one leaves the set once it is initialized.
		/// </summary>
		HashSet<BreakableEntity> _deactiveEntities = new HashSet<BreakableEntity> ();

		void Start()
		{
			StartCoroutine (doWaitAndInit ());
		}

		void doBreak(BreakableEntity entity, BaseEntity breaker)
		{
			// When canBreak is false, the break event is ignored and the entity stays spawned.
			if (entity.canBreak ()) {
				List<DropItemInfo> dropItemInfos = MonoSingleton<DropItemManager>.instance.getDropItemInfos (entity.dropItemInfo);
				entity.breakNow (dropItemInfos, breaker);
				MonoSingleton<PlayManager>.instance.despawn (entity);
				return;
			}
		}

		void initializeEntity(BreakableEntity breakableEntity)
		{
			breakableEntity.gameObject.SetActive (true);
			DataCode.Value breakableEntityCode = (DataCode.Value)breakableEntity.breakableEntityCode;

			BreakableEntityTemplate breakableEntityTemplate = BreakableEntityTable.instance.getTemplate (breakableEntityCode);
			breakableEntity.initialize (breakableEntityTemplate);
			// This subscription happens once per entity, because initialization follows removal
			// from the set.
			breakableEntity.eventBreak += new BreakableEntity.BreakDelegate (doBreak);

			MonoSingleton<PlayManager>.instance.addNamedEntity (breakableEntity);
		}

		IEnumerator doWaitAndInit()
		{
			while (true) {
				if (MonoSingleton<LevelConfigManager>.instance.isLevelConfigLoaded) {
					break;
				}
				yield return null;
			}

			var breakableObjectRoot = MonoSingleton<LevelConfigManager>.instance.getConfigRoot (ConfigList.BreakableObject);
			var childCount = breakableObjectRoot.childCount;
			for (int i = 0; i < childCount; ++i) {
				var child = breakableObjectRoot.GetChild (i);
				BreakableEntity breakableEntity = child.GetComponent<BreakableEntity> ();
				if (breakableEntity == null) {
					continue;
				}

				// Children without a BreakableEntity are left active and are not tracked.
				_deactiveEntities.Add (breakableEntity);
				breakableEntity.gameObject.SetActive (false);
			}

			StartCoroutine (doWatchLocalPlayer ());
		}

		IEnumerator doWatchLocalPlayer()
		{
			var waitForSeconds = new WaitForSeconds (0.5f);
			var playManager = MonoSingleton<PlayManager>.instance;
			while (true) {
				if (playManager.localPlayer == null) {
					yield return waitForSeconds;
					continue;
				}
				break;
			}

			var playerTransform = playManager.localPlayer.cachedTransform;
			while (true) {
				// The watcher stops for good once every entity is active or the player's transform
				// is gone.
				if (_deactiveEntities.Count == 0) {
					yield break;
				}
				if (playerTransform == null) {
					yield break;
				}

				var enumerator = _deactiveEntities.GetEnumerator ();
				while (enumerator.MoveNext()) {
					var current = enumerator.Current;
					var sqrDistance = Vector.getSqrDistanceXZ (current.cachedTransform, playerTransform);
					// Squared distances avoid a square root; for example, sensingDistance 5 gives
					// 25, so an entity 3 and 4 units away on X and Z (9+16=25) is in range.
					var sensingDist = current.sensingDistance * current.sensingDistance;

					if (sqrDistance <= sensingDist) {
						initializeEntity (current);
						// Changing the set invalidates its enumerator, so the loop breaks right
						// away; this is why only one entity activates per tick.
						_deactiveEntities.Remove (current);
						break;
					}
				}

				yield return waitForSeconds;
			}
		}
	}
}
