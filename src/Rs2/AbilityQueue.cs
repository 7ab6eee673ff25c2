/*
 * Holds at most one pending player action (an active skill, an evade, a touch move or a grab) and
 * runs it when process is called. Each push overwrites whatever was pending. Before it does, it
 * releases the radar grab reservation if a grab was held, and it updates the HUD queue state.
 * process sends the stored action to the owner's skill or movement component, or drops it once
 * play has finished. reset clears it.
 */
using UnityEngine;

namespace Rs2
{
	public class AbilityQueue
	{
		private class Ability
		{
			public AbilityQueue.AbilityType type;

			public int intValue;

			public Vector3 positionValue;

			public Transform transformValue;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool isValid()
			{
				return this.type != AbilityQueue.AbilityType.None;
			}
		}

		private enum AbilityType
		{
			None,
			Skill,
			Evade,
			MoveByTouch,
			Grab
		}

		private Player _owner;

		/// <summary>
		/// A single slot is reused for every push, and only type marks it empty, so the value
		/// fields keep stale data after a reset.
		/// </summary>
		private AbilityQueue.Ability _ability;

		/// <summary>
		/// The queue starts empty, holding no ability.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public AbilityQueue(Player player)
		{
			this._owner = player;
			this._ability = new AbilityQueue.Ability();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void pushActiveSkill(int skillNumber)
		{
			// A skill request that arrives while the owner's transform is deactivating is ignored,
			// and any pending action stays in place.
			if (this._owner.isTransformDeactivating)
			{
				return;
			}
			if (this.isEvadeQueing())
			{
				MonoSingleton<HudController>.instance.hideEvadeMarker();
			}
			// This must run before type is overwritten, because cancelGrabReservation only
			// releases the reservation while the stored type is still Grab.
			this.cancelGrabReservation();
			this._ability.type = AbilityQueue.AbilityType.Skill;
			this._ability.intValue = skillNumber;
			MonoSingleton<HudController>.instance.abilityQueuePushed(skillNumber);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void pushEvade(Vector3 position)
		{
			// Unlike the other pushes, this one does not hide the evade marker, so a marker shown
			// for an earlier evade stays visible.
			this.cancelGrabReservation();
			this._ability.type = AbilityQueue.AbilityType.Evade;
			this._ability.positionValue = position;
			MonoSingleton<HudController>.instance.abilityQueuePopped();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void pushMoveByTouch(Transform target, Vector3 hitPosition)
		{
			if (this.isEvadeQueing())
			{
				MonoSingleton<HudController>.instance.hideEvadeMarker();
			}
			this.cancelGrabReservation();
			this._ability.type = AbilityQueue.AbilityType.MoveByTouch;
			this._ability.positionValue = hitPosition;
			this._ability.transformValue = target;
			MonoSingleton<HudController>.instance.abilityQueuePopped();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void pushGrab()
		{
			if (this.isEvadeQueing())
			{
				MonoSingleton<HudController>.instance.hideEvadeMarker();
			}
			this.cancelGrabReservation();
			this._ability.type = AbilityQueue.AbilityType.Grab;
			MonoSingleton<HudController>.instance.abilityQueuePushed(10);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void process()
		{
			if (!this._ability.isValid())
			{
				return;
			}
			if (MonoSingleton<PlayManager>.instance.isFinished)
			{
				this.reset();
				return;
			}
			AbilityQueue.AbilityType type = this._ability.type;
			// Type was copied first because reset sets it to None. reset leaves intValue,
			// positionValue and transformValue untouched, so the switch can still read them.
			// Because the slot is cleared before dispatch, a push made during the dispatched call
			// stays pending, and a pending Grab's radar reservation is released before startGrab
			// runs.
			this.reset();
			switch (type)
			{
			case AbilityQueue.AbilityType.Skill:
				this._owner.cachedCharacterSkill.castActiveSkill(this._ability.intValue, false, true);
				break;
			case AbilityQueue.AbilityType.Evade:
				this._owner.cachedPlayerMovement.evade(this._ability.positionValue);
				break;
			case AbilityQueue.AbilityType.MoveByTouch:
				this._owner.cachedPlayerMovement.moveByTouch(this._ability.transformValue, this._ability.positionValue);
				break;
			case AbilityQueue.AbilityType.Grab:
				this._owner.cachedPlayerSkill.startGrab(true);
				break;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void reset()
		{
			this.cancelGrabReservation();
			this._ability.type = AbilityQueue.AbilityType.None;
			// The hasInstance check lets reset run even when no HUD exists.
			if (MonoSingleton<HudController>.hasInstance())
			{
				MonoSingleton<HudController>.instance.abilityQueuePopped();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool isQueing()
		{
			return this._ability.isValid();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool isActiveSkillQueing()
		{
			return this._ability.type == AbilityQueue.AbilityType.Skill;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool isEvadeQueing()
		{
			return this._ability.type == AbilityQueue.AbilityType.Evade;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void cancelGrabReservation()
		{
			if (this._ability.type == AbilityQueue.AbilityType.Grab)
			{
				this._owner.radar.reserveGrab(false);
			}
		}
	}
}
