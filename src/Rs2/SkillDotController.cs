/*
 * Tracks the dots started for one owner character and decides which new ones may start.
 * startSkillDot filters out duplicates, then starts a SkillDot with this controller as its
 * callback, so a dot whose time runs out removes itself through dotStopped. stopSkillDot and reset
 * stop dots directly and remove them from the list themselves.
 */
namespace Rs2
{

	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using UnityEngine;

	public class SkillDotController : IDotCallback
	{
		private BaseCharacter _owner;
		private List<SkillDot> _dots = new List<SkillDot>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SkillDotController(BaseCharacter owner)
		{
			_owner = owner;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void startSkillDot(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Transform target, Vector3 targetPosition)
		{
			// Nothing starts unless the owner's shouldControl returns true.
			if (!_owner.shouldControl())
			{
				return;
			}

			// getDot returns only the first dot for this step, so the same-target check scans
			// every dot of this step.
			SkillDot existingDot = getDot(skillStepTemplate);
			if (existingDot != null)
			{
				// An area step allows one dot at a time, whatever its target.
				if (skillStepTemplate.isAoeSkill())
				{
					return;
				}

				for (int i = 0; i < _dots.Count; i++)
				{
					if (_dots[i].skillStepTemplate == skillStepTemplate && _dots[i].target == target)
					{
						return;
					}
				}
			}

			BaseEntity baseEntity = target != null ? target.GetComponent<BaseEntity>() : null;
			// A single-target step needs a target carrying a BaseEntity, while an area step may
			// start with no target.
			if (baseEntity == null && !skillStepTemplate.isAoeSkill())
			{
				return;
			}

			SkillDot dot = new SkillDot(_owner, skillTemplate, skillStepTemplate, target, targetPosition, this);
			_dots.Add(dot);
			dot.start();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stopSkillDot(DataCode.Value skillGroupCode)
		{
			// Scans from the end, so only the most recently added dot of the group is stopped, and
			// the break leaves any others running.
			for (int i = _dots.Count - 1; i >= 0; i--)
			{
				SkillDot dot = _dots[i];

				if (dot.skillTemplate.skillGroupCode == skillGroupCode)
				{
					dot.stop();
					_dots.Remove(dot);
					break;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reset()
		{
			for (int i = _dots.Count - 1; i >= 0; i--)
			{
				SkillDot dot = _dots[i];
				dot.stop();
			}

			// Clearing after the loop is needed because stop itself does not remove a dot from the
			// list.
			_dots.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SkillDot getDot(SkillStepTemplate skillStepTemplate)
		{
			for (int i = 0; i < _dots.Count; i++)
			{
				SkillDot dot = _dots[i];
				if (dot.skillStepTemplate == skillStepTemplate)
				{
					return dot;
				}
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void dotStopped(SkillDot dot)
		{
			// Called by a dot when its loop ends. Remove does nothing if the dot was already
			// removed.
			_dots.Remove(dot);
		}
	}

}
