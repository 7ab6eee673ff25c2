using UnityEngine;

/// <summary>
/// Outcome of a score submission, naming the leaderboard it targeted.
/// </summary>
public class AMN_SubmitLeaderboardResult: AMN_Result {

	private string error;
	private string leaderboardID;

	public AMN_SubmitLeaderboardResult(bool success): base(success) { }


	public string Error {
		get {
			return error;
		}
	}

	public string LeaderboardID {
		get {
			return leaderboardID;
		}
	}
}
