/*
 * Base Unity component for an entity's skills. It implements the weapon, area and projectile hit
 * callbacks, but here they do nothing or return defaults; derived skill components can override
 * them. Awake caches the transform and the sibling BaseEntity. Only when a PlayManager singleton
 * exists does it also create the buff and cooldown controllers. A one-shot flag lets applyAoeAggro
 * send threat to enemies a single time, until OnEnable or skillFinished sets the flag again.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class EntitySkill : MonoBehaviour, IHitDetectable, IProjectileCallback
	{
		public const int firstSkillStep = 1;

		public const float comboContinueTimeout = 0.5f;

		public const float skillStartTimeout = 0.6f;

		protected Transform _transform;

		protected BaseEntity _entity;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private LayerMask _aoeLayerMask;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BuffController _buffController;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private CooldownTimeController _cooldownTime;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _canApplyAoeAggro;

		public LayerMask aoeLayerMask
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._aoeLayerMask;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set
			{
				this._aoeLayerMask = value;
			}
		}

		public BuffController buffController
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._buffController;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				this._buffController = value;
			}
		}

		protected CooldownTimeController cooldownTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._cooldownTime;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				this._cooldownTime = value;
			}
		}

		/// <summary>
		/// Set to true by OnEnable and skillFinished, and set to false by applyAoeAggro, so AoE
		/// threat is applied at most once between those points.
		/// </summary>
		public bool canApplyAoeAggro
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._canApplyAoeAggro;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				this._canApplyAoeAggro = value;
			}
		}

		/// <summary>
		/// This is always null in the base class; a derived type that overrides it can return the
		/// active group.
		/// </summary>
		public virtual SkillGroupTemplate currentSkillGroupTemplate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EntitySkill()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Awake()
		{
			this._transform = base.transform;
			this._entity = base.GetComponent<BaseEntity>();
			// Without a PlayManager, Awake returns early and buffController and cooldownTime stay
			// null. resetCooldownTime then has no controller to call.
			if (!MonoSingleton<PlayManager>.hasInstance())
			{
				return;
			}
			this.buffController = new BuffController(this._entity);
			this.cooldownTime = new CooldownTimeController(this._entity);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Start()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnEnable()
		{
			// Sets the one-shot aggro flag again each time the component is enabled.
			this.canApplyAoeAggro = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void hitByWeapon(GameObject go, WeaponItem weapon)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void hitByAoe(GameObject go, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void projectileImpacted(Projectile projectile)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool projectileHit(Projectile projectile, GameObject hittee)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void projectileExplode(Projectile projectile)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual BaseEntity selectNextTarget(Projectile projectile, BaseEntity target, float effectiveDistance)
		{
			// Unity's overloaded equality makes this true for a destroyed component, not only for
			// a null reference.
			if (this == null)
			{
				return null;
			}
			if (!base.isActiveAndEnabled)
			{
				return null;
			}
			if (target == null)
			{
				return null;
			}
			if (target.isDead())
			{
				return null;
			}
			// The default keeps the same target while it exists and is alive. It returns null if
			// this component is destroyed or inactive, or if the target is missing or dead.
			return target;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void disableActiveSkill(float duration)
		{
		}

		/// <summary>
		/// The excepted code goes straight to the cooldown controller; the default is
		/// DataCode.Value.Invalid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void resetCooldownTime(DataCode.Value exceptSkillCode = DataCode.Value.Invalid)
		{
			this.cooldownTime.resetAllExcept(exceptSkillCode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void skillFinished()
		{
			// Finishing a skill sets the flag again, so the next skill can apply AoE threat once
			// more.
			this.canApplyAoeAggro = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool isCastingActiveSkill(DataCode.Value skillGroupCode)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void applyAoeAggro(int threat)
		{
			// Only the first call after the flag is set reaches PlayManager. For example, three
			// AoE hits within one skill apply the threat just once.
			if (!this.canApplyAoeAggro)
			{
				return;
			}
			MonoSingleton<PlayManager>.instance.applyAoeAggroToEnemies(this._entity, threat);
			this.canApplyAoeAggro = false;
		}
	}
}
