/*
 * Receives the events of a chat session: connection state, channel changes, system messages,
 * participants joining and leaving, chat and whisper messages, and campfires. Further calls cover
 * party and duel invitations with their cancels, rejects and accepts, movement and transform sync,
 * and the guild channel's joins, members, chat, movement and server-down notice.
 */
using Rs2.Protocol;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public interface IChatSessionCallback
	{
		void chatError(ChatCode code);

		void chatConnected();

		void chatDisconnected();

		/// <summary>
		/// isSucceeded reports whether the channel change succeeded, so a failure reaches the
		/// implementer through this same call.
		/// </summary>
		void chatChannelChanged(bool isSucceeded);

		void chatSystemMessage(string msg);

		/// <summary>
		/// chatJoined is overloaded: one form takes the whole participant list and the other a
		/// single Participant.
		/// </summary>
		void chatJoined(List<Participant> ps);

		void chatJoined(Participant p);

		void chatLeft(ulong accountId);

		void chatted(ChatMessageInfo message);

		void whispered(WhisperMessageInfo message);

		void whisperResponsed(WhisperResponseInfo message);

		void campfired(ulong accountId, int slot, bool big);

		void invited(InvitationMessageInfo info);

		void inviteCancelled(InvitationMessageInfo info);

		void rejected(RejectMessageInfo info);

		void dualInvited(InvitationMessageInfo info);

		void dualInviteCancelled(InvitationMessageInfo info);

		void dualRejected(RejectMessageInfo info);

		void dualAccepted(AcceptMessageInfo info);

		void movedTo(ulong avatarId, Vector3 position);

		void evaded(ulong avatarId, int angle, bool backward);

		/// <summary>
		/// Transform sync passes a list of AccountChatTransform values in one call, while movement
		/// passes one avatar id and one position per call.
		/// </summary>
		void transformSynced(List<AccountChatTransform> transforms);

		void guildJoined(GuildChannelInfo channelInfo);

		void guildLeft();

		void guildMemberJoined(Participant p);

		void guildMemberLeft(ulong accountId);

		void guildChatted(ChatMessageInfo message);

		void guildMovedTo(ulong avatarId, Vector3 position);

		void guildTransformSynced(List<AccountChatTransform> transforms);

		void guildServerDown();

		/// <summary>
		/// shouldAppear is the only member that returns a value; all the others are void
		/// notifications.
		/// </summary>
		bool shouldAppear();
	}
}
