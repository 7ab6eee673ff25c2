/*
 * Holds the widgets of one world map stage button: base button, star slots and stars, cleared
 * symbol, label, avatar icon, boss, lock objects, next-stage effects, hold controller, and
 * hidden-stage boss, labels and rest time.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUIWorldMapStageButton
	{
		public UIButton stageBase;

		/// <summary>
		/// stageBaseNames is plain string data, not a scene reference.
		/// </summary>
		public string[] stageBaseNames;

		public GameObject[] starBases;
		
		public GameObject[] stars;
		
		public UISprite clearedSimbol;
		
		public UILabel stageLabel;
		
		public UISprite avatarIcon;
		
		public GameObject bossObject;
		
		public GameObject[] lockedObjects;
		
		public GameObject[] nextFx;

	    public UI_HoldController holdCtrl;

		public GameObject hiddenStageBoss;

		public GameObject hiddenStageLabelsRoot;

		public UILabel hiddenStageRestTime;

		public GameObject sceleFixed;

		public GameObject sceleNotFixed;
	}
}
