using UnityEngine;
using System.Collections.Generic;

public class AMN_RequestAchievementsResult: AMN_Result {

	private string error;
	private List<GC_Achievement> achievementList;

	public AMN_RequestAchievementsResult(bool success): base(success) { }
	/// <summary>
	/// Passing a list always means success; the bool constructor leaves AchievementList null, even
	/// when passed true.
	/// </summary>
	public AMN_RequestAchievementsResult(List<GC_Achievement> list): base(true) { 
		achievementList = list;
	}


	public string Error {
		get {
			return error;
		}
	}

	public List<GC_Achievement> AchievementList {
		get {
			return achievementList;
		}
	}
}
