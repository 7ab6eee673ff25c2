/*
 * Static helpers that turn comma-separated guild notification strings into changes on the
 * signed-in account's guild, and that keep a per-account guild attendance date in local settings.
 * A message is first matched against Common.guildGUIMessages or
 * Common.guildGUIMessagesNonHistoryType to pick a type, then passed to the matching
 * parseGuildGUIMessage overload. That overload splits the payload into positional fields and hands
 * them to an update method. The update method acts only when the account's guild is valid and its
 * id equals the message's guild id. Leaving, being deported or dissolution also closes guild
 * dialogs, leaves the guild chat channel, resets the account's guild and clears the stored
 * attendance date.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rs2.Protocol;
using Rs2;

namespace ContentHelper
{
    public static class Guild
    {
        #region Set attendance

        /// <summary>
        /// Makes sure guild info is loaded before setting attendance. When the account is not known
        /// to be in a guild, it first requests its guild info and sets attendance in that request's
        /// callback. Otherwise it sets attendance at once. In both branches the callback goes to
        /// reqSetGuildAttendance unchanged, and shouldLockUI only affects the info request.
        /// </summary>
        public static void reqGetMyGuildInfoAndSetAttendance(Action callback, bool shouldLockUI = false)
        {
            var account = Singleton<Account>.instance;
            if (false == account.isGuildJoined())
            {
                account.reqGetMyGuildInfo(() => {
                    MonoSingleton<GameManager>.instance.attendanceCheckManager.reqSetGuildAttendance(callback);
                }, shouldLockUI);
            }
            else
            {
                MonoSingleton<GameManager>.instance.attendanceCheckManager.reqSetGuildAttendance(callback);
            }
        }

        #endregion Set attendance

        #region Guild GUI message

        /// <summary>
        /// Substring test: returns true as soon as any entry of Common.guildGUIMessages occurs
        /// anywhere in the message. A null message throws on Contains, and an empty array gives
        /// false.
        /// </summary>
        public static bool isContainsGuildGUIMessage(string message)
        {
            for (int i = 0; i < Common.guildGUIMessages.Length; i++)
            {
                if (false == message.Contains(Common.guildGUIMessages[i]))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The array index is cast straight to HistoryType, so the order of Common.guildGUIMessages
        /// must follow the enum's numeric order. If a message contains the entry at index 2, the
        /// result is (HistoryType)2. When several entries match, the lowest index wins. With no
        /// match the result is None.
        /// </summary>
        public static GuildHistory.HistoryType getGuildGUIMessageType(string message)
        {
            for (int i = 0; i < Common.guildGUIMessages.Length; i++)
            {
                if (false == message.Contains(Common.guildGUIMessages[i]))
                {
                    continue;
                }

                return (GuildHistory.HistoryType)i;
            }

            return GuildHistory.HistoryType.None;
        }

        /// <summary>
        /// Same substring test as isContainsGuildGUIMessage, run against the non-history message
        /// list.
        /// </summary>
        public static bool isContainGuildGUIMessageNonHistoryType(string mesasge)
        {
            for (int i = 0; i < Common.guildGUIMessagesNonHistoryType.Length; i++)
            {
                if (false == mesasge.Contains(Common.guildGUIMessagesNonHistoryType[i]))
                {
                    continue;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// As with getGuildGUIMessageType, the index of the first matching entry in
        /// Common.guildGUIMessagesNonHistoryType is cast to NonHistoryType, so that array's order
        /// must follow the enum's order.
        /// </summary>
        public static GuildHistory.NonHistoryType getGuildMessageTypeNonHistoryType(string message)
        {
            for (int i = 0; i < Common.guildGUIMessagesNonHistoryType.Length; i++)
            {
                if (false == message.Contains(Common.guildGUIMessagesNonHistoryType[i]))
                {
                    continue;
                }
                return (GuildHistory.NonHistoryType)i;
            }

            return GuildHistory.NonHistoryType.None;
        }

        /// <summary>
        /// Payload fields are positional and comma-separated, and the first is always the guild id.
        /// A failed TryParse leaves 0 and the message is still applied. A payload with fewer fields
        /// than the case reads throws IndexOutOfRangeException.
        /// </summary>
        public static void parseGuildGUIMessage(GuildHistory.HistoryType type, string message, DateTime at)
        {
            string[] messages;

            int guildId;
            ulong targetAccountId;
            switch (type)
            {
                default:
                {
                    return;
                }
                case GuildHistory.HistoryType.None:
                {
                    return;
                }
                case GuildHistory.HistoryType.Join:
                case GuildHistory.HistoryType.Leave:
                case GuildHistory.HistoryType.Deport:
                case GuildHistory.HistoryType.AppointManager:
                case GuildHistory.HistoryType.AppointSubManager:
                case GuildHistory.HistoryType.ReleaseSubManager:
                {
                    // Member events read "guildId,accountId", for example "12,34567" gives guild
                    // 12 and target account 34567.
                    targetAccountId = 0;
                    messages = message.Split(',');
                    int.TryParse(messages[0], out guildId);
                    ulong.TryParse(messages[1], out targetAccountId);
                    updateGuildGUIMessage(type, guildId, targetAccountId, at);
                } break;
                case GuildHistory.HistoryType.ChangeNotice:
                case GuildHistory.HistoryType.ChangeIntroduction:
                case GuildHistory.HistoryType.ChangeEmblem:
                case GuildHistory.HistoryType.Dissolution:
                {
                    // Notice and introduction text can itself contain commas, so it is split into
                    // at most two parts. For example, "12,Hello, all" gives ["12", "Hello, all"].
                    // For emblem and dissolution a full split is used, so only the text up to the
                    // second comma reaches the update.
                    messages = (type == GuildHistory.HistoryType.ChangeNotice || type == GuildHistory.HistoryType.ChangeIntroduction) ? message.Split(new char[] { ',' }, 2) : message.Split(',');
                    int.TryParse(messages[0], out guildId);
                    updateGuildGUIMessage(type, guildId, messages[1]);
                } break;
                case GuildHistory.HistoryType.upgradeGuildHallComplete:
                case GuildHistory.HistoryType.upgradeCampfireComplete:
                case GuildHistory.HistoryType.upgradeFirewoodComplete:
                case GuildHistory.HistoryType.upgradeOrbComplete:
                case GuildHistory.HistoryType.upgradeFlagComplete:
                case GuildHistory.HistoryType.upgradeWeaponHolderComplete:
                case GuildHistory.HistoryType.upgradeShopComplete:
                {
                    // Completed upgrades carry "guildId,level", and the level is passed on to
                    // upgradeGuildItemComplete.
                    messages = message.Split(',');
                    var guildLevel = 0;
                    int.TryParse(messages[0], out guildId);
                    int.TryParse(messages[1], out guildLevel);
                    updateGuildItemGUIMessageComplete(type, guildId, guildLevel);
                } break;
                case GuildHistory.HistoryType.changeApplyType:
                case GuildHistory.HistoryType.changePoint:
                {
                    messages = message.Split(',');
                    int.TryParse(messages[0], out guildId);
                } break;
            }
        }

        /// <summary>
        /// Handles messages that are not kept as guild history, such as upgrade start and cancel,
        /// campfire creation and campfire chat. They use the same positional comma format, and a
        /// failed parse likewise leaves the default value and continues.
        /// </summary>
        public static void parseGuildGUIMessage(GuildHistory.NonHistoryType type, string message)
        {
            string[] messages;
            int guildId;
            DateTime endTimeUTC;
            long point;
            DateTime makeTimeUTC;
            string nickName;
            byte isBig;
            int buffCode;
            switch (type)
            {
                default:
                {
                    return;
                }
                case GuildHistory.NonHistoryType.upgradeGuildHallStart:
                case GuildHistory.NonHistoryType.upgradeCampfireStart:
                case GuildHistory.NonHistoryType.upgradeFirewoodStart:
                case GuildHistory.NonHistoryType.upgradeOrbStart:
                case GuildHistory.NonHistoryType.upgradeFlagStart:
                case GuildHistory.NonHistoryType.upgradeWeaponHolderStart:
                case GuildHistory.NonHistoryType.upgradeShopStart:
                {
                    // Upgrade start reads "guildId,endTime,point". DateTime.TryParse uses the
                    // current culture, and on failure endTimeUTC stays DateTime.MinValue.
                    messages = message.Split(',');
                    int.TryParse(messages[0], out guildId);
                    DateTime.TryParse(messages[1], out endTimeUTC);
                    long.TryParse(messages[2], out point);
                    updateGuildItemGUIMessageStart(type, guildId, endTimeUTC, point);
                } break;
                case GuildHistory.NonHistoryType.upgradeGuildHallCancel:
                case GuildHistory.NonHistoryType.upgradeCampfireCancel:
                case GuildHistory.NonHistoryType.upgradeFirewoodCancel:
                case GuildHistory.NonHistoryType.upgradeOrbCancel:
                case GuildHistory.NonHistoryType.upgradeFlagCancel:
                case GuildHistory.NonHistoryType.upgradeWeaponHolderCancel:
                case GuildHistory.NonHistoryType.upgradeShopCancel:
                {
                    // Upgrade cancel reads "guildId,point".
                    messages = message.Split(',');
                    int.TryParse(messages[0], out guildId);
                    long.TryParse(messages[1], out point);
                    updateGuildItemGUIMessageCancel(type, guildId, point);
                } break;
                case GuildHistory.NonHistoryType.makeGuildCampfire:
                {
                    // Campfire creation reads five fields: guild id, time, nickname, size flag and
                    // buff code. The nickname is the raw third field, so every later field is
                    // found by its position after it.
                    messages = message.Split(',');
                    int.TryParse(messages[0], out guildId);
                    DateTime.TryParse(messages[1], out makeTimeUTC);
                    nickName = messages[2];
                    byte.TryParse(messages[3], out isBig);
                    int.TryParse(messages[4], out buffCode);
                    updateGuildCampfireGUIMessage(guildId, makeTimeUTC, nickName, isBig, buffCode);
                } break;
                case GuildHistory.NonHistoryType.showGuildCampfireMsg:
                {
                    // Only the second field is shown as bonfire chat text. The first field is
                    // skipped and the guild id is not checked here.
                    messages = message.Split(',');
                    MonoSingleton<ChatManager>.instance.addBonfireMessage(messages[1], true);
                } break;
            }
        }
        #endregion Guild GUI message

        #region Attendance

        /// <summary>
        /// Asks the server for guild history newer than the newest entry held locally. The local
        /// list is sorted in place, newest regtime first, and the first entry's idx becomes the
        /// lower bound. lastIdx stays 0 when the list is null or empty. The list keeps that sorted
        /// order afterwards.
        /// </summary>
        public static void reqGetGuildHistoryPartly() {
            Account account = Singleton<Account>.instance;
            Rs2.Guild guild = account.guild;
            List<GuildHistory> guildHistories = guild.guildHistories;

            long lastIdx = 0;
            if(guildHistories != null) {
                if(0 < guildHistories.Count) {
                    guildHistories.Sort((lhs, rhs) => { return rhs.regtime.CompareTo(lhs.regtime); });
                    lastIdx = guildHistories[0].idx;
                }
            }

            MonoSingleton<SessionManager>.instance.getGuildHistory(account.id, guild.guildId, lastIdx, (result, value, retryCallback) => {
                // Membership is checked again when the reply arrives, because the account may have
                // left the guild while the request was pending. A reply received after leaving is
                // dropped, whether it succeeded or failed.
                if(Singleton<Account>.instance.isGuildJoined()) {
                    if(SessionManager.isOK(result)) {
                        Singleton<Account>.instance.guild.addGuildHistory(((GuildHistoryResult)value).history);
                    }
                    else {
                        // On failure the request's own retry callback is given to the shared error
                        // handler, so a retry repeats the same lastIdx query.
                        MonoSingleton<SessionManager>.instance.requestErrorAction(result, (Action)retryCallback);
                    }
                }
            });
        }

        /// <summary>
        /// Reads the stored map, sets or replaces this account's date, and writes the whole map
        /// back as "id,date;id,date". For example, accounts 5 and 9 become
        /// "5,&lt;date5&gt;;9,&lt;date9&gt;". Entries for other accounts on the same device are
        /// kept. Leaving or dissolution passes DateTime.MinValue, which shouldGuildAttendance
        /// treats the same as having no entry.
        /// </summary>
        public static void setGuildAttendance(DateTime attendanceDay) {
            Dictionary<ulong, DateTime> attendanceList = getGuildAttendance();
            if(attendanceList == null) attendanceList = new Dictionary<ulong, DateTime>(new AccountIdComparer());
            ulong myAccountId = Singleton<Account>.instance.id;

            attendanceList[myAccountId] = attendanceDay;

            string attendanceDayStr = string.Empty;
            foreach(KeyValuePair<ulong, DateTime> attendanceDayPair in attendanceList) {
                ulong key = attendanceDayPair.Key;
                DateTime value = attendanceDayPair.Value;

                // The first pair is written without a leading ';' so that getGuildAttendance's
                // Split(';') yields no empty pair.
                if(false == string.IsNullOrEmpty(attendanceDayStr)) attendanceDayStr = string.Format("{0};{1},{2}", attendanceDayStr, key, DateTimeUtil.toString(value));
                else attendanceDayStr = string.Format("{0},{1}", key, DateTimeUtil.toString(value));
            }
            Settings.setGuildAttendancedDay(attendanceDayStr);
        }

        /// <summary>
        /// Returns true unless the stored date for this account falls on today according to
        /// DateTimeUtil.isToDay. Missing settings or a missing entry are checked as
        /// DateTime.MinValue.
        /// </summary>
        public static bool shouldGuildAttendance() {
            Dictionary<ulong, DateTime> attendedInfo = getGuildAttendance();
            ulong accountId = Singleton<Account>.instance.id;

            DateTime lastAttendTime;
            if(attendedInfo == null)    lastAttendTime = DateTime.MinValue;
            else if(attendedInfo.ContainsKey(accountId) == false) lastAttendTime = DateTime.MinValue;
            else    lastAttendTime = attendedInfo[accountId];

            if(DateTimeUtil.isToDay(lastAttendTime))    return false;
            return true;
        }

        /// <summary>
        /// Parses the settings string written by setGuildAttendance back into a map keyed by
        /// account id. Returns null, not an empty map, when nothing is stored, and callers handle
        /// that null. A non-numeric id makes Convert.ToUInt64 throw. A pair without a comma makes
        /// pair[1] throw. An id repeated under AccountIdComparer makes Add throw.
        /// </summary>
        private static Dictionary<ulong, DateTime> getGuildAttendance() {
            var attendanceDayStr = Settings.getGuildAttendancedDay();
            if(string.IsNullOrEmpty(attendanceDayStr))  return null;

            var pairs = attendanceDayStr.Split(';');
            var attendanceList = new Dictionary<ulong, DateTime>(new AccountIdComparer());
            for(int i = 0; i < pairs.Length; i++) {
                var pair = pairs[i].Split(',');
                attendanceList.Add(Convert.ToUInt64(pair[0]), DateTimeUtil.toDateTime(pair[1]));
            }

            return attendanceList;
        }

        #endregion Attendance

        #region Update message

        /// <summary>
        /// Applies a membership or role event to local state. The event is ignored if there is no
        /// valid guild, if it belongs to another guild, or if no member info is found for the
        /// target. It is also ignored if its time is earlier than the member's reg_date, so an
        /// event from before that member's registration cannot undo a later state. Guild history is
        /// refreshed before the change is applied.
        /// </summary>
        private static void updateGuildGUIMessage(GuildHistory.HistoryType type, int guildId, ulong targetAccountId, DateTime at) {
            Account account = Singleton<Account>.instance;
            Rs2.Guild guild = account.guild;

            if(guild == null || guild.isValid == false) return;
            if(guild.guildId != guildId) return;

            GuildMemberInfo memberInfo = account.getGuildMemberInfo(type, targetAccountId);
            if(memberInfo == null) return;
            if(at < memberInfo.reg_date) return;

            reqGetGuildHistoryPartly();

            switch(type) {
                default:
                {
                    return;
                }
                case GuildHistory.HistoryType.Join: {
                    account.addToGuildMember(memberInfo);
                }
                break;

                case GuildHistory.HistoryType.Leave:
                case GuildHistory.HistoryType.Deport: {
                    // The member is removed from the list first. Everything after the next check
                    // runs only when the departing member is the local player.
                    account.removeFromGuildMember(targetAccountId);
                    if(targetAccountId != account.id) return;

                    closeGuildMenus();
                    ChatManager chatManager = MonoSingleton<ChatManager>.instance;
                    chatManager.leaveGuildChannel();
                    // The guild name is read for the system message before resetGuild runs,
                    // because resetGuild clears the guild this line reads from.
                    var content = string.Format(Rs2.L10n.getText("txt_msg_guild_chat_deport_1"), account.guild.guildInfo.guildName);
                    chatManager.addSystemMessage(content, true);
                    account.resetGuild();
                    setGuildAttendance(DateTime.MinValue);

                    // The square steps below are skipped when no SquareManager exists. The guild
                    // reset and attendance clear above have already run by then.
                    if(false == MonoSingleton<SquareManager>.hasInstance()) return;
                    MonoSingleton<SquareManager>.instance.setForceLocalPlayerGuildInfo(string.Empty, string.Empty);
                    // Inside the guild hall the player is moved out only when no dialog is open.
                    // Outside it, isGuildExist is called, also only when no dialog is open.
                    if(MonoSingleton<SquareManager>.instance.isGuildHall == true) {
                        if(Singleton<DialogBaseOrderController>.instance.hasOpenedDialog() == false) {
                            MonoSingleton<SquareManager>.instance.guildHallItemController.exitGuildHall();
                        }
                    }
                    else {
                        if(Singleton<DialogBaseOrderController>.instance.hasOpenedDialog() == false) {
                            account.isGuildExist(null);
                        }
                    }
                }
                break;

                case GuildHistory.HistoryType.AppointManager: {
                    guild.delegateGuildManager(DialogGuildManagingPopup.DelegationType.Manager, targetAccountId, string.Empty);
                }
                break;

                case GuildHistory.HistoryType.AppointSubManager: {
                    guild.delegateGuildManager(DialogGuildManagingPopup.DelegationType.SubManager, targetAccountId, string.Empty);
                }
                break;

                case GuildHistory.HistoryType.ReleaseSubManager: {
                    // A local sub-manager who may have the managing popup open gets only that
                    // popup closed, not the whole guild dialog. The sub-manager role is then
                    // cleared by delegating it to account id 0.
                    if(account.isGuildSubManager == true) closeManagePopupOrMainDialog(false);
                    guild.delegateGuildManager(DialogGuildManagingPopup.DelegationType.SubManager, 0, string.Empty);
                }
                break;
            }
        }

        /// <summary>
        /// Applies guild-wide text and emblem changes and dissolution. contents is cast to string
        /// for each change, and parseGuildGUIMessage always passes a string. Unlike the member
        /// overload, there is no member or timestamp check, only the guild validity and id checks.
        /// </summary>
        private static void updateGuildGUIMessage(GuildHistory.HistoryType type, int guildId, object contents) {
            Account account = Singleton<Account>.instance;
            Rs2.Guild guild = account.guild;

            if(guild == null || guild.isValid == false) return;
            if(guild.guildId != guildId) return;

            reqGetGuildHistoryPartly();

            switch(type) {
                default:
                {
                    return;
                }

                // Dissolution runs the same teardown order as a local leave or deport: close
                // menus, leave chat, post the message while the guild name can still be read,
                // reset the guild, clear attendance, then update the square.
                case GuildHistory.HistoryType.Dissolution: {
                    closeGuildMenus();
                    ChatManager chatManager = MonoSingleton<ChatManager>.instance;
                    chatManager.leaveGuildChannel();
                    var content = string.Format(Rs2.L10n.getText("txt_msg_guild_chat_dissolution_1"), account.guild.guildInfo.guildName);
                    chatManager.addSystemMessage(content, true);
                    account.resetGuild();
                    setGuildAttendance(DateTime.MinValue);

                    if(false == MonoSingleton<SquareManager>.hasInstance()) return;
                    MonoSingleton<SquareManager>.instance.setForceLocalPlayerGuildInfo(string.Empty, string.Empty);
                    if(MonoSingleton<SquareManager>.instance.isGuildHall == true) {
                        if(Singleton<DialogBaseOrderController>.instance.hasOpenedDialog() == false) {
                            MonoSingleton<SquareManager>.instance.guildHallItemController.exitGuildHall();
                        }
                    }
                    else {
                        if(Singleton<DialogBaseOrderController>.instance.hasOpenedDialog() == false) {
                            account.isGuildExist(null);
                        }
                    }
                }
                return;

                case GuildHistory.HistoryType.ChangeIntroduction: {
                    guild.changeIntroduction((string)contents);
                }
                break;

                case GuildHistory.HistoryType.ChangeNotice: {
                    guild.changeNotice((string)contents);
                }
                break;

                case GuildHistory.HistoryType.ChangeEmblem: {
                    guild.setGuildMark((string)contents);
                }
                break;
            }
        }

        /// <summary>
        /// Completed upgrades refresh guild history and then apply the new level. The start and
        /// cancel updates below do not refresh history.
        /// </summary>
        public static void updateGuildItemGUIMessageComplete(GuildHistory.HistoryType type, int guildId, int level) {
            Account account = Singleton<Account>.instance;
            Rs2.Guild guild = account.guild;

            if(guild == null || guild.isValid == false) return;
            if(guild.guildId == guildId) {
                reqGetGuildHistoryPartly();
                guild.upgradeGuildItemComplete(type, level);
            }
            else {
                return;
            }
        }

        /// <summary>
        /// Passes the upgrade's end time and point value to the guild, only when the message's
        /// guild id matches the account's guild.
        /// </summary>
        public static void updateGuildItemGUIMessageStart(GuildHistory.NonHistoryType type, int guildId, DateTime endtimeUTC, long point) {
            Account account = Singleton<Account>.instance;
            Rs2.Guild guild = account.guild;

            if(guild == null || guild.isValid == false) return;
            if(guild.guildId == guildId) guild.upgradeGuildItemStart(type, endtimeUTC, point);
            else return;
        }

        /// <summary>
        /// Passes the point value of a cancelled upgrade to the guild under the same guild validity
        /// and id checks.
        /// </summary>
        public static void updateGuildItemGUIMessageCancel(GuildHistory.NonHistoryType type, int guildId, long point) {
            Account account = Singleton<Account>.instance;
            Rs2.Guild guild = account.guild;

            if(guild == null || guild.isValid == false) return;
            if(guild.guildId == guildId) guild.upgradeGuildItemCancel(type, point);
            else return;
        }

        /// <summary>
        /// Builds a new GuildCampfireInfo from the parsed fields and hands it to makeGuildCampfire.
        /// The info object is created only after the guild id matches, so a message for another
        /// guild creates nothing.
        /// </summary>
        public static void updateGuildCampfireGUIMessage(int guildId, DateTime endTimeUTC, string nickName, byte isBig, int buffCode) {
            Account myAccount = Singleton<Account>.instance;
            Rs2.Guild myGuild = myAccount.guild;

            GuildCampfireInfo campfireInfo;

            if(myGuild == null || myGuild.isValid == false) return;
            if(myGuild.guildId == guildId) {
                campfireInfo = new GuildCampfireInfo();
            }
            else {
                return;
            }

            campfireInfo.nickname = nickName;
            campfireInfo.endTimeUTC = endTimeUTC;
            campfireInfo.isBig = isBig;
            campfireInfo.buffCode = buffCode;

            myGuild.makeGuildCampfire(campfireInfo);
        }

        #endregion

        /// <summary>
        /// Acts only while GuildMain is the current menu and its dialog can be found. With both
        /// true the whole guild dialog closes. With both false only a managing popup found among
        /// the dialog's children is closed, and nothing happens if there is none.
        /// </summary>
        public static void closeManagePopupOrMainDialog(bool both) {
            DialogGuildManagingPopup managePopup;
            if (MonoSingleton<DialogMenuManager>.instance.currnetMenu != SceneSubType.GuildMain) {
                return;
            }

            DialogBase dialog = MonoSingleton<DialogMenuManager>.instance.getDialogBase(SceneSubType.GuildMain);
            if (null == dialog) {
                return;
            }

            if (both) {
                dialog.closeDialogMenu();
            } else {
                managePopup = dialog.GetComponentInChildren<DialogGuildManagingPopup>();
                if (null != managePopup) {
                    managePopup.gevClose();
                }
            }
        }

        /// <summary>
        /// Removes the main guild dialog and the two total-war guild dialogs through the dialog
        /// order controller. Leave, deport and dissolution call this before their chat and state
        /// teardown.
        /// </summary>
        public static void closeGuildMenus() {
            DialogBaseOrderController dialogSceneController = Singleton<DialogBaseOrderController>.instance;

            dialogSceneController.removeDialog(SceneSubType.GuildMain);
            dialogSceneController.removeDialog(SceneSubType.GuildTotalWarLobby);
            dialogSceneController.removeDialog(SceneSubType.GuildTotalWarEditParty);
        }
        
        /// <summary>
        /// Builds the table code from the item type and level, with 0 as the third part, and looks
        /// up the matching guild hall template.
        /// </summary>
        public static GuildHallTemplate getGuildHallTemplate(GuildHallItemType objectType, int level) {
            DataCode.Value code = GuildHallCode.makeCode(objectType, level, 0);
            return GuildHallTable.instance.getTemplate(code);
        }

        /// <summary>
        /// The guild hall template's buff1Value is taken as the member cap for that level and cast
        /// to int. If the value is floating point the fraction is dropped, so 30.9 gives 30. A
        /// level with no template makes the field access throw.
        /// </summary>
        public static int getGuildMaxUserCount(int level) {
            GuildHallTemplate guildHallTemplate = getGuildHallTemplate(GuildHallItemType.GuildHall, level);

            return (int)guildHallTemplate.buff1Value;
        }
    }
}
