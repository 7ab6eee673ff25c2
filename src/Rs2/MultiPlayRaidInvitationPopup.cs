/*
 * Shows a raid invitation list with friend, guild and square tabs, filling one grid with candidate
 * items sorted by name. initialize stores the raid template, slot and callback, requests the
 * friend list, and reopens the last used tab when the list arrives. A friend item loads that
 * friend's avatars from the server and opens a nested avatar popup. Guild and square items raise
 * eventInvite instead, and the popup closes unless a handler returns false. _lastSelectedTab
 * survives later initialize calls, so reopening returns to the previous tab.
 */
using UnityEngine;
using System.Collections.Generic;

using Rs2.Protocol;

namespace Rs2
{
public class MultiPlayRaidInvitationPopup : MonoBehaviour
{

	[SerializeField]
	private UIToggle[] tabs;

	[SerializeField]
	private UILabel listTitle;

	[SerializeField]
	private UISprite listSortArrow;

	[SerializeField]
	private GridController listGridController;

	[SerializeField]
	private UIScrollView listScrollView;

	[SerializeField]
	private Transform friendAvatarPopupTransform;

	[SerializeField]
	private UILabel inviteMsgLabel;

	public enum TabIndex
	{
		friend = 0,
		guild = 1,
		square = 2,
	}

	/// <summary>
	/// Returning true closes the popup; false keeps it open.
	/// </summary>
	public delegate bool InviteDelegate(TabIndex tabIndex, int slotIndex, ulong id);

	public event InviteDelegate eventInvite;

	// Use this for initialization
	void Awake()
	{
		GUIDepthObject depthObject = gameObject.GetComponent<GUIDepthObject>();
		// The depth object's close request only deactivates the GameObject, so it can be
		// initialized again.
		depthObject.closeEvent = () => {
			gevClose();
		};
	}

	public void initialize(RaidTemplate raidTemplate, int slotIndex, IMultiPlayRaidInvitationPopupCallback callback)
	{
		_raidTemplate = raidTemplate;

		_slotIndex = slotIndex;

		_callback = callback;

		// Cleared before the asynchronous friend request so entries from a previous slot don't
		// stay visible while waiting.
		listGridController.removeAllItem();

		Account.instance.reqFriendList(() => {
			// On the first open this is the friend tab, the field's default.
			selectTab(_lastSelectedTab);
		});
	}

	void selectTab(TabIndex tabIndex)
	{
		for (int i = 0, end = tabs.Length; i < end; ++i)
		{
			// Turns on only the toggle whose array index equals the enum value, so the tabs array
			// must follow TabIndex order.
			tabs[i].value = i == (int)tabIndex;
		}

		switch (tabIndex)
		{
			case TabIndex.friend:
				gevFriendTabSelected();
				break;
			case TabIndex.guild:
				gevGuildTabSelected();
				break;
			case TabIndex.square:
				gevSquareTabSelected();
				break;
		}
	}

	void refreshFriendPage()
	{
		listGridController.removeAllItem();

		try
		{
			// Unlike the guild and square pages, friends are not filtered by raid level, and their
			// items raise eventSelect rather than eventInvite.
			foreach (KeyValuePair<ulong, FriendAccountInfo> pair in Account.instance.friends)
			{
				FriendAccountInfo info = pair.Value;

				// 초대 불가 상태 값 확인
				if (_callback.canInvite(info.accountId) == false) continue;

				GameObject itemObject = listGridController.addItem(false);
				MultiPlayRaidInvitationItem item = itemObject.GetComponent<MultiPlayRaidInvitationItem>();

				item.initialize(info);
				item.eventSelect += onSelectFriend;

				// The sort in the finally block works by name, and here the name is the nickname.
				itemObject.name = info.nickname;
			}
		}
		finally
		{
			// Runs even if the loop throws, so whatever items were added still get sorted, laid
			// out and scrolled to the top.
			listGridController.sortByName(_isAscendingSort);
			listGridController.reposition();
			listScrollView.ResetPosition();
		}
	}

	void refreshGuildPage()
	{
		listGridController.removeAllItem();

		try
		{
			ChatManager chatManager = ChatManager.instance;

			foreach (KeyValuePair<ulong, OtherUserInfo> pair in chatManager.guildUserInfos)
			{
				OtherUserInfo info = pair.Value;

				// A guild member is skipped if below the raid minimum level, refused by the
				// callback, missing a channel participant or missing a player template.
				if (info.avatarInfo.level < _raidTemplate.level_min)
					continue;

				if (!_callback.canInvite(info.avatarInfo.asAccountId))
					continue;

				Participant participant = chatManager.getChannelParticipantByAvatarId(info.avatarId);
				if (participant == null)
					continue;

				PlayerTemplate playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(info.avatarInfo.playerDataCode);
				if (playerTemplate == null)
					continue;

				GameObject itemObject = listGridController.addItem(false);
				MultiPlayRaidInvitationItem item = itemObject.GetComponent<MultiPlayRaidInvitationItem>();

				// The item's account id comes from the channel participant, not from avatarInfo.
				item.initialize(participant.accountId, info, playerTemplate);
				item.eventInvite += onInvite;

				itemObject.name = info.nickname;
			}
		}
		finally
		{
			listGridController.sortByName(_isAscendingSort);
			listGridController.reposition();
			listScrollView.ResetPosition();
		}
	}

