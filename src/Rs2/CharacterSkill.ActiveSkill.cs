/*
 * Starts an active skill and runs the combo and area-of-effect steps around it. playActiveSkill
 * first calls stopAttack, then prepareSkill, spends CP and possibly scrolls, and finally fires a
 * character trigger. The combo state machine, the animation-event subscriptions and the hit
 * handling share fields such as _currentSkillTemplate, _currentStepTemplate, _usedScrollCount and
 * _aoePositions. selectAoePositionsAndSetPuller fills _aoePositions for the current step, which
 * beginAoeEffect then reads. Area offsets are parsed from the step entry's slash-separated
 * aoe_offset text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public partial class CharacterSkill : EntitySkill, ITickable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		void playActiveSkill(SkillTemplate skillTemplate, int skillNumber)
		{
			// stopAttack sets _currentSkillTemplate and _prevSkillTemplate to null, so it has to
			// run before prepareSkill assigns them, or the new template would be wiped.
			stopAttack();
			prepareSkill(skillTemplate);

			_currentSkillNumber = skillNumber;
			consumeCpBySkill(skillTemplate);

			// The scroll count is reset before consuming, so a skill that needs no scroll, or
			// finds no scroll drone, leaves it at 0 rather than reusing the last skill's count.
			// selectAoePositionsFromCaster later reads this count.
			_usedScrollCount = 0;
			_character.avatarStats.setScrollEffectedMagicAp(0, 0f);

			if (skillTemplate.isSkillNeedScroll())
			{
				consumeScrollBySkill(skillTemplate);
			}

			// Skill number 20 fires the transform trigger; every other number fires castSkill.
			if (skillNumber == 20)
			{
				_character.trigger(CharacterTriggerId.transform);
			}
			else
			{
				_character.trigger(CharacterTriggerId.castSkill);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void prepareSkill(SkillTemplate skillTemplate)
		{
			_currentSkillTemplate = skillTemplate;
			// This assignment follows the line above, so both fields end up holding the new
			// template.
			_prevSkillTemplate = _currentSkillTemplate;
			_advancedSkillStep = 0;
			// Steps are fetched from 1, while _advancedSkillStep restarts at 0.
			_currentStepTemplate = skillTemplate.getStepTemplate(1);

			if (!skillTemplate.isRangedSkill())
			{
				return;
			}

			// A ranged skill drops any earlier locked target first. Only the Fix projectile type
			// goes on to lock a new one; with no target found, the target stays null and the
			// position stays zero.
			_currentRangedSkillTarget = null;
			_currentRangedSkillTargetPosition = Vector.zero3;

			if (skillTemplate.projectileTargetType != ProjectileTargetType.Value.Fix)
			{
				return;
			}

			BaseEntity target;
			// While counterattacking, the stored counterattack target is used instead of a fresh
			// selection.
			if (_character.currentState.isCounterattacking())
			{
				target = _counterattackTarget;
			}
			else
			{
				target = selectTargetBy(skillTemplate);
			}

			if (target == null)
			{
				return;
			}

			_currentRangedSkillTarget = target;
			_currentRangedSkillTargetPosition = target.cachedTransform.position;
			_movement.lookAtNow(target.cachedTransform.position);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void consumeCpBySkill(SkillTemplate skillTemplate)
		{
		    int cp = _character.avatarStats.getNeededCp(skillTemplate);
		    _character.decreaseCp(cp);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void consumeScrollBySkill(SkillTemplate skillTemplate)
		{
			// Scrolls are spent only when this character is controlled here and has drones.
			if (!_character.shouldControl())
			{
				return;
			}

			if (!_character.hasDrones)
			{
				return;
			}

			int scrollEntryNum = skillTemplate.entry.scroll_use;

			// Only the first scroll-type drone found is asked. Its useScroll result becomes
			// _usedScrollCount, and the loop returns right after.
			foreach (KeyValuePair<DataCode.Value, DroneController> entry in _character.droneControllers)
			{
				DroneController droneController = entry.Value;
				if (droneController.droneType != DroneType.scroll)
				{
					continue;
				}

				_usedScrollCount = droneController.useScroll(scrollEntryNum);
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void takeCpBySkill(SkillTemplate skillTemplate)
		{
			// CP gained from the skill goes to the summoner when this character is a drone.
			int cp = _character.avatarStats.getTakingCp(skillTemplate);

			if (_character.isDrone)
			{
				_character.summoner.increaseCp(cp, null, false);
			}
			else
			{
				_character.increaseCp(cp, null, false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void transitComboState(ComboState comboState)
		{
			_comboState = comboState;
			ComboState state = _comboState;

			// WaitNextCombo drops a reserved next hit. None starts a reserved hit at once through
			// doComboAttack. WaitReturn sets the combo animation back to 0.
			switch (state)
			{
				case ComboState.WaitNextCombo:
					_isNextComboReserved = false;
					break;
				case ComboState.None:
					if (_isNextComboReserved)
					{
						_isNextComboReserved = false;
						doComboAttack();
					}
					break;
				case ComboState.WaitReturn:
					_animation.comboAttack(0);
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void setUpEventHandlers()
		{
			// Each call adds every handler again, so this must run once per component or callbacks
			// fire more than once. With no MecanimEventCallback in the children, no handler is
			// attached.
			MecanimEventCallback component = GetComponentInChildren<MecanimEventCallback>();
			if (null == component)
			{
				return;
			}

			component.eventAnimationShowWeapon += mevShowWeaponCallback;
			component.eventAnimationHideWeapon += mevHideWeaponCallback;
			component.eventAnimationSwapWeapon += mevSwapWeaponCallback;
			component.eventAnimationShot += mevShootCallback;
			component.eventAnimationAttackBegin += mevAttackBeginCallback;
			component.eventAnimationAttackEnd += mevAttackEndCallback;
			component.eventAnimationSpellBegin += mevSpellBeginCallback;
			component.eventAnimationSpellEnd += mevSpellEndCallback;
			component.eventAnimationSkillByGrab += this.mevSkillByGrabCallback;
			component.eventAnimationSelectTarget += mevSelectTargetCallback;
			component.eventThreatMarker += mevThreatMarkerCallback;
			component.eventCreateMotionEnd += mevCreateMotionEnd;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void stopCombo()
		{
			_isNextComboReserved = false;
			// -1 marks that no combo is running. The reservation is cleared first, so the closing
			// transition to None cannot start a new combo.
			_lastComboIndex = _currentComboIndex;
			_currentComboIndex = -1;
			_damageByInterval.reset();
			_equipment.deactivateWeapons();
			_animation.comboAttack(0);
			transitComboState(ComboState.None);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void stopAttack()
		{
			stopCombo();
			_currentSkillTemplate = null;
			_prevSkillTemplate = null;

			// The character's action is stopped only while its state is attacking.
			if (_character.currentState.isAttacking())
			{
				_character.stopAction();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void skillHitted(GameObject go, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
		{
			_character.cachedCharacterFx.playCasterHitEffect(skillStepTemplate, go.transform);

			// Damage-over-time steps pass to the dot controller and skip direct hit detection and
			// camera shake.
			if (skillStepTemplate.isDotSkill())
			{
				_dotController.startSkillDot(skillTemplate, skillStepTemplate, go.transform, Vector.zero3);
				return;
			}

			hitDetect(go, skillTemplate, skillStepTemplate, true);

			if (skillStepTemplate.shakeCondition != CameraShakeCondition.Value.Hit)
			{
				return;
			}

			// The shake reads _effectResult after hitDetect ran for this object, and needs both
			// the Hit condition and actual damage.
			if (!_effectResult.isDamaged())
			{
				return;
			}

			bool isCritical = _effectResult.isCritical();
			_fx.shakeCamera(skillStepTemplate, isCritical);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void selectAoePositionsAndSetPuller()
		{
			// The list and puller are reset on every call. The default case leaves puller null,
			// with one offset point at the caster.
			_aoePositions.Clear();
			puller = null;

			var hitType = _currentStepTemplate.hitType;

			switch (hitType)
			{
				case SkillHitType.Value.AreaOfDamageAtTarget:
					_aoePositions.Add(applyAoeOffset(getAoeTargetPosition()));
					puller = selectTargetBy(null);
					break;
				case SkillHitType.Value.AreaOfDamageAtCaster:
					_aoePositions.Add(applyAoeOffset(_transform.position));
					puller = _character;
					break;
				case SkillHitType.Value.AreaOfDamageFromCaster:
					selectAoePositionsFromCaster();
					puller = _character;
					break;
				case SkillHitType.Value.AreaOfDamageFromTarget:
					selectAoePositionsFromTarget();
					puller = selectTargetBy(null);
					break;
				default:
					_aoePositions.Add(applyAoeOffset(_transform.position));
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void beginAoeEffect(SkillStepTemplate skillStepTemplate)
		{
			if (!SkillHitType.shouldShowTargetEffect(skillStepTemplate.hitType))
			{
				return;
			}

			_fx.stopAoeTargetEffect();

			// Delayed steps play their begin effects from a coroutine, and the handle is kept in
			// _delayAoeBeginEffectCoroutine.
			if (EffectApplyType.isDelayedSkill(skillStepTemplate.effectApplyType))
			{
				_delayAoeBeginEffectCoroutine = StartCoroutine(delayAoeBeginEffect());
				return;
			}

			for (int index = 0; index < _aoePositions.Count; index++)
			{
				_fx.playAoeBeginEffect(skillStepTemplate, _aoePositions[index]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Vector3 getAoeTargetPosition()
		{
		    BaseEntity entity = selectTargetBy(null);

		    // With no target, the point is 5 units in front of the caster; facing +z from (0,0,0)
		    // gives (0,0,5).
		    return entity != null ? entity.cachedTransform.position : _transform.position + _transform.forward * 5f;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Vector3 applyAoeOffset(Vector3 position)
		{
			Vector3 aoeOffset = getAoeOffset();

			// z moves along the caster's forward axis and x along its right axis. For aoe_offset
			// "3/1.5" the point moves 3 forward and 1.5 right.
			if (aoeOffset.z != 0f)
			{
				position += _transform.forward * aoeOffset.z;
			}

			if (aoeOffset.x != 0f)
			{
				position += _transform.right * aoeOffset.x;
			}

			return position;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Vector3 getAoeOffset()
		{
			Vector3 aoeOffset = Vector.zero3;
			string offsetString = _currentStepTemplate.entry.aoe_offset;

			if (string.IsNullOrEmpty(offsetString))
			{
				return aoeOffset;
			}

			// Only the first two slash parts are read, parsed with invariant culture so '.' is the
			// decimal mark. A single value sets z only.
			string[] offsets = offsetString.Split('/');
			aoeOffset.z = System.Convert.ToSingle(offsets[0], System.Globalization.CultureInfo.InvariantCulture);

			if (offsets.Length > 1)
			{
				aoeOffset.x = System.Convert.ToSingle(offsets[1], System.Globalization.CultureInfo.InvariantCulture);
			}

			return aoeOffset;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void selectAoePositionsFromCaster()
		{
			int count = _currentStepTemplate.entry.aoe_count;
			// Scroll skills of the aoeCount type add one position per used scroll; aoe_count 2
			// with 3 scrolls gives 5.
			if (_currentSkillTemplate.scrollSkillEffectType == ScrollSkillEffectType.aoeCount)
			{
				count += _usedScrollCount;
			}

			Vector3 offset = getAoeOffset();
			// Here offset.z serves as the radius, both for finding targets and for scattering
			// random points.
			List<BaseEntity> targets = getAoeTargets(offset.z, _currentStepTemplate.targetType);

			if (targets != null)
			{
				for (int index = 0; index < targets.Count; index++)
				{
					BaseEntity target = targets[index];
					_aoePositions.Add(target.cachedTransform.position);

					if (_aoePositions.Count >= count)
					{
						break;
					}
				}
			}

			// Any shortfall is filled with random points around the caster. For example, count 5
			// with 2 targets adds 3 points, each snapped by navigatablePosition. When the targets
			// already meet the count, remainCount is 0 and nothing is added.
			int remainCount = count - _aoePositions.Count;
			for (int targetIndex = 0; targetIndex < remainCount; targetIndex++)
			{
				// The circle's y component is applied to world z, so the points spread on the
				// ground plane.
				Vector2 randomRange = Random.insideUnitCircle * offset.z;
				Vector3 position = _transform.position;
				position.x = position.x + randomRange.x;
				position.z = position.z + randomRange.y;
				position = Position.navigatablePosition(position, offset.z, -1);
				_aoePositions.Add(position);
			}
		}
	}
}
