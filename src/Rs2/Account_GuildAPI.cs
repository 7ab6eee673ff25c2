/*
 * Holds reply handlers and helpers for guild, fish bowl, raid score, mail, expedition and
 * supporter data on the account. Each handler gets a result code, the reply and a retry callback
 * from SessionManager, and passes a failed code to requestErrorAction. The handlers differ in what
 * happens next. The fish bowl, expedition and supporter handlers still run their callback after a
 * failure, while the raid score and post handlers and checkLastGuild return without it. Only
 * reqExpeditionInfo starts a request here, and its reply goes through onExpeditionList to
 * setExpeditions and then checkCompletedExpeditions.
 */
using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        /// <summary>
        /// Compares the guild remembered in the account settings with the server's reply and shows
        /// a message about it. A failure with error index 4001 uses the same message as a mismatch.
        /// Any other failure goes to requestErrorAction and leaves the settings untouched.
        /// </summary>
        private void checkLastGuild(RequestResultCode result, Protocol.GuildSimpleInfo value, System.Action retryCallback, ulong guildId, string guildName, System.Action callback)
        {
            string message;
            if (SessionManager.isOK(result))
            {
                // guildId is unsigned and is cast to long to compare with the reply's id. The id
                // and the name must both match to pick the deport text; any mismatch picks the
                // dissolution text with the remembered name.
                if ((long)guildId == value.guildId && guildName == value.guildName)
                {
                    message = string.Format(L10n.getText("txt_msg_guild_popup_deport_1"), value.guildName);
                }
                else
                {
                    message = string.Format(L10n.getText("txt_msg_guild_popup_dissolution_1"), guildName);
                }
            }
            else if (ErrorCode.getIndex((DataCode.Value)result.errorCode) == 4001)
            {
                message = string.Format(L10n.getText("txt_msg_guild_popup_dissolution_1"), guildName);
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
                return;
            }

            MonoSingleton<CommonMessageBox>.instance.showOk(message, (System.Action<MessageBoxAction>)null);

            // Once a message is shown, the remembered id and name are reset to 0 and empty and
            // saved together, so they never disagree.
            AccountSettingManager settingManager = Singleton<AccountSettingManager>.instance;
            settingManager.setting.lastGuildId = 0;
            settingManager.setting.lastGuildName = string.Empty;
            settingManager.save(true);

            if (callback != null)
            {
                callback();
            }
        }

        private void onFishListInfo(RequestResultCode requestResultCode, Protocol.FishBowl value, System.Action retryCallback, System.Action callback)
        {
            // Unlike the raid score handler, this one falls through to the callback after a
            // failure.
            if (SessionManager.isOK(requestResultCode))
            {
                setFishList(value);
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void onRaidScoreInfo(RequestResultCode requestResultCode, Protocol.RaidScoreInfo value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            raidRankInfo = value;

            if (callback != null)
            {
                callback();
            }
        }

        private void onPostList(RequestResultCode requestResultCode, Protocol.PostList value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            // A successful reply without a list leaves the posts as they are but still runs the
            // callback.
            if (value != null && value.list != null)
            {
                SetPosts(value.list);
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void onNextPostList(RequestResultCode requestResultCode, Protocol.PostList value, System.Action retryCallback, System.Action callback)
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            if (value != null && value.list != null)
            {
                // Appends through AddPosts, whereas onPostList hands its list to SetPosts.
                AddPosts(value.list);
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void reqExpeditionInfo(System.Action callback = null)
        {
            MonoSingleton<SessionManager>.instance.getExpeditions(id, (requestResultCode, value, retryCallback) => onExpeditionList(requestResultCode, value, retryCallback, callback));
        }

        /// <summary>
        /// A reply without a list leaves no expedition running.
        /// </summary>
        private void setExpeditions(Protocol.ExpeditionList value)
        {
            // An empty list is used in place of null so expeditions.Count and the loop in
            // checkCompletedExpeditions can run without a null check.
            expeditions = (value.expeditions != null) ? value.expeditions : new System.Collections.Generic.List<ExpeditionInfo>();
        }

        /// <summary>
        /// Raises expeditionFlag when an expedition has reached its end time and waits to be
        /// completed. The flag is cleared only when the expedition dialog opens.
        /// </summary>
        private void checkCompletedExpeditions()
        {
            for (int i = 0; i < expeditions.Count; i++)
            {
                // The <= comparison counts an expedition whose end time equals the current server
                // time as done. The loop stops at the first match and never lowers the flag, so
                // one finished expedition among many is enough.
                if (expeditions[i].endTimeUTC <= TimeManager.serverTimeUTC)
                {
                    expeditionFlag = true;
                    return;
                }
            }
        }

        private void onExpeditionList(RequestResultCode requestResultCode, Protocol.ExpeditionList value, System.Action retryCallback, System.Action callback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                // A successful but null reply keeps the previous expeditions and flag.
                if (value != null)
                {
                    setExpeditions(value);
                    checkCompletedExpeditions();
                }
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void onSupporterList(RequestResultCode requestResultCode, Protocol.SupporterInfoList value, System.Action retryCallback, System.Action callback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                // A null reply on success leaves the supporters unchanged, and the callback runs
                // after both success and failure.
                if (value != null)
                {
                    setSupporters(value.list);
                }
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
