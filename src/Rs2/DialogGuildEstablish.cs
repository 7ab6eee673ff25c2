/*
 * Runs a guild dialog with two tabs: one lists the guilds the account has asked to join next to
 * guilds recommended by the server, and the other founds a new guild. Tab changes go through
 * updateContents, which shows one panel and hides the other. Each rebuild of the recommend tab
 * first unhooks the old rows, then hooks every new row to reqShowGuildInfo, reqJoinGuild and
 * reqCancelJoin. Founding needs a name that passed the local checks and the server duplicate check
 * in gevCheckDuplication, and gevEstablishGuild takes only that exact name. A successful founding,
 * or a join the server completes at once, ends in processJoinedGuild, which opens the guild main
 * menu.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// For every SessionManager reply handled here, a failed isOK result goes to requestErrorAction
	/// together with the reply's retry callback, so no method handles failures on its own.
	/// </summary>
	public class DialogGuildEstablish : DialogBase
	{
		// Editor Serializable -------------------------------------------------------------------------------------
		[SerializeField]
		private UIToggle[] tabButtons;

		[SerializeField]
		private GUIRecommend guiLinkerRecommend;

		[SerializeField]
		private GUIEstablishGuild guiLinkerEstablish;

		[SerializeField]
		private GUIGuildSelectMarkBase guiSelectMark;

		/// <summary>
		/// gevSearch adds the handlers and closeSearchPopup removes them. Calling gevSearch twice
		/// without a close in between would subscribe twice, and a join would then be requested
		/// twice.
		/// </summary>
		[SerializeField]
		private DialogGuildSearchPopup searchPopup;

		/// <summary>
		/// Prefab name, loaded only the first time a guild-info reply succeeds.
		/// </summary>
		[SerializeField]
		private string guildInfoPopupName;

		// -------------------------------------------------------------------------------------------- Editor Serializable
		private DialogGuildEstablish.TabType _tabType;

		/// <summary>
		/// Cached result of the last recommend request, so updateRecommendList can rebuild after a
		/// join or cancel without asking the server again.
		/// </summary>
		private List<Protocol.GuildSimpleInfo> _recommendGuildList = new List<Protocol.GuildSimpleInfo>();

		/// <summary>
		/// Created on first use as a child of this dialog, then reused for every later guild-info
		/// view.
		/// </summary>
		private DialogGuildInfoPopup guildInfoPopup;

		/// <summary>
		/// Name that last passed the server duplicate check; empty means none has passed. It is
		/// cleared on each activation, so a name has to be checked again after the dialog reopens.
		/// </summary>
		private string passedDuplicatedName;

		/// <summary>
		/// Rows now shown in the subscription grid, kept so their handlers can be removed before
		/// the grid is cleared.
		/// </summary>
		private List<DialogGuildListItem> joinRequestedGuildItemList = new List<DialogGuildListItem>();

		/// <summary>
		/// Rows now shown in the recommended grid, kept for the same unhooking step.
		/// </summary>
		private List<DialogGuildListItem> recommendedGuildItemList = new List<DialogGuildListItem>();

		private enum TabType
		{
			Recommend,
			Establish
		}

		/// <summary>
		/// Object references for the recommend panel; the subscription widgets show guilds already
		/// asked to join.
		/// </summary>
		[Serializable]
		private struct GUIRecommend
		{
			public GameObject rootObject;

			public UILabel subscriptionCount;

			public GridController subscriptionGridCtrl;

			public UIScrollView subscriptionScrollView;

			public GridController recommendedGridCtrl;

			public UIScrollView recommendedScrollView;
		}

		/// <summary>
		/// Object references for the founding panel; the emblem's spriteName is the mark name sent
		/// to the server.
		/// </summary>
		[Serializable]
		private struct GUIEstablishGuild
		{
			public GameObject rootObject;

			public UISprite establishButtonSprite;

			public UILabel establishButtonName;

			public UIInput inputGuildName;

			public UISprite emblem;

			public UIInput inputGuildIntroduction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();
			this.init(L10n.getText("txt_ui_guild"), base.gameObject);
			this.passedDuplicatedName = string.Empty;
			this._tabType = DialogGuildEstablish.TabType.Recommend;
			// Each toggle is on only for the active tab, and the dialog always opens on Recommend.
			this.tabButtons[0].Set(DialogGuildEstablish.TabType.Recommend == this._tabType, true);
			this.tabButtons[1].Set(DialogGuildEstablish.TabType.Establish == this._tabType, true);
			this.updateContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onDeactivateDialogMenu()
		{
			base.onDeactivateDialogMenu();
			// Only an open popup is unhooked and hidden; a closed one has no handlers attached.
			if (null != this.searchPopup && this.searchPopup.gameObject.activeSelf)
			{
				this.closeSearchPopup();
				this.searchPopup.gameObject.SetActive(false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void closeSearchPopup()
		{
			// Removing with a new delegate works because delegates compare equal when target and
			// method match.
			this.searchPopup.eventClosePopup -= new Action(this.closeSearchPopup);
			this.searchPopup.eventSubscription -= new Action<Protocol.GuildSimpleInfo>(this.reqJoinGuild);
			this.searchPopup.eventShowGuildInfo -= new Action<Protocol.GuildSimpleInfo>(this.reqShowGuildInfo);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void closeSelectionGuildMark(string newMarkName)
		{
			// The picker is hidden in every case; a null or empty name leaves the current emblem
			// unchanged.
			this.guiSelectMark.gameObject.SetActive(false);
			if (string.IsNullOrEmpty(newMarkName))
			{
				return;
			}
			this.guiLinkerEstablish.emblem.spriteName = newMarkName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateContents()
		{
			base.uiUpdate();
			// Establish is drawn by its own method; the recommend steps below run only for
			// Recommend.
			if (this._tabType != DialogGuildEstablish.TabType.Recommend)
			{
				if (this._tabType == DialogGuildEstablish.TabType.Establish)
				{
					this.updateContents_Establish();
				}
				return;
			}
			this.guiLinkerEstablish.rootObject.SetActive(false);
			this.guiLinkerRecommend.rootObject.SetActive(true);
			// If the join-request list already exists, recommendations are requested and the
			// subscription grid is rebuilt now. Otherwise the list is fetched first, and its
			// callback requests recommendations before it rebuilds the grid.
			if (Account.instance.joinRequestedGuildList != null)
			{
				this.reqRecommendGuilds();
				this.updateSubscriptionRequestList();
			}
			else
			{
				this.reqJoinRequestedGuilds(new Action(this.reqRecommendGuilds));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateSubscriptionRequestList()
		{
			int i = 0;
			DialogGuildListItem guildItem = null;
			int requestIndex = 0;
			// Handlers are removed before the rows are discarded, so old rows stop calling into
			// this dialog.
			for (i = 0; i < this.joinRequestedGuildItemList.Count; i++)
			{
				guildItem = this.joinRequestedGuildItemList[i];
				if (null != guildItem)
				{
					guildItem.eventShowInfo -= new Action<Protocol.GuildSimpleInfo>(this.reqShowGuildInfo);
					guildItem.eventJoinGuild -= new Action<Protocol.GuildSimpleInfo>(this.reqJoinGuild);
					guildItem.eventCancelJoin -= new Action<Protocol.GuildSimpleInfo>(this.reqCancelJoin);
				}
			}
			this.joinRequestedGuildItemList.Clear();
			GridController subscriptionGridCtrl = this.guiLinkerRecommend.subscriptionGridCtrl;
			subscriptionGridCtrl.removeAllItem();
			List<Protocol.GuildSimpleInfo> requestedGuildList = Account.instance.joinRequestedGuildList;
			if (requestedGuildList != null)
			{
				for (requestIndex = 0; requestIndex < requestedGuildList.Count; requestIndex++)
				{
					// Join-requested rows use the Requested show type; recommended rows use
					// ReCmdOrSearch.
					guildItem = this.setItemToList(subscriptionGridCtrl, requestedGuildList[requestIndex], DialogGuildListItem.ShowType.Requested);
					this.joinRequestedGuildItemList.Add(guildItem);
				}
			}
			subscriptionGridCtrl.reposition();
			this.guiLinkerRecommend.subscriptionScrollView.ResetPosition();
			// Shows requests against the limit; for example, 2 requests and a property value of 5
			// show "2 / 5".
			this.guiLinkerRecommend.subscriptionCount.text = string.Format("{0} / {1}", requestedGuildList.Count, PropertyTable.getUint32("count.guild.max.subscription"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateRecommendList()
		{
			int i = 0;
			DialogGuildListItem guildItem = null;
			while (i < this.recommendedGuildItemList.Count)
			{
				guildItem = this.recommendedGuildItemList[i];
				if (null != guildItem)
				{
					guildItem.eventShowInfo -= new Action<Protocol.GuildSimpleInfo>(this.reqShowGuildInfo);
					guildItem.eventJoinGuild -= new Action<Protocol.GuildSimpleInfo>(this.reqJoinGuild);
					guildItem.eventCancelJoin -= new Action<Protocol.GuildSimpleInfo>(this.reqCancelJoin);
				}
				i++;
			}
			this.recommendedGuildItemList.Clear();
			GridController recommendedGridCtrl = this.guiLinkerRecommend.recommendedGridCtrl;
			recommendedGridCtrl.removeAllItem();
			// Guilds already in the join-request list are skipped, so a guild appears in only one
			// grid. For example, recommendations A, B, C with B requested build rows A and C.
			List<Protocol.GuildSimpleInfo> requestedGuildList = Account.instance.joinRequestedGuildList;
			int recommendIndex = 0;
			while (recommendIndex < this._recommendGuildList.Count)
			{
				Protocol.GuildSimpleInfo guildSimpleInfo = this._recommendGuildList[recommendIndex];
				bool alreadyRequested = false;
				if (requestedGuildList != null)
				{
					int requestIndex = 0;
					while (requestIndex < requestedGuildList.Count)
					{
						// Matched by guildId only, using a linear scan of the request list for
						// each recommendation.
						if (requestedGuildList[requestIndex].guildId == guildSimpleInfo.guildId)
						{
							alreadyRequested = true;
							break;
						}
						requestIndex++;
					}
				}
				if (!alreadyRequested)
				{
					DialogGuildListItem dialogGuildListItem = this.setItemToList(recommendedGridCtrl, guildSimpleInfo, DialogGuildListItem.ShowType.ReCmdOrSearch);
					this.recommendedGuildItemList.Add(dialogGuildListItem);
				}
				recommendIndex++;
			}
			recommendedGridCtrl.reposition();
			this.guiLinkerRecommend.recommendedScrollView.ResetPosition();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private DialogGuildListItem setItemToList(GridController gridCtrl, Protocol.GuildSimpleInfo guildInfo, DialogGuildListItem.ShowType showType)
		{
			GameObject itemObject = gridCtrl.addItem(false);
			DialogGuildListItem guildItem = itemObject.GetComponent<DialogGuildListItem>();
			// Rows in both grids get the same three handlers; they differ only by the showType
			// passed to setGuildInfo.
			guildItem.eventShowInfo += new Action<Protocol.GuildSimpleInfo>(this.reqShowGuildInfo);
			guildItem.eventJoinGuild += new Action<Protocol.GuildSimpleInfo>(this.reqJoinGuild);
			guildItem.eventCancelJoin += new Action<Protocol.GuildSimpleInfo>(this.reqCancelJoin);
			guildItem.setGuildInfo(guildInfo, showType);
			return guildItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateContents_Establish()
		{
			this.guiLinkerRecommend.rootObject.SetActive(false);
			this.guiLinkerEstablish.rootObject.SetActive(true);
			// Button text is "x", the establish gold cost from the property table formatted by
			// L10n, then the localized label.
			this.guiLinkerEstablish.establishButtonName.text = string.Format("x {0} {1}", L10n.toIntString((int)PropertyTable.getUint32("cost.guild.establish.gold")), L10n.getText("txt_ui_establish"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void processJoinedGuild(string guildName, string guildMarkName, bool isEstablish)
		{
			// Once in a guild, pending join requests are cleared locally and attendance is
			// recorded at the server time.
			Account.instance.clearJoinRequestedGuildList();
			ContentHelper.Guild.setGuildAttendance(TimeManager.serverTime);
			if (isEstablish)
			{
				AlertMessage.showEstablishedGuild(guildName);
			}
			// The square's local player is updated only when a SquareManager instance exists.
			if (MonoSingleton<SquareManager>.hasInstance())
			{
				MonoSingleton<SquareManager>.instance.setForceLocalPlayerGuildInfo(guildName, guildMarkName);
			}
			MonoSingleton<DialogMenuManager>.instance.openGuildMain(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void reqJoinRequestedGuilds(Action callback)
		{
			// The given callback runs before the subscription grid is rebuilt, so the recommend
			// request is sent first.
			Account.instance.reqJoinRequestedGuilds(delegate
			{
				if (callback != null)
				{
					callback.Invoke();
				}
				this.updateSubscriptionRequestList();
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void reqRecommendGuilds()
		{
			// On success the cache is replaced, not appended to, and the recommended grid is
			// rebuilt. gevRefresh reaches this path too.
			MonoSingleton<SessionManager>.instance.recommendGuild(Account.instance.id, delegate(RequestResultCode result, Protocol.GuildSimpleList value, Action retryCallback)
			{
				if (SessionManager.isOK(result))
				{
					this._recommendGuildList.Clear();
					this._recommendGuildList.AddRange(value.list);
					this.updateRecommendList();
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reqShowGuildInfo(Protocol.GuildSimpleInfo guildInfo)
		{
			MonoSingleton<SessionManager>.instance.getGuildInfo(Account.instance.id, guildInfo.guildId, delegate(RequestResultCode result, Protocol.GuildInfoResult value, Action retryCallback)
			{
				if (SessionManager.isOK(result))
				{
					// Instantiated lazily from guildInfoPopupName as a child of this dialog
					// through NGUITools.AddChild.
					if (null == this.guildInfoPopup)
					{
						GameObject popupPrefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(this.guildInfoPopupName);
						GameObject popupObject = NGUITools.AddChild(base.gameObject, popupPrefab);
						this.guildInfoPopup = popupObject.GetComponent<DialogGuildInfoPopup>();
					}
					this.guildInfoPopup.gameObject.SetActive(true);
					// Opened in Watch mode with the full server result.
					this.guildInfoPopup.setGuildInfo(GUIGuildMembersBase.ShowType.Watch, value);
					return;
				}
				MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reqEstablish(string guildName, string guildIntroduce, string guildMarkName)
		{
			Account account = Account.instance;
			MonoSingleton<SessionManager>.instance.makeGuild(account.id, guildName, guildMarkName, guildIntroduce, delegate(RequestResultCode result, Protocol.MakeGuildResult value, Action retryCallback)
			{
				if (SessionManager.isOK(result))
				{
					// Gold is set from the server's result rather than reduced locally;
					// isEstablish true then shows the founding alert.
					account.setGold(value.gold);
					this.processJoinedGuild(guildName, guildMarkName, true);
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reqJoinGuild(Protocol.GuildSimpleInfo guildInfo)
		{
			// A guild already asked to join gets only a notice, and no request is sent.
			if (Account.instance.isInRequestedJoin(guildInfo.guildId))
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_guild_requested_subscription"), guildInfo.guildName), null);
				return;
			}
			MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_guild_request_subscription"), guildInfo.guildName), delegate(MessageBoxAction clickedType)
			{
				if (clickedType != MessageBoxAction.Yes)
				{
					return;
				}
				Account account = Account.instance;
				MonoSingleton<SessionManager>.instance.applyGuild(account.id, guildInfo.guildId, delegate(RequestResultCode result, Protocol.ApplyResult value, Action retryCallback)
				{
					if (!SessionManager.isOK(result))
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
						return;
					}
					// An applyType of 1 is handled as a finished join, using the guild's emblem as
					// the mark name.
					if (value.applyType == 1)
					{
						this.processJoinedGuild(guildInfo.guildName, guildInfo.guildEmblem, false);
						return;
					}
					// Any other applyType records the request locally and rebuilds both grids,
					// moving the guild from recommended to requested.
					account.addRequestedJoin(guildInfo);
					this.updateSubscriptionRequestList();
					this.updateRecommendList();
				});
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void reqCancelJoin(Protocol.GuildSimpleInfo guildInfo)
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_guild_cancel_subscription"), guildInfo.guildName), delegate(MessageBoxAction clickedType)
			{
				if (clickedType != MessageBoxAction.Yes)
				{
					return;
				}
				Account account = Account.instance;
				MonoSingleton<SessionManager>.instance.applyCancelGuild(account.id, guildInfo.guildId, delegate(RequestResultCode result, Protocol.PublicResult value, Action retryCallback)
				{
					if (SessionManager.isOK(result))
					{
						// After a local removal the guild shows again in the recommended grid if
						// it is still in the cached recommendations.
						account.cancelRequestedJoin(guildInfo.guildId);
						this.updateSubscriptionRequestList();
						this.updateRecommendList();
						return;
					}
					MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
				});
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void reqCheckDuplication(string inputGuildName)
		{
			MonoSingleton<SessionManager>.instance.duplicationCheckGuildName(Account.instance.id, inputGuildName, delegate(RequestResultCode result, Protocol.PublicResult value, Action retryCallback)
			{
				if (SessionManager.isOK(result))
				{
					// Stored only on success; gevEstablishGuild compares the current input against
					// this value.
					this.passedDuplicatedName = inputGuildName;
					MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_guild_enable_guild_name"), this.passedDuplicatedName), null);
					return;
				}
				MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevTabSearchAndRecommend()
		{
			// Pressing the active tab again does nothing, which avoids repeat server requests.
			if (this._tabType == DialogGuildEstablish.TabType.Recommend)
			{
				return;
			}
			this._tabType = DialogGuildEstablish.TabType.Recommend;
			this.updateContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevTabEstablish()
		{
			if (this._tabType == DialogGuildEstablish.TabType.Establish)
			{
				return;
			}
			this._tabType = DialogGuildEstablish.TabType.Establish;
			this.updateContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevSearch()
		{
			// closeSearchPopup removes these three handlers, either through the popup's close
			// event or through onDeactivateDialogMenu.
			this.searchPopup.eventSubscription += new Action<Protocol.GuildSimpleInfo>(this.reqJoinGuild);
			this.searchPopup.eventClosePopup += new Action(this.closeSearchPopup);
			this.searchPopup.eventShowGuildInfo += new Action<Protocol.GuildSimpleInfo>(this.reqShowGuildInfo);
			this.searchPopup.gameObject.SetActive(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevRefresh()
		{
			// Only the recommendations are fetched again; the join-request list is not
			// re-requested.
			this.reqRecommendGuilds();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevCheckDuplication()
		{
			// Checks run in order: empty, longer than 8, prohibited words (which also clears the
			// input), already passed (a notice with no server call), and otherwise the server
			// check.
			string guildName = this.guiLinkerEstablish.inputGuildName.value;
			if (string.IsNullOrEmpty(guildName))
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_guild_name_guide"), null);
				return;
			}
			// Length counts UTF-16 chars, so "Guild1234" (9) is rejected before any server call.
			if (guildName.Length > 8)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_guild_name_guide"), null);
				return;
			}
			if (ProhibitedWordTable.isContainProhibitedWord(guildName))
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_name_prohibited"), null);
				this.guiLinkerEstablish.inputGuildName.value = string.Empty;
				return;
			}
			// Re-checking a name that already passed shows the same approval message without
			// another request.
			if (!string.IsNullOrEmpty(guildName) && string.Compare(guildName, this.passedDuplicatedName) == 0)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_guild_enable_guild_name"), this.passedDuplicatedName), null);
				return;
			}
			this.reqCheckDuplication(guildName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevOpenSelectGuildMark()
		{
			this.guiSelectMark.gameObject.SetActive(true);
			// Assigned rather than added, so only this dialog's closeSelectionGuildMark receives
			// the selection.
			this.guiSelectMark.eventSelectedMark = new GUIGuildSelectMarkBase.dSelectedMark(this.closeSelectionGuildMark);
			this.guiSelectMark.initialize(this.guiLinkerEstablish.emblem.spriteName);
			this.guiSelectMark.changeMarkButton.isEnabled = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevEstablishGuild()
		{
			// The input must equal the passed name under string.Compare; editing it after the
			// check forces a new check.
			if (string.IsNullOrEmpty(this.passedDuplicatedName))
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_should_check_duplication"), null);
			}
			else if (string.Compare(this.guiLinkerEstablish.inputGuildName.value, this.passedDuplicatedName) != 0)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guild_should_check_duplication"), null);
			}
			else
			{
				string guildName = this.guiLinkerEstablish.inputGuildName.value;
				string guildIntroduce = this.guiLinkerEstablish.inputGuildIntroduction.value;
				string guildMarkName = this.guiLinkerEstablish.emblem.spriteName;
				// The name's prohibited-word check already ran in gevCheckDuplication before it
				// could be stored. Only the introduction is checked here, limited to 24 chars.
				if (guildName.Length > 8)
				{
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_guild_name_guide"), null);
				}
				else if (guildIntroduce.Length > 24)
				{
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_guild_introduction_guide"), null);
				}
				else if (ProhibitedWordTable.isContainProhibitedWord(guildIntroduce))
				{
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_name_prohibited"), null);
				}
				else
				{
					// Asks for payment of the gold cost, and reqEstablish runs only on PurchaseOk.
					// The name, introduction and mark are captured before the prompt, so later
					// edits do not change what is sent.
					MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Gold, PropertyTable.getUint32("cost.guild.establish.gold"), L10n.getText("txt_ui_guild_establish"), string.Format(L10n.getText("txt_msg_guild_confirm_establish"), guildName), delegate(PaymentMessageBoxAction clickType)
					{
						if (clickType == PaymentMessageBoxAction.PurchaseOk)
						{
							this.reqEstablish(guildName, guildIntroduce, guildMarkName);
						}
					}, null);
				}
			}
		}
	}
}
