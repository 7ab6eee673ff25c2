using UnityEngine;
using System.Collections.Generic;

public class AMN_RequestLeaderboardsResult: AMN_Result {

	private string error;
	private List<GC_Leaderboard> leaderboardsList;

	public AMN_RequestLeaderboardsResult(bool success): base(success) { }
	/// <summary>
	/// Passing a list always means success; the bool constructor leaves LeaderboardsList null, even
	/// when passed true.
	/// </summary>
	public AMN_RequestLeaderboardsResult(List<GC_Leaderboard> list): base(true) { 
		leaderboardsList = list;
	}


	public string Error {
		get {
			return error;
		}
	}

	public List<GC_Leaderboard> LeaderboardsList {
		get {
			return leaderboardsList;
		}
	}
}
