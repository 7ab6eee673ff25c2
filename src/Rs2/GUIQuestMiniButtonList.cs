/*
 * Serializable holder of widget references for a quest mini button panel: its root, timer gauge,
 * remaining-time label and per-category new flags.
 */
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
	public class GUIQuestMiniButtonList
	{
		/// <summary>
		/// The root object.
		/// </summary>
		public GameObject rootObject;
		
		public UISprite timerGuage;
		
		public UILabel restTime;
		
		public GameObject townNewFlag;
		
		public GameObject jobChangeNewFlag;
		
		public GameObject eventNewFlag;

		public GameObject challengeNewFlag;
	}	
}
