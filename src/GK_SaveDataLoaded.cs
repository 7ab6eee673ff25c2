/*
 * Result wrapping a saved game; its only constructor passes an error string to ISN_Result.
 */
using System.Runtime.CompilerServices;

public class GK_SaveDataLoaded : ISN_Result {

	private GK_SavedGame _SavedGame;
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public GK_SaveDataLoaded(string errorData) : base(errorData) {}

	public GK_SavedGame SavedGame {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _SavedGame;
		}
	}



}
