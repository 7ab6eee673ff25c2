/*
 * Manages the account's friend-supporter selection and its local guild state. A supporter list
 * fetched from the session server is stored, sorted on demand, and its first entry becomes the
 * selected supporter data. setFriendSupporter then turns that selection into a Supporter object.
 * Guild data is rebuilt from each MyGuildInfoResult, with the last guild id and name kept in
 * account settings. The lists of guilds this account asked to join and of users asking to join are
 * kept alongside the guild until resetGuild drops everything.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2 {
	public partial class Account : Singleton<Account> {
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void setFriendSupporter() {
			// With no selected data, any previously built supporter is dropped so a stale one is
			// not kept.
			if (_friendSupporterData == null) {
				releaseFriendSupporter();
				return;
			}

			var supporterInfo = new SupporterInfo();
			supporterInfo.skillLevel = _friendSupporterData.info.skillLv;
			// The supporter is built only from the friend's representative fields: skill level,
			// supporter id as the NPC code, and experience.
			supporterInfo.npcCode = (uint) _friendSupporterData.info.representSupporterId;
			supporterInfo.experience = _friendSupporterData.info.representExperience;

			friendSupporter = new Supporter(supporterInfo);
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void releaseFriendSupporter() {
			friendSupporter = null;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void setFriendSupporterData(FriendSupporterData data) {
			if (data == null) {
				_friendSupporterData = null;
			}
			else {
				_friendSupporterData = data;
			}
		}
		
		/// <summary>
		/// Sorts the fetched list with FriendSupporterData.sortSupporters and selects its first
		/// entry. With no fetched list yet, or an empty one, the current selection is left as it
		/// is. The callback runs in every case, so callers can chain on it whether or not a
		/// selection was made.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void setFriendSupporterAutomatically(Action callback) {
			if (_friendSupporterList == null) {
				if (callback != null) {
					callback();
				}
				
				return;
			}

			if (0 < _friendSupporterList.Count) {
				sortFriendSupporterList();
				setFriendSupporterData(_friendSupporterList[0]);
			}
			
			if (callback != null) {
				callback();
			}
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool hasFriendSupporterData() {
			return friendSupporterData != null;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool canUseFriendSupporter() {
			// Needs selected data whose cool time is over and whose owner is still in the friends
			// map; a friend removed after the list was fetched makes this false.
			var result =
				friendSupporterData != null &&
				! friendSupporterData.hasCoolTime &&
				friends.ContainsKey(friendSupporterData.info.accountId);

			return result;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public ulong selectedFriendSupporterAccountId() {
			if (! hasFriendSupporterData()) {
				// Zero stands for "no supporter selected", so callers can send it as an account id
				// without a separate flag.
				return 0;
			}
			
			return _friendSupporterData.info.accountId;
		}
		
		/// <summary>
		/// Expects a selected supporter and a fetched list. The use time is copied onto every list
		/// entry with the same account id, so the list stays in step with the selection before it
		/// is sorted again.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void updateFriendSupporterUseTime(DateTime lastUseTimeUTC) {
			_friendSupporterData.updateUseTime(lastUseTimeUTC);

			var count = _friendSupporterList.Count;
			for (var i = 0; i < count; ++i) {
				var data = _friendSupporterList[i];
				if (_friendSupporterData.info.accountId != data.info.accountId) {
					continue;
				}
			
				data.updateUseTime(lastUseTimeUTC);
			}

			// With the setting off, the selection is cleared instead of picking a new supporter.
			if (Singleton<AccountSettingManager>.instance.setting.useFriendSupporter == false) {
				setFriendSupporterData(null);
				return;
			}

			// Re-sorting here lets the new use time take effect in the ordering before the first
			// entry is picked again.
			setFriendSupporterAutomatically(null);
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void getFriendSupporterList(List<ulong> friendList, Action callback) {
			SessionManager.instance.getRepresentSupporterList(
				id,
				friendList,
				(_, supporterList, _2) => {
					// Each response replaces the whole list, so entries from an earlier fetch do
					// not survive.
					_friendSupporterList = new List<FriendSupporterData>();
					
					if (supporterList.allianceSupporterList != null) {
						foreach (var allianceSupporterInfo in supporterList.allianceSupporterList) {
							// Alliance entries are flattened, one FriendSupporterData per
							// supporter in each group, and each carries its group's guild name.
							// They are added before the mute entries.
							for (var i = 0; i < allianceSupporterInfo.supporterInfo.Length; ++i) {
								var supporterInfo = allianceSupporterInfo.supporterInfo[i];
								var data = new FriendSupporterData(this, supporterInfo, allianceSupporterInfo.guildName);

								_friendSupporterList.Add(data);
							}
						}
					}
					
					if (supporterList.muteSupporterList != null) {
						foreach (var muteSupporterInfo in supporterList.muteSupporterList) {
							var data = new FriendSupporterData(this, muteSupporterInfo);

							_friendSupporterList.Add(data);
						}
					}

					// The callback runs only after the list is rebuilt, so callers can select from
					// it right away.
					if (callback != null) {
						callback();
					}
				}
			);
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void sortFriendSupporterList() {
			_friendSupporterList.Sort(FriendSupporterData.sortSupporters);
		}
		
		private int _myGuildId;
		
		public int myGuildId {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _myGuildId;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_myGuildId = value;
			}
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void setMyGuildId(int guildID) {
			myGuildId = guildID;
		}
		
		private bool _isInGuildHall;
		
		public bool isInGuildHall {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _isInGuildHall;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_isInGuildHall = value;
			}
		}
		
		/// <summary>
		/// True only when a ChatManager exists, so the check never creates one.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool isInAnyChannel() {
			// Channel ids start at 1; a chat session that is not connected reports channel 0.
			return MonoSingleton<ChatManager>.hasInstance() && MonoSingleton<ChatManager>.instance.currentChannelId > 0;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void setLobbyType(bool isGuildHall) {
			isInGuildHall = isGuildHall;
		}
		
		private uint _guildCoin;
		
		public uint guildCoin {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _guildCoin;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_guildCoin = value;
			}
		}
		
		private DateTime _guildTotalWarCompeteRewardDate;
		
		public DateTime guildTotalWarCompeteRewardDate {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _guildTotalWarCompeteRewardDate;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_guildTotalWarCompeteRewardDate = value;
			}
		}
		
		private Guild _guild;
		
		public Guild guild {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _guild;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_guild = value;
			}
		}
		
		private DateTime _guildUpdateTime;
		
		public DateTime guildUpdateTime {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _guildUpdateTime;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_guildUpdateTime = value;
			}
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void resetGuildUpdateTime() {
			// MinValue makes the next shouldUpdateGuildInfo call return true, which forces a
			// refresh.
			guildUpdateTime = DateTime.MinValue;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool shouldUpdateGuildInfo() {
			// Returns true once at least a minute of server time has passed. For example, 59
			// seconds gives 0.98 minutes and false, while 60 seconds gives 1.0 and true.
			var updateSpan = TimeManager.serverTime - guildUpdateTime;
			if (updateSpan.TotalMinutes >= 1.0) {
				return true;
			}
			
			return false;
		}
		
		private List<GuildSimpleInfo> _joinRequestedGuildList;
		
		public List<GuildSimpleInfo> joinRequestedGuildList {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _joinRequestedGuildList;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_joinRequestedGuildList = value;
			}
		}
		
		private List<GuildMemberInfo> _joinRequestUserList;
		
		public List<GuildMemberInfo> joinRequestUserList {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				return _joinRequestUserList;
			}
			
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			private set {
				_joinRequestUserList = value;
			}
		}
		
		public int getMyGuildLevel {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				// Reads guild.guildInfo directly, so it needs a guild to be set.
				return guild.guildInfo.guildLv;
			}
        }

		public bool isGuildManager {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				// An absent or invalid guild counts as "not manager" instead of failing on
				// guildInfo.
				if (guild == null || ! guild.isValid) {
					return false;
				}
				
				return this.id == guild.guildInfo.master;
			}
		}

		public bool isGuildSubManager {
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get {
				if (guild == null || ! guild.isValid) {
					return false;
				}

				return this.id == guild.guildInfo.subMaster;
			}
		}
		
		/// <summary>
		/// Drops all guild state. The join lists are emptied before being set to null so that
		/// nothing still holding them sees old entries.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void resetGuild() {
			resetGuildUpdateTime();

			if (joinRequestedGuildList != null) {
				joinRequestedGuildList.Clear();
				joinRequestedGuildList = null;
			}
			
			if (joinRequestUserList != null) {
				joinRequestUserList.Clear();
				joinRequestUserList = null;
			}
			
			if (guild == null) {
				return;
			}
			
			guild.resetGuild();
			guild = null;
		}
		
		/// <summary>
		/// Static and not assigned in this part of the class; it is handed to isGuildExist when the
		/// result has no guild.
		/// </summary>
		private static Action _guildExistCallback;
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void setMyGuildInfo(MyGuildInfoResult result) {
			// Resetting first means no member, history or join list from an earlier guild outlives
			// this result.
			resetGuild();

			var accountSetting = Singleton<AccountSettingManager>.instance;
			var lastGuildId = accountSetting.setting.lastGuildId;
			var lastGuildName = accountSetting.setting.lastGuildName;
			
			// A guild id of 0 means the account has no guild. Attendance is cleared, and the last
			// guild stored in settings is checked, since resetGuild has just set guild to null.
			if (result.guildId == 0) {
				ContentHelper.Guild.setGuildAttendance(DateTime.MinValue);
				isGuildExist(_guildExistCallback);

				return;
			}

			// The stored guild id is written only when none was stored yet, together with the
			// name.
			if (lastGuildId == 0) {
				accountSetting.setting.lastGuildId = (ulong) result.guildId;
				accountSetting.setting.lastGuildName = result.info.guildName;

				accountSetting.save(false);
			}

			guild = new Guild(result.info);
			guild.setGuildMembers(result.memberList);
			guild.setGuildHistory(result.history);
			guild.setAttandance(result.attendance);
			
			// Compared with the name read before the block above. When the id was stored just now
			// with a different old name, the settings are saved a second time.
			if (lastGuildName != result.info.guildName) {
				accountSetting.setting.lastGuildName = result.info.guildName;

				accountSetting.save(false);
			}
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void isGuildExist(Action callback = null) {
			// Only runs when no guild with a nonzero id is loaded. With a stored id of 0 nothing
			// happens and the callback is not called.
			if (guild == null || guild.guildId == 0) {
				var accountSetting = Singleton<AccountSettingManager>.instance;

				var guildId = accountSetting.setting.lastGuildId;
				if (guildId == 0) {
					return;
				}
				
				var guildName = accountSetting.setting.lastGuildName;

				checkGuildName(guildId, guildName, callback);
			}
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool isGuildJoined() {
			// Both a valid guild object and a nonzero guild id are needed to count as joined.
			if (guild == null || ! guild.isValid) {
				return false;
			}
			
			if (0 == guild.guildInfo.guildId) {
				return false;
			}
			
			return true;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool isInRequestedJoin(int guildId) {
			if (joinRequestedGuildList == null) {
				return false;
			}
			
			for (var i = 0; i < joinRequestedGuildList.Count; ++i) {
				if (guildId != joinRequestedGuildList[i].guildId) {
					continue;
				}

				return true;
			}

			return false;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void addRequestedJoin(GuildSimpleInfo guildInfo) {
			// The list is created lazily, and a guild already in it by id is not added twice.
			if (joinRequestedGuildList == null) {
				joinRequestedGuildList = new List<GuildSimpleInfo>();
			}

			for (var i = 0; i < joinRequestedGuildList.Count; ++i) {
				if (guildInfo.guildId == joinRequestedGuildList[i].guildId) {
					return;
				}
			}

			joinRequestedGuildList.Add(guildInfo);
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void cancelRequestedJoin(int guildId) {
			if (joinRequestedGuildList == null) {
				return;
			}
			
			// Removes only the first entry with that id; addRequestedJoin keeps ids unique.
			for (var i = 0; i < joinRequestedGuildList.Count; ++i) {
				if (guildId != joinRequestedGuildList[i].guildId) {
					continue;
				}

				joinRequestedGuildList.RemoveAt(i);

				break;
			}
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void clearJoinRequestedGuildList() {
			if (joinRequestedGuildList == null) {
				return;
			}
			
			joinRequestedGuildList.Clear();
			joinRequestedGuildList = null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void removeFromGuildMember(ulong id) {
			// Member changes are ignored while no valid guild is loaded.
			if (guild == null) {
				return;
			}
			
			if (! guild.isValid) {
				return;
			}
			
			guild.removeFromGuildMember(id);
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void addToGuildMember(GuildMemberInfo memberInfo) {
			if (guild == null) {
				return;
			}
			
			if (! guild.isValid) {
				return;
			}
			
			guild.addToGuildMember(memberInfo);

			// An accepted applicant is also taken off the pending request list, so they do not
			// show as member and applicant at the same time.
			removeFromRequestUserList(memberInfo.accountId);
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void removeFromRequestUserList(ulong targetId) {
			if (joinRequestUserList == null) {
				return;
			}
			
			// Stops at the first match by account id; further entries with the same id stay.
			for (var i = 0; i < joinRequestUserList.Count; ++i) {
				if (joinRequestUserList[i].accountId != targetId) {
					continue;
				}
				
				joinRequestUserList.RemoveAt(i);

				break;
			}
		}
	}
}
