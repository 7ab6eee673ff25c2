/*
 * Handles the PvP status reply by comparing the stored status with the new one to tell whether the
 * win bonus was just granted. It shows a notice for the bonus unless noticeAfterClearAni is set,
 * then stores the new status.
 */
using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        private void onPvPMyInfo(RequestResultCode requestResultCode, Protocol.PvPMyInfo result, System.Action retryCallback, bool noticeAfterClearAni, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // Decided from the old and new info together. A stored winRewardCount of 4 or more
            // with a reply of 0 gives true, while stored 3 with reply 0, or stored 4 with reply 1,
            // gives false. With no stored info, as on the first reply, it is false.
            hasPvpWinReward = pvpRankInfo != null && pvpRankInfo.winRewardCount >= 4 && result.winRewardCount == 0;
            if (pvpRankInfo != null)
            {
                // Read before pvpRankInfo is overwritten below, so the notice names the reward
                // code from the stored info.
                prevPvpRankRewardCode = pvpRankInfo.winRewardItemDataCode;
            }

            if (hasPvpWinReward)
            {
                // The flag is kept on the account; when it is true, no notice is shown here.
                noticeAfterClearAnimation = noticeAfterClearAni;
                if (!noticeAfterClearAnimation)
                {
                    MonoSingleton<CommonPostRewardNoticeBox>.instance.showOk(string.Format(L10n.getText("txt_ui_pvp_max_win_bonus"), 5), L10n.getText("txt_msg_post_send_reward"), prevPvpRankRewardCode, new System.Action<PostRewardNoticeAction>(onPvpMaxWinBonusNoticeClosed), 0);
                }
            }

            pvpRankInfo = result;

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Confirming the win bonus notice refreshes the mail list, which holds the delivered
        /// reward, and then an open PvP dialog.
        /// </summary>
        private void onPvpMaxWinBonusNoticeClosed(PostRewardNoticeAction action)
        {
            if (action == PostRewardNoticeAction.Ok)
            {
                reqUpdateMailList(delegate
                {
                    DialogPVP.refresh(true);
                });
            }
        }
    }
}
