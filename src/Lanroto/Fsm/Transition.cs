/*
 * Represents one edge of a finite state machine: a trigger id moves the machine from an initial
 * state to a final state. The states are set once in the constructor and are read-only from
 * outside. A hash built from the initial state and trigger is cached at construction, so callers
 * can use the static getHashCode to find transitions.
 */
namespace Lanroto.Fsm
{
	using System.Diagnostics;
	using System.Runtime.CompilerServices;

	using UnityEngine;

	public class Transition<OwnerType>
		where OwnerType : class
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

		private State<OwnerType> initialState_internal;

		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

		private State<OwnerType> finalState_internal;

		private int hashCode;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transition(int triggerId, State<OwnerType> initialState, State<OwnerType> finalState)
		{

			this.initialState = initialState;
			this.finalState = finalState;

			// The final state is not part of the hash, so transitions sharing an initial state and
			// trigger hash alike.
			this.hashCode = Transition<OwnerType>.getHashCode(initialState, triggerId);
		}

		public State<OwnerType> initialState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]

			get
			{
				return this.initialState_internal;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]

			private set
			{
				this.initialState_internal = value;
			}
		}

		public State<OwnerType> finalState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]

			get
			{
				return this.finalState_internal;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]

			private set
			{
				this.finalState_internal = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			return this.hashCode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int getHashCode(State<OwnerType> state, int triggerId)
		{
			// Example: a state hash of 3 and trigger 5 give (3 << 8) + 5 = 768 + 5 = 773.
			return (state.GetHashCode() << 8) + triggerId;
		}
	}

}
