/*
 * Runs the player's guild dialog, which has three tabs: guild info with members, guild history,
 * and recommended guilds with search. A tab handler sets _tabType and calls updateContents, which
 * routes to that tab's request or redraw method. Member and history data come from the
 * SessionManager only when updateDelayMin minutes of server time have passed since the last
 * successful fetch; otherwise the dialog redraws from the Guild object held by Account. Server
 * callbacks store their results on that Guild and then redraw. Popups are built from prefabs on
 * first use and reused; their events are subscribed on open and removed on close.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
public class DialogGuildMain : DialogBase
{
	// UI members for instance;
	[SerializeField]
	GUIGuildMembersBase guiGuildMembers;
	[SerializeField]
	GUIGuildInfoBase guiGuildInfos;
	/// <summary>
	/// Values must match tab order: initTabButtons uses index 0, 1 and 2 of tabButtons for
	/// GuildInfo, History and RecommendAndSearch.
	/// </summary>
	private enum TabType {
		GuildInfo = 0,
		History,
		RecommendAndSearch
	}
	private enum Authority {
		Manager = 0,
		SubManager,
		Member
	}

	/// <summary>
	/// Groups the history tab's root, grid and scroll view so updateContents_History can show the
	/// tab and rebuild its rows in one place.
	/// </summary>
	[Serializable]
	private struct GUIHistory
	{
		public GameObject rootObject;
		public GridController gridCtrl;
		public UIScrollView scrollView;
	}
	[SerializeField]
	private GUIHistory guiGuildHistory;

	[Serializable]
	private struct GUIRecommend
	{
		public GameObject rootObject;
		public GridController recommendedGridCtrl;
		public UIScrollView recommendedScrollView;
	}
	[SerializeField]
	private GUIRecommend guiRecommend;

	[SerializeField]
	private DialogGuildSearchPopup searchPopup;

	/// <summary>
	/// Prefab names passed to ResourceManager.loadGuiPrefab the first time each popup is opened;
	/// the created popup is kept and reused after that.
	/// </summary>
	[SerializeField]
	private string guildInfoPopupName;
	[SerializeField]
	private string guildManagingPopupName;
	[SerializeField]
	private string guildRewardPopupName;
	
	/// <summary>
	/// Needs at least three toggles, indexed by TabType value.
	/// </summary>
	[SerializeField]
	private UIToggle[] tabButtons;
	
	[SerializeField]
	private UIButton rewardButton;
	[SerializeField]
	private GameObject rewardBtnFx;
	[SerializeField]
	private UIButton manageButton;
	[SerializeField]
	private UIButton leaveButton;
	[SerializeField]
	private UIButton shopButton;
	[SerializeField]
	private UIButton totalWarButton;
	[SerializeField]
	private UIButton guildHallButton;

	/// <summary>
	/// Minutes of server time during which cached members and history are reused. With 10, a fetch
	/// at minute 0 followed by a tab switch at minute 7 (7 &lt; 10) redraws from the cache. A
	/// switch at minute 11 sends a new request.
	/// </summary>
	[SerializeField]
	private float updateDelayMin = 10.0f;

	private TabType _tabType;
	private List<GuildMemberInfo> myGuildMemberInfos = new List<GuildMemberInfo>();
	/// <summary>
	/// Stays null until the first successful recommendGuild response; once set, updateContents
	/// reuses it and only gevRefresh fetches it again.
	/// </summary>
	private List<GuildSimpleInfo> _recommendGuildList;
	/// <summary>
	/// Items whose events this dialog subscribed, kept so the handlers can be removed before the
	/// grid is rebuilt.
	/// </summary>
	private List<DialogGuildListItem> recommendedGuildItemList = new List<DialogGuildListItem>();
	private DialogGuildInfoPopup guildInfoPopup;
	private DialogGuildManagingPopup managingPopup;
	private AttendanceAndPvPReward guildRewardPopup;
	/// <summary>
	/// Start as default(DateTime), so the first difference from server time is far above
	/// updateDelayMin and forces a fetch, unless updatedAllContents has stamped them.
	/// </summary>
	private DateTime memberUpdateTime;
	private DateTime historyUpdateTime;
	private GameObject _guildShopObject;
	private DialogGuildShop _dialogGuildShop;

	// Interface.
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void onActivateDialogMenu()
	{
		base.onActivateDialogMenu();

		init(L10n.getText("txt_ui_guild"), base.gameObject);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void backFromOtherDialogMenu()
	{
		// Redraws from cached Account data without sending requests; the recommend tab is not
		// redrawn here.
		base.backFromOtherDialogMenu();

		if(_tabType == TabType.GuildInfo)
		{
			updateContents_GuildInfo();
		}
		else if(_tabType == TabType.History)
		{
			updateContents_History();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void closeDialogMenu()
	{
		base.closeDialogMenu();

		// Detaches the search handlers before hiding the popup, so the += in a later
		// showSearchPopup does not stack a second set.
		if(searchPopup != null && searchPopup.gameObject.activeSelf) { closeSearchPopup(); searchPopup.gameObject.SetActive(false); }
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void initialize()
	{
		// Every initialize starts on the guild info tab, whichever tab was open before.
		_tabType = TabType.GuildInfo;
		initTabButtons();

		// When the account reports stale guild info, the full guild info is fetched first and
		// updatedAllContents runs once it arrives; otherwise the current tab is drawn at once.
		if(Singleton<Account>.instance.shouldUpdateGuildInfo()) {
			Singleton<Account>.instance.reqGetMyGuildInfo(updatedAllContents, true);
		} else {
			updateContents();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void closeSearchPopup()
	{
		// Removes exactly the three handlers showSearchPopup adds. Without this, each reopen would
		// add one more subscription, and every search event would fire its handler once per open.
		searchPopup.eventClosePopup -= closeSearchPopup;
		searchPopup.eventShowGuildInfo -= reqShowGuildInfo;
		searchPopup.eventSubscription -= reqJoinGuild;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void closeManagingPopup()
	{
		// Redraws the current tab once the popup closes, then detaches so the next
		// showGuildManagementPopup does not subscribe twice.
		updateContents();

		managingPopup.eventClosePopup -= closeManagingPopup;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void initTabButtons()
	{
		tabButtons[0].Set(TabType.GuildInfo == _tabType);
		tabButtons[1].Set(TabType.History == _tabType);
		tabButtons[2].Set(TabType.RecommendAndSearch == _tabType);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void updatedAllContents()
	{
		// Stamps both caches with the same instant, so the updateContents that follows draws
		// members and history from Account data instead of sending member or history requests.
		memberUpdateTime = TimeManager.serverTime;
		historyUpdateTime = memberUpdateTime;
		updateContents();
	}

	// Update
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void updateContents()
	{
		base.uiUpdate();
		if(_tabType == TabType.GuildInfo)
		{
			reqGuildMemberInfo();
		}
		else if(_tabType == TabType.History)
		{
			reqGuildHistory();
		}
		else if(_tabType == TabType.RecommendAndSearch)
		{ // 取得後.
			// The recommend list is fetched once and kept, so returning to this tab does not send
			// a new request.
			if(_recommendGuildList != null)
			updateContents_RecommendGuilds();
			else
			reqGetRecommendGuilds();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void updateContents_GuildInfo()
	{
		Account account = Singleton<Account>.instance;
		Guild guild = account.guild;
		// Without a valid guild it returns before any panel is toggled, so the previous tab's
		// panels stay as they were.
		if(guild == null || !guild.isValid) return;

		GuildInfo guildInfo;
		guildInfo = guild.guildInfo;

		guiGuildMembers.gameObject.SetActive(true);
		guiGuildInfos.gameObject.SetActive(true);
		guiGuildHistory.rootObject.SetActive(false);
		guiRecommend.rootObject.SetActive(false);

		// 名前、ポイントなどを更新.
		guiGuildInfos.updateContents(guildInfo);

		List<GuildMemberInfo> guildMemberInfoList;
		guildMemberInfoList = guild.guildMembers;
		// Copies into the dialog's own list so the member panel is not handed the guild's list
		// directly.
		myGuildMemberInfos.Clear(); myGuildMemberInfos.AddRange(guildMemberInfoList);

		// The member cap comes from the level of the guild hall object and is passed to the member
		// panel with the list.
		int maxMemberNum = ContentHelper.Guild.getGuildMaxUserCount(guildInfo.getGuildObjectLevel(GuildHallItemType.GuildHall));
		guiGuildMembers.updateContents(GUIGuildMembersBase.ShowType.LookAt, myGuildMemberInfos, guild.guildAttendanceList, guildInfo.master, guildInfo.subMaster, maxMemberNum);

		// Member actions (accept, deport, refuse, show info) are relayed only while the info tab
		// is shown.
		setGuildMembersDelegation(true);

		bool attendanceReward;
		// The reward button is enabled and its effect shown only when the guild reports a pending
		// attendance reward for this account.
		attendanceReward = guild.hasAttendanceReward(account.id);
		rewardButton.isEnabled = attendanceReward;
		rewardBtnFx.SetActive(attendanceReward);

		// 編集等の各ボタン.
		updateButtons();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void updateContents_History()
	{
		Account account = Singleton<Account>.instance;
		Guild guild = account.guild;
		if(guild == null || !guild.isValid) return;

		GuildInfo guildInfo;	guildInfo = guild.guildInfo;

		guiGuildMembers.gameObject.SetActive(false);
		guiGuildInfos.gameObject.SetActive(true);
		guiGuildHistory.rootObject.SetActive(true);
		guiRecommend.rootObject.SetActive(false);

		guiGuildInfos.updateContents(guildInfo);

		GridController gridCtrl;
		gridCtrl = guiGuildHistory.gridCtrl;
		// Clears old rows first so each redraw rebuilds the grid instead of appending to it.
		gridCtrl.removeAllItem();

		List<GuildHistory> guildHistoryList;	guildHistoryList = guild.guildHistories;
		// Sorts the guild's own list in place, newest regtime first: regtimes 5, 9, 7 become 9, 7,
		// 5. The Guild object keeps that order afterwards.
		guildHistoryList.Sort(delegate(GuildHistory lhs, GuildHistory rhs) { return rhs.regtime.CompareTo(lhs.regtime); });

		for(int i = 0; i < guildHistoryList.Count; ++i)
		{
			GameObject addobj = gridCtrl.addItem();
			DialogGuildMemberListItem listItem;
			// History rows use the DialogGuildMemberListItem component, so the history grid's item
			// prefab must carry it.
			listItem = addobj.GetComponent<DialogGuildMemberListItem>();
			listItem.setHistory(guildHistoryList[i]);
		}
		gridCtrl.reposition();
		guiGuildHistory.scrollView.ResetPosition();

		updateButtons();

		setGuildMembersDelegation(false);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void updateContents_RecommendGuilds()
	{
		guiGuildMembers.gameObject.SetActive(false);
		guiGuildInfos.gameObject.SetActive(false);
		guiGuildHistory.rootObject.SetActive(false);
		guiRecommend.rootObject.SetActive(true);

		updateButtons();

		setGuildMembersDelegation(false);

		// Removes the handlers from the previous items before removeAllItem, so old items no
		// longer call back into this dialog.
		for(int i = 0; i < recommendedGuildItemList.Count; ++i)
		{
			DialogGuildListItem listItem;
			listItem = recommendedGuildItemList[i];

			if(null != listItem)
			{
				listItem.eventShowInfo -= reqShowGuildInfo;
				listItem.eventJoinGuild -= reqJoinGuild;
				listItem.eventCancelJoin -= reqCancelJoin;
			}
		}
		recommendedGuildItemList.Clear();

		GridController gridCtrl;
		gridCtrl = guiRecommend.recommendedGridCtrl;
		gridCtrl.removeAllItem();
		if(_recommendGuildList != null)
		{
			for(int i = 0; i < _recommendGuildList.Count; ++i)
			{
				DialogGuildListItem listItem;
				// setItemToList subscribes the item's events; keeping the item in the list lets
				// the next rebuild remove them.
				listItem = setItemToList(gridCtrl, _recommendGuildList[i], DialogGuildListItem.ShowType.ReCmdOrSearch);

				// リストに保持する.
				recommendedGuildItemList.Add(listItem);
			}
			gridCtrl.reposition();
			guiRecommend.recommendedScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Adds one grid row, subscribes the dialog's info, join and cancel handlers to it, fills it
	/// with guildInfo and returns it. The caller must keep the result so the subscriptions can be
	/// undone.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private DialogGuildListItem setItemToList(GridController gridCtrl, GuildSimpleInfo guildInfo, DialogGuildListItem.ShowType showType)
	{
		GameObject addobj;
		addobj = gridCtrl.addItem();
		DialogGuildListItem listItem;
		listItem = addobj.GetComponent<DialogGuildListItem>();

		listItem.eventShowInfo += reqShowGuildInfo;
		listItem.eventJoinGuild += reqJoinGuild;
		listItem.eventCancelJoin += reqCancelJoin;

		listItem.setGuildInfo(guildInfo, showType);

		return listItem;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void updateButtons()
	{
		// The reward button appears only on the guild info tab.
		rewardButton.gameObject.SetActive(TabType.GuildInfo == _tabType);

		Account account;
		account = Singleton<Account>.instance;
		Rs2.Protocol.GuildInfo guildInfo;
		guildInfo = account.guild.guildInfo;
		bool isGuildMode, isManager, isLeaveGuild;
		isManager = false;
		isLeaveGuild = true;

		// Master: manage enabled, leave disabled. Sub master: both enabled. Any other member:
		// manage disabled, leave enabled. On the recommend tab these buttons are hidden, and their
		// enabled state is left as it was.
		if(guildInfo.master == account.id)
		{
			isManager = true;
			isLeaveGuild = false;
		}
		else if(guildInfo.subMaster == account.id) isManager = true;

		isGuildMode = _tabType != TabType.RecommendAndSearch;

		manageButton.gameObject.SetActive(isGuildMode);//レコメンドとサーチなら非表示
		if(isGuildMode) manageButton.isEnabled = isManager;
		leaveButton.gameObject.SetActive(isGuildMode);
		if(isGuildMode) leaveButton.isEnabled = isLeaveGuild;
		shopButton.gameObject.SetActive(isGuildMode);//レコメンドとサーチなら非表示
		totalWarButton.gameObject.SetActive(isGuildMode);//レコメンドとサーチなら非表示
		guildHallButton.gameObject.SetActive(isGuildMode);//レコメンドとサーチなら非表示
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void setGuildMembersDelegation(bool activate)
	{
		// Only the true case assigns the four relay handlers; false assigns nothing.
		if(activate)
		{
			guiGuildMembers.eventRelayAccept = reqAcceptToGuildMember;
			guiGuildMembers.eventRelayDeport = reqDeportGuildMember;
			guiGuildMembers.eventRelayRefusal = reqRefuseToGuildMember;
			guiGuildMembers.eventRelayShowInfo = reqShowGuildMemberInfo;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void showGuildManagementPopup()
	{
		Account account;
		account = Singleton<Account>.instance;
		GuildInfo guildInfo;
		guildInfo = account.guild.guildInfo;

		// Repeats the master or sub-master check, so a non-manager gets no popup even when this is
		// reached directly.
		if(guildInfo.master != account.id && guildInfo.subMaster != account.id) return;

		// The popup is created once as a child of this dialog and reused on later opens.
		if(null == managingPopup)
		{
			GameObject prefab;
			prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(guildManagingPopupName);

			GameObject childobj;
			childobj = NGUITools.AddChild(base.gameObject, prefab);
			
			managingPopup = childobj.GetComponent<DialogGuildManagingPopup>();
		}
		managingPopup.gameObject.SetActive(true);
		// Subscribes on every open; closeManagingPopup removes the handler, so each open is paired
		// with one close.
		managingPopup.eventClosePopup += closeManagingPopup;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void showSearchPopup()
	{
		// Must be balanced by closeSearchPopup, which removes these same three handlers.
		searchPopup.gameObject.SetActive(true);
		searchPopup.eventClosePopup += closeSearchPopup;
		searchPopup.eventShowGuildInfo += reqShowGuildInfo;
		searchPopup.eventSubscription += reqJoinGuild;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void reqGuildMemberInfo()
	{
		System.TimeSpan dif;
		dif = TimeManager.serverTime - memberUpdateTime;
		// Still within updateDelayMin of the last member fetch, so the guild's stored member list
		// is shown.
		if(dif.TotalMinutes < updateDelayMin)
		{ // GuildInfoから情報を取得.
			updateContents_GuildInfo();
			return;
		}

		Account account = Singleton<Account>.instance;
		Guild guild = account.guild;

		// On success the members are stored on the guild, the time is stamped and the info tab is
		// redrawn. On failure the result and retry callback go to requestErrorAction. The time is
		// stamped only on success, so a failed fetch is retried on the next visit.
		MonoSingleton<SessionManager>.instance.getGuildMember(account.id, guild.guildId, delegate(RequestResultCode result, GuildMemberResult value, Action retryCallback) { 
			if(SessionManager.isOK(result))
			{
				account.guild.setGuildMembers(value.memberList);
				memberUpdateTime = TimeManager.serverTime;
				updateContents_GuildInfo();
			} 
			else 
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction (result, retryCallback);
			}
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void reqGuildHistory()
	{
		System.TimeSpan dif;
		dif = TimeManager.serverTime - historyUpdateTime;
		if(dif.TotalMinutes < updateDelayMin)
		{ // 前回の情報を表示.
			updateContents_History();
			return;
		}

		Account account = Singleton<Account>.instance;
		Guild guild = account.guild;

		// Sent as the lastRegTime argument of getGuildHistory; it is always 0 here.
		long lastRegTime = 0;
		if(guild == null) return;

		MonoSingleton<SessionManager>.instance.getGuildHistory(account.id, guild.guildId, lastRegTime, delegate(RequestResultCode result, GuildHistoryResult value, Action retryCallback) { 
			// Uses the guild captured when the request was sent. The timestamp is set even if that
			// reference were null, and the redraw happens only after the history is stored.
			if(SessionManager.isOK(result)) { historyUpdateTime = TimeManager.serverTime; if(guild != null) { guild.setGuildHistory(value.history); updateContents_History(); } } 
			else { MonoSingleton<SessionManager>.instance.requestErrorAction (result, retryCallback); } });
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void reqGetRecommendGuilds()
	{
		MonoSingleton<SessionManager>.instance.recommendGuild(Singleton<Account>.instance.id, delegate(RequestResultCode result, GuildSimpleList value, Action retryCallback) { 
			if(SessionManager.isOK(result))
			{
				// Keeps one list instance: created on the first success, cleared and refilled on
				// later ones, including gevRefresh.
				if(null == _recommendGuildList) _recommendGuildList = new List<GuildSimpleInfo>(); else _recommendGuildList.Clear();
				_recommendGuildList.AddRange(value.list);
				updateContents_RecommendGuilds();
			} 
			else 
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction (result, retryCallback);
			}
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqShowGuildMemberInfo(ulong avatarId)
	{
		// Looks up the other user by avatar id and opens their user info dialog on success.
		MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(avatarId, delegate(RequestResultCode result, OtherUserInfo value, Action retryCallback) { 
			if(SessionManager.isOK(result)) { MonoSingleton<DialogMenuManager>.instance.openUserInfo(value); } 
			else { MonoSingleton<SessionManager>.instance.requestErrorAction (result, retryCallback); } });
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqDeportGuildMember(ulong id)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqAcceptToGuildMember(GuildMemberInfo memberInfo)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqShowGuildInfo(GuildSimpleInfo guildInfo)
	{
		// Fetches the full info of the chosen guild, then shows it in the info popup in Watch
		// mode; the popup is created on first use.
		MonoSingleton<SessionManager>.instance.getGuildInfo(Singleton<Account>.instance.id, guildInfo.guildId, delegate(RequestResultCode result, GuildInfoResult value, Action retryCallback) { 
			if(SessionManager.isOK(result))
			{
				if(null == guildInfoPopup)
				{
					GameObject prefab;
					prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(guildInfoPopupName);

					GameObject childobj;
					childobj = NGUITools.AddChild(base.gameObject, prefab);
					
					guildInfoPopup = childobj.GetComponent<DialogGuildInfoPopup>();
				}
				guildInfoPopup.gameObject.SetActive(true);
				guildInfoPopup.setGuildInfo(GUIGuildMembersBase.ShowType.Watch, value);
			} 
			else 
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction (result, retryCallback);
			}
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqRefuseToGuildMember(ulong id)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqJoinGuild(GuildSimpleInfo guildInfo)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqCancelJoin(GuildSimpleInfo guildInfo)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void reqGetAttendanceReward()
	{
		Account account;
		Guild guild;
		account = Singleton<Account>.instance;
		guild = account.guild;

		MonoSingleton<SessionManager>.instance.attendanceGuildReward(account.id, guild.guildId, 
			delegate(RequestResultCode result, PublicResult value, Action retryCallback) { 
			if (SessionManager.isOK (result)) 
			{
				// Stores the response's result value as the guild point, cast to uint, then
				// updates this account's attendance time on the guild.
				account.guild.guildInfo.setGuildPoint((uint)value.result);
				guild.updateAttendanceTime(account.id);
				
				if(null == guildRewardPopup)
				{
					GameObject prefab;
					prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(guildRewardPopupName);
					
					GameObject childobj;
					childobj = NGUITools.AddChild(base.gameObject, prefab);
					
					guildRewardPopup = childobj.GetComponent<AttendanceAndPvPReward>();
				}
				if(null != guildRewardPopup)
				{
					if(!guildRewardPopup.gameObject.activeSelf)
					{
						guildRewardPopup.gameObject.SetActive(true);
					}
					guildRewardPopup.updateGuildAttendanceReward();
					// Closing the reward popup redraws the guild info tab, which recomputes the
					// reward button state.
					guildRewardPopup.doWhenPopupClose = updateContents_GuildInfo;
				}
			} 
			else 
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
			}
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void reqLeaveGuild()
	{
		Account account;
		account = Singleton<Account>.instance;
		GuildInfo guildInfo;
		guildInfo = account.guild.guildInfo;

		MonoSingleton<SessionManager>.instance.leaveGuild(account.id, guildInfo.guildId, 
			delegate(RequestResultCode result, PublicResult value, Action retryCallback) { 
				if (SessionManager.isOK (result)) 
				{
					// After a successful leave: post the leave to guild chat, leave the guild
					// channel, reset the account's guild and its attendance, clear the player's
					// guild info in the lobby if a SquareManager exists, and clear the saved last
					// guild id and name.
					MonoSingleton<ChatManager>.instance.sendGuildGUIMessage(GuildHistory.HistoryType.Leave, guildInfo.guildId, account.id.ToString());
					MonoSingleton<ChatManager>.instance.leaveGuildChannel();
					account.resetGuild();
					ContentHelper.Guild.setGuildAttendance(System.DateTime.MinValue);
					if(MonoSingleton<SquareManager>.hasInstance())//lobbyにいる場合はgame側にも通知
					{
						MonoSingleton<SquareManager>.instance.setForceLocalPlayerGuildInfo(string.Empty,string.Empty);
					}
					Singleton<AccountSettingManager>.instance.setting.lastGuildId = 0uL;
					Singleton<AccountSettingManager>.instance.setting.lastGuildName = string.Empty;
					Singleton<AccountSettingManager>.instance.save();

					// After the OK, the guild establish dialog opens.
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_history_leave"), (MessageBoxAction actionType) => {
						if (actionType == MessageBoxAction.Yes) MonoSingleton<DialogMenuManager>.instance.openGuildEstablish(true);
					});
				} 
				else 
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction (result, retryCallback);
				}
			});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevTabGuildInfo()
	{
		// Each tab handler returns when its tab is already active, so clicking the active tab
		// again sends no request and does not redraw.
		if(_tabType == TabType.GuildInfo) return;
		_tabType = TabType.GuildInfo;
		updateContents();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevTabHistory()
	{
		if(_tabType == TabType.History) return;
		_tabType = TabType.History;
		updateContents();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevTabRecommendAndSearch()
	{
		if(_tabType == TabType.RecommendAndSearch) return;
		_tabType = TabType.RecommendAndSearch;
		updateContents();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevGetAttendanceReward()
	{
		reqGetAttendanceReward();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevManage()
	{
		Account account;
		account = Singleton<Account>.instance;
		GuildInfo guildInfo;
		guildInfo = account.guild.guildInfo;

		if(guildInfo.master != account.id && guildInfo.subMaster != account.id) return;
		showGuildManagementPopup();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevLeaveGuild()
	{
		Account account;
		account = Singleton<Account>.instance;
		GuildInfo guildInfo;
		guildInfo = account.guild.guildInfo;

		// The master cannot leave; this matches the leave button being disabled for the master in
		// updateButtons.
		if(guildInfo.master == account.id) return;

		MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_guild_leave_confirm"), guildInfo.guildName),
			delegate(MessageBoxAction actionType) {if (actionType == MessageBoxAction.Yes) reqLeaveGuild();});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevGuildShop()
	{
		// GUIObject.activate is given the cached _guildShopObject by ref, and its returned shop
		// component is opened.
		_dialogGuildShop = GUIObject.activate<DialogGuildShop>(ref _guildShopObject,"DialogGuildShop(Popup)",transform);
		_dialogGuildShop.openGuildShopPopup();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevTotlaWar()
	{
		// Does nothing when no DialogMenuManager instance exists.
		if(MonoSingleton<DialogMenuManager>.hasInstance() == false)
			return;
		
		MonoSingleton<DialogMenuManager>.instance.openGuildTotalWarLobby();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevGuildHall()
	{
		// Already in the guild hall: the dialog only closes and the scene is not reloaded.
		if(Singleton<Account>.instance.isInGuildHall)
		{
			closeDialogMenu(); return;
		}

		MonoSingleton<SceneManager>.instance.ChangeScene(Rs2.SceneType.GuildHall, SceneSubType.None,null,true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevSearch()
	{
		showSearchPopup();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevRefresh()
	{
		// Refetches the recommend list, bypassing the kept _recommendGuildList.
		reqGetRecommendGuilds();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevHelpPageInfo()
	{
		// Each help handler opens the tutorial category for its own tab.
		openHelpPage(TutorialCategory.guildInfo);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevHelpPageHistory()
	{
		openHelpPage(TutorialCategory.guildHistory);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void gevHelpPageSearch()
	{
		openHelpPage(TutorialCategory.guildSearch);
	}
}
}
