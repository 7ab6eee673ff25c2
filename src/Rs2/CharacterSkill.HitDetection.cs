/*
 * Picks where a skill step's area effects land and finds which entities they hit. AoE positions
 * come from nearby targets or, when there are none, from random points around the caster.
 * aoeHitDetect gathers colliders with a sphere overlap or a forward sphere sweep and passes each
 * one to hitDetect. hitDetect filters the hittee, applies buffs and effect scripts into the shared
 * _effectResult, and then either sends that result over the network or applies it locally through
 * applySkillEffectResult. The scroll-boosted magic attack power is set before the effect scripts
 * run and reset to zero afterwards.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public partial class CharacterSkill : EntitySkill, ITickable
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void selectAoePositionsFromTarget() {
			// The count is the step's aoe_count, plus the used scroll count for aoeCount-type
			// scrolls; for example, 3 plus 2 scrolls gives 5.
			var aoeCount = (int)_currentStepTemplate.entry.aoe_count;

			if (_currentSkillTemplate.scrollSkillEffectType == ScrollSkillEffectType.aoeCount)
				aoeCount += _usedScrollCount;

			var positionOffset = getAoeOffset();

			var targets = getAoeTargets(
					positionOffset.z,
					_currentStepTemplate.targetType);

			if (targets == null || targets.Count == 0) {
				// Only the shortfall is filled, so positions already collected count toward the
				// total. Random points lie within radius positionOffset.z of the caster, the
				// circle's y maps to world z, and each point is snapped to a navigable position.
				var remainCount = aoeCount - _aoePositions.Count;

				for ( var i = 0; i < remainCount; i++ ) {
					var deltaPosition = Random.insideUnitCircle * positionOffset.z;

					var aoePosition = _transform.position;
					aoePosition.x += deltaPosition.x;
					aoePosition.z += deltaPosition.y;
					aoePosition = Position.navigatablePosition(aoePosition, positionOffset.z, -1);

					_aoePositions.Add(aoePosition);
				}

				return;
			}

			var targetIndex = 0;

			// Positions cycle through the targets in turn: 5 positions over 2 targets use targets
			// 0, 1, 0, 1, 0. This branch adds the full count regardless of existing positions.
			for ( var i = 0; i < aoeCount; i++ ) {
				var aoePosition = targets[targetIndex++].cachedTransform.position;
				_aoePositions.Add(aoePosition);

				if (targets.Count <= targetIndex)
					targetIndex = 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool aoeHitDetect(
				Vector3 origin,
				SkillTemplate skillTemplate,
				SkillStepTemplate skillStepTemplate,
				float radiusRate = 0) {
			// Returns false on missing inputs, a non-positive radius, an unhandled aoe type or any
			// caught exception. Returns true without detecting anything when this character is not
			// locally controlled.
			try {
				if (_character == null)
					return false;

				if (skillTemplate == null)
					return false;

				if (skillStepTemplate == null)
					return false;

				if (!_character.shouldControl())
					return true;

				var aoeRadius = skillStepTemplate.aoeRangeX;

				if (aoeRadius <= 0f)
					return false;

				// Only rates above 1 scale the radius, so the default 0 leaves it unchanged; a
				// radius of 4 at rate 1.5 becomes 6.
				if (radiusRate > 1f)
					aoeRadius *= radiusRate;

				if (skillStepTemplate.aoeType == SkillAoeType.Value.Circle) {
					Collider[] hitColliders = null;
					var hitCount = PhysicsUtil.overlapSphere(out hitColliders, origin, aoeRadius, (int)aoeLayerMask);

					for ( var k = 0; k < hitCount; k++ ) {
						var hitCollider = hitColliders[k];

						if (hitCollider != null && hitCollider.gameObject != null) {
							hitDetect(hitCollider.gameObject, skillTemplate, skillStepTemplate, true);
						}
					}

					return true;
				}

				if (skillStepTemplate.aoeType == SkillAoeType.Value.Rectangle) {
					// For rectangles, aoeRangeX is the width, so half of it is the sweep radius
					// and the origin is raised by that amount. The sign of aoeRangeZ picks forward
					// or backward and its magnitude is the sweep length: width 4 with Z of -6
					// sweeps a radius-2 sphere 6 units backward.
					aoeRadius *= 0.5f;
					origin.y += aoeRadius;

					var direction = (skillStepTemplate.aoeRangeZ > 0f)
						? _transform.forward
						: -_transform.forward;

					var distance = Mathf.Abs(skillStepTemplate.aoeRangeZ);

					RaycastHit[] hittees;
					var hitCount = PhysicsUtil.sphereCastAll(out hittees, origin, aoeRadius, direction, distance, (int)aoeLayerMask);

					for ( var k = 0; k < hitCount; k++ ) {
						var hitCollider = hittees[k].collider;

						if (hitCollider != null && hitCollider.gameObject != null) {
							hitDetect(hitCollider.gameObject, skillTemplate, skillStepTemplate, true);
						}
					}

					return true;
				}
			} catch {
			}

			return false;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool hitDetect(GameObject goHittee, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, bool isEnemyOnly = true) {
			if (goHittee == null) {
				return false;
			}

			// Characters that are not locally controlled report a hit without applying anything.
			if (!_character.shouldControl()) {
				return true;
			}

			if (skillStepTemplate == null) {
				return false;
			}

			var entityHittee = goHittee.GetComponent<BaseEntity>();

			if (entityHittee == null)
				return false;

			if (entityHittee.isDead())
				return false;

			if (!canHit(entityHittee, skillStepTemplate.targetType))
				return false;

			// The per-skill, per-hittee interval gate; advanceSkillStepIfSameSkill resets it when
			// the step changes.
			if (!_damageByInterval.check(skillTemplate, entityHittee))
				return false;

			buffController.applyActiveSkillBuffTo(entityHittee, skillTemplate, skillStepTemplate, _usedScrollCount);

			if (skillTemplate.isSkillNeedScroll() && skillTemplate.scrollSkillEffectType == ScrollSkillEffectType.attackPower) {
				_character.avatarStats.setScrollEffectedMagicAp(_usedScrollCount, skillTemplate.scrollSkillEffectRate);
			}

			// _effectResult is shared across hits, so it is cleared here to keep one hittee's
			// outcome from reaching the next. isDirty decides whether anything is delivered.
			_effectResult.reset();

			var skillLevel = skillTemplate.skillLevel;

			Singleton<EffectScriptManager>.instance.applyActiveSkillEffects(_character, entityHittee, skillStepTemplate, skillLevel, _effectResult);

			if (_effectResult.isDirty) {
				if (_character.shouldSynchronize()) {
					_character.cachedCharacterNetwork.reqSyncSkillEffectResult(_effectResult, entityHittee, skillTemplate, skillStepTemplate);
				} else {
					applySkillEffectResult(_effectResult, entityHittee, skillTemplate, skillStepTemplate);
				}
			}

			// Cleared after every hit, even when no scroll boost was set.
			_character.avatarStats.setScrollEffectedMagicAp(0, 0);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void applySkillEffectResult(EffectResult effectResult, BaseEntity entityHittee, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate) {
			// A dodge plays on the hittee, and for the attacker Counter takes precedence over
			// Parried. Damage is reported through attacked before the hittee applies the result,
			// and the follow-up coroutine then runs.
			if (effectResult.has(EffectResultState.Dodged)) {
				entityHittee.dodged();
			}

			if (effectResult.has(EffectResultState.Counter)) {
				_character.countered();
			} else if (effectResult.has(EffectResultState.Parried)) {
				_character.recoil();
			}

			if (effectResult.isDamaged()) {
				attacked(entityHittee, skillTemplate, skillStepTemplate, effectResult);
			}

			entityHittee.applyEffectResult(_character, effectResult, skillTemplate, skillStepTemplate);

			base.StartCoroutine(progressEffectResult(entityHittee, skillTemplate, effectResult));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void applyEffectResult(BaseEntity target, EffectResult effectResult, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate = null) {
			if (_effectResult.has(EffectResultState.Parried)) {
				_character.recoil();
			}

			// attacked is called only when a step template is supplied.
			var sync = skillStepTemplate != null;

			if (sync) {
				attacked(target, skillTemplate, skillStepTemplate, _effectResult);
			}

			target.applyEffectResult(_character, _effectResult, skillTemplate, skillStepTemplate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void advanceSkillStepIfSameSkill(SkillTemplate skillTemplate) {
			// Compares by reference and advances only when the same skill repeats. It stops at the
			// last step because hasStep fails.
			if ((object)skillTemplate != _prevSkillTemplate)
				return;

		    int nextStepIndex = _advancedSkillStep + 1;

		    if (!skillTemplate.hasStep(nextStepIndex))
		        return;

		    _advancedSkillStep = nextStepIndex;

			// When the current template already matches the new step, it and the interval tracking
			// are kept; otherwise the step is fetched and tracking restarts.
			if (_currentStepTemplate != null && _currentStepTemplate.step == _advancedSkillStep) {
				return;
			}

			_currentStepTemplate = skillTemplate.getStepTemplate(_advancedSkillStep);
			_damageByInterval.reset();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void activateWeapon(EntityPart.Value entityPart, bool on, bool trail) {
			// Turning a weapon on needs an active skill, but turning it off always proceeds.
			if (on && _currentSkillTemplate == null) {
				return;
			}

			WeaponItem weaponItem = null;

			switch (entityPart) {
			case EntityPart.Value.RightHand: {
					weaponItem = _equipment.rightHandWeaponItem;
					break;
				}

			case EntityPart.Value.LeftHand: {
					weaponItem = _equipment.leftHandWeaponItem;

					// The left hand falls back to the right-hand weapon.
					if (weaponItem == null)
						weaponItem = _equipment.rightHandWeaponItem;
					break;
				}

			case EntityPart.Value.RightFoot: {
					weaponItem = _equipment.rightFootWeaponItem;
					break;
				}

			case EntityPart.Value.LeftFoot: {
					weaponItem = _equipment.leftFootWeaponItem;
					break;
				}

			case EntityPart.Value.Shove: {
					weaponItem = _equipment.shoveWeaponItem;
					if (weaponItem != null)
						weaponItem.isShoveable = true;
					break;
				}

			case EntityPart.Value.Head: {
					weaponItem = _equipment.headWeaponItem;
					break;
				}

			// These parts, and any part not listed, map to no weapon, so nothing is activated.
			case EntityPart.Value.Mouse:
			case EntityPart.Value.EffectPosition:
			case EntityPart.Value.EntityPivot:
			case EntityPart.Value.Overhead50:
			    break;

			case EntityPart.Value.Tail: {
					weaponItem = _equipment.tailWeaponItem;
					break;
				}

			}

			if (weaponItem != null) {
				weaponItem.activate(on, trail);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void enableActiveSkill() {
			// Does nothing unless skills are disabled; otherwise it stops the no-skill coroutine
			// and clears its handle.
			if (!isSkillDisabled) {
				return;
			}

			StopCoroutine(_noSkillCoroutine);
			_noSkillCoroutine = null;
		}
	}
}
