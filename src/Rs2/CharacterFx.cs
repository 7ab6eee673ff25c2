/*
 * Plays a character's pooled particles and sounds on top of EntityFx. It attaches effects to
 * equipment points, keeps a list of looping attached effects, and shows a stun marker. It can also
 * shake the mesh and swap the outline between its normal and super-armor looks. Awake caches
 * shader property ids, the controller and the entity as a BaseCharacter, then records the
 * renderer's original outline so restoreNormalOutline can put it back. Loop effects collect in one
 * list shared by attachLoopEffects and attachMythEffects and go back to the pool when the
 * component is disabled or destroyed. Most sound hooks are empty virtuals for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public abstract class CharacterFx : EntityFx
	{
		/// <summary>
		/// Set by backupOutlineInfo from the first SkinnedMeshRenderer in the children; null when
		/// there is none.
		/// </summary>
		public SkinnedMeshRenderer characterRenderer { get; private set; }
		/// <summary>
		/// Holds the particle returned by the most recent playEffect call.
		/// </summary>
		public Particle mecanimEffect { get; private set; }

		/// <summary>
		/// Resolved once in Awake, before backupOutlineInfo, which queries the material with them.
		/// </summary>
		int _outlineWidthPropertyId;
		int _outlineColorPropertyId;

		protected CharacterController _characterController;
		protected BaseCharacter _character;
        
        /// <summary>
        /// True while a shake coroutine runs; the completion callback passed to Position.shake
        /// clears it.
        /// </summary>
        bool _isMeshShaking = false;
		
        /// <summary>
        /// True only when the shared material has both outline properties; the width and color
        /// below then hold its original values.
        /// </summary>
        bool _hasOutline = false;
		float _outlineWidth;
		Color _outlineColor;

		/// <summary>
		/// Created on first use; the particles in it stay attached until releaseLoopEffects returns
		/// them to the pool.
		/// </summary>
		List<Particle> _loopEffects = null;



		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();

	        _outlineWidthPropertyId = Shader.PropertyToID("_Outline");
	        _outlineColorPropertyId = Shader.PropertyToID("_OutlineColor");
	        _characterController = GetComponent<CharacterController>();

	        // The methods below use _character without a null check, so the entity is expected to
	        // be a BaseCharacter.
	        _character = _entity as BaseCharacter;

	        backupOutlineInfo();

	        // A MecanimEventCallback must exist in the children; its foot-down event drives
	        // footstep sounds.
	        MecanimEventCallback mecanimCallback = GetComponentInChildren<MecanimEventCallback>();
	        mecanimCallback.eventAnimationFootDown += mevFootDownCallback;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDisable()
		{
			base.OnDisable();
			
			// Releasing needs the pool manager, so without an instance the loop list is left
			// untouched.
			if( !MonoSingleton<ObjectPoolManager>.hasInstance() )
			{
				return;
			}


			releaseLoopEffects();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDestroy()
		{
			if( MonoSingleton<ObjectPoolManager>.hasInstance() )
			{
				// After OnDisable has run, the list is already empty, so this pass releases
				// nothing more.
				releaseLoopEffects();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void mevFootDownCallback()
		{
			if( QualityManager.canPlaySkillEffect() )
			{
				playFootstepSound();
			}
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playDashEffect()
		{
			if( QualityManager.canPlaySkillEffect() )
			{
				playEffectAt("FX_SM@dash", _transform);
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playEvadeEffect( int evadeStep, bool isBackStep )
		{
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playShoutSound( float shoutRate = 1f )
		{
			
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playWoundSound(bool isCritical)
		{

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playKnockUpSound()
		{

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playKnockStandSound()
		{

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playDieSound()
		{

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playTransformEffect()
		{
			
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void stopTransformEffect()
		{

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void playFootstepSound()
		{

		}

        /// <summary>
        /// The renderer may be rebuilt here, so the outline values are read again from the new
        /// material.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override void initRenderer( Transform parent )
		{
			base.initRenderer( parent );
			backupOutlineInfo();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override Particle playAttachableEffect( string effectNames, bool shouldFollowRotation )
		{
			// effectNames is slash-separated, and each name is acquired and attached in turn, with
			// the last one returned. For "A/B", A and then B are attached and B is returned. A
			// missing pool or failed acquire returns null at once, leaving earlier ones attached.
			if( string.IsNullOrEmpty(effectNames) )
			{
				return null;
			}

			AttachableParticle attachableParticle = null;

			string[] tempEffectName = effectNames.Split('/');

			int tempEffectCount = tempEffectName.Length;
			for( int i = 0; i < tempEffectCount; ++i )
			{
				string effectName = tempEffectName[i];
				ObjectPool tempPool = ObjectPoolManager.getParticlePool(effectName);
				if( tempPool == null )
				{
					return null;
				}

				attachableParticle = tempPool.acquire<AttachableParticle>();
				if( attachableParticle == null )
				{
					return null;
				}

				attachableParticle.attachTo( _character.cachedCharacterEquipment, shouldFollowRotation );
			}

			return attachableParticle;
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override Particle playBuffActEffect( BuffTemplate buffTemplate )
		{
			// The sound plays before the effect name is checked, so a buff with a sound but no
			// effect still plays it.
			playSound( buffTemplate.entry.act_sound, null );

			string effectName = buffTemplate.entry.act_effect;

			if( string.IsNullOrEmpty(effectName) == true )
			{
				return null;
			}

			ObjectPool tempPool = ObjectPoolManager.getParticlePool(effectName);
			if( tempPool == null )
			{
				return null;
			}

			Particle buffActParticle = tempPool.acquire<Particle>();
			// Attachable particles are bound to the equipment and follow rotation. Other particles
			// target the entity transform at zero offset and are started here.
			AttachableParticle attachableParticle = buffActParticle as AttachableParticle;
			if( attachableParticle != null )
			{
				attachableParticle.attachTo( _character.cachedCharacterEquipment, true );
			}
			else
			{
				buffActParticle.setTarget( _entity.cachedTransform, Vector.zero3, true );
				buffActParticle.play();
			}

			return buffActParticle;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override void playEffect( PartEffectInfo effectInfo )
		{
			// The final offset is the part's own offset plus effectInfo.offset. TransformVector
			// turns that offset into world space using the character's rotation and scale, not its
			// position.
			CharacterEquipment characterEquipment = _character.cachedCharacterEquipment;
			Transform effectTransform = characterEquipment.getEffectTransform( effectInfo.entityPart );
			Vector3 effectOffset = characterEquipment.getEffectOffset( effectInfo.entityPart );

			effectOffset += _transform.TransformVector( effectInfo.offset );

			mecanimEffect = playEffectAt( effectInfo.effectName, effectTransform, effectOffset );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playPauseEffect( string fxName, float duration )
		{
			// The scale is twice the radius, capped at 8. A radius of 2.5 gives 5, and a radius of
			// 5 gives 10, which is clamped to 8.
			float effectScale = Mathf.Min( _character.getRadius() * 2f, 8f );

			return playEffectAt( fxName, _transform, duration, effectScale );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playStunEffect( float duration )
		{
			// Only the local player hears the stun sound; the particle shows for everyone.
			if( _character.isLocalPlayer() )
			{
				playSound( "Effects_stun", null );
			}

			ObjectPool tempPool = ObjectPoolManager.getParticlePool("FX_stun");
			Particle stunEffect = tempPool.acquire<Particle>();

			// Places the marker at the controller's height above the pivot without following
			// rotation, and its lifetime matches the stun duration.
			Vector3 pos = Vector.zero3;
			pos.y += _characterController.height;
			stunEffect.setTarget( _transform, pos, false );
			stunEffect.lifeTime = duration;

			stunEffect.play();

			return stunEffect;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void playTransformReleaseEffect()
		{
			playEffectAt( "FX_transform_release", _transform );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void playConsumableItemEffect( ConsumableItemTemplate itemTemplate )
		{
			playEffectAt( itemTemplate.entry.effect_name, _character.cachedTransform );
			playSound( itemTemplate.entry.sound_name, null );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void attachLoopEffects( string effect1, string effect2, string effect3, bool isForGui = false )
		{
			Particle loopEffect = null;

			if( _loopEffects == null )
			{
				_loopEffects = new List<Particle>();
			}

			// Each spec goes through attachEffect, which returns null for an empty spec or a
			// missing pool, so only real particles are kept.
			loopEffect = attachEffect( effect1, null, isForGui );
			if( loopEffect != null )
			{
				_loopEffects.Add( loopEffect );
			}

			loopEffect = attachEffect(effect2, null, isForGui);			
			if( loopEffect != null )
			{
				_loopEffects.Add( loopEffect );
			}

			loopEffect = attachEffect( effect3, null, isForGui );
			if( loopEffect != null )
			{
				_loopEffects.Add( loopEffect );
			}

			changeLayersLoopEffects();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void attachMythEffects( string mythEffect )
		{
			if( _loopEffects == null )
			{
				_loopEffects = new List<Particle>();
			}

			Particle mythEffectInstance = attachEffect( mythEffect, null, false );
			if( mythEffectInstance != null )
			{
				_loopEffects.Add( mythEffectInstance );

				// The myth effect stops following rotation, and its z coordinate is fixed at 0.5
				// while x and y are kept.
				mythEffectInstance.shouldFollowRotation = false;

				Vector3 mythEffectPosition = mythEffectInstance.transform.position;
				mythEffectPosition.z = 0.5f;

				mythEffectInstance.setPosition( mythEffectPosition );
			}

			changeLayersLoopEffects();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void changeLayersLoopEffects()
		{
			if( _loopEffects == null )
			{
				return;
			}

			// Moves every loop effect onto the character's current layer; call it again after the
			// character changes layer.
			int characterLayer = _character.gameObject.layer;
			int loopEffectCount = _loopEffects.Count;
			for( int effectIndex = 0; effectIndex < loopEffectCount; ++effectIndex )
			{
				chagneLayersInChildren( _loopEffects[effectIndex].cachedTransform, characterLayer );
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void chagneLayersInChildren( Transform target, int layerNum )
		{
			NGUITools.SetChildLayer( target, layerNum );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void shake( float amount, float duration )
		{
			// StartCoroutine cannot run on an inactive behaviour, and the flag check allows one
			// shake at a time.
			if( !isActiveAndEnabled )
			{
				return;
			}

			if( _isMeshShaking )
			{
				return;
			}

			_isMeshShaking = true;

			StartCoroutine(Position.shake(_transform, amount, duration, () => _isMeshShaking = false));
		}
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSuperArmorOutline()
		{
			if( _hasOutline == false )
			{
				return;
			}

			// Renderer.material gives this renderer its own material instance, so the shared
			// material that held the backup stays unchanged. For example, a width of 0.01 becomes
			// 0.02.
			Material material = characterRenderer.material;

			material.SetFloat( _outlineWidthPropertyId, _outlineWidth * 2 );
			material.SetColor( _outlineColorPropertyId, Colors.superArmorOutline);
		}
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void restoreNormalOutline()
		{
			if( _hasOutline == false )
			{
				return;
			}

			Material material = characterRenderer.material;

			material.SetFloat(_outlineWidthPropertyId, _outlineWidth);
			material.SetColor(_outlineColorPropertyId, _outlineColor);
		}

		/// <summary>
		/// effectInfo has the form "name/part/scale" with an optional fourth GUI scale field. The
		/// part is parsed as UInt16, and fewer than three fields or a non-numeric part throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Particle attachEffect( string effectInfo, EquipItem equipItem = null , bool isForGui = false )
		{
			if( string.IsNullOrEmpty(effectInfo) == true )
			{
				return null;
			}
			
			string[] effectInfos = effectInfo.Split('/');
			
			string particleName = Convert.ToString( effectInfos[0] );
			EntityPart.Value entityPart = (EntityPart.Value)Convert.ToUInt16(effectInfos[1]);

			float effectScale;
			// With "fx/3/1.5/0.8", GUI use gets a scale of 0.8, and all other uses get 1.5.
			if( isForGui && effectInfos.Length > 3 )
			{
				effectScale = Convert.ToSingle( effectInfos[3], CultureInfo.InvariantCulture );
			}
			else
			{
				effectScale = Convert.ToSingle( effectInfos[2], CultureInfo.InvariantCulture );
			}

			ObjectPool effectPool = null;
			// Passing an equipItem switches lookup to the equipment particle pool.
			if( equipItem != null )
			{
				effectPool = ObjectPoolManager.getEquipParticlePool( particleName );
			}
			else
			{
				effectPool = ObjectPoolManager.getParticlePool( particleName );
			}

			if( effectPool == null )
			{
				return null;
			}

			CharacterEquipment characterEquipment = _character.cachedCharacterEquipment;
			Transform effectTransform = null;
			bool isEquipParticle = false;

			// Any part other than ThisPivot uses that part's effect transform. ThisPivot with an
			// item uses the item's transform and notifies the item, and ThisPivot without an item
			// leaves the target null.
			if( EntityPart.Value.ThisPivot != entityPart )
			{
				effectTransform = characterEquipment.getEffectTransform( entityPart );
			}
			else if( equipItem != null )
			{
				effectTransform = equipItem.cachedTransform;
				isEquipParticle = true;
			}

			Vector3 effectOffset = characterEquipment.getEffectOffset( entityPart );

			Particle effectParticle = effectPool.acquire<Particle>();
			
			effectParticle.setTarget( effectTransform, effectOffset, true );
			effectParticle.setScale( effectScale );
			
			// A sitting character gets the particle positioned and scaled but not started.
			if( _character.currentState.isSitting() == false )
			{
				effectParticle.play();
			}

			if( isEquipParticle )
			{
				equipItem.effectAttached( effectParticle );
			}

			return effectParticle;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		void backupOutlineInfo()
		{
			characterRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
			if( characterRenderer == null )
			{
				return;
			}

			// Reading sharedMaterial avoids creating an instance, and both outline properties must
			// exist before any values are stored.
			Material material = characterRenderer.sharedMaterial;
			
			if( !material.HasProperty( _outlineWidthPropertyId ) )
			{
				return;
			}

			if( !material.HasProperty( _outlineColorPropertyId ) )
			{
				return;
			}

			_hasOutline = true;
			_outlineWidth = material.GetFloat( _outlineWidthPropertyId );
			_outlineColor = material.GetColor( _outlineColorPropertyId );
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		void releaseLoopEffects()
		{
			if( _loopEffects == null )
			{
				return;
			}

			// Each non-null particle is returned to its pool, then the list is cleared so a
			// repeated call does nothing.
			int loopEffectCount = _loopEffects.Count;
			for( int indexForCount = 0; indexForCount < loopEffectCount; ++indexForCount )
			{
				Particle loopEffectParticle = _loopEffects[indexForCount];
				if( loopEffectParticle != null )
				{
					loopEffectParticle.release();
				}
			}

			_loopEffects.Clear();
		}
	}
}
