/*
 * Fills one raid ranking row: setItem stores the score data and writes the nickname and score,
 * while the caller sets setRate and setRank separately. A null setItem argument is ignored, so the
 * row keeps its earlier contents.
 */
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class RaidRankItem : MonoBehaviour
	{
		[SerializeField]
		private GUIRaidRankInfo guiLinker;

		private RaidScoreData _rankData;

		public void setItem(RaidScoreData rankData)
		{
			if (rankData == null)
			{
				return;
			}
			this._rankData = rankData;
			this.updateContent();
		}

		public void setRate(float rate)
		{
			this.guiLinker.rate.text = string.Format("{0:F2}%", rate);
		}

		public void setRank(int rank)
		{
			// Ranks of 3 or less, including zero or negative values, show a rank sprite; larger
			// ranks show the localized rank text instead.
			bool isTopRank = rank <= 3;
			this.guiLinker.rankSprite.gameObject.SetActive(isTopRank);
			this.guiLinker.rankLabel.gameObject.SetActive(!isTopRank);
			if (isTopRank)
			{
				this.guiLinker.rankSprite.spriteName = ContentHelper.Etc.getRaidRankSpriteName(rank);
			}
			else
			{
				this.guiLinker.rankLabel.text = string.Format(L10n.getText("txt_ui_guild_totalwar_rank_1"), L10n.toIntString<int>(rank));
			}
		}

		private void updateContent()
		{
			this.setName();
			this.setScore();
		}

		private void setName()
		{
			this.guiLinker.name.text = this._rankData.nickname;
		}

		private void setScore()
		{
			this.guiLinker.score.text = L10n.toIntString<int>(this._rankData.score);
		}
	}
}
