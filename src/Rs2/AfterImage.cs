/*
 * Snaps a projectile to the ground below its start position, facing the owner's rotation. It then
 * checks a 2-unit sphere once per second for any BaseEntity. When it finds one, or after 3 seconds
 * of game time, it fires the stored explode callback and then the base impact.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class AfterImage : Projectile
	{
		public IProjectileCallback explodeCallback;

		public override void start(int layer)
		{
			// The incoming callback is moved to explodeCallback and cleared before base.start, so
			// it is invoked only from doDetectEnemy once detection ends.
			explodeCallback = callback;
			callback = null;
			base.start(layer);
			cachedTransform.rotation = owner.cachedTransform.rotation;
			impacted();
		}

		void impacted()
		{
			var position = cachedTransform.position;
			position = Position.raycastToGround(cachedTransform.position, 2048, 2f, 100f);

			cachedTransform.position = position;

			StartCoroutine(doDetectEnemy());
		}

		IEnumerator doDetectEnemy()
		{
			var delay = TimeManager.gameTime + 3f;
			var wait = new WaitForSeconds(1f);

			var detectMask = Layers.getCollisionLayerMaskOfWeapon(gameObject.layer);
			// Clearing bit 0 drops layer 0 from the detection mask.
			detectMask &= ~1;

			bool impacted = false;

			while (!impacted)
			{
				yield return wait;

				Collider[] colliders;
				var colliderCount = PhysicsUtil.overlapSphere(out colliders, cachedTransform.position, 2f, detectMask);
				for (int i = 0; i < colliderCount; i++)
				{
					var collider = colliders[i];
					var entity = collider.gameObject.GetComponent<BaseEntity>();

					if (entity != null)
					{
						impacted = true;
						break;
					}
				}

				// The timeout is tested only after each full one-second wait, so with delay set 3
				// seconds ahead the loop does about three sweeps before giving up without a hit.
				if (TimeManager.gameTime >= delay) break;
			}

			explodeCallback.projectileExplode(this);

			base.impacted();
		}
	} // end of AfterImage
} // end of namespace
