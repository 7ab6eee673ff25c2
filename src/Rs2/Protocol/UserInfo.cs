/*
 * Plain data records describing another player's profile and a supporter's equipment. The
 * convenience properties of OtherUserInfo all read through avatarInfo, so it has to be filled in
 * before any of them is used.
 */
using System;
using System.Collections.Generic;

namespace Rs2.Protocol
{
	[Serializable]
	public class OtherUserInfo
	{
		// 계정정보
		public string nickname;
		public string statusMessage;
		public AvatarInfo avatarInfo;
		public AccountAchievementRecord achievementRecord;
		public List<SupporterInfo> supporterList;
		public CostumeItemInfo costumeInfo;
		public string updateTime;
		public string guildName;
		public string guildMark;
		public string user_id;
		public byte visible;

		public ulong accountId	{	get	{ return avatarInfo.asAccountId; } }
		public ulong avatarId	{	get	{ return avatarInfo.asAvatarId;	} }
		public string avatarName{	get	{ return avatarInfo.name; } }
		public DataCode.Value playerCode{	get	{ return avatarInfo.playerDataCode; }}
	}

	[Serializable]
	public class OtherUserSupporterEquips
	{
		public DataCode.Value npcCode;
		public List<ItemInfo> equipments;
	}
}
