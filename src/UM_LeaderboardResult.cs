/*
 * Result that carries one leaderboard, set only through the private Setinfo method and read back
 * through the read-only Leaderboard property.
 */
using UnityEngine;
using System.Runtime.CompilerServices;



public class UM_LeaderboardResult : UM_Result {

	private UM_Leaderboard _Leaderboard;

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Setinfo(UM_Leaderboard leaderboard) {
		_Leaderboard = leaderboard;
	}

	public UM_Leaderboard Leaderboard {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _Leaderboard;
		}
	}
}
