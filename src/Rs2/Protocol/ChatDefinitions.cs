/*
 * Serializable data holders for chat-server payloads: channel and guild join results with
 * participant lists, chat and whisper messages, campfire, invitation, reject and accept notices,
 * and appear results with per-account transforms. Raw short-named public fields carry the data,
 * and read-only properties expose them under longer names, casting numeric codes to
 * DataCode.Value. Several result types share the same success and critical checks on ChatCode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Rs2.Protocol
{
	[Serializable]
	public class Participant{
		public ulong uid;
		public string username;
		public ulong aid;
		public uint acode;
		public ChatTransform transform;
		public ulong accountId{get{return uid;}}
		public string accountNickname{get{return username;}}
		public ulong avatarId{get{return aid;}}
		/// <summary>
		/// the cast does no validation, so any uint received becomes a DataCode.Value even if no
		/// named value matches.
		/// </summary>
		public DataCode.Value avatarCode{get{return (DataCode.Value)acode;}}
		public void setTransform(ChatTransform t){transform = t;}
		/// <summary>
		/// transform must already be set, through setTransform or deserialization, otherwise this
		/// dereferences null.
		/// </summary>
		public void setPosition(Vector3 position){transform.set(position);}
	}

	[Serializable]
	public class ChatChannelInfo{
		public ChatCode code;
		public int rid;
		public List<Participant> users;

		public bool isSucceeded {get {return (code == ChatCode.ok);}}
		/// <summary>
		/// only these four codes count as critical; any other non-ok code makes both isSucceeded
		/// and isCritical false.
		/// </summary>
		public bool isCritical{get {return
				code == ChatCode.chatServerDown || code == ChatCode.accountNotFound
			|| 	code == ChatCode.sessionNotFound || code == ChatCode.fatalError;}}
	}

	[Serializable]
	public class GuildChannelInfo{
		public ChatCode code;
		public ulong gid;
		public List<Participant> users;
		public List<GuildChatEntry> chatHistory;

		public bool isSucceeded {get {return (code == ChatCode.ok);}}
		/// <summary>
		/// same code set as ChatChannelInfo.isCritical, duplicated here, so changing one list does
		/// not change the other.
		/// </summary>
		public bool isCritical {get {return
				code == ChatCode.chatServerDown || code == ChatCode.accountNotFound
				|| 	code == ChatCode.sessionNotFound || code == ChatCode.fatalError;}}
		[Serializable]
		public class GuildChatEntry{
			public ulong uid;
			public string username;
			public ulong aid;
			public uint acode;
			public string content;
			public ulong at;

			public ulong accountId {get{return uid;}}
			public ulong avatarId {get{return aid;}}
			public DataCode.Value playerCode {get{return (DataCode.Value)acode;}}
			/// <summary>
			/// at is read as milliseconds since 1970-01-01, e.g. at = 1500 gives 1970-01-01
			/// 00:00:01.5; the result has DateTimeKind.Unspecified, so no time zone conversion
			/// happens.
			/// </summary>
			public DateTime time{
				get{
					DateTime unixEpoch = new DateTime (1970, 1, 1, 0, 0, 0);
					// the ulong is widened to double, and a value past DateTime's range makes
					// AddMilliseconds throw ArgumentOutOfRangeException.
					return unixEpoch.AddMilliseconds (at);
				}
			}
		}
	}

	[Serializable]
	public class ChatMessageInfo{
		public ulong uid;
		public string content;

		public ulong accountId {get{return uid;}}
	}

	[Serializable]
	public class WhisperMessageInfo{
		public ulong fromAccountId;
		public string fromNickname;
		public ulong fromAvatarId;
		public uint fromAvatarCode;
		public string toNickname;
		public string content;

		public ulong accountIdFrom { get { return fromAccountId; } }
		public ulong avatarIdFrom { get { return fromAvatarId; } }
		public DataCode.Value avatarCodeFrom { get { return (DataCode.Value)fromAvatarCode; } }
	}

	[Serializable]
	public class WhisperResponseInfo{
		public ulong fromAccountId;
		public string fromNickname;
		public ulong to;

		public ulong accountIdFrom { get {return fromAccountId;} }
		public ulong accountIdTo { get {return to;} }
	}

	[Serializable]
	public class ChatSystemMessaageInfo{
		public string msg;
	}

	[Serializable]
	public class CampfireMessageInfo{
		public ulong uid; // account id
		public int slot; // slot index
		public bool big; // camp fire size

		public ulong accountId {get{ return uid;} }
	}

	[Serializable]
	public class InvitationMessageInfo{
		public bool cancel;

		// inviter
		public ulong fromAccountId;
		public string fromNickname;
		public ulong fromAvatarId;
		// the receiver which invitation sends to
		public ulong to;
		public uint raidCode; // 0 is Dual case
		public ulong lobbyKey;
		public ulong asFromAccountId { get { return fromAccountId; } }
		public ulong asFromAvatarId { get { return fromAvatarId; } }
		public DataCode.Value asRaidCode { get { return (DataCode.Value)raidCode; } }
		public ulong accountIdTo { get { return to; } }
		/// <summary>
		/// raid versus duel is decided only by whether DataCode.isValid accepts the code.
		/// </summary>
		public bool isForRaid { get { return DataCode.isValid (asRaidCode); } }
		/// <summary>
		/// any code isValid rejects, not just 0, is treated as a duel invitation.
		/// </summary>
		public bool isForDual { get { return isForRaid == false; } }
	}

	[Serializable]
	public class RejectMessageInfo{
		public ulong fromAccountId;			// an invitee
		public string fromNickname;			// an invitee
		public uint raidCode;
		public int reason;
		public ulong to;						// an inviter
		public ulong asFromAccountId { get { return fromAccountId; } }
		public DataCode.Value asRaidCode { get { return (DataCode.Value)raidCode; } }
		public ulong accountIdTo { get { return to; } }

		/// <summary>
		/// the inviter-side text for a rejection: the invitee's nickname is first wrapped by the
		/// Colors.accountNameColor format, then inserted into a localized template chosen by
		/// reason.
		/// </summary>
		public string getMessage(){
			string nickname = string.Format (Colors.accountNameColor, fromNickname);
			string message = null;
			// casting an int to the enum never fails, so a reason outside the listed cases,
			// including an unknown number, falls through to the generic refusal text.
			InvitationRejectReason reason = (InvitationRejectReason)this.reason;
			switch (reason) {
			case InvitationRejectReason.LowLevel:
				message = string.Format (L10n.getText ("txt_msg_raid_level_low_player"), nickname);
				break;
			case InvitationRejectReason.AlreadyEntered:
				message = string.Format (L10n.getText ("txt_msg_raid_outerparty_join"), nickname);
				break;
			case InvitationRejectReason.AlreadyInviting:
				message = string.Format (L10n.getText ("txt_msg_raid_outerparty_invite"), nickname);
				break;
			case InvitationRejectReason.MultiPlaying:
				message = string.Format (L10n.getText ("txt_msg_raid_playing"), nickname);
				break;
			default:
				message = string.Format (L10n.getText ("txt_msg_raid_refusal"), nickname);
				break;
			}

			return message;
		}
	}

	[Serializable]
	public class AcceptMessageInfo{
		public ulong fromAccountId;			// an invitee
		public string fromNickname;			// an invitee
		public ulong fromAvatarId;			// an invitee
		public ulong to;						// an inviter
		public ulong asFromAccountId { get { return fromAccountId; } }
		public ulong asFromAvatarId { get { return fromAvatarId; } }
		public ulong accountIdTo { get { return to; } }
	}

	[Serializable]
	public class AccountChatTransform{
		public ulong uid;
		public ChatTransform transform;
		public ulong accountId {get{ return uid;} }
	}

	[Serializable]
	public class AppearResult{
		public ChatCode code;
		/// <summary>
		/// unlike the channel results, there is no isCritical check here, only isSucceeded.
		/// </summary>
		public List<AccountChatTransform> transforms;
		public bool isSucceeded { get { return (code == ChatCode.ok); } }
	}
}
