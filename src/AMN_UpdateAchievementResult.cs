using UnityEngine;

/// <summary>
/// Outcome of an achievement update, naming the achievement it concerns.
/// </summary>
public class AMN_UpdateAchievementResult: AMN_Result {

	private string error;
	private string achievementID;

	public AMN_UpdateAchievementResult(bool success): base(success) { }


	public string Error {
		get {
			return error;
		}
	}

	public string AchievementID {
		get {
			return achievementID;
		}
	}
}
