/*
 * Serializable leaderboard description data; MaxRange defaults to 100 unless it is set.
 */
using System.Runtime.CompilerServices;
using UnityEngine;


[System.Serializable]
public class GK_LeaderBoardInfo  {
	public string Title;
	public string Description;
	public string Identifier;
	
	public Texture2D Texture;
	public int MaxRange = 100;
}
