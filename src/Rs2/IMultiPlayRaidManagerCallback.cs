/*
 * Raid lobby actions the manager handles: lobby open and close, matching start and cancel, kicking
 * and inviting, and queries for the raid code and playing state.
 */
namespace Rs2
{
	public interface IMultiPlayRaidManagerCallback
	{
		void lobbyDialogOpened(DialogMultiPlayRaidLobby lobby);

		void lobbyDialogClosed();

		void startMatching();

		void cancelMatching();

		void kickMember(ulong memberAvatarId);

		void invitePlayer(ulong accountId);

		DataCode.Value getRaidCode();

		bool isPlaying();
	}
}
