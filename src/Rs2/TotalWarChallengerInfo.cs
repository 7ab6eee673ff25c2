/*
 * Serializable widgets for one challenger: difficulty icon and label, name, reward icon and
 * amount.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct TotalWarChallengerInfo
	{
		public UISprite difficultyIcon;
		public UILabel difficultyLabel;
		public UILabel name;
		public UISprite rewardIcon;
		public UILabel rewardAmount;
	}
}