	void refreshSquarePage()
	{
		listGridController.removeAllItem();

		try
		{
			ChatManager chatManager = ChatManager.instance;

			// Same filtering as the guild page, but drawn from the current channel's users.
			foreach (KeyValuePair<ulong, OtherUserInfo> pair in chatManager.channelUserInfos)
			{
				OtherUserInfo info = pair.Value;

				if (info.avatarInfo.level < _raidTemplate.level_min)
					continue;
				if (!_callback.canInvite(info.avatarInfo.asAccountId))
					continue;

				Participant participant = chatManager.getChannelParticipantByAvatarId(info.avatarId);
				if (participant == null)
					continue;

				PlayerTemplate playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(info.avatarInfo.playerDataCode);
				if (playerTemplate == null)
					continue;

				GameObject itemObject = listGridController.addItem(false);
				MultiPlayRaidInvitationItem item = itemObject.GetComponent<MultiPlayRaidInvitationItem>();

				item.initialize(participant.accountId, info, playerTemplate);
				item.eventInvite += onInvite;

				itemObject.name = info.nickname;
			}
		}
		finally
		{
			listGridController.sortByName(_isAscendingSort);
			listGridController.reposition();
			listScrollView.ResetPosition();
		}
	}

	void onSelectFriend(ulong accountId, MultiPlayRaidInvitationItem item)
	{
		// Cleared first and set only on a successful reply, so the nested popup's close action
		// unhighlights only an item whose avatar list loaded.
		_selectedFriendItem = null;

		MonoSingleton<SessionManager>.instance.getOtherUserAvatarList(accountId, (requestResultCode, value, retryCallback) => {
			if (SessionManager.isOK(requestResultCode))
			{
				_selectedFriendItem = item;
				item.friendSelect(true);
				openFreindAvatarPopup(accountId, value.list, _raidTemplate, Account.instance.friends[accountId].nickname);
			}
			else
			{
				// On failure the item stays unhighlighted and error handling, including any retry,
				// is handed to the session manager.
				SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
			}
		}
		);
	}

	void openFreindAvatarPopup(ulong accountId, List<SimpleAvatarInfo> list, RaidTemplate raidTemplate, string targetNickname)
	{
		// The popup object is held in _friendAvatarPopupObject and passed by ref so the call can
		// set it.
		this._friendAvatarPopup = GUIObject.activate<FriendAvatarPopup>(ref this._friendAvatarPopupObject, "FriendAvatarPopup", friendAvatarPopupTransform);
		this._friendAvatarPopup.open(accountId, list, raidTemplate, targetNickname);
		this._friendAvatarPopup.setCloseAction(() => {
			if (_selectedFriendItem != null)
			{
				_selectedFriendItem.friendSelect(false);
				_selectedFriendItem = null;
			}
		});
		// Choosing an avatar in the nested popup closes this popup as well.
		this._friendAvatarPopup.setSelectAction(() => {
			gevClose();
		});
	}

	void onInvite(ulong accountId, int level)
	{
		// For example, with level_min 30 a level 25 target only shows a message, and no event is
		// raised.
		if (level < _raidTemplate.level_min)
		{
			string str = L10n.getText("txt_msg_raid_level_low");
			MonoSingleton<CommonMessageBox>.instance.showOk(str);
			return;
		}

		// The current tab and the slot go to the handler; with no subscriber the popup simply
		// closes.
		if (eventInvite == null || eventInvite(_lastSelectedTab, _slotIndex, accountId))
			gevClose();
	}

#region Events
	public void gevClose()
	{
		gameObject.SetActive(false);
	}

	public void gevFriendTabSelected()
	{
		_lastSelectedTab = TabIndex.friend;

		listTitle.text = L10n.getText("txt_msg_invite_raid_friend");

		refreshFriendPage();
	}

	public void gevGuildTabSelected()
	{
		_lastSelectedTab = TabIndex.guild;

		listTitle.text = L10n.getText("txt_ui_raid_guild_list");

		refreshGuildPage();
	}

	public void gevSquareTabSelected()
	{
		_lastSelectedTab = TabIndex.square;

		// The format receives the current channel id as {0} and the raid minimum level as {1}.
		listTitle.text = string.Format(L10n.getText("txt_ui_raid_square_list"), MonoSingleton<ChatManager>.instance.currentChannelId, _raidTemplate.level_min);

		refreshSquarePage();
	}

	public void gevToggleSortingOrder()
	{
		_isAscendingSort = !_isAscendingSort;

		// The arrow is flipped for descending order. The sort flag starts false, so lists begin
		// descending until the first toggle.
		listSortArrow.flip = (!_isAscendingSort) ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;

		listGridController.sortByName(_isAscendingSort);
		listGridController.reposition();
		listScrollView.ResetPosition();
	}

	public void gevSearch()
	{
	}
#endregion

	/// <summary>
	/// initialize does not reset this, which is what lets the last tab be remembered.
	/// </summary>
	TabIndex _lastSelectedTab = TabIndex.friend;
	RaidTemplate _raidTemplate;

	int _slotIndex;

	bool _isAscendingSort;

	IMultiPlayRaidInvitationPopupCallback _callback;

	private FriendAvatarPopup _friendAvatarPopup;
	private GameObject _friendAvatarPopupObject;
	
	/// <summary>
	/// The friend item highlighted while the nested avatar popup is open.
	/// </summary>
	MultiPlayRaidInvitationItem _selectedFriendItem;
}

}
