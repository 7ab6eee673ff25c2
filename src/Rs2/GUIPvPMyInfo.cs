/*
 * Fills a PvP status panel from the account's PvP rank data: grade sprite and name, score, wins,
 * losses, win ratio, rank line and reward state. When that data is null, updateContents returns
 * early and the labels keep their earlier values.
 */
using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
    [Serializable]
    public struct GUIPvPMyInfo
    {
        public UILabel joinCount;
        public UISprite sprGrade;
        public UILabel lblGrade;
        public UILabel battlePoint;
        public UILabel winCount;
        public UILabel loseCount;
        public UILabel winPrecent;
        public UILabel lblRank;
        public UIButton rewardButton;
        public GameObject rewardNewFlag;

        public void updateContents()
        {
            PvPMyInfo data = Singleton<Account>.instance.pvpRankInfo;
            if (data == null)
            {
                return;
            }

            int league = (int)data.league;
            sprGrade.spriteName = ContentHelper.PvP.getGradeSpriteName(league);
            lblGrade.text = ContentHelper.PvP.getGradeName(league);
            battlePoint.text = L10n.toIntString(data.score);
            winCount.text = L10n.toIntString(data.win);
            loseCount.text = L10n.toIntString(data.lose);
            // Example: 3 wins and 1 loss give 0.75, shown as a percentage by the P format; no
            // games gives 0 instead of dividing by zero.
            winPrecent.text = $"{((data.win + data.lose == 0) ? 0f : ((float)data.win / (float)(data.win + data.lose))):P}";

            // Below the new-version threshold the rank has no percentile, and a zero score shows
            // "-".
            if (PropertyTable.limitContentPvPNewVersion > MonoSingleton<GameManager>.instance.getLimitedContentsVersion(LimitedContentsType.PvP))
            {
                lblRank.text = string.Format(L10n.getText("txt_ui_pvp_rank_ordinal"), (data.score == 0) ? "-" : data.rank.ToString());
            }
            else if (data.total != 0 && data.score != 0)
            {
                // Example: rank 5 of 200 appends (2.50%); the check above keeps total nonzero.
                lblRank.text = $"{string.Format(L10n.getText("txt_ui_pvp_rank_ordinal"), data.rank)}({(float)data.rank / (float)data.total * 100f:F2}%)";
            }
            else
            {
                lblRank.text = string.Format(L10n.getText("txt_ui_pvp_rank_ordinal"), "-");
            }

            bool isRewarded = data.isRewarded;
            // The button and the new-reward marker follow the same flag.
            rewardButton.isEnabled = isRewarded;
            rewardNewFlag.SetActive(isRewarded);
        }
    }
}
