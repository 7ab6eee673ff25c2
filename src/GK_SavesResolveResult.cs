/*
 * Successful result (the base is given true) holding the list of resolved saved games passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class GK_SavesResolveResult : ISN_Result {

	private List<GK_SavedGame> _ResolvedSaves;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public GK_SavesResolveResult(List<GK_SavedGame> saves) : base(true) {
		_ResolvedSaves = new List<GK_SavedGame>();
		// Stores the caller's list itself, so SavedGames returns that same reference.
		_ResolvedSaves = saves;
	}




	public List<GK_SavedGame> SavedGames {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return _ResolvedSaves;
		}
	}

}
