/*
 * Serializable holder for the label and reward slots the quest reward popup fills.
 */
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
	public class GUIQuestRewardPopup {
		public UILabel completeDesc;
		public DialogPostRewardItem[] rewardItems;
	}
}
