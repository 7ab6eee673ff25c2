/*
 * Receives chat manager events: a ChatCode error, disconnection, a channel change, avatars
 * entering or leaving, and avatar movement, evasion, transform sync and campfires.
 */
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public interface IChatManagerCallback
	{
		void onChatError(ChatCode code);

		void onDisconnected();

		void onChannelChanged();

		/// <summary>
		/// An entering avatar arrives as OtherUserInfo with an int index, and a leaving one as a
		/// Participant; the movement, evasion and transform calls name the avatar by its ulong id.
		/// </summary>
		void onAvatarEntered(OtherUserInfo userInfo, int index);

		void onAvatarLeft(Participant p);

		void onAvatarMovedTo(ulong avatarId, Vector3 position);

		void onAvatarEvaded(ulong avatarId, int angle, bool backward);

		void onAvatarTransformSynced(ulong avatarId, Vector3 position, Quaternion rotation);

		void onCampfired(Participant p, int campfireSlot, bool big);
	}
}
