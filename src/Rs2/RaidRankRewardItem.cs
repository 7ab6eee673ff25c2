/*
 * Displays one raid rank reward row from a template: the end rank chooses between a sprite and a
 * text label, and the reward coin count fills the count label.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public class GUIRaidRankReward
	{
		public UILabel rankLabel;

		public UISprite rankSprite;

		public UILabel rewardCount;
	}
	public class RaidRankRewardItem : MonoBehaviour
	{
		[SerializeField]
		private GUIRaidRankReward guiLinker;

		public void setItem(RaidRankRewardTemplate template)
		{
			this.setInfo(template.raidEndRank, L10n.getDataCodeName(template.raidRankRewardCode));
			this.setAmount(template.raidRewardCoinCount);
		}

		private void setInfo(int rank, string info)
		{
			// For ranks of 3 or less the sprite replaces the label, so the reward code name passed
			// as info is not shown.
			bool isTopThree = rank <= 3;
			this.guiLinker.rankSprite.gameObject.SetActive(isTopThree);
			this.guiLinker.rankLabel.gameObject.SetActive(!isTopThree);
			if (isTopThree)
			{
				this.guiLinker.rankSprite.spriteName = ContentHelper.Etc.getRaidRankSpriteName(rank);
			}
			else
			{
				this.guiLinker.rankLabel.text = info;
			}
		}

		private void setAmount(uint amount)
		{
			this.guiLinker.rewardCount.text = L10n.toIntString<uint>(amount);
		}
	}
}
