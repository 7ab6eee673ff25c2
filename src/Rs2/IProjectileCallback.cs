/*
 * Projectile events: impact, a hit against a GameObject that returns a bool, explosion, and
 * choosing the next target within an effective distance.
 */
using UnityEngine;

namespace Rs2
{
	public interface IProjectileCallback
	{
		void projectileImpacted(Projectile projectile);

		bool projectileHit(Projectile projectile, GameObject hittee);

		void projectileExplode(Projectile projectile);

		BaseEntity selectNextTarget(Projectile projectile, BaseEntity target, float effectiveDistance);
	}
}
