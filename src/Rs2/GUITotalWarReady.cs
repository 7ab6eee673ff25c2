/*
 * Controls the pre-round ready screen: it toggles a set of objects, hides fixed HUD widgets,
 * labels the round from PlayManager's round index and exposes the start animation.
 */
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
	public class GUITotalWarReady
	{
		[SerializeField]
		private GameObject[] gameObjectsToToggle;
		[SerializeField]
		private UILabel	roundName;
		[SerializeField]
		private Animation	startAnimation;
		[SerializeField]
		private UISprite	roundNumber;

		public void  hideGameObjects (){
			HudWidgets x = MonoSingleton<HudController>.instance.hudWidgets;
			
			x.top.SetActive(false);
			x.topLeft.SetActive(false);
			x.bottomLeft.SetActive(false);
			x.bottomRight.SetActive(false);
			x.playTime.SetActive(false);
			x.gold.SetActive(false);
		}

		public void	 ready ( bool on  ){
			// Inverted: ready(true) deactivates every listed object and ready(false) shows them
			// again.
			for( int i = 0, max = gameObjectsToToggle.Length; i < max; i++ )
				gameObjectsToToggle[i].SetActive(!on);
		}

		public void	 updateRound (){
			// Adds two to the zero-based index, so index 0 yields "Round 2" and the sprite
			// "HUD_RoundNumb_2".
			int currentRoundIndex = MonoSingleton<PlayManager>.instance.currentGameMode.getCurrentRoundIndex() + 1 + 1;
			roundName.text = "Round " + currentRoundIndex;
			roundNumber.spriteName = "HUD_RoundNumb_" + currentRoundIndex;
		}

		public Animation	getStartAnimation (){
			return startAnimation;
		}
	}
}
