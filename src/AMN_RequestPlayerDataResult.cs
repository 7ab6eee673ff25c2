using UnityEngine;

/// <summary>
/// Reports whether a player profile request succeeded and holds the returned player.
/// </summary>
public class AMN_RequestPlayerDataResult: AMN_Result {

	private string error;
	private GC_Player player;

	public AMN_RequestPlayerDataResult(bool success): base(success) { }

	public string Error {
		get {
			return error;
		}
	}

	public GC_Player Player {
		get {
			return player;
		}
	}
}
