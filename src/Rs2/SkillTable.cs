/*
 * Wraps each skill row in a SkillTemplate that exposes its columns as typed values and derived
 * flags, and builds a table of them keyed by skill code. Building a template looks up its group
 * template in SkillGroupTable and its step templates in SkillStepTable, so those tables must be
 * loaded before this one. The steps are fetched from the row's step group code for steps 1 through
 * skill_step_count. The template is marked piercing if any step pierces. updateSupporterTemplate
 * creates a missing level of a skill group by cloning that group's level-1 row and adding the
 * result to the table.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;

using Lanroto;
using Schemas;

namespace Rs2
{
	public class SkillTemplate : BaseDataTemplate<skill_t>
	{
		/// <summary>
		/// Step templates in step order, so step n is stored at index n - 1; getStepTemplate and
		/// hasStep rely on this 1-based mapping.
		/// </summary>
		List<SkillStepTemplate> _stepTemplates;
		/// <summary>
		/// Computed once in initialize from the steps rather than read from a column.
		/// </summary>
		bool _isPiercingSkill = false;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SkillTemplate(skill_t entry)
			: base(entry)
		{
			_stepTemplates = new List<SkillStepTemplate>();

			initialize();
		}

		public DataCode.Value skillCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (DataCode.Value)entry.skill_code; }
		}

		public DataCode.Value skillGroupCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return SkillCode.getSkillGroup(skillCode); }
		}

		public SkillCategory.Value skillCategory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (SkillCategory.Value)entry.skill_category; }
		}

		public int skillLevel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return SkillCode.getSkillLevel(skillCode); }
		}

		public SkillType.Value skillType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (SkillType.Value)entry.skill_type; }
		}

		public SkillRoleType.Value skillRoleType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (SkillRoleType.Value)entry.skill_role_type; }
		}

		public SkillMoveType.Value moveType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (SkillMoveType.Value)entry.move_type; }
		}

		public ScrollSkillEffectType scrollSkillEffectType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ScrollSkillEffectType)entry.scroll_effect; }
		}

		public float scrollSkillEffectRate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.scroll_effect_rate; }
		}

		/// <summary>
		/// Holds effective_distance squared (5 gives 25), so it must be compared against squared
		/// distances, not plain ones.
		/// </summary>
		public float sqrEffectiveDistance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get; private set;
		}

		public LimitedSkill limitedSkill
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// An invalid limit type means the skill has no limit; any other value builds a new
				// LimitedSkill object on every read.
				if (entry.skill_limit_type == (int)SkillLimitType.invalid)
					return null;

				return new LimitedSkill((SkillLimitType)entry.skill_limit_type, entry.skill_limit_value, (SkillType.Value)entry.skill_type);
			}
		}

		public ProjectileTargetType.Value projectileTargetType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ProjectileTargetType.Value)entry.projectile_target_type; }
		}

		public float casterStiffenDelay
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get; private set;
		}

		public float casterStiffenSpeed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get; private set;
		}

		public float casteeStiffenDelay
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get; private set;
		}

		public float casteeStiffenSpeed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get; private set;
		}

		public SkillGroupTemplate groupTemplate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get; private set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SkillStepTemplate getStepTemplate(int step)
		{
			// Steps are 1-based: step 1 returns index 0. Step 0, negative steps or steps past the
			// count return null.
			if(hasStep(step))
				return _stepTemplates[step - 1];

			return null;
		}

		public SkillBlackoutInfo blackoutInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get; private set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float getCooldownTime(float cooldownTimeRate)
		{
			// The rate is a fraction added to 1. For example, a cooldown of 10 with a rate of -0.2
			// gives 8, a rate of 0 leaves it unchanged, and a rate of -1 gives 0.
			return entry.cooldown_time * (1f + cooldownTimeRate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasStep(int step)
		{
			return step >= 1 && step <= _stepTemplates.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isComboSkill()
		{
			return skillCategory == SkillCategory.Value.Combo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isActiveSkill()
		{
			return skillCategory == SkillCategory.Value.Active || skillCategory == SkillCategory.Value.TransformActive;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isMeleeSkill()
		{
			return SkillType.isMeleeSkill(skillType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isRangedSkill()
		{
			return SkillType.isRangedSkill(skillType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isPiercingSkill()
		{
			return _isPiercingSkill;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isGrabSkill()
		{
			return skillType == SkillType.Value.Grab;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isTransformSkill()
		{
			return skillCategory == SkillCategory.Value.Transform;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isInvincible()
		{
			// Any value other than BoolType False counts as invincible, not only an explicit true.
			return entry.hit_invincible != (int)BoolType.Type.False;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isInPlace()
		{
			return SkillMoveType.isInPlace(moveType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isSkillNeedScroll()
		{
			return entry.scroll_use > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldMoveByAnimator()
		{
			return
				moveType == SkillMoveType.Value.ByAnimator || 
				moveType == SkillMoveType.Value.ByAnimatorNoCollision ||
				moveType == SkillMoveType.Value.ByAnimatorNoCollisionAndFront;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldMoveByAnimatorCurve()
		{
			return moveType == SkillMoveType.Value.ByAnimatorCurve;
		}

		/// <summary>
		/// This covers a subset of the move types that shouldMoveByAnimator accepts, so a skill
		/// that ignores collision also moves by animator. shouldBreakAtFront is a further subset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldIgnoreCollision()
		{
			return 
				moveType == SkillMoveType.Value.ByAnimatorNoCollision ||
				moveType == SkillMoveType.Value.ByAnimatorNoCollisionAndFront;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldBreakAtFront()
		{
			return moveType == SkillMoveType.Value.ByAnimatorNoCollisionAndFront;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldUseGlobalCooldownTime()
		{
			return entry.global_cooldown_time > 0f;
		}

		/// <summary>
		/// Damage interval checks follow the ranged test exactly, so changing isRangedSkill changes
		/// this too.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldCheckDamageInterval()
		{
			return isRangedSkill();
		}

		/// <summary>
		/// This set is wider than isActiveSkill: it also accepts plain Transform skills.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool canCastWithoutTarget()
		{	
			return skillCategory == SkillCategory.Value.Active ||
				skillCategory == SkillCategory.Value.TransformActive ||
				skillCategory == SkillCategory.Value.Transform;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasTargetToEnemySkillStep()
		{
			// Returns true at the first step whose target type is an enemy one; a skill with no
			// steps returns false.
			for(var iter = _stepTemplates.GetEnumerator(); iter.MoveNext(); )
			{
				if(SkillTargetType.isToEnemy(iter.Current.targetType))
					return true;
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void initialize()
		{
			// The group code comes from SkillCode.getSkillGroup on this row's skill code.
			groupTemplate = SkillGroupTable.instance.getTemplate(skillGroupCode);
			sqrEffectiveDistance = entry.effective_distance * entry.effective_distance;

			// Steps must be loaded before the piercing scan below; otherwise the list is empty and
			// the flag stays false.
			initSteps();

			for(int step = 0, stepSize = _stepTemplates.Count; step < stepSize; step++)
			{
				var template = _stepTemplates[step];
				
				if(template.isPiercingSkill())
				{
					_isPiercingSkill = true;
					break;
				}
			}

			// Built last, after the steps and the piercing flag are set, and handed the finished
			// template.
			blackoutInfo = new SkillBlackoutInfo(this);
			checkInvariant();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void initSteps()
		{
			// Each step code is made from this group code and the 1-based step number. A
			// skill_step_count of 0 leaves the list empty, so hasStep then returns false for every
			// step.
			uint groupCode = entry.skill_step_group_code;
			for(int stepCount = entry.skill_step_count, step = 1;
				step <= stepCount; step++)
			{
				var stepCode = SkillStepCode.make(groupCode, step);
				var template = SkillStepTable.instance.getTemplate(stepCode);
				
				// Whatever SkillStepTable returns is added as is, which keeps list positions
				// aligned with step numbers.
				_stepTemplates.Add(template);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void checkInvariant()
		{
		}
	}

	[Beebyte.Obfuscator.Skip]
	public class SkillTable : DataTableByDataCode<SkillTable, SkillTemplate>
	{
		/// <summary>
		/// The base capacity is the row count, or 0 when the array is null; a null array leaves the
		/// table empty.
		/// </summary>
		public SkillTable(Schemas.skill_table table)
			: base(table.skill_template?.Length ?? 0)
		{
			if (table.skill_template == null)
				return;

			foreach (var entry in table.skill_template)
			{
				add(entry.skill_code, new SkillTemplate(entry));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SkillTemplate updateSupporterTemplate(DataCode.Value sGroupCode, int level)
		{
			// Returns the existing template for this group and level when one is already present;
			// only a missing level is created.
			var skillCode = SkillCode.make(sGroupCode, level);
			if(instance.hasTemplate(skillCode))
				return instance.getTemplate(skillCode);

			// Level 1 of the group must be in the table; it serves as the source row for the new
			// level.
			var defaultTemplate = instance.getTemplate(SkillCode.make(sGroupCode, 1));
			// A deep clone keeps the level-1 row unchanged when the skill code is overwritten
			// below. Every other column, including steps and cooldown, is copied from level 1.
			skill_t entry = CSharpUtility.DeepClone(defaultTemplate.entry);
			entry.skill_code = (uint)skillCode;

			// Constructing the template looks up the group and step templates again for the cloned
			// row.
			var template = new SkillTemplate(entry);

			// Adding the template means later calls for the same level return it from the lookup
			// above instead of cloning again.
			add(entry.skill_code, template);
			return template;
		}
	}
}
