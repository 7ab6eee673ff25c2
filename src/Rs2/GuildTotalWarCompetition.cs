/*
 * Shows a guild's weekly total-war competition summary and lets the player view rankings and
 * rewards or claim the previous week's reward. open fills the damage and rank labels, remembers
 * the lobby dialog and whether the guild fought last week, and computes the next weekly reset. It
 * then starts a coroutine that counts down to that reset. close stops the coroutine and hides the
 * panel. The claim button only sends the server request when open reported a previous battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class GuildTotalWarCompetition : MonoBehaviour
	{
        [SerializeField]
        private GuildTotalWarRankInfo _guildTotalWarRankInfo;
        [SerializeField]
        private GuildTotalWarRewardInfo _guildTotalWarRewardInfo;
        [SerializeField]
        private GuildTotalWarReward _guildTotalWarReward;
        [SerializeField]
        private UILabel _weeklyTotalDamageLabel;
        [SerializeField]
        private UILabel _guildRankLabel;
        [SerializeField]
        private UILabel _prevRankLabel;
        [SerializeField]
        private UILabel _remainTimeLabel;

        [SerializeField]
        private DialogGuildTotalWarLobby _dialogGuildTotalWarLobby;

        Coroutine _checkRemainTimeCoroutine;
        /// <summary>
        /// Midnight of the next Monday in server time, set by open and read by the countdown
        /// coroutine.
        /// </summary>
        System.DateTime _refreshTime;

        private Account _account;
        /// <summary>
        /// Set by open, so open must run before gevReceiveReward.
        /// </summary>
        private bool _hasPrevBattle;

        void Awake()
        {
            _account = Account.instance;
        }

        public void open(uint weeklyTotalDamage, int rank, int prevRank, bool hasPrevBattle, DialogGuildTotalWarLobby dialogLobby)
        {
            _hasPrevBattle = hasPrevBattle;

            string warFormat, rankFormat;
            // A rank of 0 means no rank, shown as "-".
            if (prevRank != 0)
            {
                warFormat = L10n.getText("txt_ui_guild_totalwar_rank_1");
                _prevRankLabel.text = string.Format(warFormat, L10n.toIntString(prevRank));
            }
            else
                _prevRankLabel.text = "-";

            if (weeklyTotalDamage > 0)
                _weeklyTotalDamageLabel.text = L10n.toIntString(weeklyTotalDamage);
            else
                _weeklyTotalDamageLabel.text = "-";

            if (rank != 0)
            {
                warFormat = L10n.getText("txt_ui_guild_totalwar_rank_1");
                // A lower rank number is better, so a positive difference is an improvement:
                // previous rank 5 and current rank 3 give 2, shown as a ▲2 suffix in the up
                // colour.
                int changeRank = prevRank - rank;
                if (prevRank != 0 && changeRank != 0)
                {
                    string plus = "▲";
                    string minus = "▼";
                    string arrow = changeRank > 0 ? plus : minus;
                    // The coloured suffix is folded into the format string itself, so the later
                    // string.Format still fills {0} of the localized text with the rank.
                    rankFormat = string.Format("{0} ({1})", warFormat, Colors.makeColorNGUIText(string.Format("{0}{1:N0}", arrow, changeRank), changeRank > 0 ? Colors.itemUpper : Colors.itemLower));
                }
                else
                {
                    rankFormat = warFormat;
                }

                _guildRankLabel.text = string.Format(rankFormat, L10n.toIntString(rank));
            }
            else
            {
                _guildRankLabel.text = "-";
            }

            gameObject.SetActive(true);
            // Assigned before StartCoroutine because the coroutine's first pass runs at once and
            // may already call the lobby.
            _dialogGuildTotalWarLobby = dialogLobby;

            //남은 시간
            System.DateTime now = TimeManager.serverTime;
            // Sunday is remapped to 7, so AddDays(8 - offset) always lands on the coming Monday:
            // Wednesday (3) adds 5 days, Sunday adds 1, and Monday adds 7.
            int offset = (int)now.DayOfWeek;
            //일요일이 0임
            if (offset == 0)
                offset = 7;
            //다음주 월요일 0시
            _refreshTime = TimeManager.serverTime.AddDays(7 - offset + 1).Date;

            _checkRemainTimeCoroutine = StartCoroutine(checkRemainTime());
        }

        public void close()
        {
            if (_checkRemainTimeCoroutine != null)
            {
                StopCoroutine(_checkRemainTimeCoroutine);
                _checkRemainTimeCoroutine = null;
            }

            gameObject.SetActive(false);
        }

        IEnumerator checkRemainTime()
        {
            WaitForSeconds one = new WaitForSeconds(0.5f);
            while (true)
            {
                // Recomputed every half second against server time, so the label follows server
                // clock changes.
                long ticks = _refreshTime.Ticks - TimeManager.serverTime.Ticks;

                //남은 시간 표시
                _remainTimeLabel.text = GUITime.tickToTimeStringForShop(ticks);

                // Once the reset has passed, the lobby is asked to refresh on every pass until
                // close stops the coroutine.
                if (ticks <= 0)
                {
                    _dialogGuildTotalWarLobby.refreshCompeteInfo();
                }

                yield return one;
            }
        }

        void reqGetGuildTotalWarCompeteReward()
        {
            SessionManager.instance.getGuildTotalWarCompetReward(_account.id, (requestResultCode, value, retryCallback) =>
            {
                // On success, the rewards popup is shown, the receive time is stored on the
                // account, and the lobby is refreshed; failures go to the shared error handler
                // with a retry callback.
                if (SessionManager.isOK(requestResultCode))
                {
                    _guildTotalWarReward.open(value.rewards);
                    _account.setGuildTotalWarCompeteRewardTime(value.recvDate);

                    _dialogGuildTotalWarLobby.refreshCompeteInfo();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            });
        }

        public void gevShowRanking()
        {
            _guildTotalWarRankInfo.open(GuildTotalWarRankState.WeeklyRanking);
        }

        public void gevShowRewards()
        {
            _guildTotalWarRewardInfo.open(GuildTotalWarRewardMenuState.CompetitionReward);
        }

        public void gevReceiveReward()
        {
            if(_hasPrevBattle == false)
            {
                string message = L10n.getText("txt_msg_guildtotalwar_do_not_entry_lastweek");

                CommonMessageBox.instance.showOk(message, null);

                return;
            }

            reqGetGuildTotalWarCompeteReward();
        }
    }
}
