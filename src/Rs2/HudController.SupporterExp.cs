/*
 * Applies post-battle results from the server to the HUD's account state: supporter experience
 * after stage and total-war clears, PvP rank rewards, and raid rewards. The supporter paths find
 * the server's record for a supporter by its NPC group code and check the server's total against a
 * locally capped sum. Any mismatch is reported through the session manager, and the server value
 * is then adopted anyway. The PvP and raid paths decide win or loss, check that a reward arrived,
 * and then either show a message box or start a result coroutine on the HUD.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Facebook.Unity;
using Rs2;
using Rs2.Multi;
using Rs2.Protocol;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


namespace Rs2
{
    public partial class HudController : MonoSingleton<HudController>
    {
        /// <summary>
        /// Syncs one supporter's experience after a stage clear. The server's exp total becomes the
        /// supporter's new experience, and its stats are recomputed from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void levelUpSupporter(Supporter supporter, StageClearResultEx clearResultEx, string clearState)
        {
            var suppoterExpInfos = clearResultEx.supporter;
            SupporterExpInfo supporterInfo;
            var ids = " 서버에서 받은 서포터들 : ";
            int i;
            int j;

            // Every supporterId the server sent is collected into one string and appended to both
            // error reports, so a report shows what the server returned alongside the expected
            // group code.
            for (i = 0, j = suppoterExpInfos.Count; i < j; ++i)
                ids = ids + suppoterExpInfos[i].supporterId + ", ";

            var missingError = clearState + " 그룹 id : " + supporter.npcTemplate.npcGroupCode + " 못받은 경험치 : " + clearResultEx.reward.add_exp + ids;


            supporterInfo = getSupporterExpInfo(suppoterExpInfos, supporter.npcTemplate.npcGroupCode);

            // With no matching server record, the error is reported and the method returns,
            // leaving the supporter's experience and stats unchanged.
            if (supporterInfo == null)
            {
                Account account = Account.instance;

                MonoSingleton<SessionManager>.instance.sendError(account.id, missingError, "서포터 없다", ignoreRequestResult4);
                return;
            }

            var calcError = clearState + " 그룹 id : " + supporter.npcTemplate.npcGroupCode + "기존 exp : " + supporter.currentExperience + " added exp : " + clearResultEx.reward.add_exp + "  total exp : " + supporterInfo.exp + ids;

            // A failed check is only reported; execution still falls through, so the server's
            // total wins over the local calculation.
            if (!isExpCorrect(Account.instance.id, supporter.npcTemplate.npcGroupCode, (ulong)supporterInfo.exp, (ulong)supporter.currentExperience, (ulong)clearResultEx.reward.add_exp))
            {
                MonoSingleton<SessionManager>.instance.sendError(Account.instance.id, calcError, "exp 불일치", ignoreRequestResult5);
            }

            supporter.setExp((ulong)supporterInfo.exp);
            supporter.updateStats();
        }

        /// <summary>
        /// Follows the same flow as levelUpSupporter, but for total-war results: the added exp
        /// comes from totalWarResult.exp and the reports carry no list of server ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void levelUpTotalWarSupporter(Account account, Supporter supporter, EndTotalwarResult totalWarResult, string clearState)
        {
            var suppoterExpInfos = totalWarResult.supporters;

            SupporterExpInfo supporterInfo = getSupporterExpInfo(suppoterExpInfos, supporter.npcTemplate.npcGroupCode);
            if (supporterInfo == null)
            {
                string missingError = clearState + "그룹 id : " + supporter.npcTemplate.npcGroupCode + " 못받은 경험치 : " + totalWarResult.exp;

                MonoSingleton<SessionManager>.instance.sendError(account.id, missingError, "서포터 없다", ignoreRequestResult6);
                return;
            }


            string calcError = clearState + " 그룹 id : " + supporter.npcTemplate.npcGroupCode + "기존 exp : " + supporter.currentExperience + " added exp : " + totalWarResult.exp + " total exp : " + supporterInfo.exp;
            if (!isExpCorrect(account.id, supporter.npcTemplate.npcGroupCode, (ulong)supporterInfo.exp, (ulong)supporter.currentExperience, (ulong)totalWarResult.exp))
            {
                MonoSingleton<SessionManager>.instance.sendError(account.id, calcError, "exp 불일치", ignoreRequestResult7);
            }

            supporter.setExp((ulong)supporterInfo.exp);
            supporter.updateStats();
        }

        /// <summary>
        /// Returns true when the server total equals currentExp + addExp capped at the table's max
        /// exp. Example: max 1000, current 900, added 200 gives an expected 1000, so a server value
        /// of 1000 passes and 1100 fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool isExpCorrect(ulong id, int npcGroupCode, ulong getExp, ulong currentExp, ulong addExp)
        {
            ulong maxExp;
            ulong expAfter;

            maxExp = (ulong)(BaseDataTable<ExpTable, ExpTemplate, int>.instance.getMaxExp());
            expAfter = currentExp + addExp;

            // The cap mirrors the level ceiling, so a large reward near the top still expects
            // exactly maxExp.
            if (expAfter >= maxExp)
                expAfter = maxExp;

            // A server total equal to the old value below the cap is reported as "not updated"
            // regardless of the result. With addExp 0 this reports and still returns true.
            if (currentExp == getExp)
            {
                if (currentExp != maxExp)
                {
                    string error2 = " 그룹 id : " + npcGroupCode + "기존 exp : " + currentExp + " 더해져야할 exp : " + expAfter + " 서버에서 받은 exp : " + getExp;

                    string error1 = "exp 갱신안됨";


                    MonoSingleton<SessionManager>.instance.sendError(id, error2, error1, ignoreRequestResult8);
                }
            }

            if (getExp == maxExp)
                if (expAfter == maxExp)
                    return true;

            // Any server total other than the capped expectation, including one below currentExp,
            // returns false.
            if (getExp == expAfter)
                return true;

            return false;
        }

        /// <summary>
        /// Linear scan that returns the first entry whose supporterId equals the group code, or
        /// null when none match or the list is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SupporterExpInfo getSupporterExpInfo(List<SupporterExpInfo> supporterExpInfos, int groupIndex)
        {
            int i;
            int j;

            for (i = 0, j = supporterExpInfos.Count; i < j; ++i)
            {
                if (groupIndex == supporterExpInfos[i].supporterId)
                    return supporterExpInfos[i];
            }

            return null;
        }

        /// <summary>
        /// Returns false only when a ranked (non-friendly) match arrives without a reward.
        /// Otherwise it schedules the PvP result screen and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateMultiPvPClearReward(PlayResult playResult, PvpReward pvpReward)
        {
            Account account = Account.instance;

            bool isWin;
            bool isMultiVersus = SceneManager.instance.isFriendlyDual;
            // In a friendly duel, every result except lose and unknown counts as a win. Ranked
            // play counts only an explicit win.
            if (isMultiVersus)
            {
                isWin = (playResult != PlayResult.lose) && (playResult != PlayResult.unknown);
            }
            else
            {
                isWin = playResult == PlayResult.win;
            }

            // Only ranked play requires a server reward. Friendly duels skip this check and always
            // award zero points.
            if (isMultiVersus == false && pvpReward.isRewarded() == false)
            {
                string error = L10n.getText("txt_ui_invalid_pvp_result_from_server");
                MonoSingleton<CommonMessageBox>.instance.showOk(error, ((messageBoxAction) =>
                {
                    if (isMultiVersus)
                    {
                        HudPvPController.instance.pvpDualEnd();
                    }
                }));
                return false;
            }

            // This value is read before any rank request, so the result screen receives it as the
            // "before" value alongside account.pvpRankInfo as read after the refresh.
            var pvpRankInfo = account.pvpRankInfo;
            ulong avatarID = account.activeAvatar.id;
            var point = 0u;
            if (isMultiVersus == false)
            {
                if (pvpReward.isRewarded())
                {
                    point = pvpReward.getPoint(avatarID);
                }
            }

            if (isMultiVersus == false)
            {
                // In ranked play, the HUD is loaded and the result coroutine started only after
                // the rank request's callback runs, so the screen sees the refreshed rank.
                account.reqMyPvPRank(() =>
                {
                    HudPvPController.load(_guiCamera);
                    base.StartCoroutine(HudPvPController.instance.updateMultiPvPClearReward(pvpRankInfo, account.pvpRankInfo, isWin, point));
                }, true, true);
            }

            if (HudPvPController.instance == null)
                HudPvPController.load(_guiCamera); // Lazy load.

            // A friendly duel makes no rank request, so the result coroutine starts immediately
            // and gets the same rank info for both arguments.
            if (isMultiVersus)
            {
                base.StartCoroutine(HudPvPController.instance.updateMultiPvPClearReward(pvpRankInfo, account.pvpRankInfo, isWin, point));
            }

            // Detaches the targeting handler from the drag attacker so input from the finished
            // match no longer reaches setTargeting.
            if (_dragAttackerPlayer != null)
            {
                _dragAttackerPlayer.eventTargettingAction -= setTargeting;
            }

            return true;
        }


        /// <summary>
        /// Applies the raid outcome. Achievement progress is recorded for every result, quest
        /// progress and rewards only for a win, and a failure message only for a loss.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateMultiRaidClearReward(PlayResult raidResult, RaidReward raidReward)
        {
            Account account = Account.instance;
            var avatarID = account.activeAvatar.id;
            string errorMsg = null;
            string rewardErrorMsg = null;
            string anomalyMessage = null;

            account.achieveMgr.applyClearRaid();

            if (raidResult == PlayResult.win)
            {
                account.questMgr.addCount(QuestTargetType.RaidWinCount, 1);

                if (raidReward.isRewarded() == false)
                {
                    rewardErrorMsg = L10n.getText("txt_msg_hud_error_reward");
                }

                if (rewardErrorMsg != null)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(rewardErrorMsg, ((messageBoxAction) =>
                    {

                    }));
                    return;
                }

                List<RaidReward.PersonalReward> personalRewards = raidReward.rewards;
                // Entries with a missing or invalid reward item are reported and skipped,
                // whichever avatar they belong to, so a bad entry for another player still
                // produces an error report.
                for (int i = 0, end = personalRewards.Count; i < end; ++i)
                {
                    var raidInfo = personalRewards[i];
                    if (raidInfo.item == null || DataCode.isValid(raidInfo.item.itemDataCode) == false)
                    {
                        anomalyMessage = "avatarId : " + raidInfo.avatarId + " addExp : " + raidInfo.addExp + " totalExp : " + raidInfo.totalExp + " level : " + raidInfo.level + " point : " + raidInfo.point + " coin : " + raidInfo.coin;
                        MonoSingleton<SessionManager>.instance.sendError(account.id, anomalyMessage, "레이드 보상 에러", null);
                        continue;
                    }

                    // Only the active avatar's entry is applied. The first one found starts the
                    // result coroutine, applies its total exp and coins, and ends the method.
                    if (raidInfo.avatarId != avatarID)
                        continue;

                    base.StartCoroutine(multiPlayRaidResultProcess(raidInfo));

                    levelUpAvatar(account, (ulong)raidInfo.totalExp);

                    Singleton<Account>.instance.increaseRaidCoin((uint)raidInfo.coin);
                    return;
                }

                // Reached when no valid entry belongs to the active avatar, which also covers an
                // empty reward list.
                rewardErrorMsg = L10n.getText("txt_msg_raid_error_notfind_reward");
                MonoSingleton<CommonMessageBox>.instance.showOk(rewardErrorMsg, ((messageBoxAction) =>
                {

                }));
                return;
            }

            // Results other than win and lose end here with no message, after only the achievement
            // update.
            if (raidResult != PlayResult.lose)
            {
                return;
            }

            // A loss with gold shows the amount in the defeat text; with zero gold, the plain
            // defeat text is shown.
            if (raidReward.gold > 0)
            {
                errorMsg = string.Format(L10n.getText("txt_msg_raid_defeat_gaingold"), raidReward.gold);
            }
            else
            {
                errorMsg = L10n.getText("txt_msg_raid_defeat");
            }

            // A defeat always returns to the raid party matching menu once the message is closed.
            MonoSingleton<CommonMessageBox>.instance.showExpeditionFailure(errorMsg, ((messageBoxAction) =>
            {
                returnToRaidPartyMatching(messageBoxAction);
            }), 3);
        }
    }
}
