/*
 * Reports whether the attendance menu should be shown, based on the shared Rs2.Account singleton's
 * state.
 */
using System.Runtime.CompilerServices;

namespace ContentHelper
{
	public static class Attendance
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool shouldDisplayAttendance()
		{
			// The menu shows only when the account flag is set and the stageEnter_2 tutorial is
			// played; && skips the tutorial check when the flag is false.
			return Singleton<Rs2.Account>.instance.shouldShowAttendanceMenu && Singleton<Rs2.Account>.instance.isPlayedTutorial(Rs2.Protocol.TutorialCategory.stageEnter_2);
		}
	}
}
