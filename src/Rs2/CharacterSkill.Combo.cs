/*
 * Runs a character's attack combo and ranged-skill helpers. A coroutine calls updateComboState
 * once per frame. That method steps _comboState through start, finish, next-combo and return
 * phases by reading the animator's normalized time, and calls stopAttack when the character stops
 * attacking or goes back to idle. getAndSetComboIndex continues a chain when a new attack starts
 * within half a second of the previous one. The other helpers pick projectile aim points and hit
 * origins, decide whether an entity matches a skill's target type, and check whether a skill can
 * be cast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public partial class CharacterSkill : EntitySkill, ITickable
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void updateComboState()
		{
			// A dead character's combo state is left untouched, so no phase advances and
			// stopAttack is not called.
			if (_character.isDead())
			{
				return;
			}

			if (_comboState == ComboState.None)
			{
				return;
			}

			// Every phase needs the character to still be in an attacking state, so leaving that
			// state ends the attack before any phase logic runs.
			if (!_character.currentState.isAttacking())
			{
				stopAttack();
				return;
			}

			if (_comboState == ComboState.WaitStartCombo)
			{
				// The combo clip has to actually start playing; if it has not started by
				// _attackStartExpiredAt (seconds since level load), the attack is dropped.
				if (_animation.isComboAttacking(_currentComboIndex))
				{
					transitComboState(ComboState.WaitFinishCombo);
				}
				else if (Time.timeSinceLevelLoad >= _attackStartExpiredAt)
				{
					stopAttack();
				}
			}
			else if (_comboState == ComboState.WaitFinishCombo)
			{
				// The clip stopped before the threshold was reached, so the combo skips straight
				// to waiting for idle.
				if (!_animation.isComboAttacking(_currentComboIndex))
				{
					transitComboState(ComboState.WaitReturn);
					return;
				}

				bool isLastCombo = isLastComboIndex(_currentComboIndex);
				float animationLength = 0f;
				float normalizedTime = 0f;
				_animation.getCurrentAnimationInfo(ref animationLength, ref normalizedTime);

				// The threshold is a normalized time. A non-last combo is released 0.2 s before
				// its clip ends, e.g. a 1.0 s clip gives 0.8/1.0 = 0.8 and a 0.5 s clip gives
				// 0.3/0.5 = 0.6. The last combo uses 0.9 whatever the clip length.
				float threshold = animationLength;
				if (isLastCombo)
				{
					threshold *= 0.9f;
				}
				else
				{
					threshold -= 0.2f;
				}
				threshold /= animationLength;

				if (normalizedTime >= threshold)
				{
					if (isLastCombo)
					{
						transitComboState(ComboState.WaitReturn);
					}
					else
					{
						transitComboState(ComboState.WaitNextCombo);
					}
				}
			}
			else if (_comboState == ComboState.WaitNextCombo)
			{
				if (!_animation.isComboAttacking(_currentComboIndex))
				{
					transitComboState(ComboState.WaitReturn);
					return;
				}

				float animationLength = 0f;
				float normalizedTime = 0f;
				_animation.getCurrentAnimationInfo(ref animationLength, ref normalizedTime);

				// The next-combo window lasts until the clip fully completes. If a next combo was
				// reserved, the state drops to None, which makes updateComboState return early
				// until the state is set again.
				if (normalizedTime >= 1f)
				{
					if (_isNextComboReserved)
					{
						transitComboState(ComboState.None);
					}
					else
					{
						transitComboState(ComboState.WaitReturn);
					}
				}
			}
			else if (_comboState == ComboState.WaitReturn)
			{
				// The attack ends only once the idle animation is playing again.
				if (_animation.isIdling(false))
				{
					stopAttack();
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private float adjustProjectileY(BaseEntity target, float yFire, float ySource)
		{
			// With no target, the shot stays at the fire height.
			if (target == null)
			{
				return yFire;
			}

			Vector3 originalPosition = target.cachedTransform.position;
			float yTarget = originalPosition.y;
			float yAdjusted = yTarget + target.initialEffectPositionY;
			float distance = Mathf.Abs(yTarget - ySource);

			// When target and caster stand within 0.1 of the same ground height and the target's
			// effect point is above the muzzle, the aim is clamped to the muzzle. For example,
			// source y 0, target y 0.05, offset 1.2 and fire y 1.0 give 1.25, which is clamped to
			// 1.0.
			if (distance < 0.1f && yAdjusted > yFire)
			{
				yAdjusted = yFire;
			}

			return yAdjusted;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool canHit(BaseEntity entityHittee, SkillTargetType.Value targetType)
		{
			Player summonerPlayer = default, thisPlayer = default;

			// Checks run in order and the first match decides. Enemy target types look only at
			// hostility and invincibility.
			if (SkillTargetType.isToEnemy(targetType))
			{
				if (_character.isHostileTo(entityHittee))
				{
					return !entityHittee.isInvincible();
				}
				return false;
			}

			if (SkillTargetType.shouldIncludeCaster(targetType) && entityHittee == _character)
			{
				return true;
			}

			if (SkillTargetType.shouldIncludePartyMembers(targetType) && isPartyMember(entityHittee))
			{
				return true;
			}

			// Ally types skip breakable entities; a non-breakable hostile entity returns false
			// here, before the summoner checks run.
			if (SkillTargetType.isToAlly(targetType) && !entityHittee.isBreakable)
			{
				return !_character.isHostileTo(entityHittee);
			}

			// Summoner and supporter checks apply only to non-monster characters.
			if (!_character.isMonster)
			{
				if (_character.summoner != null)
				{
					summonerPlayer = _character.summoner as Player;
					if (SkillTargetType.shouldIncludeSummoner(targetType) && !summonerPlayer.isDummy && summonerPlayer == entityHittee)
					{
						return true;
					}

					if (SkillTargetType.shouldIncludeSupporter(targetType) && summonerPlayer.hasSupporter(entityHittee))
					{
						return true;
					}
				}
				else if (SkillTargetType.shouldIncludeSupporter(targetType) && _character.isPlayer)
				{
					thisPlayer = _character as Player;
					if (thisPlayer.hasSupporter(entityHittee))
					{
						return true;
					}
				}
			}

			// The summonee check comes last; any entity that matched nothing above is rejected.
			if (SkillTargetType.shouldIncludeSummonee(targetType))
			{
				return _character.isSummonerOf(entityHittee);
			}

			return false;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Vector3 getProjectileTargetPosition(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Vector3 firePosition)
		{
			// A step distance of zero or less falls back to the skill's effective distance.
			float targetDistance = skillStepTemplate.entry.projectile_distance;
			if (targetDistance <= 0f)
			{
				targetDistance = skillTemplate.entry.effective_distance;
			}

			Vector3 originalPosition = Vector.zero3;
			// Fix targeting aims at the position stored for the ranged target; other types follow
			// the target's current position.
			if (skillTemplate.projectileTargetType == ProjectileTargetType.Value.Fix)
			{
				if (_currentRangedSkillTarget != null)
				{
					originalPosition = _currentRangedSkillTargetPosition;
				}
			}
			else if (_currentRangedSkillTarget != null)
			{
				originalPosition = _currentRangedSkillTarget.cachedTransform.position;
			}

			// A zero vector means no aim point was found, so the shot aims targetDistance ahead
			// along the caster's facing.
			if (originalPosition == Vector.zero3)
			{
				originalPosition = _transform.position + _transform.forward * targetDistance;
			}

			if (SkillProjectileType.isStrait(skillStepTemplate.projectileType))
			{
				if (SkillProjectileType.isHorizontal(skillStepTemplate.projectileType))
				{
					// Horizontal straight shots raise the aim point by the muzzle's height above
					// the pivot, so the path stays level.
					float yDelta = firePosition.y - _transform.position.y;
					originalPosition.y += yDelta;
				}
				else
				{
					originalPosition.y = adjustProjectileY(_currentRangedSkillTarget, firePosition.y, _transform.position.y);
				}

				Vector3 entityDirection = (originalPosition - firePosition).normalized;
				// For non-drones, an aim direction whose dot product with the facing is below 0.3
				// (about 72.5° off) is replaced by the facing.
				if (!_character.isDrone)
				{
					Vector3 targetDirection = _transform.forward;
					float dot = Vector3.Dot(entityDirection, targetDirection);
					if (dot < 0.3f)
					{
						entityDirection = targetDirection;
					}
				}

				// The result is a point targetDistance away along the direction, not the target
				// itself.
				return entityDirection * targetDistance + firePosition;
			}

			if (SkillProjectileType.isLob(skillStepTemplate.projectileType))
			{
				// Lob aiming uses only the horizontal offset from the caster's pivot.
				Vector3 distanceNormalized = originalPosition - _transform.position;
				distanceNormalized.y = 0f;

				if (SkillProjectileType.isToDistance(skillStepTemplate.projectileType))
				{
					// To-distance lobs land at full range with the fire position's y set to 0.
					firePosition.y = 0f;
					return distanceNormalized.normalized * targetDistance + firePosition;
				}

				// Other lobs are capped at targetDistance from the caster. Within range they land
				// 1.5 beyond the target, e.g. a target 4 away with range 10 lands 5.5 out.
				float magnitude = distanceNormalized.magnitude;
				distanceNormalized.Normalize();
				if (magnitude > targetDistance)
				{
					return distanceNormalized * targetDistance + _transform.position;
				}

				return originalPosition + distanceNormalized * 1.5f;
			}

			// Projectile types that are neither straight nor lob get a zero vector.
			return Vector.zero3;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Vector3 getHitPosition(EntityPart.Value entityPart)
		{
			// Hands use the tip of the weapon item for that part; the pivot cases use the
			// transform position.
			switch (entityPart)
			{
				case EntityPart.Value.RightHand:
					return _equipment.getWeaponItem(entityPart).tip.position;
				case EntityPart.Value.LeftHand:
					return _equipment.getWeaponItem(entityPart).tip.position;
				case EntityPart.Value.EffectPosition:
					return _character.effectPosition.position;
				case EntityPart.Value.EntityPivot:
					return _transform.position;
				case EntityPart.Value.Overhead50:
					return _transform.position;
				case EntityPart.Value.Mouse:
				case EntityPart.Value.Shove:
				case EntityPart.Value.Tail:
				default:
					break;
			}

			// Feet and ThisPivot fall through the switch's default and are handled here. Mouse,
			// Shove, Tail and any other part reach the body-centre fallback at the character
			// controller's centre height.
			if (entityPart == EntityPart.Value.RightFoot)
			{
				return _equipment.getWeaponItem(entityPart).tip.position;
			}

			if (entityPart == EntityPart.Value.LeftFoot)
			{
				return _equipment.getWeaponItem(entityPart).tip.position;
			}

			if (entityPart == EntityPart.Value.ThisPivot)
			{
				return _transform.position;
			}

			Vector3 targetPosition = _transform.position;
			targetPosition.y += _characterController.center.y;
			return targetPosition;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool canComboAttack()
		{
			// When shouldControl is false, combo attacks are allowed without any further checks.
			if (!_character.shouldControl())
			{
				return true;
			}

			if (!hasSmoothCombo())
			{
				return false;
			}

			return isAvailableSkill(DataCode.Value.Invalid);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool canCastActiveSkill(SkillTemplate skillTemplate, int skillNumber, bool shouldIgnoreCooldown)
		{
			// The checks run in order: CP cost, then state, then the disabled flag, then
			// availability.
			int neededCp = _character.avatarStats.getNeededCp(skillTemplate);
			if (!_character.hasEnoughCp(neededCp))
			{
				return false;
			}

			// Skill number 20 is gated by canTransform instead of canCastActiveSkill.
			if (skillNumber == 20)
			{
				if (!_character.currentState.canTransform())
				{
					return false;
				}
			}
			else if (!_character.currentState.canCastActiveSkill())
			{
				return false;
			}

			if (isSkillDisabled)
			{
				return false;
			}

			// Ignoring cooldown skips only the final isAvailableSkill check.
			if (shouldIgnoreCooldown)
			{
				return true;
			}

			return isAvailableSkill(skillTemplate.skillCode);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool hasSmoothCombo()
		{
			return getSmoothComboSkill(0) != null;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool canCounterattack()
		{
			return getCounterattackSkill() != null;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool isLastComboIndex(int comboIndex)
		{
			// With 3 combos, only index 2 counts as last.
			return comboIndex + 1 == getComboCount();
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int getAndSetComboIndex()
		{
			// An index of -1 means no chain is active. An attack within 0.5 s of the last one
			// resumes from _lastComboIndex, so the increment below continues the chain. For
			// example, last index 1 of 3 gives 2 after 0.3 s, but 0 after 0.8 s.
			if (_currentComboIndex == -1)
			{
				float duration = Time.timeSinceLevelLoad - _lastAttackTime;
				if (duration <= 0.5f)
				{
					_currentComboIndex = _lastComboIndex;
				}
			}

			_lastAttackTime = Time.timeSinceLevelLoad;
			_currentComboIndex++;

			// Reaching the combo count wraps back to the first combo.
			if (_currentComboIndex >= getComboCount())
			{
				_currentComboIndex = 0;
			}

			return _currentComboIndex;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerHiddenAttribute]
		private IEnumerator doWaitAttack()
		{
			// This loop never exits, so it runs until the coroutine is stopped from outside.
			while (true)
			{
				updateComboState();
				yield return null;
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerHiddenAttribute]
		private IEnumerator doBreakAtTargetFront(BaseEntity target)
		{
			// The target position is captured once at the caster's height, so a moving target is
			// not followed.
			var hyperSpeed = 1f;
			var entityPosition = _transform.position;
			var targetPosition = target.cachedTransform.position;
			targetPosition.y = entityPosition.y;

			while (true)
			{
				var playerDistance = Vector3.Distance(entityPosition, targetPosition);
				// Each step moves toward the point and faces it. Speed starts at 1 unit/s and
				// rises by 3 per second until the caster is within 0.01 of the point.
				if (playerDistance > 0.01f)
				{
					var playerPosition = Vector3.MoveTowards(_transform.position, targetPosition, hyperSpeed * Time.deltaTime);
					var direction = (targetPosition - playerPosition).normalized;
					_transform.rotation = Quaternion.LookRotation(direction);
					_transform.position = playerPosition;
					entityPosition = playerPosition;
					hyperSpeed += Time.deltaTime * 3f;

					yield return new WaitForSeconds(Time.deltaTime);
				}
				else
				{
					break;
				}
			}

			yield break;
		}
	}
}
