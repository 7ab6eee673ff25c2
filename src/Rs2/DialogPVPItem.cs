using UnityEngine;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// Fills one PvP ranking row from a PvPRank record. It also picks the row's background, medal,
    /// rank percentage and info-button layout, choosing between an older and a newer PvP layout by
    /// the limited-contents version.
    /// </summary>
    public class DialogPVPItem : MonoBehaviour
    {
        /// <summary>
        /// Holds references to every widget the row writes to; all display updates go through it.
        /// </summary>
        [SerializeField]
        private GUIPvPItem guiLinker;
        /// <summary>
        /// Starts as a no-op handler, so gevInfo can raise it even when nothing has subscribed.
        /// </summary>
        public event System.Action<ulong> eventRankerInfo = (id) => { return; };
        Rs2.Protocol.PvPRank _rankData = null;
        /// <summary>
        /// up_rank and left_rank keep their values between setData calls. A branch that skips
        /// assigning one of them leaves the earlier value in place (0 on first use).
        /// </summary>
        int up_rank;
        int left_rank;

        /// <summary>
        /// Ignores a null record, which leaves the previous row content on screen. Otherwise it
        /// stores the record and redraws.
        /// </summary>
        public void setData(Rs2.Protocol.PvPRank rankData, bool isHigher)
        {
            if (rankData == null) return;

            _rankData = rankData;
            updateContents(isHigher);
        }

        void updateContents(bool isHigher)
        {
            // A zero score means unranked, so rank becomes 0. Each later rank == 0 check and the
            // "-" placeholders rely on this.
            int rank = _rankData.score != 0 ? _rankData.rank : 0;
            PvPGrades grade = (PvPGrades)(int)_rankData.league;
            string sprite_banner = string.Empty;
            string sprite_bg = string.Empty;
            float ratio = 0f;
            // True when the server's PvP limited-contents version is below the threshold in
            // PropertyTable. That selects the older layout.
            bool isOldVersion = PropertyTable.limitContentPvPNewVersion > MonoSingleton<GameManager>.instance.getLimitedContentsVersion(Rs2.Protocol.LimitedContentsType.PvP);

            // The background tint is only recomputed for rows not flagged as higher; higher rows
            // keep their current sprite.
            if (!isHigher)
            {
                if (isOldVersion)
                {
                    if (grade != PvPGrades.GrandMaster)
                        up_rank = 30;
                    left_rank = 270;

                    // Uses SkillBase_B1 only for ranked rows inside the top band. With up_rank 30,
                    // rank 12 gives B1, while rank 45 or 0 gives SkillBase_B.
                    guiLinker.baseBG.spriteName = up_rank < rank || rank == 0 ? "SkillBase_B" : "SkillBase_B1";
                }
                else
                {
                    // The bands come from the viewing player's own league, not the row's league.
                    // For total 1000 in a middle league, up_rank is 300 and left_rank is 700, so
                    // rank 250 gives B1, 800 gives B2 and 500 gives SkillBase_B.
                    PvPGrades myGrade = (PvPGrades)(int)Account.instance.pvpRankInfo.league;
                    if (myGrade == PvPGrades.GrandMaster)
                    {
                        // For GrandMaster only the lower cutoff is set; up_rank keeps its earlier
                        // value.
                        left_rank = Mathf.FloorToInt(_rankData.total * 0.5f);
                    }
                    else if (myGrade == PvPGrades.Bronze)
                    {
                        up_rank = Mathf.FloorToInt(_rankData.total * 0.5f);
                        left_rank = _rankData.total;
                    }
                    else
                    {
                        up_rank = Mathf.FloorToInt(_rankData.total * 0.3f);
                        left_rank = Mathf.FloorToInt(_rankData.total * 0.7f);
                    }

                    sprite_bg = "SkillBase_B";
                    // An unranked row is shown with the lower-band sprite, except when the viewer
                    // is Bronze.
                    if (rank == 0)
                    {
                        if (myGrade != PvPGrades.Bronze)
                            sprite_bg = "SkillBase_B2";
                    }
                    else if (up_rank >= rank)
                        sprite_bg = "SkillBase_B1";
                    else if (left_rank < rank)
                        sprite_bg = "SkillBase_B2";

                    guiLinker.baseBG.spriteName = sprite_bg;
                }
            }

            // Avoids dividing by zero. Rank 25 of total 1000 gives 0.025, which is shown later as
            // "(2.50%)".
            if (_rankData.total != 0)
                ratio = (float)rank / (float)_rankData.total;

            var template = PlayerTable.instance.getTemplate((DataCode.Value)_rankData.playerCode);

            if (template != null
                && !string.IsNullOrEmpty(template.portraitName))
                guiLinker.portrait.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(template.portraitName);

            // Ranks 1 to 3 get a medal sprite in place of the numeric rank label.
            if (rank == 1)
                sprite_banner = "Medal_Gold";
            else if (rank == 2)
                sprite_banner = "Medal_Silver";
            else if (rank == 3)
                sprite_banner = "Medal_Bronze";

            if (!string.IsNullOrEmpty(sprite_banner))
            {
                guiLinker.rank.enabled = false;
                guiLinker.topRanker.gameObject.SetActive(true);
                guiLinker.topRanker.spriteName = sprite_banner;

                // rankRatio is optional on some prefabs, hence the null checks.
                if (null != guiLinker.rankRatio)
                    guiLinker.rankRatio.enabled = false;
            }
            else
            {
                guiLinker.rank.enabled = true;
                guiLinker.topRanker.gameObject.SetActive(false);
                guiLinker.rank.text = string.Format(L10n.getText("txt_ui_pvp_rank_ordinal"), _rankData.score != 0 ? rank.ToString() : "-");

                if (null != guiLinker.rankRatio)
                {
                    if (isOldVersion)
                    {
                        guiLinker.rankRatio.enabled = false;
                    }
                    else
                    {
                        if (_rankData.score != 0)
                            guiLinker.rankRatio.text = string.Format("({0:F2}%)", ratio * 100f);
                        else
                            guiLinker.rankRatio.text = "(-%)";
                        guiLinker.rankRatio.enabled = true;

                        // In the newer layout, the rank label is moved to make room for the
                        // percentage text.
                        guiLinker.rank.transform.localPosition = guiLinker.rankNewPos;
                    }
                }
            }

            guiLinker.level.text = string.Format("Lv{0}", _rankData.level);

            // The job label is only written for a valid template; otherwise it keeps whatever text
            // it held before.
            if (template != null
                && JobType.isValid(template.jobType) && JobStepType.isValid(template.jobStepType))
            {
                var jobCode = PlayerCode.make(template.jobType, template.jobStepType);
                guiLinker.job.text = L10n.getDataCodeName( jobCode );
            }

            int gradeValue = (int)_rankData.league;
            guiLinker.spriteGrade.spriteName = ContentHelper.PvP.getGradeSpriteName(gradeValue);
            guiLinker.labelGrade.text = ContentHelper.PvP.getGradeName(gradeValue);

            guiLinker.name.text = _rankData.name;
            guiLinker.point.text = string.Format(L10n.getText("txt_ui_pvp_point"),
                L10n.toIntString(_rankData.score));

            // The newer layout hides the info button and widens the name label. The older layout
            // shows the button, enabled only when the row carries a nonzero account id.
            if (!isOldVersion)
            {
                guiLinker.infoButtonRoot.SetActive(false);
                guiLinker.baseBGInfoButton.SetActive(false);
                guiLinker.baseBGNameLabel.width = guiLinker.baseBGNameLabelExtendSize;
            }
            else
            {
                guiLinker.infoButton.isEnabled = !(0UL == _rankData.accountId);
                guiLinker.infoButtonRoot.SetActive(true);
                guiLinker.baseBGNameLabel.width = guiLinker.baseBGNameLabelOriginSize;
                guiLinker.baseBGInfoButton.SetActive(true);
                guiLinker.scoreLabel.transform.localPosition = guiLinker.scoreLabelOriginPos;
            }
        }

        /// <summary>
        /// Hides the info button when accountId equals the local account's id and the account has
        /// at least one avatar; otherwise it shows the button.
        /// </summary>
        void hideInfoButton(ulong accountId)
        {
            var account = Account.instance;
            var count = account.avatars.Count;
            var background = false;
            for (var i = 0; i < count; ++i)
            {
                if (accountId != account.id)
                    continue;

                background = true;
                break;
            }

            this.guiLinker.infoButton.gameObject.SetActive(!background);
        }

        /// <summary>
        /// Raises eventRankerInfo with the current row's account id. It does nothing before setData
        /// has stored a record.
        /// </summary>
        public void gevInfo()
        {
            if (null != this.eventRankerInfo && null != this._rankData)
                this.eventRankerInfo(this._rankData.accountId);
        }
    }
}
