/*
 * Root object, reward sprite and amount label of one guild total war clear reward.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GuildTotalWarClearRewardInfo
	{
		public GameObject baseObject;

		public UISprite rewardSprite;

		public UILabel rewardAmount;
	}
}
