/*
 * Holds the client-side copy of one guild: a GuildInfo plus member, history and attendance lists.
 * It applies incremental updates to them. The lists stay null until a setter or adder first
 * creates them, and resetGuild empties and nulls everything, after which isValid is false. Members
 * are merged by accountId, history entries are filtered by type and deduplicated by idx, and
 * attendance is replaced wholesale. The upgrade methods write into GuildInfo first, then refresh
 * the GuildHallItemController only when a SquareManager exists, it is showing the guild hall and
 * no dialog is open; makeGuildCampfire checks the square before storing anything.
 */
using System;
using System.Collections.Generic;


using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    public class Guild
    {
        /// <summary>
        /// Backs guildId, guildInfo and isValid, and is null after resetGuild. Only setGuildMark
        /// and isValid check it for null; the other mutators dereference it directly, so they
        /// expect a guild that has not been reset.
        /// </summary>
        GuildInfo				_guildInfo;
        /// <summary>
        /// Null until setGuildMembers or addToGuildMember runs. accountId is used as the identity
        /// key by every lookup, merge and removal below.
        /// </summary>
        public List<GuildMemberInfo>		guildMembers;
        /// <summary>
        /// Null until setGuildHistory or addGuildHistory runs; entries are kept in arrival order
        /// and are unique by idx.
        /// </summary>
        public List<GuildHistory>		guildHistories;
        /// <summary>
        /// Null until setAttandance runs. updateAttendanceTime and hasAttendanceReward look entries
        /// up by accountId and use only the first match.
        /// </summary>
        public List<GuildAttendanceInfo>	guildAttendanceList;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Guild(GuildInfo guildInfo)
        {
            _guildInfo = guildInfo;
        }

        /// <summary>
        /// Unlike isValid, this reads through _guildInfo without a null check, so reading it after
        /// resetGuild throws NullReferenceException.
        /// </summary>
        public int				guildId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _guildInfo.guildId;
            }
        }

        public GuildInfo			guildInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _guildInfo;
            }
        }

        public bool				isValid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Short-circuits so a reset guild (null info) reports false instead of throwing.
                return _guildInfo != null && _guildInfo.isValid();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void resetGuild()
        {
            // resetGuildInfo is called on the object before the reference is dropped, so any other
            // code still holding that same GuildInfo sees whatever that reset does.
            if (_guildInfo != null)
                _guildInfo.resetGuildInfo();
            _guildInfo = null;

            // Clearing before nulling also empties the list for any caller that took a reference
            // through the public field; the same applies to the two lists below.
            if (guildMembers != null)
				guildMembers.Clear();
            guildMembers = null;

            if (guildHistories != null)
				guildHistories.Clear();
            guildHistories = null;

            if (guildAttendanceList != null)
				guildAttendanceList.Clear();
			guildAttendanceList = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setGuildMembers(List<GuildMemberInfo> members)
        {
            // The first call copies the incoming list into a new one that this class owns; later
            // calls merge. For example, existing [A, B] merged with incoming [B', C] gives [A, B',
            // C]: B is replaced in place, C is appended, and A is kept because members are never
            // removed here.
            if (guildMembers == null)
            {
                guildMembers = new List<GuildMemberInfo>();
                guildMembers.AddRange(members);
            }
            else
            {
                for (int i = 0; i < members.Count; i++)
                {
                    var newMemberInfo = members[i];
                    bool isSame = false;
                    // This is a linear scan for each incoming member, so the merge costs existing
                    // × incoming comparisons. An incoming entry whose accountId repeats one
                    // earlier in the same call replaces that earlier entry.
                    for (int j = 0; j < guildMembers.Count; j++)
                    {
                        var currentMemberInfo = guildMembers[j];
                        if (currentMemberInfo.accountId == newMemberInfo.accountId)
                        {
                            // Replacing at index j keeps the member's original position in the
                            // list.
                            guildMembers[j] = newMemberInfo;
                            isSame = true;
                            break;
                        }
                    }

                    if (isSame == false)
                        guildMembers.Add(newMemberInfo);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setGuildHistory(List<GuildHistory> histories)
        {
            if (guildHistories == null)
            {
                guildHistories = new List<GuildHistory>();
            }

            // Clearing and then routing through addGuildHistory means a full reload gets the same
            // type filter and idx deduplication as an incremental add, including duplicates within
            // the incoming list itself.
            guildHistories.Clear();
            addGuildHistory(histories);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addGuildHistory(List<GuildHistory> histories)
        {
            if (guildHistories == null)
            {
                guildHistories = new List<GuildHistory>();
            }

            for (int i = 0; i < histories.Count; ++i)
            {
                var history = histories[i];
				// Entries of these two history types are never stored, whichever entry point
				// delivers them.
				if (history.historyType == GuildHistory.HistoryType.changeApplyType ||
					history.historyType == GuildHistory.HistoryType.changePoint)
                    continue;

                // Entries with an idx already present are skipped. For example, if [5, 7] is
                // stored and [7, 8] arrives, the result is [5, 7, 8].
                if (isInGuildHistory(history))
                    continue;

                guildHistories.Add(history);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setAttandance(List<GuildAttendanceInfo> attendanceList)
        {
            if (guildAttendanceList == null)
                guildAttendanceList = new List<GuildAttendanceInfo>();

            // A full replace with no deduplication: whatever the server sends becomes the list, in
            // order.
            guildAttendanceList.Clear();
            guildAttendanceList.AddRange(attendanceList);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setGuildMark(string newMarkName)
        {
            // The only mutator that tolerates a reset guild; it silently does nothing then.
            if (_guildInfo == null)
                return;

            _guildInfo.guildEmblem = newMarkName;
        }

        /// <summary>
        /// Returns the first member whose accountId matches. It returns null both when none matches
        /// and when members were never loaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GuildMemberInfo findGuildMember(ulong id)
        {
            if (guildMembers != null)
            {
                for (int i = 0; i < guildMembers.Count; ++i)
                {
                    if (guildMembers[i].accountId == id)
                    {
                        return guildMembers[i];
                    }
                }
            }
            return null;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void removeFromGuildMember(ulong id)
        {
            List<GuildMemberInfo> GuildMemberList = guildMembers;
            if (GuildMemberList == null)
                return;
            // Only the first matching member is removed. Breaking right after RemoveAt also avoids
            // continuing with indexes that shifted down.
            for (int index = 0; index < GuildMemberList.Count; ++index)
            {
                if (GuildMemberList[index].accountId == id)
                {
                    GuildMemberList.RemoveAt(index);
                    break;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addToGuildMember(GuildMemberInfo info)
        {
            if (guildMembers == null)
                guildMembers = new List<GuildMemberInfo>();

            // Unlike setGuildMembers, an existing accountId is left untouched here rather than
            // replaced.
            for (int i = 0; i < guildMembers.Count; i++)
            {
                if (guildMembers[i].accountId == info.accountId)
                {
                    return;
                }
            }

            guildMembers.Add(info);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void delegateGuildManager(DialogGuildManagingPopup.DelegationType targetType, ulong id, string masterNickName = "")
        {
            // Manager updates master and, only when a non-empty nickname is supplied, masterName.
            // With the default "" the previous name stays. SubManager updates only subMaster, and
            // any other delegation type changes nothing.
            if(DialogGuildManagingPopup.DelegationType.Manager == targetType)
            {
                _guildInfo.master = id;

                if (!string.IsNullOrEmpty(masterNickName))
                    _guildInfo.masterName = masterNickName;
            }
            else if(DialogGuildManagingPopup.DelegationType.SubManager == targetType)
            {
                _guildInfo.subMaster = id;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void dismissalGuildManager(DialogGuildManagingPopup.DelegationType targetType)
        {
            // Clears the slot by writing id 0; masterName is not touched.
            if (DialogGuildManagingPopup.DelegationType.Manager == targetType)
            {
				_guildInfo.master = 0;
            }
            else if (targetType == DialogGuildManagingPopup.DelegationType.SubManager)
            {
				_guildInfo.subMaster = 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool hasAttendanceReward(ulong id)
		{
            // Starts from the current server time, so when the list is null or has no entry for
            // this account, the result is the negation of isToDay applied to the current server
            // time rather than a separate "never claimed" case.
            var rewardTime = TimeManager.serverTime;
			// The null check sits in the loop condition, so a null list simply skips the loop.
			for(int i=0; guildAttendanceList != null && i<guildAttendanceList.Count; i++)
            {
                var info = guildAttendanceList[i];
                if (info.accountId != id)
                    continue;

                // Reads rewardRecvDate, whereas updateAttendanceTime writes rewardRecvDateUTC.
                rewardTime = info.rewardRecvDate;
				break;
            }
            return !DateTimeUtil.isToDay(rewardTime);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateAttendanceTime(ulong id)
        {
            if (guildAttendanceList != null)
            {
                for (int i = 0; i < guildAttendanceList.Count; i++)
                {
                    if (guildAttendanceList[i].accountId != id)
                        continue;

                    // The entry is changed in place and is not re-fetched. An account with no
                    // entry is not added, so the time is recorded only for entries the server
                    // already sent.
                    guildAttendanceList[i].rewardRecvDateUTC = TimeManager.serverTimeUTC;
                    break;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void changeNotice(string newNotice)
        {
            // Goes through the guildInfo property with no null check, as do the next two setters.
            guildInfo.notice = newNotice;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void changeIntroduction(string newIntroduction)
        {
            guildInfo.introduction = newIntroduction;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setAcceptType(byte currType)
        {
            // Stored as the raw byte the caller passes; no range check happens here.
            guildInfo.applyType = currType;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void upgradeGuildItemComplete(GuildHistory.HistoryType historyType, int level)
        {
            // Maps a completion history type to the hall item it upgrades. A type not listed
            // leaves Invalid, which is still passed on to upgradeCompleteGuildObject and used as
            // the dictionary key below.
            GuildHallItemType targetType = GuildHallItemType.Invalid;
			if (historyType == GuildHistory.HistoryType.upgradeGuildHallComplete)
                targetType = GuildHallItemType.GuildHall;
            else if (historyType == GuildHistory.HistoryType.upgradeCampfireComplete)
                targetType = GuildHallItemType.BonFire;
            else if (historyType == GuildHistory.HistoryType.upgradeFirewoodComplete)
                targetType = GuildHallItemType.FireWood;
            else if (historyType == GuildHistory.HistoryType.upgradeOrbComplete)
                targetType = GuildHallItemType.Orb;
            else if (historyType == GuildHistory.HistoryType.upgradeFlagComplete)
            {
                targetType = GuildHallItemType.Flag;
            }
            else if (historyType == GuildHistory.HistoryType.upgradeWeaponHolderComplete)
            {
                targetType = GuildHallItemType.WeaponHolder;
            }
            else if (historyType == GuildHistory.HistoryType.upgradeShopComplete)
                targetType = GuildHallItemType.GuildShop;	

            // The data is updated before any scene checks, so the model is current even when the
            // guild hall is not on screen; only the visual level-up is skipped.
            guildInfo.upgradeCompleteGuildObject(targetType, level);

            if (MonoSingleton<SquareManager>.hasInstance() == false)
                return;

            if (MonoSingleton<SquareManager>.instance.isGuildHall == false)
                return;

			// With a dialog open, the visual update is dropped rather than queued.
			if (Singleton<DialogBaseOrderController>.instance.hasOpenedDialog())
				return;

            MonoSingleton<SquareManager>.instance.guildHallItemController.levelUpGuildItem(guildInfo.guildObjectInfo[targetType]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void upgradeGuildItemStart(GuildHistory.NonHistoryType historyType, DateTime endtimeUTC, long point)
		{
			// Held as a byte because setUpgradeObjectInfo takes the type as a byte; it is cast
			// back to GuildHallItemType for the dictionary lookups below.
			byte targetType = (byte)GuildHallItemType.Invalid;
			if (historyType == GuildHistory.NonHistoryType.upgradeGuildHallStart)
                targetType = (byte)GuildHallItemType.GuildHall;
            else if (historyType == GuildHistory.NonHistoryType.upgradeCampfireStart)
                targetType = (byte)GuildHallItemType.BonFire;
            else if (historyType == GuildHistory.NonHistoryType.upgradeFirewoodStart)
                targetType = (byte)GuildHallItemType.FireWood;
            else if (historyType == GuildHistory.NonHistoryType.upgradeOrbStart)
                targetType = (byte)GuildHallItemType.Orb;
            else if (historyType == GuildHistory.NonHistoryType.upgradeFlagStart)
            {
                targetType = (byte)GuildHallItemType.Flag;
            }
            else if (historyType == GuildHistory.NonHistoryType.upgradeWeaponHolderStart)
            {
                targetType = (byte)GuildHallItemType.WeaponHolder;
            }
            else if (historyType == GuildHistory.NonHistoryType.upgradeShopStart)
                targetType = (byte)GuildHallItemType.GuildShop;			

			guildInfo.setUpgradeObjectInfo(targetType, endtimeUTC, point);

            if (MonoSingleton<SquareManager>.hasInstance() == false)
                return;

            if (MonoSingleton<SquareManager>.instance.isGuildHall == false)
                return;

			if (Singleton<DialogBaseOrderController>.instance.hasOpenedDialog())
				return;

            // Both the head message and the level-up popup are refreshed, so a countdown already
            // shown picks up the new end time.
            GuildHallItemController controller = MonoSingleton<SquareManager>.instance.guildHallItemController;
            controller.refershGuildHallItemHeadMessage(guildInfo.guildObjectInfo[(GuildHallItemType)targetType]);
            controller.refreshGuildHallLevelUpPopup(guildInfo.guildObjectInfo[(GuildHallItemType)targetType]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void upgradeGuildItemCancel(GuildHistory.NonHistoryType historyType, long point)
		{
			GuildHallItemType targetType = GuildHallItemType.Invalid;
			if (historyType == GuildHistory.NonHistoryType.upgradeGuildHallCancel)
                targetType = GuildHallItemType.GuildHall;
            else if (historyType == GuildHistory.NonHistoryType.upgradeCampfireCancel)
                targetType = GuildHallItemType.BonFire;
            else if (historyType == GuildHistory.NonHistoryType.upgradeFirewoodCancel)
                targetType = GuildHallItemType.FireWood;
            else if (historyType == GuildHistory.NonHistoryType.upgradeOrbCancel)
                targetType = GuildHallItemType.Orb;
            else if (historyType == GuildHistory.NonHistoryType.upgradeFlagCancel)
            {
                targetType = GuildHallItemType.Flag;
            }
            else if (historyType == GuildHistory.NonHistoryType.upgradeWeaponHolderCancel)
            {
                targetType = GuildHallItemType.WeaponHolder;
            }
            else if (historyType == GuildHistory.NonHistoryType.upgradeShopCancel)
                targetType = GuildHallItemType.GuildShop;

			// The cancel call receives only the point value. targetType is used solely to pick
			// which hall item's UI to refresh.
			guildInfo.cancelUpgradeObjecInfo(point);

            if (MonoSingleton<SquareManager>.hasInstance() == false)
                return;

            if (MonoSingleton<SquareManager>.instance.isGuildHall == false)
                return;

			if (Singleton<DialogBaseOrderController>.instance.hasOpenedDialog())
				return;

            GuildHallItemController controller = MonoSingleton<SquareManager>.instance.guildHallItemController;
            controller.refershGuildHallItemHeadMessage(guildInfo.guildObjectInfo[targetType]);
            controller.refreshGuildHallLevelUpPopup(guildInfo.guildObjectInfo[targetType]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void makeGuildCampfire(GuildCampfireInfo fireInfo)
		{
            // Unlike the upgrade methods, this returns before storing anything, so campfire info
            // that arrives outside the guild hall is not kept.
            if (MonoSingleton<SquareManager>.hasInstance() == false)
                return;

            if (MonoSingleton<SquareManager>.instance.isGuildHall == false)
                return;

			// Stored before the dialog check, so an open dialog only suppresses the visual
			// campfire, not the data.
			guildInfo.setCampfireInfo(fireInfo);

			if (Singleton<DialogBaseOrderController>.instance.hasOpenedDialog())
				return;

			GuildHallItemController controller = MonoSingleton<SquareManager>.instance.guildHallItemController;
			controller.makeCampfire();
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool isInGuildHistory(GuildHistory history)
		{
			// A null list means nothing is stored yet, so no entry can be a duplicate.
			if (guildHistories == null)
				return false;

			for(int i=0;i<guildHistories.Count;++i)
			{
				if(guildHistories[i].idx == history.idx)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Takes the guild's total play time from the guild info the server returned after a
        /// guild total war.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void refreshTotalPlayTime(int totalPlayTime)
        {
            // Overwrites the value unconditionally, and it needs guildInfo to be non-null.
            guildInfo.totalPlayTime = totalPlayTime;
        }
    }
}
