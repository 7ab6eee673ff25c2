/*
 * A pooled Unity projectile flies each frame from startPosition toward endPosition or a followed
 * target, either in a straight line or along a sine-shaped lob, and reports hits and impacts
 * through callback. start places and orients the object, plays its effects and launches the
 * doFlying coroutine, which calls straight or lob once per frame until _isImpacted is set. Trigger
 * events go through hitted, which filters by collision layer, per-object dot timing and the
 * owner's state before asking callback.projectileHit whether the hit counted. handleImpact ends
 * the flight; impacted stops particles, releases the attached effect and returns the object to the
 * pool.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
	public class Projectile : PoolableObject
	{
		/// <summary>
		/// Chooses which movement method doFlying calls each frame.
		/// </summary>
		[Serializable]
		public enum FireMode
		{
			straight,
			lob
		}

		public LayerMask collisionLayers;

		public Transform effectNode;

		/// <summary>
		/// When null, hitted ignores every collision and handleImpact reports no impact.
		/// </summary>
		public IProjectileCallback callback;

		/// <summary>
		/// When false, start levels the facing and neither straight nor lob turns toward the moving
		/// path.
		/// </summary>
		[SerializeField]
		private bool shouldRotate = false;

		public FireMode flyMode = FireMode.straight;

		/// <summary>
		/// Added above the lerp path at its peak: at progress 0.5, sin(0.5 * pi) = 1 gives the full
		/// height.
		/// </summary>
		public float lobHeight = 0.5f;

		/// <summary>
		/// In straight mode the projectile moves speed * 10 units per second. In lob mode it
		/// reaches endPosition after 1 / speed seconds, so speed 2 lands after 0.5 s.
		/// </summary>
		public float speed = 1.0f;

		/// <summary>
		/// Lifetime in seconds; zero or less disables the timeout, and a positive value keeps a dot
		/// projectile flying past its range.
		/// </summary>
		public float timeToLast = 0.0f;

		public bool piercing = false;

		/// <summary>
		/// Seconds between repeated damage to the same object; any positive value makes isDot true.
		/// </summary>
		[NonSerialized]
		public float dotTick;

		/// <summary>
		/// Half-range in degrees of the random roll applied in start; 0 skips it.
		/// </summary>
		public float zAngle = 25.0f;

		public BaseEntity owner;

		private float _lobTimeFactor = 0.0f;

		/// <summary>
		/// Stops the doFlying loop and makes hitted ignore further triggers.
		/// </summary>
		private bool _isImpacted = false;

		/// <summary>
		/// Holds the last projectileHit result; it blocks more hits for a non-piercing, non-dot
		/// projectile and suppresses the impact report.
		/// </summary>
		private bool _isHitted = false;

		private float _startTime = 0.0f;

		/// <summary>
		/// Created or cleared in start only when isDot, so canApplyDotDamage and
		/// updateDotDamageTime rely on start having run with a positive dotTick.
		/// </summary>
		private Dictionary<GameObject, float> _dotDamageTimeMap;

		private BaseEntity _prevTarget;

		private ParticleSystem[] _particles;

		private Particle _attachedParticle;

		public Vector3 startPosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public Vector3 endPosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public BaseEntity target
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public bool followTarget
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public bool shouldBounce
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public SkillTemplate skillTemplate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public SkillStepTemplate skillStepTemplate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;

			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public bool isDot
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.dotTick > 0.0f;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Awake()
		{
			base.Awake();
			// When pooled, particles are stopped and cleared here so they stay idle until start
			// plays them.
			this._particles = base.GetComponentsInChildren<ParticleSystem>();
			if (!this.isPooling())
			{
				return;
			}
			if (this._particles == null)
			{
				return;
			}
			for (int i = 0; i < this._particles.Length; i++)
			{
				ParticleSystem particleSystem = this._particles[i];
				particleSystem.playOnAwake = false;
				particleSystem.Clear();
				particleSystem.Stop();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTriggerEnter(Collider collider)
		{
			this.hitted(collider);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTriggerStay(Collider collider)
		{
			// Non-dot projectiles hit only on enter; dot ones re-check every physics step while
			// overlapping, throttled by canApplyDotDamage.
			if (!this.isDot)
			{
				return;
			}
			this.hitted(collider);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void start(int layer)
		{
			this._startTime = Time.timeSinceLevelLoad;
			this._prevTarget = null;
			this.attachEffect();
			this.cachedTransform.position = this.startPosition;
			base.gameObject.layer = layer;
			// The mask of layers that can be hit follows the layer assigned to the projectile.
			this.collisionLayers.value = Layers.getCollisionLayerMaskOfWeapon(layer);
			// A target that is not followed is aimed at once: its launch position, flattened to
			// launch height, becomes the fixed endPosition.
			if (this.target && !this.followTarget)
			{
				Vector3 targetPosition = this.target.cachedTransform.position;
				targetPosition.y = this.startPosition.y;
				this.endPosition = targetPosition;
			}
			Vector3 lookTarget = this.endPosition;
			if (!this.shouldRotate)
			{
				lookTarget.y = this.startPosition.y;
			}
			this.cachedTransform.LookAt(lookTarget);
			if (this.zAngle != 0f)
			{
				Vector3 eulerAngles = this.cachedTransform.eulerAngles;
				eulerAngles.z = UnityEngine.Random.Range(-this.zAngle, this.zAngle);
				this.cachedTransform.eulerAngles = eulerAngles;
			}
			// With an attached effect, the child trail is turned off.
			if (this._attachedParticle != null)
			{
				TrailRenderer trail = base.GetComponentInChildren<TrailRenderer>();
				if (trail != null)
				{
					trail.enabled = false;
				}
			}
			if (this._particles != null)
			{
				for (int i = 0; i < this._particles.Length; i++)
				{
					ParticleSystem particleSystem = this._particles[i];
					particleSystem.Clear();
					particleSystem.Play();
				}
			}
			if (this.isDot)
			{
				if (this._dotDamageTimeMap != null)
				{
					this._dotDamageTimeMap.Clear();
				}
				else
				{
					this._dotDamageTimeMap = new Dictionary<GameObject, float>();
				}
			}
			base.StartCoroutine(this.doFlying());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void impacted()
		{
			if (this._particles != null)
			{
				for (int i = 0; i < this._particles.Length; i++)
				{
					ParticleSystem particleSystem = this._particles[i];
					particleSystem.Stop();
				}
			}
			if (this._attachedParticle)
			{
				this._attachedParticle.release();
				this._attachedParticle = null;
			}
			if (this.isReleased())
			{
				return;
			}
			this.release();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator doFlying()
		{
			this._isImpacted = false;
			this._isHitted = false;
			this._lobTimeFactor = 0f;
			while (!this._isImpacted)
			{
				if (this.flyMode == FireMode.straight)
				{
					this.straight();
				}
				else if (this.flyMode == FireMode.lob)
				{
					this.lob();
				}
				yield return null;
				// A followed target that died is dropped, so the flight continues toward the last
				// endPosition and the range check in straight applies again.
				if (this.followTarget && this.target != null && this.target.isDead())
				{
					this.followTarget = false;
					this.target = null;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void straight()
		{
			if (this.followTarget && this.target)
			{
				this.endPosition = this.target.effectPosition.position;
				if (this.shouldRotate)
				{
					this.cachedTransform.LookAt(this.endPosition);
				}
			}
			this.cachedTransform.Translate(Vector.forward3 * (this.speed * 10f) * Time.deltaTime);
			if (this.isTimeout())
			{
				this.handleImpact();
				return;
			}
			// While a target exists, only a timeout or a hit ends the flight.
			if (this.target != null)
			{
				return;
			}
			// Compares the XZ distance flown with the start-to-end XZ distance. For start (0,0,0)
			// and end (3,0,4) the range squared is 25, so this passes once the projectile is past
			// 5 units.
			float sqrDistanceXZ = Vector.getSqrDistanceXZ(this.cachedTransform.position, this.startPosition);
			float rangeSqrDistance = Vector.getSqrDistanceXZ(this.startPosition, this.endPosition);
			if (sqrDistanceXZ <= rangeSqrDistance)
			{
				return;
			}
			if (this.shouldBounce)
			{
				// If selectNextTarget returns null, the search repeats on the next frame.
				float searchRadius = this.skillTemplate.entry.effective_distance * 3f;
				this.target = this.callback.selectNextTarget(this, this._prevTarget, searchRadius);
			}
			else if (!this.isDot || this.timeToLast <= 0f)
			{
				this.handleImpact();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void lob()
		{
			if (this.followTarget)
			{
				if (this.target)
				{
					Vector3 endPosition = this.target.cachedTransform.position;
					endPosition.y = this.startPosition.y;
					this.endPosition = endPosition;
				}
			}
			this._lobTimeFactor += Time.deltaTime;
			// Vector3.Lerp clamps progress to 0..1, so after landing the position stays at
			// endPosition. With speed 2, at 0.25 s the progress is 0.5, giving the midpoint raised
			// by the full lobHeight.
			float progress = this._lobTimeFactor * this.speed;
			Vector3 position = Vector3.Lerp(this.startPosition, this.endPosition, progress);
			position.y += this.lobHeight * Mathf.Sin(Mathf.Clamp01(progress) * 3.14159274f);
			if (this.shouldRotate)
			{
				if (position != this.cachedTransform.position)
				{
					// Eases the rotation toward the direction of movement instead of snapping to
					// it.
					Quaternion targetRotation = Quaternion.LookRotation(position - this.cachedTransform.position);
					this.cachedTransform.rotation = Quaternion.Slerp(this.cachedTransform.rotation, targetRotation, Time.deltaTime * 6.0f);
				}
			}
			this.cachedTransform.position = position;
			if (this.isTimeout())
			{
				this.handleImpact();
				return;
			}
			if (this.target)
			{
				return;
			}
			// Counts as arrived within 0.1 units on XZ (0.01 squared).
			float sqrDistanceXZ = Vector.getSqrDistanceXZ(this.cachedTransform.position, this.endPosition);
			if (sqrDistanceXZ >= 0.010000001f)
			{
				return;
			}
			// A bouncing lob waits at endPosition for a hit or a timeout.
			if (this.shouldBounce)
			{
				return;
			}
			if (!this.isDot || this.timeToLast <= 0f)
			{
				this.handleImpact();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void handleImpact()
		{
			// The impact is reported at most once, and never for piercing projectiles or ones
			// whose hit already counted; the flight ends either way.
			if (!this._isImpacted && this.callback != null && !this.piercing && !this._isHitted)
			{
				if (this.owner != null && this.owner.isActiveAndEnabled)
				{
					this.callback.projectileImpacted(this);
				}
			}
			this._isImpacted = true;
			this.impacted();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool canApplyDotDamage(GameObject hittee)
		{
			// An object not yet in the map uses time 0, so it can be hit once timeSinceLevelLoad
			// reaches dotTick.
			float lastHitTime = 0f;
			if (this._dotDamageTimeMap.ContainsKey(hittee))
			{
				lastHitTime = this._dotDamageTimeMap[hittee];
			}
			return Time.timeSinceLevelLoad - lastHitTime >= this.dotTick;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void hitted(Collider collider)
		{
			if (this._isImpacted)
			{
				return;
			}
			if (this._isHitted && !this.piercing && !this.isDot)
			{
				return;
			}
			GameObject hitObject = collider.gameObject;
			if (!Layers.hasLayer(this.collisionLayers, hitObject.layer))
			{
				return;
			}
			if (this.isDot && !this.canApplyDotDamage(hitObject))
			{
				return;
			}
			if (this.callback == null)
			{
				return;
			}
			if (this.owner != null && this.owner.isActiveAndEnabled)
			{
				this._isHitted = this.callback.projectileHit(this, hitObject);
			}
			if (!this._isHitted)
			{
				return;
			}
			if (this.isDot)
			{
				this.updateDotDamageTime(hitObject);
			}
			// On a bounce the path restarts at the hit object, with a hop ahead of speed * 10 *
			// 0.1 units, or 0.18 for a previous target with radius over 5; speed 1 gives 1 unit.
			// The target is cleared so straight picks the next one after the hop, and _isHitted is
			// reset so that target can be hit.
			if (this.shouldBounce)
			{
				this._prevTarget = this.target;
				this.target = null;
				Vector3 position = hitObject.transform.position;
				position.y = this.cachedTransform.position.y;
				this.startPosition = position;
				Vector3 forward = this.cachedTransform.forward;
				forward.y = 0f;
				float factor = 0.1f;
				if (this._prevTarget != null)
				{
					if (this._prevTarget.getRadius() > 5f)
					{
						factor = 0.18f;
					}
				}
				this.endPosition = this.startPosition + forward * this.speed * 10f * factor;
				this._isHitted = false;
				return;
			}
			// Dot projectiles keep flying after a counted hit.
			if (this.isDot)
			{
				return;
			}
			if (!this.piercing)
			{
				this.handleImpact();
				return;
			}
			// A piercing projectile passes through everything except a followed target.
			bool isFollowedTarget = this.target != null && this.target.gameObject == hitObject;
			if (this.followTarget && isFollowedTarget)
			{
				this.handleImpact();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateDotDamageTime(GameObject go)
		{
			if (this._dotDamageTimeMap.ContainsKey(go))
			{
				this._dotDamageTimeMap[go] = Time.timeSinceLevelLoad;
			}
			else
			{
				this._dotDamageTimeMap.Add(go, Time.timeSinceLevelLoad);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void attachEffect()
		{
			// Without an owner, no effect or sound is played.
			if (this.owner == null)
			{
				return;
			}
			this._attachedParticle = this.owner.cachedFx.playEffectAt(this.skillStepTemplate.entry.projectile_effect, this.effectNode, 0.0f, 1f, true);
			this.owner.cachedFx.playSound(this.skillStepTemplate.entry.projectile_sound, this.cachedTransform);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool isTimeout()
		{
			// A non-positive lifetime means the projectile never times out.
			if (this.timeToLast <= 0.0f)
			{
				return false;
			}
			if (Time.timeSinceLevelLoad < this._startTime + this.timeToLast)
			{
				return false;
			}
			return true;
		}
	}
}
