/*
 * After startDelay, turns on its child trigger colliders and damages each living entity inside
 * them at most once per dotInterval. This runs until dotDuration minus startDelay has elapsed.
 * Trigger enters and exits keep a per-entity count, so an entity touching several child colliders
 * stays tracked until it has left all of them. A last-damage time per entity throttles hits, which
 * are sent through the caster's skill AoE handler. The coroutine stops early if the caster is gone
 * or play has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
	public class FireWall : SkillParticle
	{
		public float startDelay;
		public float dotDuration;
		public float dotInterval;

		private Collider[] _colliders;

		Dictionary<BaseEntity, float> _entityDamageTimeMap = new Dictionary<BaseEntity, float>();
		Dictionary<BaseEntity, int> _entityTriggerMap = new Dictionary<BaseEntity, int>();

		private void OnTriggerEnter(Collider collider)
		{
			var entity = collider.GetComponent<BaseEntity>();

			if (entity != null && !entity.isDead())
			{
				entityAdded(entity);
			}
		}

		private void OnTriggerExit(Collider collider)
		{
			var entity = collider.GetComponent<BaseEntity>();

			if (entity != null)
			{
				entityRemoved(entity);
			}
		}

		public override void start(BaseEntity caster, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
		{
			base.start(caster, skillTemplate, skillStepTemplate);

			var layer = Layers.getWeaponLayer(caster);

			gameObject.layer = layer;
			_colliders = GetComponentsInChildren<Collider>();

			NGUITools.SetChildLayer(cachedTransform, layer);

			// Colliders start disabled and both maps are cleared so no entities remain from an
			// earlier start call.
			activateColliders(false);
			_entityDamageTimeMap.Clear();
			_entityTriggerMap.Clear();

			StartCoroutine(process());

		}

		void dot(BaseEntity entity)
		{
			float lastestDamageTime;

			if (entity == null) return;

			if (entity.isDead()) return;

			// Entry records the current time, so an entity entering at 10.0 with dotInterval 0.5
			// is first hit at 10.5, not on entry.
			lastestDamageTime = _entityDamageTimeMap[entity];
			if (TimeManager.gameTime - lastestDamageTime >= dotInterval)
			{
				_entityDamageTimeMap[entity] = TimeManager.gameTime;
				hitted(entity);
			}
		}

		void activateColliders(bool on)
		{
			int i = 0;
			while (i < _colliders.Length)
			{
				_colliders[i].enabled = on;

				i++;
			}
		}

		void hitted(BaseEntity entity)
		{
			caster.cachedSkill.hitByAoe(entity.gameObject, skillTemplate, skillStepTemplate);
		}

		void entityAdded(BaseEntity entity)
		{
			// A repeat enter, such as from a second child collider, only raises the count and
			// keeps the existing damage timer.
			if (_entityDamageTimeMap.ContainsKey(entity))
			{
				_entityTriggerMap[entity] = _entityTriggerMap[entity] + 1;
			}
			else
			{
				_entityDamageTimeMap.Add(entity, TimeManager.gameTime);
				_entityTriggerMap.Add(entity, 1);
			}
		}

		void entityRemoved(BaseEntity entity)
		{
			if (_entityTriggerMap.ContainsKey(entity) == false) return;

			_entityTriggerMap[entity] = _entityTriggerMap[entity] - 1;

			// Both entries are removed only when the count reaches zero: enter A, enter B, exit A
			// leaves a count of 1 and the entity keeps taking damage.
			if (_entityTriggerMap[entity] <= 0)
			{
				_entityTriggerMap.Remove(entity);
				_entityDamageTimeMap.Remove(entity);
			}
		}

		protected virtual void processed()
		{
		}

		IEnumerator process()
		{

			float remainTime;

			yield return new WaitForSeconds(startDelay);

			activateColliders(true);

			// The active window counts from the start, so dotDuration 5 with startDelay 1 gives
			// about 4 seconds of damage, reduced by gameDeltaTime each frame.
			remainTime = dotDuration - startDelay;

			yield return null;

			while (true)
			{

				var e = _entityTriggerMap.GetEnumerator();

				while (e.MoveNext())
				{

					if (caster == null) yield break;

					if (MonoSingleton<PlayManager>.instance.isFinished) yield break;

					var entity = e.Current.Key;

					dot(entity);
				}

				remainTime -= TimeManager.gameDeltaTime;

				if (remainTime <= 0f) break;

				yield return null;
			}

			activateColliders(false);
			// Colliders are switched off before processed, the overridable hook for end-of-effect
			// work.
			processed();

		}

	} // end of Firewall
} // end of namespace
