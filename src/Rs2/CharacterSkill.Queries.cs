/*
 * Handles a character's skill queries and helpers: consumable item effects and HP/CP changes,
 * lookups of active and combo skills by number or index, cooldown and CP checks before casting,
 * starting attacks and dashes, preloading particle pools and summoned NPC prefabs, and resetting
 * skill lists and reapplying equipment and costume buffs. Active skills are found by a 1-based
 * number into _activeSkills, and both isAvailableSkill and attack consult the cooldown tracker by
 * skill code. dashTo stores the dash target, start time, type and minimum distance in fields that
 * checkDashTarget, getDashDirection and isGrabDashing read afterwards. resetSkills empties
 * existing lists instead of replacing them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2
{
	/// <summary>
	/// 캐릭터가 가진 스킬에 대한 정보와 기스킬 남은 사용시간 정보를 관리하기 위한 컴포넌트입니다.<br/>
	/// <see cref="Rs2.Character"/> 컴포넌트와 함께 설정되어야 하는 컴포넌트입니다.
	/// </summary>
	public partial class CharacterSkill: EntitySkill, ITickable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void applyConsumableItemEffect(ConsumableItemTemplate itemTemplate)
		{
			// The consumable buff is applied only when shouldControl returns true, but the effect
			// scripts and the visual effect below run either way.
			if (this._character.shouldControl())
			{
				BuffController buffController = this._character.cachedCharacterSkill.buffController;
				buffController.applyConsumableItemBuffFrom(this._character, itemTemplate);
			}
			// Consumable effect scripts always run at level 1 with the default level rate, with
			// this character as both caster and target.
			int level = 1;
			EffectLevelRate levelRate = EffectLevelRate.defaultLevelRate;
			int count = itemTemplate.effectScripts.Count;
			for (int i = 0; i < count; i++)
			{
				string effectScript = itemTemplate.effectScripts[i];
				Singleton<EffectScriptManager>.instance.applyEffectScript(this._character, this._character, effectScript, levelRate, level, false, true);
			}
			this._fx.playConsumableItemEffect(itemTemplate);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void applyHpCpDelta(BaseEntity target, int hpDelta, int cpDelta, bool isByItem = false)
		{
			// For a heal not caused by an item, the target's healRateToTarget scales the amount:
			// hpDelta 100 with rate 0.2 gives 120, with rate -0.5 gives 50.
			if (hpDelta > 0)
			{
				if (!isByItem && target.isCharacter)
				{
					BaseCharacter character = target as BaseCharacter;
					float healRate = (float)character.avatarStats.healRateToTarget;
					if (healRate != 0f)
					{
						hpDelta = Stats.toInteger((float)hpDelta * (1f + healRate));
					}
				}
				// Rechecked because a rate of -1 or lower can bring the scaled heal to zero or
				// below, in which case nothing is applied.
				if (hpDelta > 0)
				{
					target.increaseHp(hpDelta, this._character);
				}
			}
			else if (hpDelta < 0)
			{
				// Damage is passed as a positive magnitude, as neutral element with no element
				// bonus.
				target.decreaseHp(-hpDelta, this._character, false, false, false, false, null, ElementType.neutral, ElementBonus.none);
			}
			// CP is handled independently of HP, so one call can change both; a zero delta changes
			// nothing.
			if (cpDelta > 0)
			{
				target.increaseCp(cpDelta, this._character, isByItem);
			}
			else if (cpDelta < 0)
			{
				target.decreaseCp(-cpDelta);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Vector3 getDashDirection()
		{
			// With no dash target the direction is the zero vector.
			if (this._entityToDash == null)
			{
				return Vector.zero3;
			}
			// Unit vector from this character toward the target; Unity returns the zero vector
			// when the two positions coincide.
			return (this._entityToDash.cachedTransform.position - this._transform.position).normalized;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SkillTemplate getFirstActiveSkill()
		{
			// Null entries are empty slots and are skipped; null comes back only when every slot
			// is empty.
			int count = this._activeSkills.Count;
			for (int i = 0; i < count; i++)
			{
				if (this._activeSkills[i] != null)
				{
					return this._activeSkills[i];
				}
			}
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SkillTemplate getActiveSkill(int skillNumber)
		{
			// Skill numbers are 1-based: number 1 reads index 0, and with six slots only 1 to 6
			// are valid.
			if (skillNumber <= 0 || skillNumber > this._activeSkills.Count)
			{
				return null;
			}
			return this._activeSkills[skillNumber - 1];
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldMoveByAnimator()
		{
			return !(this._currentSkillTemplate == null) && this._currentSkillTemplate.shouldMoveByAnimator();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldMoveByAnimatorCurve()
		{
			return !(this._currentSkillTemplate == null) && this._currentSkillTemplate.shouldMoveByAnimatorCurve();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldResetComboState()
		{
			// The combo state is kept only when hasSmoothCombo reports a smooth combo.
			return !this.hasSmoothCombo();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasEnoughCpToCastActiveSkill(int skillNumber)
		{
			// Numbers 10 and 20 skip both the slot lookup and the CP check and always pass.
			if (skillNumber == 10 || skillNumber == 20)
			{
				return true;
			}
			SkillTemplate activeSkill = this.getActiveSkill(skillNumber);
			if (activeSkill == null)
			{
				return false;
			}
			// The CP requirement is computed by the character's avatar stats for this skill, then
			// compared with the character's current CP.
			int neededCp = this._character.avatarStats.getNeededCp(activeSkill);
			return this._character.hasEnoughCp(neededCp);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isCastingInvincibleSkill()
		{
			return !(this._currentSkillTemplate == null) && this._currentSkillTemplate.isInvincible();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isCastingPauseableSkill()
		{
			// Any non-zero ignore_pause marks the current skill as not pauseable; no current skill
			// also yields false.
			return !(this._currentSkillTemplate == null) && this._currentSkillTemplate.entry.ignore_pause == 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isAvailableSkill(DataCode.Value skillCode)
		{
			return this.cooldownTime.isAvailable(skillCode);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isAvailableSkill(int skillNumber)
		{
			// getActiveSkill returns null for an out-of-range number, which counts as not
			// available.
			SkillTemplate activeSkill = this.getActiveSkill(skillNumber);
			if (activeSkill == null)
			{
				return false;
			}
			return this.isAvailableSkill(activeSkill.skillCode);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isGrabDashing()
		{
			return this._dashType == DashType.grab;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void applyPetPassiveSkills(DataCode.Value equipOptionCode)
		{
			// An invalid code skips both the buff and the template list.
			if (!DataCode.isValid(equipOptionCode))
			{
				return;
			}
			EquipOptionTemplate templateOrNull = BaseDataTable<EquipOptionTable, EquipOptionTemplate, DataCode.Value>.instance.getTemplate(equipOptionCode);
			this.buffController.applyEquipOptionBuffFrom(this._character, templateOrNull);
			// addEquipOptionTemplate keeps the template only when it carries a buff.
			this.addEquipOptionTemplate(templateOrNull);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool attack(SkillTemplate skill, int comboStep)
		{
			// A new attack is refused while the state is attacking or the skill is still on
			// cooldown.
			if (this._character.currentState.isAttacking())
			{
				return false;
			}
			if (!this.isAvailableSkill(skill.skillCode))
			{
				return false;
			}
			bool result = this.doAttack(skill, comboStep, false, false);
			if (result)
			{
				// The wait coroutine starts only after doAttack reports success; it ends the attack
				// once its animation has played.
				base.StartCoroutine(this.stopComboSkillIfAnimationStopped());
			}
			return result;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool dashTo(BaseEntity target, DashType dashType, float minDistance)
		{
			// These fields are set before checkDashTarget so that it can read them; they stay set
			// even when the check fails.
			this._entityToDash = target;
			this._dashStartTime = Time.timeSinceLevelLoad;
			this._dashType = dashType;
			this._minDashDistance = minDistance;
			if (!this.checkDashTarget())
			{
				return false;
			}
			if (this._character.isPlayer)
			{
				Player player = this._character as Player;
				if (player != null)
				{
					// For a player, the dash target also becomes the radar's selected target.
					player.radar.selectTarget(target, false);
				}
			}
			// Grab dashes take their own speed; every other dash type uses the normal dash speed.
			this._movement.dashSpeed = (this._dashType != DashType.grab) ? this.getDashSpeed() : this.getGrabDashSpeed();
			this._character.trigger(CharacterTriggerId.dash);
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void loadSkillEffects(SkillTemplate skillTemplate)
		{
			// Pools are requested only so they exist ahead of casting; the returned pools are
			// discarded.
			if (!string.IsNullOrEmpty(skillTemplate.entry.casting_effect))
			{
				ObjectPoolManager.getParticlePool(skillTemplate.entry.casting_effect);
			}
			if (!string.IsNullOrEmpty(skillTemplate.entry.casting_weapon_effect))
			{
				// Weapon effects are a '/'-separated list, so "a/b" prepares two pools.
				string[] castingWeaponEffects = skillTemplate.entry.casting_weapon_effect.Split(new char[]
				{
					'/'
				});
				int count = castingWeaponEffects.Length;
				for (int i = 0; i < count; i++)
				{
					ObjectPoolManager.getParticlePool(castingWeaponEffects[i]);
				}
			}
			ObjectPoolManager poolManager = MonoSingleton<ObjectPoolManager>.instance;
			// Step templates are numbered from 1 while the loop counts from 0; missing steps are
			// skipped.
			for (int stepIndex = 0; stepIndex < skillTemplate.entry.skill_step_count; stepIndex++)
			{
				SkillStepTemplate stepTemplate = skillTemplate.getStepTemplate(stepIndex + 1);
				if (stepTemplate == null)
				{
					continue;
				}
				if (!string.IsNullOrEmpty(stepTemplate.entry.cast_effect))
				{
					ObjectPoolManager.getParticlePool(stepTemplate.entry.cast_effect);
				}
				if (!string.IsNullOrEmpty(stepTemplate.entry.cast_weapon_effect))
				{
					string[] weaponEffects = stepTemplate.entry.cast_weapon_effect.Split(new char[]
					{
						'/'
					});
					int count = weaponEffects.Length;
					for (int j = 0; j < count; j++)
					{
						ObjectPoolManager.getParticlePool(weaponEffects[j]);
					}
				}
				if (!string.IsNullOrEmpty(stepTemplate.entry.castee_hit_effect))
				{
					string[] hitEffects = stepTemplate.entry.castee_hit_effect.Split(new char[]
					{
						'/'
					});
					int count = hitEffects.Length;
					for (int k = 0; k < count; k++)
					{
						string hitEffect = hitEffects[k];
						// Hit effects go through the pool manager instance with fixed arguments 2
						// and 2, unlike the cast effects above.
						poolManager.getOrCreatePool(AssetType.Particle, hitEffect, 2, 2);
					}
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool loadSummoneePrefabs(SkillTemplate skillTemplate)
		{
			// Becomes true once any summon prefab loads, but scanning continues over every step so
			// all summon prefabs get loaded.
			bool result = false;
			int stepIndex = 0;
			while (stepIndex < skillTemplate.entry.skill_step_count)
			{
				SkillStepTemplate stepTemplate = skillTemplate.getStepTemplate(stepIndex + 1);
				if (stepTemplate != null)
				{
					using (List<string>.Enumerator enumerator = stepTemplate.casterEffectScripts.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							EffectScriptTemplate template = BaseDataTable<EffectScriptTable, EffectScriptTemplate, string>.instance.getTemplate(enumerator.Current);
							if (template.effectType == EffectType.Value.SummonEntity)
							{
								string[] effectString = template.getEffectString(0).Split(new char[]
								{
									'/'
								});
								// The first '/'-separated field of the first effect string is read
								// as the NPC code; Convert.ToUInt32 throws if it is not a number.
								DataCode.Value npcCode = (DataCode.Value)System.Convert.ToUInt32(effectString[0]);
								if (MonoSingleton<ResourceManager>.instance.loadNpcPrefab(npcCode, true) != null)
								{
									result = true;
								}
							}
						}
					}
				}
				stepIndex++;
			}
			return result;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected int getComboCount()
		{
			// A null list counts as zero combos, so isValidComboIndex rejects every index.
			if (this._comboSkills == null)
			{
				return 0;
			}
			return this._comboSkills.Count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool isValidComboIndex(int comboIndex)
		{
			return comboIndex >= 0 && comboIndex < this.getComboCount();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void addEquipOptionTemplate(EquipOptionTemplate template)
		{
			if (template.buff == null)
			{
				return;
			}
			if (this._equipOptionTemplates == null)
			{
				this._equipOptionTemplates = new List<EquipOptionTemplate>();
			}
			this._equipOptionTemplates.Add(template);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void resetSkills()
		{
			if (this._comboSkills == null)
			{
				// The capacities 5, 6 and 8 are only starting sizes; clearing existing lists keeps
				// the same list objects for anyone holding them.
				this._comboSkills = new List<SkillTemplate>(5);
			}
			else
			{
				this._comboSkills.Clear();
			}
			if (this._activeSkills == null)
			{
				this._activeSkills = new List<SkillTemplate>(6);
			}
			else
			{
				this._activeSkills.Clear();
			}
			if (this._passiveSkills == null)
			{
				this._passiveSkills = new List<PassiveSkillTemplate>(8);
			}
			else
			{
				this._passiveSkills.Clear();
			}
			// Prefix and equip option lists are created lazily elsewhere, so they are cleared only
			// when present.
			if (this._prefixTemplates != null)
			{
				this._prefixTemplates.Clear();
			}
			if (this._equipOptionTemplates != null)
			{
				this._equipOptionTemplates.Clear();
			}
			// The reference is dropped here without stopping any running coroutine.
			this._noSkillCoroutine = null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void activateEquipBuffs()
		{
			List<EquipmentItem> equipments = this._character.getEquipments();
			int count = equipments.Count;
			for (int i = 0; i < count; i++)
			{
				EquipmentItem equipmentItem = equipments[i];
				// Each equipped item applies its prefix buffs first, then its equip option buffs.
				this.applyPrefixBuffs(equipmentItem.prefixSlot);
				this.applyEquipOptionBuffs(equipmentItem);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void activateCostumeBuffs()
		{
			CostumeItem costume = this._character.getCostume();
			// Without a costume, neither prefix nor costume buffs are applied.
			if (costume == null)
			{
				return;
			}
			this.applyPrefixBuffs(costume.prefixSlot);
			this.buffController.applyCostumeBuffFrom(this._character, costume.costumeTemplate);
		}
	}
}
