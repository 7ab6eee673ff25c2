/*
 * Result holding a leaderboard, which the private Setinfo method stores and Leaderboard exposes
 * read-only.
 */
using System.Runtime.CompilerServices;
 
public class GK_LeaderboardResult : ISN_Result {

	private GK_Leaderboard _Leaderboard;



	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Setinfo(GK_Leaderboard leaderboard) {
		_Leaderboard = leaderboard;
	}
	
	public GK_Leaderboard Leaderboard {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _Leaderboard;
		}
	}
}
