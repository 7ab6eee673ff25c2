using UnityEngine;

/// <summary>
/// Result of loading scores, tied to the leaderboard identifier it concerns.
/// </summary>
public class AMN_ScoresLoadedResult : AMN_Result {
	
	private string _LeaderboardId;
	private GC_Leaderboard _Leaderboard;
	
	public string LeaderboardId {
		get {
			return _LeaderboardId;
		}
	}

	public GC_Leaderboard Leaderboard {
		get {
			return _Leaderboard;
		}
	}
}
