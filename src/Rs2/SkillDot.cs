/*
 * Runs a repeating skill effect as a coroutine hosted on the owning character. start launches
 * processDot, which calls the owner's skill dot method once per tick until the step's duration
 * runs out, and then reports the end through the callback. stop sets a flag and halts the
 * coroutine. The templates, target and position are fixed at construction and are passed unchanged
 * to every tick.
 */
namespace Rs2
{

	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using UnityEngine;

	public class SkillDot
	{
		private BaseCharacter _owner;
		private Transform _target;
		private Vector3 _targetPosition;
		private IDotCallback _callback;
		/// <summary>
		/// Holds the running coroutine's handle. It is null before start and after stop, and stop
		/// checks it to skip StopCoroutine.
		/// </summary>
		private Coroutine _coroutine;
		/// <summary>
		/// Checked at the top of each loop pass, so a stop ends the loop even when StopCoroutine is
		/// skipped.
		/// </summary>
		private bool _shouldStop;

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public SkillTemplate skillTemplate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public SkillStepTemplate skillStepTemplate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		public Transform target { [MethodImpl(MethodImplOptions.NoInlining)] get { return _target; } }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SkillDot(BaseCharacter owner, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Transform target, Vector3 targetPosition, IDotCallback callback)
		{
			_owner = owner;
			this.skillTemplate = skillTemplate;
			this.skillStepTemplate = skillStepTemplate;
			_target = target;
			_targetPosition = targetPosition;
			_callback = callback;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void start()
		{
			// The owner hosts the coroutine, so stop must halt it through the same owner.
			_coroutine = _owner.StartCoroutine(processDot());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stop()
		{
			_shouldStop = true;

			if (_coroutine == null)
			{
				return;
			}

			// With no owner, the StopCoroutine call is skipped and only the flag and the handle
			// reset remain.
			if (_owner != null)
			{
				_owner.StopCoroutine(_coroutine);
			}
			_coroutine = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool tick()
		{
			// Any exception from the skill's dot call is swallowed and returned as false, which
			// ends processDot without calling the callback.
			try
			{
				_owner.cachedCharacterSkill.dot(skillTemplate, skillStepTemplate, _target, _targetPosition);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator processDot()
		{
			BaseEntity target = null;

			if (this._target != null)
			{
				target = this._target.GetComponent<BaseEntity>();
			}

			// Records whether a target existed at the start. A target destroyed later then
			// compares equal to null and ends the loop, while a dot started without a target keeps
			// running.
			bool hasTarget = target != null;

			WaitForSeconds tickInterval = new WaitForSeconds(skillStepTemplate.entry.dot_tick);

			// Example, if gameTime advances with the wait: with dot_duration 3 and dot_tick 1,
			// ticks run at about 0, 1 and 2 seconds, and at 3 the time check fails.
			float endTime = TimeManager.gameTime + skillStepTemplate.entry.dot_duration;

			while (!_shouldStop && TimeManager.gameTime < endTime)
			{
				if (_owner == null || (hasTarget && target == null))
				{
					break;
				}

				// A plain break leaves the loop and still reports dotStopped. The yield break
				// below ends without calling the callback.
				if (target != null && target.isDead())
				{
					break;
				}

				if (!tick())
				{
					yield break;
				}

				// The first tick happens at once, and the wait comes after each tick.
				yield return tickInterval;
			}

			_callback.dotStopped(this);
		}
	}

}
