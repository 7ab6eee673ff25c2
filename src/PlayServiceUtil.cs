/// <summary>
/// Converts integer codes into achievement state and type enum values; both methods are stateless.
/// </summary>
public static class PlayServiceUtil {

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static GPAchievementState GetAchievementStateById(int code) {
		switch (code) {
		case 0:
			return GPAchievementState.STATE_UNLOCKED;
		case 1:
			return GPAchievementState.STATE_REVEALED;
		// Codes other than 0 and 1, negatives included, fall back to hidden.
		default:
			return GPAchievementState.STATE_HIDDEN;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static GPAchievementType GetAchievementTypeById(int code) {
		// Any nonzero code, e.g. 5 or -1, counts as incremental.
		if (code != 0) {
			return GPAchievementType.TYPE_INCREMENTAL;
		}

		return GPAchievementType.TYPE_STANDARD;
	}

}
