/*
 * Dead state for drones whose empty onEnter skips all of the base class's entry behaviour.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DroneDeadNpcAiState : DeadNpcAiState
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DroneDeadNpcAiState()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onEnter() { }
	}
}
