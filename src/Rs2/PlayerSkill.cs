/*
 * Drives a player character's skills on top of CharacterSkill: it builds combo, active, passive,
 * grab and transform skill lists from the player template and avatar, picks targets through the
 * player's radar, and forwards cooldowns and combo hits to the HUD for the local player. Two
 * coroutines started in Start tick every 0.1 seconds. One issues combo attacks; the other
 * auto-casts active skills in the order kept in _currentSkillNumbers. Auto-casting is gated by
 * _canCastAutoSkill and _nextActiveSkillCastableTime, which skillFinished and resetAutoSkillTime
 * update. Transforming swaps the combo and active lists and rebuilds the auto-cast order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Schemas;
using UnityEngine;

namespace Rs2
{
	public class PlayerSkill : CharacterSkill
	{
		/// <summary>
		/// Set in Awake from _character; null if that character is not a Player.
		/// </summary>
		private Player _player;

		/// <summary>
		/// Index 0 is used while untransformed and index 1 while transformed (see getGrabSkill);
		/// filled by initializeSkills from the template's grab skill group string.
		/// </summary>
		private SkillTemplate[] _grabSkills;
		private SkillTemplate _transformSkill;
		/// <summary>
		/// One-based skill numbers in the order autoCastSkill tries them; rebuilt by
		/// setCurrentSkills whenever the active list or the auto-skill settings change.
		/// </summary>
		private List<int> _currentSkillNumbers = new List<int>();

		/// <summary>
		/// Last target passed to selectTarget other than the player itself; selectTargetBy prefers
		/// it while it is alive and clears it once it dies.
		/// </summary>
		private BaseEntity _synchedTarget;

		/// <summary>
		/// _shouldSetAutoSkillDelay arms a delay: the next finished combo skill turns on
		/// _canCastAutoSkill and moves _nextActiveSkillCastableTime one second ahead. autoCastSkill
		/// casts only while _canCastAutoSkill is true and game time has reached
		/// _nextActiveSkillCastableTime.
		/// </summary>
		private bool _shouldSetAutoSkillDelay;
		private bool _canCastAutoSkill;
		private float _nextActiveSkillCastableTime;

		private int _nextSkillNumber;

		protected override void Awake()
		{
			base.Awake();

			_player = _character as Player;
		}

		protected override void Start()
		{
			base.Start();

			// Replaces the base AoE mask, so the sphere query in getAoeTargets uses the
			// player-hittable layers.
			aoeLayerMask = Layers.aoePlayerHittableMask;

			// The coroutines start only inside a play session and never for dummy characters, so
			// in those cases nothing is cast automatically.
			if (!MonoSingleton<PlayManager>.hasInstance())
			{
				return;
			}

			if (_character.isDummy)
			{
				return;
			}

			StartCoroutine(autoCastComboSkill());

			StartCoroutine(autoCastSkill());
		}

		public override void initialize()
		{
			base.initialize();

			// Clears the per-life auto-cast state before skills are built; GUI and dummy players
			// stop here and get no skill lists.
			_synchedTarget = null;

			_shouldSetAutoSkillDelay = false;
			_canCastAutoSkill = false;

			if (_player.isForGui)
			{
				return;
			}

			if (_player.isDummy)
			{
				return;
			}

			// Skill lists are built only when a play session exists; effects and summonee prefabs
			// are preloaded except in the tutorial.
			if (MonoSingleton<PlayManager>.hasInstance())
			{
				initializeSkills();

				if (!MonoSingleton<SceneManager>.instance.isTutorial)
				{
					StartCoroutine(preloadSkillEffectsAndSummoneePrefabs());
				}
			}

			// In guild total war the delay is armed from the start, so active skills wait for the
			// first finished combo skill plus one second.
			if (MonoSingleton<SceneManager>.instance.isGuildTotalWar)
			{
				_shouldSetAutoSkillDelay = true;
			}
		}

		public override void skillFinished()
		{
			base.skillFinished();

			if (currentSkillTemplate == null)
			{
				return;
			}

			// A finished combo skill matters only when the delay is armed: it then enables
			// auto-casting one second later. For example, finishing at game time 12.0 allows the
			// next auto cast from 13.0.
			if (currentSkillTemplate.isComboSkill())
			{
				if (_shouldSetAutoSkillDelay)
				{
					_shouldSetAutoSkillDelay = false;

					_canCastAutoSkill = true;

					_nextActiveSkillCastableTime = TimeManager.gameTime + 1f;
				}

				return;
			}

			// Any other finished active skill also holds back the next auto cast by one second of
			// game time; other skill kinds leave the timer alone.
			if (!currentSkillTemplate.isActiveSkill())
			{
				return;
			}

			_nextActiveSkillCastableTime = TimeManager.gameTime + 1f;
		}

		public override void resetCooldownTime(DataCode.Value exceptSkillCode = DataCode.Value.Invalid)
		{
			base.resetCooldownTime(exceptSkillCode);

			// Only the local player's HUD shows cooldowns, so remote players stop after the base
			// reset.
			if (!_player.isLocalPlayer())
			{
				return;
			}

			MonoSingleton<HudController>.instance.resetCooldownTime();
		}

		/// <summary>
		/// Chooses between the two grab skills built in initializeSkills by transform state.
		/// </summary>
		public override SkillTemplate getGrabSkill()
		{
			if (_player.isTransformed)
			{
				return _grabSkills[1];
			}

			return _grabSkills[0];
		}

		protected override void activatePassiveBuffs(bool byRevive)
		{
			base.activatePassiveBuffs(byRevive);

			// On revive, passive skills whose target type includes supporters are also reapplied
			// to the supporter formation.
			if (!byRevive)
			{
				return;
			}

			for (int i = 0, cnt = passiveSkills.Count; i < cnt; ++i)
			{
				PassiveSkillTemplate passiveSkillTemplate = passiveSkills[i];

				SkillTargetType.Value targetType = passiveSkillTemplate.targetType;
				if (SkillTargetType.shouldIncludeSupporter(targetType))
				{
					_player.supporterFormation.applyPassiveBuff(passiveSkillTemplate, null);
				}
			}
		}

		protected override void activatePassiveBuffsTo(BaseEntity entity)
		{
			base.activatePassiveBuffsTo(entity);

			if (entity == _player)
			{
				return;
			}

			// A passive reaches another entity in two cases. The first is when its target type is
			// to allies and the entity is one of the player's supporters or any player. Failing
			// that, the entity must be a supporter and the target type must include supporters.
			// The last argument tells the buff controller whether the receiver is a player.
			bool hasSupporter = _player.hasSupporter(entity);

			for (int i = 0, cnt = passiveSkills.Count; i < cnt; ++i)
			{
				PassiveSkillTemplate passiveSkillTemplate = passiveSkills[i];

				var targetType = passiveSkillTemplate.targetType;

				bool applied = false;

				if (SkillTargetType.isToAlly(targetType))
				{
					applied = hasSupporter || entity.isPlayer;
				}

				if (!applied && hasSupporter)
				{
					applied = SkillTargetType.shouldIncludeSupporter(targetType);
				}

				if (!applied)
				{
					continue;
				}

				entity.cachedSkill.buffController.applyPassiveSkillBuffFrom(_player, passiveSkillTemplate, entity.isPlayer);
			}
		}

		protected override bool beforeAttack(SkillTemplate skillTemplate, bool canDash, bool canCastWithoutTarget)
		{
			if (!base.beforeAttack(skillTemplate, canDash, canCastWithoutTarget))
			{
				return false;
			}

			float effectiveDistance = skillTemplate.entry.effective_distance;

			float maxDashDistance = getMaxDashDistance();

			// The search radius starts at the effective distance. It is widened to the max dash
			// distance when dashing is allowed, then scaled by 1.2 for combo skills. For example,
			// effective 3 and dash 5 for a combo skill give 6.
			float searchDistance = effectiveDistance;

			if (canDash && maxDashDistance > searchDistance)
			{
				searchDistance = maxDashDistance;
			}

			if (skillTemplate.isComboSkill())
			{
				searchDistance *= 1.2f;
			}

			// Remote players always count as auto-casting; the local player only does when auto
			// mode is on in PlayManager.
			bool isAutoCasting = !_player.isLocalPlayer() || MonoSingleton<PlayManager>.instance.isAutoCasting;

			bool shouldHaveTarget;
			// A target is required only for skills with positive reach that are combo skills or
			// auto-cast; zero-reach skills never require one.
			if (0f < effectiveDistance)
			{
				shouldHaveTarget = skillTemplate.isComboSkill() || isAutoCasting;
			}
			else
			{
				shouldHaveTarget = false;
			}

			BaseEntity target = _player.radar.queryAttackableTarget(searchDistance);

			// With no target, the caller's canCastWithoutTarget flag allows the cast outright.
			// Otherwise the skill itself must allow targetless casting and must not require a
			// target.
			if (target == null)
			{
				if (canCastWithoutTarget)
				{
					return true;
				}

				if (!skillTemplate.canCastWithoutTarget())
				{
					return false;
				}

				if (shouldHaveTarget)
				{
					return false;
				}

				return true;
			}

			// Distance is measured to the target's edge by subtracting its radius, so large
			// targets count as closer.
			var distanceTo = UniExtensions.TransformExtensionMethods.DistanceTo(target.cachedTransform, _transform.position);
			distanceTo -= target.getRadius();

			// When dashing is possible, a target beyond dash range rejects the skill. If dashTo
			// starts a dash, movement stops and the skill is refused this time while the dash
			// runs.
			if (canDash && maxDashDistance > 0f)
			{
				if (distanceTo > maxDashDistance)
				{
					return false;
				}

				bool isDashingTo = dashTo(target, DashType.combo, effectiveDistance);
				if (isDashingTo)
				{
					_player.cachedPlayerMovement.stop();

					return false;
				}
			}

			// Out-of-range targets reject the skill only when a target is required and the skill
			// type checks effective distance.
			if (shouldHaveTarget &&
				SkillType.shouldCheckEffectiveDistance(skillTemplate.skillType) &&
				distanceTo > effectiveDistance)
			{
				return false;
			}

			// Auto-cast active skills are not spent on targets that are not characters.
			if (isAutoCasting && skillTemplate.isActiveSkill() && !target.isCharacter)
			{
				return false;
			}

			// Transform skills leave the radar selection unchanged; every other accepted skill
			// makes the found target the radar's selection.
			if (!skillTemplate.isTransformSkill())
			{
				_player.radar.selectTarget(target, false);
			}

			return true;
		}

		protected override void attacked(BaseEntity entityHittee, SkillTemplate skillTemplate,
			SkillStepTemplate skillStepTemplate, EffectResult effectResult)
		{
			base.attacked(entityHittee, skillTemplate, skillStepTemplate, effectResult);

			// Only the local player's hits feed the combo counter.
			if (!_character.isLocalPlayer())
			{
				return;
			}

			ComboCounter.instance.increase();
		}

		protected override void activeSkillCasted(SkillTemplate skillTemplate, int skillNumber, bool shouldIgnoreCooldown,
			int fixedCooldownTime = 0)
		{
			base.activeSkillCasted(skillTemplate, skillNumber, shouldIgnoreCooldown, fixedCooldownTime);

			if (!_player.isLocalPlayer())
			{
				return;
			}

			// The HUD cooldown display is updated only for a living local player and only when a
			// HUD exists.
			if (_player.isDead())
			{
				return;
			}

			if (MonoSingleton<HudController>.hasInstance())
			{
				MonoSingleton<HudController>.instance.skillCasted(skillNumber, skillTemplate, fixedCooldownTime);
			}
		}

		/// <summary>
		/// Does not call the base version; it only remembers the target for selectTargetBy and
		/// ignores the player itself.
		/// </summary>
		protected override void selectTarget(BaseEntity target)
		{
			if (target != _player)
			{
				_synchedTarget = target;
			}
		}

		/// <summary>
		/// Adds co-op members' players only in raid stages; in other stages the set is left as
		/// given.
		/// </summary>
		protected override void fillPartyMembers(HashSet<BaseEntity> entities)
		{
			var stageType = MonoSingleton<PlayManager>.instance.currentGameMode.getType();

			if (StageType.isRaids(stageType))
			{
				foreach (GamePlayer coopMember in MonoSingleton<PlayManager>.instance.coopMembers)
				{
					if (!entities.Contains(coopMember.player))
					{
						entities.Add(coopMember.player);
					}
				}
			}
		}

		/// <summary>
		/// Only players in the raid co-op member list count as party members; outside raid stages
		/// every entity is rejected.
		/// </summary>
		protected override bool isPartyMember(BaseEntity entity)
		{
			if (!entity.isPlayer)
			{
				return false;
			}

			var stageType = MonoSingleton<PlayManager>.instance.currentGameMode.getType();

			if (StageType.isRaids(stageType))
			{
				foreach (GamePlayer coopMember in MonoSingleton<PlayManager>.instance.coopMembers)
				{
					if (coopMember.player == entity)
					{
						return true;
					}
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Dash limits and speeds for combo and grab are read from the player template.
		/// </summary>
		protected override float getMaxDashDistance()
		{
			return _player.playerTemplate.maxDashDistance;
		}

		protected override float getDashSpeed()
		{
			return _player.playerTemplate.dashSpeed;
		}

		protected override float getGrabMaxDashDistance()
		{
			return _player.playerTemplate.grabMaxDashDistance;
		}

		protected override float getGrabDashSpeed()
		{
			return _player.playerTemplate.grabDashSpeed;
		}

		/// <summary>
		/// Falls back to a radar query within the skill's effective distance when the base finds
		/// nothing, and makes any found target the radar's selection.
		/// </summary>
		protected override BaseEntity selectAttacktableTarget(SkillTemplate skillTemplate)
		{
			BaseEntity target = base.selectAttacktableTarget(skillTemplate);

			if (target == null)
			{
				var effectiveDistance = skillTemplate.entry.effective_distance;

				target = _player.radar.queryAttackableTarget(effectiveDistance);
			}

			if (target != null)
			{
				_player.radar.selectTarget(target, false);
			}

			return target;
		}

		/// <summary>
		/// Prefers a radar target other than except within effective distance of the player; the
		/// base version is asked only when the radar finds none.
		/// </summary>
		protected override BaseEntity queryRandomAttacktableTarget(SkillTemplate skillTemplate, BaseEntity except)
		{
			var effectiveDistance = skillTemplate.entry.effective_distance;

			var target = _player.radar.queryAttackableOtherTarget(_transform.position, except, effectiveDistance);

			if (target != null)
			{
				return target;
			}

			return base.queryRandomAttacktableTarget(skillTemplate, except);
		}

		/// <summary>
		/// Target priority is a living synched target, then a radar query within the given or
		/// current skill's effective distance, then the radar's current target, then the base
		/// choice. A dead synched target is cleared so later calls skip it.
		/// </summary>
		protected override BaseEntity selectTargetBy(SkillTemplate skillTemplate)
		{
			BaseEntity entity = null;

			if (_synchedTarget != null)
			{
				if (_synchedTarget.isDead())
				{
					_synchedTarget = null;
				}
				else
				{
					return _synchedTarget;
				}
			}

			if (skillTemplate == null)
			{
				skillTemplate = currentSkillTemplate;
			}

			if (skillTemplate != null)
			{
				float effectiveDistance = skillTemplate.entry.effective_distance;

				entity = _player.radar.queryAttackableTarget(effectiveDistance);
			}

			if (entity == null)
			{
				entity = _player.radar.queryCurrentTarget();
			}

			if (entity == null)
			{
				entity = base.selectTargetBy(skillTemplate);
			}

			return entity;
		}

		/// <summary>
		/// Collects entities whose colliders overlap a sphere around the player on aoeLayerMask. It
		/// skips colliders without a BaseEntity and breakable entities. Only the Enemy target type
		/// filters by hostility; other types keep every remaining entity. Returns null, not an
		/// empty list, when nothing overlaps.
		/// </summary>
		protected override List<BaseEntity> getAoeTargets(float radius, SkillTargetType.Value targetType)
		{
			Vector3 position = _transform.position;

			Collider[] colliders = null;
			int cnt = PhysicsUtil.overlapSphere(out colliders, position, radius, (int)aoeLayerMask);

			if (cnt <= 0)
			{
				return null;
			}

			var entities = new List<BaseEntity>(cnt);

			for (int i = 0; i < cnt; i++)
			{
				Collider collider = colliders[i];
				BaseEntity entity = collider.GetComponent<BaseEntity>();
				if (entity == null)
				{
					continue;
				}

				if (entity.isBreakable)
				{
					continue;
				}

				if (targetType == SkillTargetType.Value.Enemy &&
					 !_player.isHostileTo(entity))
				{
					continue;
				}

				entities.Add(entity);
			}

			return entities;
		}

		/// <summary>
		/// Returns null for an out-of-range index instead of indexing comboSkills.
		/// </summary>
		protected override SkillTemplate getSmoothComboSkill(int comboIndex)
		{
			if (!isValidComboIndex(comboIndex))
			{
				return null;
			}

			return comboSkills[comboIndex];
		}

		/// <summary>
		/// Players have no counterattack skill.
		/// </summary>
		protected override SkillTemplate getCounterattackSkill()
		{
			return null;
		}

		protected override SkillTemplate getTransformSkill()
		{
			return _transformSkill;
		}

		/// <summary>
		/// For Magician, Bard and Secretary, a grab step whose caster scripts summon an entity
		/// transforms the grabbee instead of running the ordinary grab. stopDot is called for the
		/// skill group first.
		/// </summary>
		protected override void skillByGrab(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
		{
			switch (_player.avatar.jobType)
			{
				case JobType.Value.Magician:
				case JobType.Value.Bard:
				case JobType.Value.Secretary:
					if (isTransformGrabbeSkill(skillStepTemplate))
					{
						_player.cachedCharacterSkill.stopDot(skillTemplate.skillGroupCode);

						transformGrabee(skillTemplate, skillStepTemplate);

						return;
					}

					break;
			}

			base.skillByGrab(skillTemplate, skillStepTemplate);
		}

		/// <summary>
		/// this == null uses Unity's overloaded equality, so it is true once the component has been
		/// destroyed. A destroyed or disabled component returns no next target.
		/// </summary>
		public override BaseEntity selectNextTarget(Projectile projectile, BaseEntity target, float effectiveDistance)
		{
			if (this == null)
			{
				return null;
			}

			if (!isActiveAndEnabled)
			{
				return null;
			}

			// Looks for another attackable target near the projectile, excluding the one just hit;
			// otherwise it defers to the base.
			BaseEntity entity = _player.radar.queryAttackableOtherTarget(projectile.cachedTransform.position, target,
				effectiveDistance);

			if (entity != null)
			{
				return entity;
			}

			return base.selectNextTarget(projectile, target, effectiveDistance);
		}

		/// <summary>
		/// Only in dual multiplay, every active skill with a positive idle cooldown is given that
		/// fixed cooldown. Its one-based position in activeSkills is used as the skill number. The
		/// loop is passed to MainThreadManager.Run rather than run inline.
		/// </summary>
		public void cooldownActiveSkill()
		{
			if (!MonoSingleton<PlayManager>.hasInstance())
			{
				return;
			}

			if (!MonoSingleton<SceneManager>.instance.isMultiPlayDual)
			{
				return;
			}

			MainThreadManager.Run(() =>
			{
				for (int i = 0, cnt = activeSkills.Count; i < cnt; i++)
				{
					SkillTemplate skillTemplate = activeSkills[i];

					var skillGroupTemplate = skillTemplate.groupTemplate;

					var cooldown = skillGroupTemplate.entry.idle_cooldown_time;

					if (cooldown <= 0)
					{
						continue;
					}

					activeSkillCasted(skillTemplate, i + 1, false, cooldown);
				}
			});
		}

		/// <summary>
		/// Rearms the delay only once the current hold has expired, switching auto-casting off
		/// until the next combo skill finishes. Called at game time 10.5 against a castable time of
		/// 11.0, it changes nothing.
		/// </summary>
		public void resetAutoSkillTime()
		{
			if (TimeManager.gameTime > _nextActiveSkillCastableTime)
			{
				_shouldSetAutoSkillDelay = true;

				_canCastAutoSkill = false;
			}
		}

		/// <summary>
		/// Finds a grabbable target and requires the state to allow grabbing at all. It then grabs
		/// now or queues. If grabbing is not possible yet, a direct call pushes a grab onto the
		/// ability queue and reserves it on the radar. A call made with byQueue just returns
		/// without queuing again.
		/// </summary>
		public void startGrab(bool byQueue = false)
		{
			BaseCharacter target = _player.radar.queryGrabbableTarget();

			if (target == null)
			{
				return;
			}

			if (!_character.currentState.canGrab())
			{
				return;
			}

			if (!_character.currentState.canGrabNow())
			{
				if (byQueue)
				{
					return;
				}

				_player.abilityQueue.pushGrab();

				_player.radar.reserveGrab(true);
				return;
			}

			var grabSkill = getGrabSkill();
			var effectiveDistance = grabSkill.entry.effective_distance;

			// If a dash toward the target starts, the grab itself is not started in this call.
			if (dashTo(target, DashType.grab, effectiveDistance))
			{
				return;
			}

			_character.startGrab(target);
		}

		public void stopGrab()
		{
			_character.currentState.sevGrabReleased();
		}

		/// <summary>
		/// Tries an immediate cast first; on failure the skill number is queued only if
		/// canQueueActiveSkill allows it.
		/// </summary>
		public void castOrQueueActiveSkill(int skillNumber)
		{
			if (castActiveSkill(skillNumber, false, true))
			{
				return;
			}

			if (!canQueueActiveSkill(skillNumber))
			{
				return;
			}

			_player.abilityQueue.pushActiveSkill(skillNumber);
		}

		/// <summary>
		/// Transform skill cooldowns are reset before the transform active list is built.
		/// initTransformActiveSkills also rebuilds the auto-cast order for the transformed set.
		/// </summary>
		public void transformActivated()
		{
			resetTransformActiveSkillCooldownTime();

			initTransformComboSkills();

			initTransformActiveSkills();
		}

		/// <summary>
		/// Restores the normal combo and active lists; initNormalActiveSkills rebuilds the
		/// auto-cast order for the untransformed set. Passive skills are not touched.
		/// </summary>
		public void transformDeactivated()
		{
			initNormalComboSkills();
			initNormalActiveSkills();
		}

		/// <summary>
		/// Rebuilds the auto-cast order from current settings for whichever skill set is active.
		/// </summary>
		public void updateAutoSkillSetting()
		{
			setCurrentSkills(_player.isTransformed);
		}

		private void initializeSkills()
		{
			initNormalComboSkills();

			initNormalActiveSkills();

			initNormalPassiveSkills();

			// Each grab skill is the template for SkillCode.make with a grab group code and skill
			// number 1.
			const int SKILL_NUMBER = 1;

			var playerTemplate = _player.playerTemplate;
			var template = playerTemplate.entry;

			var grabSkillGroupCode = getGrabSkillGroup(template.grab_skill_group);

			// Always two slots, matching the two codes getGrabSkillGroup returns.
			_grabSkills = new SkillTemplate[2];

			int skillGroupCount = grabSkillGroupCode.Length;
			for (int i = 0; i < skillGroupCount; i++)
			{
				var dataCode = SkillCode.make(grabSkillGroupCode[i], SKILL_NUMBER);

				_grabSkills[i] = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(dataCode);
			}

			// Without an avatar transform skill, _transformSkill keeps its previous value.
			if (_player.avatar.transformSkill == null)
			{
				return;
			}

			_transformSkill = _player.avatar.transformSkill.skillTemplate;
		}

		/// <summary>
		/// Loads effects for combo, active, transform active and grab skills one at a time. It
		/// yields a frame after each load and one more after summonee prefabs are loaded, to spread
		/// loading across frames. Empty, invalid or missing skills are skipped without yielding.
		/// </summary>
		private IEnumerator preloadSkillEffectsAndSummoneePrefabs()
		{
			{
				Schemas.player_t entry = _player.playerTemplate.entry;

				var skillGroupCode = (DataCode.Value) entry.combo_skill_group;

				for (int i = 0; i < entry.combo_count; i++)
				{
					var dataCode = SkillCode.make(skillGroupCode, i + 1);
					SkillTemplate skillTemplate = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance
						.getTemplate(dataCode);

					if (skillTemplate == null)
					{
						continue;
					}

					loadSkillEffects(skillTemplate);

					yield return null;
				}
			}

			Avatar avatar = _player.avatar;

			{
				for (int i = 0; i < avatar.activeSkills.Length; i++)
				{
					Skill skill = avatar.activeSkills[i];
					if (skill == null)
					{
						continue;
					}

					if (!skill.isValid())
					{
						continue;
					}

					loadSkillEffects(skill.skillTemplate);

					yield return null;

					if (loadSummoneePrefabs(skill.skillTemplate))
					{
						yield return null;
					}
				}
			}

			{
				for (int i = 0; i < avatar.transformActiveSkills.Length; i++)
				{
					Skill skill = avatar.transformActiveSkills[i];
					if (skill == null)
					{
						continue;
					}

					if (!skill.isValid())
					{
						continue;
					}

					loadSkillEffects(skill.skillTemplate);

					yield return null;

					if (loadSummoneePrefabs(skill.skillTemplate))
					{
						yield return null;
					}
				}
			}

			{
				for (int i = 0; i < _grabSkills.Length; i++)
				{
					SkillTemplate skillTemplate = _grabSkills[i];

					if (skillTemplate == null)
					{
						continue;
					}

					loadSkillEffects(skillTemplate);

					yield return null;

					if (loadSummoneePrefabs(skillTemplate))
					{
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Splits the group string on '/'. With two or more parts the first two are used; with one
		/// part it fills both slots. So "A" gives [A, A] and "A/B" gives [A, B]. Convert.ToUInt32
		/// throws on text that is not an unsigned number.
		/// </summary>
		private DataCode.Value[] getGrabSkillGroup(string grabSkillGroup)
		{
			string[] list = grabSkillGroup.Split('/');

			DataCode.Value[] ret = new DataCode.Value[2];

			for (int i = 0; i < ret.Length; i++)
			{
				if (1 < list.Length)
				{
					ret[i] = (DataCode.Value)Convert.ToUInt32(list[i]);
				}
				else
				{
					ret[i] = (DataCode.Value)Convert.ToUInt32(list[0]);
				}
			}

			return ret;
		}


		/// <summary>
		/// Rebuilds passiveSkills from the avatar, skipping empty and invalid slots.
		/// </summary>
		private void initNormalPassiveSkills()
		{
			passiveSkills.Clear();

			Avatar avatar = _player.avatar;

			for (int i = 0; i < avatar.passiveSkills.Length; i++)
			{
				Skill passiveSkill = avatar.passiveSkills[i];
				if (passiveSkill == null)
				{
					continue;
				}

				if (!passiveSkill.isValid())
				{
					continue;
				}

				passiveSkills.Add(passiveSkill.passiveSkillTemplate);
			}
		}

		private void initNormalActiveSkills()
		{
			Avatar avatar = _player.avatar;

			activeSkills.Clear();

			for (int i = 0; i < avatar.activeSkills.Length; i++)
			{
				Skill skill = avatar.activeSkills[i];
				if (skill == null)
				{
					continue;
				}

				if (!skill.isValid())
				{
					continue;
				}

				activeSkills.Add(skill.skillTemplate);

				// For the local player, a skill still cooling down resumes its countdown on the
				// HUD under its one-based avatar slot number.
				if (_player.isLocalPlayer())
				{
					var leftCooldownTime = cooldownTime.getLeftCooldownTime(skill.skillCode);
					if (leftCooldownTime > 0)
					{
						var skillNumber = i + 1;
						MonoSingleton<HudController>.instance.continueCooldownTime(skillNumber, leftCooldownTime);
					}
				}
			}

			// Ends by rebuilding the untransformed auto-cast order.
			setCurrentSkills(false);
		}

		private void initTransformActiveSkills()
		{
			Avatar avatar = _player.avatar;

			// Transform active skills get no HUD cooldown restore here; transformActivated resets
			// their cooldowns before this runs.
			activeSkills.Clear();

			for (int i = 0; i < avatar.transformActiveSkills.Length; i++)
			{
				Skill skill = avatar.transformActiveSkills[i];
				if (skill == null)
				{
					continue;
				}

				if (!skill.isValid())
				{
					continue;
				}

				activeSkills.Add(skill.skillTemplate);
			}

			setCurrentSkills(true);
		}

		private void initNormalComboSkills()
		{
			var playerTemplate = _player.playerTemplate;
			var template = playerTemplate.entry;

			initComboSkills((DataCode.Value)template.combo_skill_group, template.combo_count);
		}

		private void initTransformComboSkills()
		{
			var playerTemplate = _player.playerTemplate;
			var template = playerTemplate.entry;

			initComboSkills((DataCode.Value)template.transform_combo_skill_group, template.transform_combo_count);
		}

		/// <summary>
		/// Fills comboSkills with skills 1 to count of the group. Codes missing from the table are
		/// skipped, so the list can end up shorter than count.
		/// </summary>
		private void initComboSkills(DataCode.Value skillGroupCode, int count)
		{
			comboSkills.Clear();

			for (int i = 0; i < count; i++)
			{
				var skillCode = SkillCode.make(skillGroupCode, i + 1);

				var template = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance
					.getTemplate(skillCode);
				if (template == null)
				{
					continue;
				}

				comboSkills.Add(template);
			}
		}

		/// <summary>
		/// For the local player it keeps numbers whose auto-skill info exists and is not locked,
		/// ordered by the info's skillIndex. For others it keeps every number, ordered by the
		/// group's auto_priority, lowest first. For example, priorities 5, 1, 3 give the order 2,
		/// 3, 1.
		/// </summary>
		private void setCurrentSkills(bool isTransformSkill)
		{
			_currentSkillNumbers.Clear();

			if (_player.isLocalPlayer())
			{
				var autoskill = MonoSingleton<AutoSkillSettingController>.instance;

				var count = activeSkills.Count;

				for (int i = 0; i < count; i++)
				{
					var autoSkillInfo = autoskill.getAutoSkillInfo(isTransformSkill, i);
					if (autoSkillInfo == null)
					{
						continue;
					}

					if (autoSkillInfo.isLock)
					{
						continue;
					}

					_currentSkillNumbers.Add(i + 1);
				}

				// findSkillIndex maps each listed number back to number minus one, the index used
				// when it was added. Both lookups therefore return infos already checked for null.
				_currentSkillNumbers.Sort((sn1, sn2) =>
				{
					var autoSkillInfo1 = autoskill.getAutoSkillInfo(isTransformSkill, findSkillIndex(sn1));
					var autoSkillInfo2 = autoskill.getAutoSkillInfo(isTransformSkill, findSkillIndex(sn2));

					return autoSkillInfo1.skillIndex.CompareTo(autoSkillInfo2.skillIndex);
				});
			}
			else
			{
				var count = activeSkills.Count;

				for (int i = 0; i < count; i++)
				{
					_currentSkillNumbers.Add(i + 1);
				}

				_currentSkillNumbers.Sort((sn1, sn2) =>
				{
					var group1 = getActiveSkill(sn1).groupTemplate;
					var group2 = getActiveSkill(sn2).groupTemplate;

					return group1.entry.auto_priority.CompareTo(group2.entry.auto_priority);
				});
			}
		}

		/// <summary>
		/// Returns number - 1 when number is in _currentSkillNumbers (3 gives 2), and 0 when it is
		/// not.
		/// </summary>
		private int findSkillIndex(int number)
		{
			for (int i = 0; i < _currentSkillNumbers.Count; i++)
			{
				if (_currentSkillNumbers[i] != number)
				{
					continue;
				}

				return _currentSkillNumbers[i] - 1;
			}

			return 0;
		}

		/// <summary>
		/// Clears the stored cooldown of each valid transform active skill.
		/// </summary>
		private void resetTransformActiveSkillCooldownTime()
		{
			Avatar avatar = _player.avatar;

			for (int i = 0; i < avatar.transformActiveSkills.Length; i++)
			{
				Skill skill = avatar.transformActiveSkills[i];
				if (skill == null)
				{
					continue;
				}

				if (!skill.isValid())
				{
					continue;
				}

				cooldownTime.reset(skill.skillCode);
			}
		}

		/// <summary>
		/// Stops the player's running effects and plays the cast effect. If something is grabbed,
		/// it plays the grabbee's hit effect, marks it as transformed by this character and applies
		/// the step's active effects to it. activeSkillCasted is then called with skill number 10.
		/// </summary>
		private void transformGrabee(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
		{
			_fx.stopSkillEffects();

			_fx.stopAttachedEffect();

			_fx.playCastEffect(skillTemplate, skillStepTemplate, _character.transform, 0f);

			BaseEntity entity = _player.grabbee;

			if (entity == null)
			{
				return;
			}

			entity.cachedFx.playCasteeHitEffect(skillStepTemplate, _player, null);

			entity.transformedBy(_character);

			Singleton<EffectScriptManager>.instance.applyActiveSkillEffects(_character, entity,
				skillStepTemplate, skillTemplate.skillLevel, _effectResult);

			activeSkillCasted(skillTemplate, 10, false, 0);
		}

		/// <summary>
		/// Gate for auto combo attacks. Dashing blocks unless shouldAllowDash is set. The local
		/// player is also blocked by movement input, a pending ability queue, or touch input while
		/// not dashing.
		/// </summary>
		private bool canComboAttack(bool shouldAllowDash = false)
		{
			if (_character.isDead())
			{
				return false;
			}

			if (!shouldAllowDash)
			{
				if (_character.currentState.isDashing())
				{
					return false;
				}
			}

			if (!_character.currentState.canAttack())
			{
				return false;
			}

			if (_player.isLocalPlayer())
			{
				if (MonoSingleton<InputManager>.instance.isMoving())
				{
					return false;
				}

				if (_player.abilityQueue.isQueing())
				{
					return false;
				}

				if (MonoSingleton<InputManager>.instance.isTouching)
				{
					if (!_player.currentState.isDashing())
					{
						return false;
					}
				}
			}

			// While the navigation agent moves, manual movement blocks the attack and an
			// attackable current target allows it at once. Otherwise a radar query with distance 0
			// decides.
			if (_player.cachedPlayerMovement.isAgentMoving())
			{
				if (_player.cachedPlayerMovement.isMovingByManual)
				{
					return false;
				}

				if (_player.radar.isCurrentTargetAttackable(0f))
				{
					return true;
				}
			}

			BaseEntity target = _player.radar.queryAttackableTarget(0f);

			return target != null;
		}

		/// <summary>
		/// Queuing is only for the local, living player. Skill number 20 stands for the transform
		/// skill; other numbers are looked up among the active skills. It is rejected when that
		/// skill is already being cast, the state refuses queuing, CP is too low or skills are
		/// disabled.
		/// </summary>
		private bool canQueueActiveSkill(int skillNumber)
		{
			if (!_player.isLocalPlayer())
			{
				return false;
			}

			if (_player.isDead())
			{
				return false;
			}

			SkillTemplate skillTemplate =
				skillNumber == 20
					? _transformSkill
					: getActiveSkill(skillNumber);

			if (skillTemplate == null)
			{
				return false;
			}

			if (currentSkillTemplate == skillTemplate)
			{
				return false;
			}

			if (!_character.currentState.canQueueActiveSkill())
			{
				return false;
			}

			var neededCp = _character.avatarStats.getNeededCp(skillTemplate);

			if (!_character.hasEnoughCp(neededCp))
			{
				return false;
			}

			if (isSkillDisabled)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Own HP threshold: with a positive auto_own_hp_rate, the skill waits until the player's
		/// HP rate is at or below it. For example, 0.5 rejects the skill at 0.7.
		/// </summary>
		private bool canCastSkillAutomatically(int skillNumber)
		{
			var skillTemplate = getActiveSkill(skillNumber);

			var skillGroupTemplate = skillTemplate.groupTemplate;

			float autoOwnHpRate = skillGroupTemplate.entry.auto_own_hp_rate;
			if (autoOwnHpRate > 0)
			{
				if (_player.getHpRate() > autoOwnHpRate)
				{
					return false;
				}
			}

			// With a positive ally threshold, the skill passes when the player is at or below it
			// or the supporter formation reports an HP rate below it. A final random roll on
			// auto_cast_rate must still hit.
			float autoAllyHpRate = skillGroupTemplate.entry.auto_ally_hp_rate;
			if (autoAllyHpRate > 0)
			{
				if (_player.getHpRate() > autoAllyHpRate)
				{
					if (!_player.supporterFormation.isHpRateBelow(autoAllyHpRate))
					{
						return false;
					}
				}
			}

			if (RandomUtil.isHit(skillGroupTemplate.entry.auto_cast_rate) == false)
			{
				return false;
			}

			return true;
		}

		private bool isTransformGrabbeSkill(SkillStepTemplate skillStepTemplate)
		{
			List<string> casterEffectScripts = skillStepTemplate.casterEffectScripts;
			if (casterEffectScripts == null)
			{
				return false;
			}

			for (int i = 0, cnt = casterEffectScripts.Count; i < cnt; i++)
			{
				if (!BaseDataTable<EffectScriptTable, EffectScriptTemplate, string>.instance.hasTemplate(
					casterEffectScripts[i]))
				{
					continue;
				}

				var template = BaseDataTable<EffectScriptTable, EffectScriptTemplate, string>.instance
					.getTemplate(casterEffectScripts[i]);
				var effectType = template.effectType;
				if (effectType != EffectType.Value.SummonEntity)
				{
					continue;
				}

				return true;
			}

			return false;
		}


		/// <summary>
		/// Every 0.1 seconds this issues a combo attack when the player should be controlled, is
		/// not pacifist and canComboAttack allows it. It ends when PlayManager reports the play
		/// finished.
		/// </summary>
		protected IEnumerator autoCastComboSkill()
		{
			var waitForSeconds = new WaitForSeconds(0.1f);

			while (true)
			{
				yield return waitForSeconds;

				if (MonoSingleton<PlayManager>.instance.isFinished)
				{
					yield break;
				}

				bool shouldAttack = _player.shouldControl();

				if (_player.isPacifist)
				{
					shouldAttack = false;
				}

				if (shouldAttack && canComboAttack())
				{
					comboAttack();
				}
			}
		}

		/// <summary>
		/// Every 0.1 seconds this tries at most one active skill: the first number in
		/// _currentSkillNumbers that passes canCastSkillAutomatically and actually casts. It skips
		/// the tick for pacifists, when not auto-casting, when the state refuses casting, or while
		/// a local active skill is queued. It also waits for the auto-skill gate to open and the
		/// post-skill hold to end. Unlike the combo loop, it does not stop when the play ends.
		/// </summary>
		private IEnumerator autoCastSkill()
		{
			var waitForSeconds = new WaitForSeconds(0.1f);

			while (true)
			{
				yield return waitForSeconds;

				bool playerAutoCasting = false;

				if (_player.shouldControl())
				{
					playerAutoCasting = !_player.isLocalPlayer() || MonoSingleton<PlayManager>.instance.isAutoCasting;
				}

				if (_player.isPacifist)
				{
					continue;
				}

				if (!playerAutoCasting)
				{
					continue;
				}

				if (!_player.currentState.canCastActiveSkill())
				{
					continue;
				}

				if (_player.isLocalPlayer())
				{
					if (_player.abilityQueue.isActiveSkillQueing())
					{
						continue;
					}
				}

				if (!_canCastAutoSkill)
				{
					continue;
				}

				if (TimeManager.gameTime < _nextActiveSkillCastableTime)
				{
					continue;
				}

				for (int i = 0, cnt = _currentSkillNumbers.Count; i < cnt; i++)
				{
					int skillNumber = _currentSkillNumbers[i];

					if (!canCastSkillAutomatically(skillNumber))
					{
						continue;
					}

					if (!castActiveSkill(skillNumber, false, false))
					{
						continue;
					}

					break;
				}
			}
		}
	}
}
