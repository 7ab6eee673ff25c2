/*
 * Successful result (the base is given true) that holds the saved-games list passed to its
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class GK_FetchResult : ISN_Result {


	private List<GK_SavedGame>  _SavedGames;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public GK_FetchResult(List<GK_SavedGame> saves) : base(true) {
		_SavedGames = new List<GK_SavedGame>();
		// Keeps the caller's list itself, not a copy, so later changes to it show through
		// SavedGames.
		_SavedGames = saves;
	}



	public List<GK_SavedGame>  SavedGames {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _SavedGames;
		}
	}

}
