/*
 * Plays one entity's visual and audio feedback: skill casting and cast particles, AoE markers, hit
 * flashes, buff effects, camera zoom, shake and blackout, and 3D sounds. Awake caches sibling
 * components and subscribes to the animation-event callbacks, so animation events flow into the
 * sound, effect and camera methods here. Particles are taken from per-name pools via
 * ObjectPoolManager and handed back with release. The latest casting, cast, AoE and attached
 * particles and sounds are kept in fields so the stop methods can end them, and OnDisable calls
 * stopSkillEffects. The hit flash swaps the renderer's material to a tinted copy and back, and
 * _isHitFlashing blocks overlapping flashes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class EntityFx : MonoBehaviour
	{
		//--- Editor Fields ---//
		// Public
		public Material[] alternateMaterials;

		/// <summary>
		/// Template only: Awake makes a copy into _hitMaterial, so setting the flash color on the
		/// copy leaves this shared asset untouched.
		/// </summary>
		public Material hitMaterial;

		// Protected
		protected BaseEntity _entity = null;
		protected Transform _transform = null;
		protected DynamicBone _dynamicBone = null;

		/// <summary>
		/// Markers added by playAoeBeginEffect; entries can be null when no pool exists for the
		/// name. stopAoeTargetEffect releases and clears them all.
		/// </summary>
		private List<Particle> _aoeBeginParticles = new List<Particle>();
		/// <summary>
		/// Only the most recent casting particle and sound are tracked. A new cast overwrites these
		/// fields, and the stop methods can then reach only the newest ones.
		/// </summary>
		private Particle _lastCastingParticle = null;
		private PlaySoundResult _lastCastingSoundResult = null;
		private Particle _lastCastParticle = null;
		private PlaySoundResult _lastCastSoundResult = null;
		private Particle _lastAoeParticle = null;
		/// <summary>
		/// Shared by the casting and cast paths, so it holds whichever attached effect started
		/// last.
		/// </summary>
		private Particle _attachedParticle = null;
		private bool _isHitFlashing = false;
		/// <summary>
		/// Captured once, only while still null, so a later capture during a flash cannot record
		/// the hit material as the original.
		/// </summary>
		private Material _origMaterial = null;
		private Material _hitMaterial = null;
		/// <summary>
		/// Written by zoom-begin and read by zoom-end. Begin must run first for the restore to
		/// return to the real earlier distance.
		/// </summary>
		private float _prevCameraDistance = 0.0f;

		//--- Magic Methods ---//
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Awake()
		{
			// _entity is used without null checks throughout, so a BaseEntity on the same
			// GameObject is a precondition. _dynamicBone may be null and is checked before use.
			this._entity = this.GetComponent<BaseEntity>();
			this._transform = this.transform;
			this._dynamicBone = this.GetComponent<DynamicBone>();

			// Unity's GetComponentInChildren also checks this GameObject itself. Without the
			// component, no animation events reach this class.
			MecanimEventCallback mevCallback = this.GetComponentInChildren<MecanimEventCallback>();
			if(mevCallback != null)
			{
				mevCallback.eventPlaySound += new MecanimEventCallback.PlaySoundDelegate(mevPlaySoundCallback);
				mevCallback.eventPlayEffect += new MecanimEventCallback.PlayEffectDelegate(mevPlayEffectCallback);
				mevCallback.eventCameraZoomBegin += new MecanimEventCallback.CameraZoomBeginDelegate(mevCameraZoomBeginCallback);
				mevCallback.eventCameraZoomEnd += new MecanimEventCallback.CameraZoomEndDelegate(mevCameraZoomEndCallback);
				mevCallback.eventPlayVictoryVoice += new MecanimEventCallback.PlayVictoryVoicecDelegate(mevPlayVictoryVoiceCallback);
				mevCallback.eventCameraShake += new MecanimEventCallback.CameraShakeDelegate(mevCameraShakeCallback);
			}

			if(this.hitMaterial != null)
			{
				this._hitMaterial = new Material(this.hitMaterial);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Start()
		{
			// Unity runs Awake, then OnEnable, then Start. The first OnEnable therefore finds
			// _origMaterial still null, and this call is what records the renderer's starting
			// material.
			this.setOriginalMaterial();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnEnable()
		{
			// Also clears _isHitFlashing. If a flash was cut off before restoring, this puts back
			// the material and lets new flashes start.
			this.restoreOriginalMaterial();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDisable()
		{
			// Ends casting, cast and AoE-end effects. AoE begin markers and the attached particle
			// are left alone.
			this.stopSkillEffects();
		}

		//--- Methods ---//
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void mevPlayEffectCallback(string args)
		{
			// Lobby characters ignore animation effect events. PartEffectInfo parses the event's
			// argument string, and the base playEffect does nothing with it.
			if(!this._isLobbyCharacter)
			{
				PartEffectInfo info = new PartEffectInfo(args);
				this.playEffect(info);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void mevPlaySoundCallback(string groupName)
		{
			if(!this._isLobbyCharacter)
			{
				// Pass skill voices if the casting is in progress
				if(!this.shouldMuteSkillVoice(groupName))
				{
					this.playSound(groupName);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void mevPlayVictoryVoiceCallback() 
		{
			if(MonoSingleton<PlayManager>.hasInstance())
			{
				// Entities that are not players pass this check, and so does the local player.
				// Other players' entities never trigger the voice, and tutorial stages skip it.
				if(!this._entity.isPlayer || this._entity.isLocalPlayer())
				{
					if(MonoSingleton<SceneManager>.instance.currentStageType != StageType.Value.Tutorial) 
					{
						MonoSingleton<PlayManager>.instance.clearResultAnalysis.playVictoryVoice();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void mevCameraZoomBeginCallback(string args)
		{
			if(QualityManager.canZoomCameraBySkill())
			{
				if(!this._entity.isPlayer || this._entity.isLocalPlayer())
				{
					MainPlayCamera camera = MonoSingleton<MainPlayCamera>.instance;
					// Saves the current distance so the matching zoom-end can return to it.
					this._prevCameraDistance = camera.currentDistance;

					CameraZoomInfo info = new CameraZoomInfo(args);
					camera.zoom(info.distance, info.speed);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void mevCameraZoomEndCallback(string args)
		{
			if(QualityManager.canZoomCameraBySkill())
			{
				if(!this._entity.isPlayer || this._entity.isLocalPlayer())
				{
					CameraZoomInfo info = new CameraZoomInfo(args);
					// Only the speed comes from the end event's arguments. The target distance is
					// the one saved at zoom-begin.
					MonoSingleton<MainPlayCamera>.instance.zoom(this._prevCameraDistance, info.speed);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void mevCameraShakeCallback(string args)
		{
			// Unlike shakeCamera, this path has no quality gate. It applies the player check and
			// then shakes.
			if(!this._entity.isPlayer || this._entity.isLocalPlayer())
			{
				CameraShakeInfo info = new CameraShakeInfo(args);
				MonoSingleton<MainPlayCamera>.instance.playShake(info.amount, info.duration);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void initRenderer(Transform parent)
		{
			// parent is not used here. The material is captured only if none was captured yet.
			this.setOriginalMaterial();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playSpawnEffect()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void playDespawnEffect()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual Particle playAttachableEffect(string effectNames, bool shouldFollowRotation)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual Particle playBuffActEffect(BuffTemplate buffTemplate)
		{
			Schemas.buff_t entry = buffTemplate.entry;
			this.playSound(entry.act_sound);

			// Follows the entity's cached transform and its rotation. Returns null when the effect
			// name is empty or has no pool.
			return this.playEffectAt(entry.act_effect, this._entity.cachedTransform, 0.0f, 1.0f, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void playEffect(PartEffectInfo effectInfo)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void setLoopEffets()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void useAlternativeMaterial()
		{
			if(this._entity.cachedRenderer != null && this.alternateMaterials.Length > 0)
			{
				// Only the first alternate is ever applied. _origMaterial is not updated here, so
				// a later hit flash restores whatever material was captured first.
				this._entity.cachedRenderer.material = this.alternateMaterials[0];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void enableDynamicBone(bool on)
		{
			if(this._dynamicBone != null)
			{
				this._dynamicBone.enabled = on;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playParryEffect(WeaponItem weaponItem, bool isParried)
		{
			if(weaponItem == null)
			{
				return;
			}

			// A null weapon plays nothing. isParried does not change the sound chosen here.
			this.playSound(weaponItem.equipTemplate.entry.block_sound);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playHitFlashEffect(bool isCritical)
		{
			// A hit during an active flash is dropped, not queued, even when it is critical.
			if(!this._isHitFlashing)
			{
				this.StartCoroutine(this.doPlayHitEffect(isCritical));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playGroundSmokeEffect()
		{
			// Placed at the current position without following the entity afterwards.
			this.playEffectAt("fx_ground_smoke", this._transform.position);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playAoeBeginEffect(SkillStepTemplate skillStempTemplate, Vector3 at)
		{
			string effectName = skillStempTemplate.entry.aoe_begin_effect;

			if(!string.IsNullOrEmpty(effectName))
			{
				float range = skillStempTemplate.aoeRangeX;
				// The AoE's X range becomes the marker scale. A lifeTime of 0 keeps the particle's
				// own lifetime.
				Particle particle = this.playThreatMarker(effectName, at, 0.0f, range);
				this._aoeBeginParticles.Add(particle);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stopAoeTargetEffect()
		{
			// The null check covers markers that came back null from a missing pool.
			for(var i = 0; i < this._aoeBeginParticles.Count; ++i)
			{
				Particle particle = this._aoeBeginParticles[i];
				if(particle != null)
				{
					particle.release();
				}
			}

			this._aoeBeginParticles.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playCastingEffect(SkillTemplate skillTemplate, string castingEffectName = "")
		{
			// Old references are dropped, not released. An early return then leaves no stale
			// handle for stopCastingEffect to act on.
			this._lastCastingParticle = null;
			this._lastCastingSoundResult = null;
			this._attachedParticle = null;

			if(skillTemplate == null)
			{
				return null;
			}

			this.playBlackoutEffect(skillTemplate);

			string soundName = skillTemplate.entry.casting_sound;
			// Unlike the animation-event path, this checks the skill template's own group, not the
			// entity's current group.
			if(!skillTemplate.groupTemplate.shouldMuteSkillVoice(soundName))
			{
				// for muting the skill voice when casting a skill using ally hero
				this._lastCastingSoundResult = this.playSoundAndGetResult(soundName);
			}

			this._attachedParticle = this.playAttachableEffect(skillTemplate.entry.casting_weapon_effect, true);

			// A non-empty override wins. For example, passing "" falls back to
			// entry.casting_effect.
			string effectName = (string.IsNullOrEmpty(castingEffectName) == true) ? skillTemplate.entry.casting_effect : castingEffectName;
			if(string.IsNullOrEmpty(effectName))
			{
				return null;
			}

			this._lastCastingParticle = this.playEffectAt(effectName, this._transform, 0.0f, 1.0f, true);
			return this._lastCastingParticle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playCastEffect(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Transform at, float delay = 0.0f)
		{
			if(skillStepTemplate == null)
			{
				return;
			}

			// Runs as a coroutine on this component so the delay can elapse, and it does not run
			// past this GameObject's deactivation.
			this.StartCoroutine(this.doPlayCastEffect(skillTemplate, skillStepTemplate, at, delay));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playAoeEffect(SkillStepTemplate skillStepTemplate, Vector3 at)
		{
			string effectName = null;
			// Reset even when no effect plays, so stopSkillEffects never releases an older AoE
			// particle.
			this._lastAoeParticle = null;

			if(skillStepTemplate != null)
			{
				effectName = skillStepTemplate.entry.aoe_end_effect;
			}

			if(!string.IsNullOrEmpty(effectName))
			{
				this._lastAoeParticle = this.playEffectAt(effectName, at);
				return this._lastAoeParticle;
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playBlockSound()
		{
			this.playSound("parry");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playCasterHitEffect(SkillStepTemplate skillStepTemplate, Transform at)
		{
			if(skillStepTemplate == null)
			{
				return;
			}

			if(QualityManager.canPlaySkillEffect())
			{
				this.playSound(skillStepTemplate.entry.caster_hit_sound);

				string effectName = skillStepTemplate.entry.caster_hit_effect;
				if(!string.IsNullOrEmpty(effectName))
				{
					this.playEffectAt(effectName, at, 0.0f, 1.0f, true);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playCasteeHitEffect(SkillStepTemplate skillStepTemplate, BaseEntity attacker, EffectResult effectResult = null)
		{
			if(skillStepTemplate == null)
			{
				return;
			}

			if(!QualityManager.canPlaySkillEffect())
			{
				return;
			}

			bool isParried = false;

			if(effectResult != null)
			{
				// NoFX suppresses both sound and effect. Parried mutes only the hit sound, and the
				// effect still plays.
				bool isNoFx = effectResult.has(EffectResultState.NoFX);

				if(isNoFx)
				{
					return;
				}

				isParried = effectResult.has(EffectResultState.Parried);
			}

			// Play Sound
			if(!isParried)
			{
				this.playSound(skillStepTemplate.entry.castee_hit_sound);
			}

			string effectName = skillStepTemplate.selectCasteeHitEffect();
			if(string.IsNullOrEmpty(effectName))
			{
				return;
			}

			Vector3 myPosition = this._entity.effectPosition.position;
			// attacker must be non-null whenever an effect name was selected.
			Vector3 attackerPosition = attacker.effectPosition.position;

			Vector3 direction = (attackerPosition - myPosition);
			// Places the effect toward the attacker, capped at the midpoint. With the points 4
			// apart, the cap is 2; an entity radius of 1.5 gives 1.2, so the effect sits 1.2
			// toward the attacker. A radius of 3 gives 2.4, which clamps to 2. When both points
			// coincide, the normalized direction is zero and the effect stays at the entity's own
			// point.
			float distance = direction.magnitude * 0.5f;

			float radius = this._entity.getRadius() * 0.8f;
			if(radius > distance)
			{
				radius = distance;
			}

			myPosition += (direction.normalized * radius);

			this.playEffectAt(effectName, myPosition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PlaySoundResult playBuffSound(BuffTemplate buffTemplate)
		{
			if(!QualityManager.canPlaySkillEffect())
			{
				return null;
			}

			// Returns null when quality blocks effects or the sound name is empty. The caller owns
			// the result and can stop it with stopSound.
			PlaySoundResult soundResult = this.playSoundAndGetResult(buffTemplate.entry.sound);
			return soundResult;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playBuffApplyEffect(BuffTemplate buffTemplate)
		{
			if(!QualityManager.canPlaySkillEffect())
			{
				return;
			}

			this.playSound(buffTemplate.entry.apply_sound);

			string effect = buffTemplate.entry.apply_effect;
			if(!string.IsNullOrEmpty(effect))
			{
				string partStr = effect;
				float delay = 0.0f;
				// The text is split at the first slash. For example, "spark/0.5" plays "spark" and
				// passes 0.5 as the third, lifeTime argument. Invariant culture makes "0.5" parse
				// the same on every locale, and text that is not a number makes Convert.ToSingle
				// throw.
				int index = effect.IndexOf('/');
				if(index >= 0)
				{
					partStr = effect.Substring(0, index);
					delay = System.Convert.ToSingle(effect.Substring(index + 1), System.Globalization.CultureInfo.InvariantCulture);
				}

				Vector3 pos = this._entity.effectPosition.position;
				this.playEffectAt(partStr, pos, delay);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stopCastingEffect()
		{
			// Fields are nulled after stopping, so repeat calls do nothing. Sounds fade over 0.3
			// seconds instead of cutting off.
			if(this._lastCastingParticle != null)
			{
				this.releaseParticle(this._lastCastingParticle);
				this._lastCastingParticle = null;
			}

			if(this._lastCastingSoundResult != null)
			{
				this.fadeOutSound(this._lastCastingSoundResult, 0.3f);
				this._lastCastingSoundResult = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stopSkillEffects()
		{
			this.stopCastingEffect();

			if(this._lastCastParticle != null)
			{
				this.releaseParticle(this._lastCastParticle);
				this._lastCastParticle = null;
			}

			if(this._lastCastSoundResult != null)
			{
				this.fadeOutSound(this._lastCastSoundResult, 0.3f);
				this._lastCastSoundResult = null;
			}

			if(this._lastAoeParticle != null)
			{
				this.releaseParticle(this._lastAoeParticle);
				this._lastAoeParticle = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stopAttachedEffect()
		{
			// releaseParticle tolerates null, so calling this with nothing attached is harmless.
			this.releaseParticle(this._attachedParticle);
			this._attachedParticle = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stopSound(PlaySoundResult soundResult, float fadeOutTime = 0.3f)
		{
			this.fadeOutSound(soundResult, fadeOutTime);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void shakeCamera(SkillStepTemplate skillStepTemplate, bool isCritical = false)
		{
			if(!QualityManager.canShakeCameraBySkill())
			{
				return;
			}

			// Only entities this client controls, or monsters, shake the camera.
			if(!this._entity.shouldControl() && !this._entity.isMonster)
			{
				return;
			}

			float shakeAmount = skillStepTemplate.shakeAmount;
			float shakeDuration = skillStepTemplate.shakeDuration;
			if(isCritical)
			{
				// For example, a 0.5 amount and 0.3 s duration become 0.6 and 0.36 s.
				shakeAmount *= 1.2f;
				shakeDuration *= 1.2f;
			}

			MonoSingleton<MainPlayCamera>.instance.playShake(shakeAmount, shakeDuration);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playThreatMarker(string effectName, Vector3 at, float lifeTime = 0.0f, float scale = 1.0f)
		{
			Particle particle = this.playEffectAt(effectName, at, lifeTime, scale);
			ThreatMarker tm = (particle != null) ? particle.GetComponent<ThreatMarker>() : null;
			if(tm != null)
			{
				// Requires a PlayManager with a local player. The color depends on whether that
				// player is hostile to this entity.
				bool isHostile = MonoSingleton<PlayManager>.instance.localPlayer.isHostileTo(this._entity);
				tm.setColor(isHostile ? Colors.hostileMarker : Colors.allyMarker);
			}

			return particle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playEffectAt(string effectName, Transform target, float lifeTime = 0.0f, float scale = 1.0f, bool shouldFollowRotation = true)
		{
			// Uses no offset from the target.
			return this.playEffectAt(effectName, target, Vector.zero3, lifeTime, scale, shouldFollowRotation);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playEffectAt(string effectName, Transform target, Vector3 offset, float lifeTime = 0.0f, float scale = 1.0f, bool shouldFollowRotation = true)
		{
			if(string.IsNullOrEmpty(effectName))
			{
				return null;
			}

			// Unknown effect names have no pool, so the call yields null instead of throwing.
			ObjectPool objectPool = ObjectPoolManager.getParticlePool(effectName);
			if(objectPool == null)
			{
				return null;
			}

			Particle particle = objectPool.acquire<Particle>();
			particle.setTarget(target, offset, shouldFollowRotation);

			// A lifeTime of zero or less leaves the particle's own lifetime in place.
			if(lifeTime > 0.0f)
			{
				particle.setLifeTime(lifeTime);
			}

			particle.setScale(scale);
			particle.play();

			return particle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Particle playEffectAt(string effectName, Vector3 position, float lifeTime = 0.0f, float scale = 1.0f)
		{
			if(string.IsNullOrEmpty(effectName))
			{
				return null;
			}

			// As in the Transform overload, a missing pool yields null. The particle takes
			// this entity's facing, not the target's.
			ObjectPool objectPool = ObjectPoolManager.getParticlePool(effectName);
			if(objectPool == null)
			{
				return null;
			}

			Particle particle = objectPool.acquire<Particle>();
			particle.setPosition(position);
			particle.setRotation(this._transform.rotation);

			if(lifeTime > 0.0f)
			{
				particle.setLifeTime(lifeTime);
			}

			particle.setScale(scale);
			particle.play();

			return particle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void playSound(string groupName, Transform at = null)
		{
			if(!string.IsNullOrEmpty(groupName))
			{
				if(at == null)
				{
					at = this._transform;
				}

				// The pitch is reset to the default 1.0 before each play, which undoes any earlier
				// pitch change on this group.
				this.changeSoundPitch(groupName);
				// Fire-and-forget returns no handle. Use playSoundAndGetResult when the sound must
				// be stopped later.
				MonoSingleton<AudioManager>.instance.playSound3DAtTransformAndForget(groupName, at);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PlaySoundResult playSoundAndGetResult(string groupName, Transform at = null)
		{
			if(!string.IsNullOrEmpty(groupName))
			{
				if(at == null)
				{
					at = this._transform;
				}
				this.changeSoundPitch(groupName);

				return MonoSingleton<AudioManager>.instance.playSound3DAtTransform(groupName, at);
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stopSound(string groupName)
		{
			MonoSingleton<AudioManager>.instance.stopEffectSound(groupName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void changeSoundPitch(string groupName, float pitch = 1.0f)
		{
			MonoSingleton<AudioManager>.instance.changeVariationPitch(groupName, pitch);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setLobbyCharacter()
		{
			this._isLobbyCharacter = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void playBlackoutEffect(SkillTemplate skillTemplate)
		{
			// Only the local player's casts darken the screen, and only if the skill's blackout
			// info is valid and quality allows it.
			if(!this._entity.isLocalPlayer()) 
			{ 
				return;
			}

			SkillBlackoutInfo blackoutInfo = skillTemplate.blackoutInfo;
			if(blackoutInfo.isValid())
			{
				if(QualityManager.canBlackOutBySkill())
				{
					MonoSingleton<MainPlayCamera>.instance.playBlackout(skillTemplate.blackoutInfo.delay, skillTemplate.blackoutInfo.duration, skillTemplate.blackoutInfo.maxFadeoutTime, false);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void releaseParticle(Particle particle)
		{
			// The isReleased check stops a particle that was already released from going back to
			// its pool a second time.
			if(particle != null && !particle.isReleased())
			{
				particle.release();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void fadeOutSound(PlaySoundResult soundResult, float fadeOutTime = 0.3f)
		{
			// No fade happens when the sound never played, since then there is no acting
			// variation.
			if(soundResult != null && soundResult.SoundPlayed)
			{
				soundResult.ActingVariation.FadeOutNow(fadeOutTime);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setOriginalMaterial()
		{
			if(this._origMaterial == null && this._entity.cachedRenderer != null)
			{
				this._origMaterial = this._entity.cachedRenderer.material;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator doPlayCastEffect(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Transform at, float delay)
		{
			if(delay > 0.0f)
			{
				yield return new WaitForSeconds(delay);
			}

			// Reset after the wait, so a stop issued during the delay does not see this cast's
			// particles, which start only afterwards.
			this._lastCastParticle = null;
			this._lastCastSoundResult = null;
			this._attachedParticle = null;

			string soundName = skillStepTemplate.entry.cast_sound;
			if(!skillTemplate.groupTemplate.shouldMuteSkillVoice(soundName))
			{
				// for muting the skill voice when casting a skill using ally hero
				this._lastCastSoundResult = this.playSoundAndGetResult(soundName);
			}
			this._attachedParticle = this.playAttachableEffect(skillStepTemplate.entry.cast_weapon_effect, true);

			string castEffect = skillStepTemplate.entry.cast_effect;
			if(!string.IsNullOrEmpty(castEffect))
			{
				this._lastCastParticle = this.playEffectAt(castEffect, at, 0.0f, 1.0f, true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator doPlayHitEffect(bool isCritical)
		{
			if(this._entity.cachedRenderer == null)
			{
				// With no renderer, the coroutine ends before setting _isHitFlashing.
				yield break;
			}

			if(this._origMaterial == null)
			{
				this.setOriginalMaterial();
			}

			this._isHitFlashing = true;

			Color color = Color.white;
			// Normal hits flash white for 0.02 s, and critical hits flash red for 0.04 s.
			YieldInstruction wait = hitEffectWaiting;
			if(isCritical)
			{
				color = Color.red;
				wait = criticalHitEffectWaiting;
			}

			this._hitMaterial.color = color;
			this._entity.cachedRenderer.material = this._hitMaterial;
			yield return wait;
			// Restoring also clears _isHitFlashing, which lets the next hit flash start.
			this.restoreOriginalMaterial();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void restoreOriginalMaterial()
		{
			if(this._origMaterial != null)
			{
				// _origMaterial is only ever set while the renderer exists, so it is assumed
				// present here.
				this._entity.cachedRenderer.material = this._origMaterial;
			}
			this._isHitFlashing = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool shouldMuteSkillVoice(string groupName)
		{
			SkillGroupTemplate skillGroupTemplate = this._entity.cachedSkill.currentSkillGroupTemplate;

			// for muting the skill voice when casting a skill using ally hero
			if(skillGroupTemplate == null)
			{
				// With no current skill group, nothing is muted.
				return false;
			}

			return skillGroupTemplate.shouldMuteSkillVoice(groupName);
		}

		//--- Static Fields ---//
		private static readonly YieldInstruction hitEffectWaiting = new WaitForSeconds(0.02f);
		/// <summary>
		/// Shared, cached wait objects are reused on every flash instead of being allocated each
		/// time.
		/// </summary>
		private static readonly YieldInstruction criticalHitEffectWaiting = new WaitForSeconds(0.04f);

		/// <summary>
		/// Set by setLobbyCharacter. Once true, animation-event sounds and effects are ignored.
		/// </summary>
		private bool _isLobbyCharacter = false;
	}
}
