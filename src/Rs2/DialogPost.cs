/*
 * Runs the mailbox dialog. On activation it requests the mail list. It filters the account's posts
 * into postList for the selected tab, sorts them and fills a grid with PostItem rows; the message
 * tab fills a second grid with GM messages instead. Claims go one item at a time, routed by item
 * code to different server requests and popups, or in bulk per tab after gold and cash totals are
 * checked against caps. Each successful claim removes entries from postList and rebuilds the rows
 * with updateContents, while updatePosts re-filters first. tabType is the shared state that every
 * filter, button and claim path reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public partial class DialogPost : DialogBase
	{
		#region variables

		/// <summary>
		/// Reward panel shown after claims; its OK event re-requests the mail list, and
		/// deactivation closes it through its own OK handler if it is still open.
		/// </summary>
		[SerializeField] private DialogPostReward dialogPostRewards;

		/// <summary>
		/// Holds PostItem rows for every tab except GmMsg; both grids are cleared before either is
		/// filled, so only one tab's rows are visible.
		/// </summary>
		[SerializeField] private GridController gridController;

		/// <summary>
		/// Holds GmMessageItem rows for the GmMsg tab.
		/// </summary>
		[SerializeField] private GridController gmGridController;

		[SerializeField] private GUIPost guiLinker;		

		[SerializeField] private UIScrollView scrollView;
		
		/// <summary>
		/// Each popup keeps an object and component pair; the object field is passed by ref to
		/// GUIObject.activate.
		/// </summary>
		private GameObject _summonSupporterObject;

		private DialogSummonSupporter _dialogSummonSupporter;

		private GameObject _itemboxGotchaObject;

		private DialogItemboxGotcha _dialogItemboxGotcha;

		/// <summary>
		/// Rows currently shown in the post grid, one per non-expired postList entry. The
		/// acquire-all button and the bulk claims read it, and it is cleared on every rebuild and
		/// on deactivation.
		/// </summary>
		private List<PostItem> _postItems = new List<PostItem>();

		private partial class PostDataEx
		{
			public Protocol.PostData postData;

			/// <summary>
			/// sortPosts puts entries with this false ahead of received ones, and addItem passes it
			/// to the row.
			/// </summary>
			public bool isReceived;

			public PostDataEx(Protocol.PostData postData)
			{
				this.postData = postData;
			}
		}

		/// <summary>
		/// Posts for the current tab, built by updatePostList. checkReceivedItem removes single
		/// entries and checkReceivedItems empties it.
		/// </summary>
		private List<PostDataEx> postList = new List<PostDataEx>();

		/// <summary>
		/// Activation sets this to Boundary so that the first mail list reply switches to Shoes
		/// without changeTab returning early.
		/// </summary>
		private PostTabType tabType = 0;

		private GameObject _supporterSelectionPopupObject;

		private SupporterSelectionPopup _supporterSelectionPopup;

		private GameObject _equipSelectionPopupObject;

		private EquipSelectionPopup _equipSelectionPopup;

		/// <summary>
		/// The order matters: values 0 to 4 are cast to and from indexes into guiLinker.postTabs
		/// and newFlags. Boundary lies past the last tab and marks that no tab is selected yet.
		/// </summary>
		public enum PostTabType
		{
			Shoes,
			Gold,
			Carrot,
			Summon,
			GmMsg,
			Boundary
		}

		private GameObject _summonPetObject;

		private SummonPet _summonPetPopup;

		private GmMessagePopup _gmMessagePopup;

		private GameObject _gmMessageObject;

		/// <summary>
		/// Compares tab values by plain enum equality for collections keyed by PostTabType.
		/// </summary>
		public class PostTableTypeComparer : IEqualityComparer<PostTabType>
		{
			public bool Equals(PostTabType x, PostTabType y)
			{
				return x == y;
			}

			public int GetHashCode(PostTabType obj)
			{
				return obj.GetHashCode();
			}
		}
		#endregion

		#region Base

		/// <summary>
		/// tabType must be Boundary before reqUpdateMailList runs, because that value selects
		/// gevShoesTab as the reply callback. All new flags stay hidden until updatePostList
		/// recomputes them.
		/// </summary>
		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			init(L10n.getText("txt_ui_post"), gameObject);

			tabType = PostTabType.Boundary;

			for (int i = 0; i < guiLinker.postTabs.Length; i++)
			{
				guiLinker.postTabs[i].Set(i == 0, true);
				guiLinker.newFlags[i].SetActive(false);
			}

			// After a reward panel is confirmed, the mail list is requested again so the tab state
			// follows the claim.
			dialogPostRewards.eventRewardOk += reqUpdateMailList;

			reqUpdateMailList();

			MonoSingleton<AudioManager>.instance.stopVoices();

			MonoSingleton<AudioManager>.instance.stopAndPlayEffectSound("Voice_Post");

			// Dialog UI buttons are hidden while the mailbox is open and shown again in
			// onDeactivateDialogMenu.
			if (getDialogUI() != null)
			{
				getDialogUI().showButtons(false);
			}
		}

		/// <summary>
		/// Clears the message label, the post grid and the row list so the next activation starts
		/// empty.
		/// </summary>
		public override void onDeactivateDialogMenu()
		{
			guiLinker.messageLabel.text = string.Empty;

			gridController.removeAllItem();

			_postItems.Clear();

			if (getDialogUI() != null)
			{
				getDialogUI().showButtons(true);
			}

			if (dialogPostRewards.gameObject.activeInHierarchy)
			{
				dialogPostRewards.gevRewardOK();
			}

			base.onDeactivateDialogMenu();
		}

		#endregion

		#region Ex

		/// <summary>
		/// The GmMsg tab shows the message grid; every other tab shows the post grid built from
		/// postList.
		/// </summary>
		private void updateContents()
		{
			uiUpdate();

			switch (tabType)
			{
				case PostTabType.GmMsg:
					updateGmMsgItems();
					break;
				default:
					updateGridItems();
					break;
			}
		}

		/// <summary>
		/// Rebuilds the post grid from postList. Expiry is checked again here because claims
		/// rebuild from postList without re-filtering, so a post can expire in between.
		/// </summary>
		private void updateGridItems()
		{
			gridController.removeAllItem();

			gmGridController.removeAllItem();

			_postItems.Clear();

			// The scroll view is reset and disabled during the rebuild, then re-enabled and reset
			// after reposition, so it measures the new rows from its start position.
			scrollView.Press(true);

			scrollView.ResetPosition();

			scrollView.enabled = false;

			postList.Sort(sortPosts);

			for (var i = 0; i < postList.Count; i++)
			{
				if (DateTimeUtil.isExpired(postList[i].postData.expireTime))
				{
					continue;
				}

				var codeType = DataCode.getCodeType(postList[i].postData.itemCode);

				switch (codeType)
				{
					case CodeType.Value.ConsumableItem:
						var consumableItemClassType = ConsumableItemCode.getType(postList[i].postData.itemCode);
						// Item coupons whose local count has dropped to zero or below are hidden;
						// getPostItem and reqReceivePostItemPet decrement that count on each
						// claim.
						if (consumableItemClassType == ConsumableItemType.Value.ItemCoupon && postList[i].postData.itemCount <= 0)
						{
							continue;
						}

						break;
				}

				// The null check covers a row prefab without a PostItem component, where
				// GetComponent returns null.
				var item = addItem(postList[i]);

				if (item != null)
				{
					_postItems.Add(item);

					item.eventReward += receiveSinglePostItem;

					item.eventUpdatePosts += updatePosts;
				}
			}

			// Reposition comes first; then the blank label and the acquire-all button are derived
			// from the new _postItems.
			gridController.reposition();

			updateLabelBlank();

			updateAcquireAllButton();

			scrollView.enabled = true;

			scrollView.ResetPosition();
		}

		/// <summary>
		/// Sorts the account's message list in place, which changes its shared order, skips expired
		/// messages and wires each row's readMessage callback. The count of shown rows drives the
		/// empty-list label.
		/// </summary>
		private void updateGmMsgItems()
		{
			gridController.removeAllItem();

			gmGridController.removeAllItem();

			var list = Account.instance.gmMessageList;

			list.Sort(sortgmMsgs);

			var count = 0;

			for (int i = 0; i < list.Count; i++)
			{
				if (DateTimeUtil.isExpired(Account.instance.gmMessageList[i].expireDateTime))
				{
					continue;
				}

				var gmMessageItem = addGmMsgItem(list[i]);

				gmMessageItem.readMessage = readGmMessageItem;

				count++;
			}

			guiLinker.messageLabel.gameObject.SetActive(count == 0);

			gmGridController.reposition();

			scrollView.ResetPosition();
		}

		/// <summary>
		/// Creates a row in the post grid and assumes the prefab has a PostItem component.
		/// </summary>
		private PostItem addItem(PostDataEx data)
		{
			GameObject go = gridController.addItem(false);

			PostItem item = go.GetComponent<PostItem>();

			item.updateData(data.postData, data.isReceived);

			return item;
		}

		private GmMessageItem addGmMsgItem(Protocol.GmMessageData data)
		{
			GameObject go = gmGridController.addItem(false);

			GmMessageItem item = go.GetComponent<GmMessageItem>();

			item.updateData(data);
			return item;
		}

		/// <summary>
		/// The first request after activation, while tabType is Boundary, completes through
		/// gevShoesTab, which builds the lists. Later requests only refresh the acquire-all button
		/// from the existing rows.
		/// </summary>
		private void reqUpdateMailList()
		{
			if (tabType == PostTabType.Boundary)
			{
				Account.instance.reqUpdateMailList(gevShoesTab);
			}
			else
			{
				Account.instance.reqUpdateMailList(updateAcquireAllButton);
			}
		}

		/// <summary>
		/// Linear scan; the lists built in updatePostList hold at most three codes.
		/// </summary>
		private bool isInList(List<DataCode.Value> itemCodeList, DataCode.Value itemCode)
		{
			for (var i = 0; i < itemCodeList.Count; i++)
			{
				if (itemCodeList[i] == itemCode)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each currency tab has a whitelist of codes. Summon, GmMsg and Boundary get an empty
		/// list, which means every post that is not one of the six currency codes. For example, a
		/// gold post appears only under Gold, and an equipment post appears under Summon.
		/// </summary>
		private void updatePostList()
		{
			var account = Singleton<Account>.instance;

			var posts = account.posts;

			postList.Clear();

			// With no posts this returns before the flag refresh below, so the tab flags keep
			// whatever state they had.
			if (posts == null || posts.Count == 0)
			{
				account.resetNewPostsCount();
				return;
			}

			var itemCodeList = new List<DataCode.Value>();

			switch (tabType)
			{
				case PostTabType.Shoes:
					itemCodeList.Add(PropertyTable.fatigueCode);
					itemCodeList.Add(PropertyTable.raidTicketCode);
					break;
				case PostTabType.Gold:
					itemCodeList.Add(PropertyTable.goldCode);
					break;
				case PostTabType.Carrot:
					itemCodeList.Add(PropertyTable.cashCode);
					itemCodeList.Add(PropertyTable.subCashCode);
					itemCodeList.Add(PropertyTable.cashPointCode);
					break;
				case PostTabType.Summon:
					break;
			}

			for (var i = 0; i < posts.Count; i++)
			{
				var post = posts[i];

				if (DateTimeUtil.isExpired(post.expireTime))
				{
					continue;
				}

				if (itemCodeList.Count > 0)
				{
					if (isInList(itemCodeList, post.itemCode) == false)
					{
						continue;
					}
				}
				else
				{
					//어떤 정책에 따라 리스트에서 뺄건지
					if ((post.itemCode == PropertyTable.fatigueCode) ||
						(post.itemCode == PropertyTable.raidTicketCode) ||
						(post.itemCode == PropertyTable.goldCode) ||
						(post.itemCode == PropertyTable.cashCode) ||
						(post.itemCode == PropertyTable.subCashCode) ||
						(post.itemCode == PropertyTable.cashPointCode))
					{
						continue;
					}
				}

				postList.Add(new PostDataEx(post));

				// Clears the tab's new-post count once any post is listed for it, so the flag loop
				// below hides this tab's marker.
				account.resetNewPostsCount(tabType);
			}

			// Casting the tab index to PostTabType depends on the enum order matching the tab
			// arrays.
			for (var tabIndex = 0; tabIndex < guiLinker.postTabs.Length; tabIndex++)
			{
				guiLinker.newFlags[tabIndex].SetActive(account.hasNewPosts((PostTabType)tabIndex));
			}

			// The GmMsg flag is recomputed from unread, non-expired messages and replaces the
			// value the loop above wrote at that index.
			var hasNewGmMsg = false;

			for (var i = 0;i< Account.instance.gmMessageList.Count;i++)
			{
				if (DateTimeUtil.isExpired(Account.instance.gmMessageList[i].expireDateTime))
				{
					continue;
				}

				if (Account.instance.gmMessageList[i].isRead == 0)
				{
					hasNewGmMsg = true;
				}
			}

			guiLinker.newFlags[(int)PostTabType.GmMsg].SetActive(hasNewGmMsg);
		}

		/// <summary>
		/// Orders unreceived posts first, then earlier expiry first, then higher postId first. For
		/// example, two unreceived posts with equal expiry and ids 7 and 9 sort as 9 then 7.
		/// </summary>
		private int sortPosts(PostDataEx lhs, PostDataEx rhs)
		{
			//받지 않은 아이템 priority 최상단 처리
			if (!lhs.isReceived && rhs.isReceived)
			{
				return -1;
			}

			if (lhs.isReceived && !rhs.isReceived)
			{
				return 1;
			}

			int result;

			result = sortExpireTime(lhs, rhs);

			if (result != 0)
			{
				return result;
			}

			if (lhs.postData.postId > rhs.postData.postId)
			{
				return -1;
			}

			if (lhs.postData.postId < rhs.postData.postId)
			{
				return 1;
			}

			return 0;
		}

		// 쪽지함 리스트 정렬.
		private int sortgmMsgs(Protocol.GmMessageData lhs, Protocol.GmMessageData rhs)
		{
			// 받은 쪽지/안받은 쪽지 구분
			if (!lhs.isReadMsg && rhs.isReadMsg)
			{ return -1; }

			if (lhs.isReadMsg && !rhs.isReadMsg)
			{ return 1; }

			// 위로가는 시간 기준으로 재정렬
			if (lhs.expireDateTime < rhs.expireDateTime)
			{ return -1; }
			if(lhs.expireDateTime > rhs.expireDateTime)
			{ return 1; }

			// List.Sort is not stable, so messages equal in read state and expiry may change
			// relative order between rebuilds.
			return 0;
		}

		/// <summary>
		/// Infinite expiry is mapped to DateTime.MaxValue, so posts that never expire sort after
		/// every dated one.
		/// </summary>
		private int sortExpireTime(PostDataEx lhs, PostDataEx rhs)
		{
			var lhsExpireTime = lhs.postData.expireTime;

			if (DateTimeUtil.isInfinite(lhsExpireTime))
			{
				lhsExpireTime = DateTime.MaxValue;
			}

			var rhsExpireTime = rhs.postData.expireTime;

			if (DateTimeUtil.isInfinite(rhsExpireTime))
			{
				rhsExpireTime = DateTime.MaxValue;
			}

			if (lhsExpireTime < rhsExpireTime)
			{
				return -1;

			}

			if (lhsExpireTime > rhsExpireTime)
			{
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Repeated clicks on the current tab do nothing unless forced; tabType is set before
		/// updatePosts because the filter reads it.
		/// </summary>
		private void changeTab(PostTabType targetType, bool force = false)
		{
			if (tabType == targetType && force == false)
			{
				return;
			}

			tabType = targetType;

			updatePosts();
		}

		/// <summary>
		/// The button is optional in the linked GUI, so a null reference is skipped.
		/// </summary>
		private void setAcquireAllButton(bool flag)
		{
			if (guiLinker.acquireAllBtn != null)
			{
				guiLinker.acquireAllBtn.isEnabled = flag;
			}
		}

		/// <summary>
		/// GmMsg and Summon have no bulk claim. On other tabs the button is enabled if any shown
		/// row is unreceived, so an empty list disables it.
		/// </summary>
		private void updateAcquireAllButton()
		{
			switch (tabType)
			{
				case PostTabType.GmMsg:
				case PostTabType.Summon:
					setAcquireAllButton(false);
					return;
			}

			for (int i = 0; i < _postItems.Count; i++)
			{
				if (_postItems[i].isReceived == true)
				{
					continue;
				}

				setAcquireAllButton(true);
				return;
			}

			setAcquireAllButton(false);
		}

		private void updateLabelBlank()
		{
			guiLinker.messageLabel.gameObject.SetActive(_postItems.Count <= 0);
		}

		/// <summary>
		/// Offline returns silently here, because gevAcquireAllItem has already shown the offline
		/// message. Summon, GmMsg and Boundary do nothing.
		/// </summary>
		private void acquireAllItem()
		{
			if (MonoSingleton<GameManager>.instance.isOnline == false)
			{
				return;
			}

			var tabType = this.tabType;

			switch (tabType)
			{
				case PostTabType.Shoes:
					acquireAllFatigueItems();
					break;

				case PostTabType.Gold:
					acquireAllGoldItems();
					break;
				case PostTabType.Carrot:
					acquireAllCashItems();
					break;

				case PostTabType.Summon:
					break;
			}
		}

		/// <summary>
		/// Fatigue posts are claimed on the server by account id, with no local total or cap check.
		/// </summary>
		private void acquireAllFatigueItems()
		{
			MonoSingleton<SessionManager>.instance.receiveFatiguePosts(Account.instance.id, gevReceiveshoesPosts);
		}

		/// <summary>
		/// Sums itemCount over every shown row as uint and checks the total against the gold cap,
		/// which calls reqReceiveGoldPosts if allowed. For example, rows of 100 and 250 check 350.
		/// </summary>
		private void acquireAllGoldItems()
		{
			var totalGoldAmount = 0U;

			for (var i = 0; i < _postItems.Count; i++)
			{
				totalGoldAmount += (uint) _postItems[i].postData.itemCount;
			}

			ContentHelper.Item.checkMaxAmountProperty(ConsumableItemType.Value.Gold, totalGoldAmount, reqReceiveGoldPosts);
		}

		/// <summary>
		/// Splits the Carrot tab rows by consumable type. Cash and SubCash totals go to the shared
		/// cap check; CashPoint is checked separately against countMaxCashPoint.
		/// </summary>
		private void acquireAllCashItems()
		{
			var totalCashAmount = 0U;

			var subCashAmount = 0U;
			var cashPointAmount = 0U;

			var properties = new Dictionary<ConsumableItemType.Value, uint>(new ConsumableItemTypeComparer());

			for (int i = 0; i < _postItems.Count; i++)
			{
				var postData = _postItems[i].postData;
				var codeClassType = ConsumableItemCode.getType(postData.itemCode);

				switch (codeClassType)
				{
					case ConsumableItemType.Value.CashPoint:
						{
							cashPointAmount += (uint) postData.itemCount;
						}
						break;

					case ConsumableItemType.Value.Cash:
						{
							totalCashAmount += (uint) postData.itemCount;
						}
						break;

					case ConsumableItemType.Value.SubCash:
						{
							subCashAmount += (uint) postData.itemCount;
						}
						break;
				}
			}

			properties.Add(ConsumableItemType.Value.Cash, totalCashAmount);
			properties.Add(ConsumableItemType.Value.SubCash, subCashAmount);

			if (cashPointAmount > 0)
			{
				// The projected amount adds (server hour + 1) × 2 to the current value. With 10
				// points at hour 5 that is 10 + 12 = 22; if the cap is 22 or less, the whole bulk
				// claim stops, including cash.
				var maxCashPoint = Account.instance.cashPoint + (uint)((TimeManager.serverTime.Hour + 1) * 2);

				if(PropertyTable.countMaxCashPoint <= maxCashPoint)
				{
					CommonMessageBox.instance.showOk(string.Format(L10n.getText("txt_msg_max_cashpoint"), PropertyTable.countMaxCashPoint));
					return;
				}

				// If the claim would pass the cap, a yes/no prompt decides whether the cash cap
				// check still runs.
				if(overMaxCashPoint(cashPointAmount))
				{
					maxCashPointMessageBox(() =>
					{
						receiveCashPosts(properties);
					});
					return;
				}
			}

			receiveCashPosts(properties);
		}

		/// <summary>
		/// Uses the same projection plus the amount to add. With cap 30, 10 points, hour 5 and 15
		/// to add: 10 + 12 + 15 = 37 &gt; 30, so true. A zero amount is never over.
		/// </summary>
		private bool overMaxCashPoint(uint tryAddAmount)
		{
			var maxCashPoint = PropertyTable.countMaxCashPoint;
			var currentCashPoint = Account.instance.cashPoint + (uint)((TimeManager.serverTime.Hour + 1) * 2) + tryAddAmount;

			return currentCashPoint > maxCashPoint && tryAddAmount > 0;
		}

		private void receiveCashPosts(Dictionary<ConsumableItemType.Value, uint> properties)
		{
			ContentHelper.Item.checkMaxAmountProperties(properties, reqReceiveCashPosts);
		}

		/// <summary>
		/// The callback runs only on Yes, and a null callback is allowed.
		/// </summary>
		private void maxCashPointMessageBox(System.Action callback)
		{
			var maxCashPoint = PropertyTable.countMaxCashPoint;
			
			CommonMessageBox.instance.showYesNo(string.Format(L10n.getText("txt_msg_max_cashpoint_all"), maxCashPoint), result =>
			{
				if (result == MessageBoxAction.Yes)
				{
					if (callback != null)
					{
						callback();
					}
				}
			});
		}

		/// <summary>
		/// Routes a single claim by code type. Non-consumables go straight to the server, while
		/// each consumable kind gets its own request, cap check, inventory check or selection
		/// popup.
		/// </summary>
		private void receiveSinglePostItem(PostItem item)
		{
			if (MonoSingleton<GameManager>.instance.isOnline == false)
			{
				return;
			}

			var itemCode = item.postData.itemCode;

			var codeClassType = DataCode.getCodeType(itemCode);

			if (codeClassType != CodeType.Value.ConsumableItem)
			{
				reqReceiveSinglePostItem(item);
				return;
			}

			var consumableItemClassType = ConsumableItemCode.getType(itemCode);

			switch (consumableItemClassType)
			{
				case ConsumableItemType.Value.Shoes:
					// Shoes use the request overload that also takes the active avatar id.
					reqReceiveFatiguePostItem(item);
					return;

				case ConsumableItemType.Value.CashPoint:
					{
						// Same projected cash point check as acquireAllCashItems, but for this
						// row's count only.
						var maxCashPoint = Account.instance.cashPoint + (uint)((TimeManager.serverTime.Hour + 1) * 2);

						if(PropertyTable.countMaxCashPoint <= maxCashPoint)
						{
							CommonMessageBox.instance.showOk(string.Format(L10n.getText("txt_msg_max_cashpoint"), PropertyTable.countMaxCashPoint));
							return;
						}

						if (overMaxCashPoint((uint)item.postData.itemCount))
						{
							maxCashPointMessageBox(() =>
							{
								reqReceiveSinglePostItem(item);
							});
							return;
						}

						reqReceiveSinglePostItem(item);
					}
					return;

				case ConsumableItemType.Value.ItemCoupon:
					if (ConsumableItemCode.isPetSummonCoupon(itemCode))
					{
						reqReceivePostItemPet(item);
						return;
					}

					// isFullInventoryType shows its own prompt when it returns true, so nothing
					// more is needed here.
					if (isFullInventoryType(itemCode))
					{
						return;
					}

					reqReceiveSinglePostItem(item);
					return;

				case ConsumableItemType.Value.SelelctionCoupon:
					// The selection happens in the popup; getPostItem is handed over so its result
					// comes back through the normal claim path.
					_supporterSelectionPopup = GUIObject.activate<SupporterSelectionPopup>(ref _supporterSelectionPopupObject, "SupporterSelectiontPopup", this.transform);
					_supporterSelectionPopup.setSelectionPayment(SelectionPayment.Free);
					_supporterSelectionPopup.setSelectionInfo(itemCode, item, getPostItem);
					return;

				case ConsumableItemType.Value.EquipSelelctionCoupon:
					// A full equipment inventory blocks the popup and offers a shortcut to the bag
					// tab.
					if (Account.instance.isFullEquip())
					{
						MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_inventory"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty,
						(actionType) =>
						{
							if (actionType == MessageBoxAction.Yes)
							{
								MonoSingleton<DialogMenuManager>.instance.openInventory(Account.instance.activeAvatar.dataCode, SupporterManager.instance.selectedNormalPartyType, InfoTabType.BagTab);
							}
						});
						return;
					}

					_equipSelectionPopup = GUIObject.activate<EquipSelectionPopup>(ref _equipSelectionPopupObject, "EquipSummon_Popup", this.transform);

					_equipSelectionPopup.setSelectionInfo(itemCode, item, getPostItem);
					return;

				default:
					// Any other consumable is checked against its type's cap before the request is
					// sent.
					ContentHelper.Item.checkMaxAmountProperty(consumableItemClassType, (uint)item.postData.itemCount, () => reqReceiveSinglePostItem(item));
					return;
			}
		}

		/// <summary>
		/// Opens the popup for the message with this id. If it was unread, it is marked read
		/// locally before the server call. On success the GmMsg flag is rewritten on each pass over
		/// a non-expired message, so it ends true if any unread one was seen and stays untouched
		/// when all have expired. On error the local read mark stays.
		/// </summary>
		private void readGmMessageItem(ulong msgId)
		{
			var list = Account.instance.gmMessageList;

			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].messageId != msgId)
				{
					continue;
				}

				_gmMessagePopup = GUIObject.activate<GmMessagePopup>(ref _gmMessageObject, "GMMessagePopUp", this.transform);

				_gmMessagePopup.updateData(list[i]);

				if (list[i].isRead != 0)
				{
					continue;
				}

				list[i].isRead = 1;

				MonoSingleton<SessionManager>.instance.readGmMessage(Account.instance.id, msgId, (code, pay, retryCallback) =>
				{
					if (SessionManager.isOK(code) == false)
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(code, retryCallback);
						return;
					}

					bool remainedMessage = false;

					for (int index = 0; index < Account.instance.gmMessageList.Count; index++)
					{
						if (DateTimeUtil.isExpired(Account.instance.gmMessageList[index].expireDateTime))
						{
							continue;
						}

						if (Account.instance.gmMessageList[index].isRead == 0)
						{
							remainedMessage = true;
						}

						guiLinker.newFlags[(int)PostTabType.GmMsg].SetActive(remainedMessage);
					}
				});
			}
		}

		/// <summary>
		/// The template's full_inventory_check field, cast to CodeType, selects which inventory to
		/// test. A full inventory shows a prompt with a shortcut and returns true; a missing
		/// template or another type returns false.
		/// </summary>
		private bool isFullInventoryType(DataCode.Value Datacode)
		{
			var template = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(Datacode);

			if (template != null)
			{
				var type = (CodeType.Value)template.entry.full_inventory_check;

				switch (type)
				{
					case CodeType.Value.Equipment:
						if (Account.instance.isFullEquip())
						{
							MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_inventory"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty,
								actionType =>
								{
									if (actionType == MessageBoxAction.Yes)
									{
										MonoSingleton<DialogMenuManager>.instance.openInventory(Account.instance.activeAvatar.dataCode, SupporterManager.instance.selectedNormalPartyType, InfoTabType.BagTab);
									}
								});
							return true;
						}
						break;
					case CodeType.Value.PrefixItem:
						if (Account.instance.isFullPrefix())
						{
							MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_prefix_inventory"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty,
							actionType =>
							{
								if (actionType == MessageBoxAction.Yes)
								{
									MonoSingleton<DialogMenuManager>.instance.openInventory(Account.instance.activeAvatar.dataCode, SupporterManager.instance.selectedNormalPartyType, InfoTabType.PrefixTab);
								}
							});
							return true;
						}
						break;
					case CodeType.Value.Pet:
						if (Account.instance.petInventory.isFull())
						{
							MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_pet_inventory"), L10n.getText("txt_ui_shorcut_to_pet_inventory"), string.Empty,
							actionType =>
							{
								if (actionType == MessageBoxAction.Yes)
								{
									MonoSingleton<DialogMenuManager>.instance.openPetManagement();
								}
							});
							return true;
						}
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// On success the reward panel is shown and the row is removed without a local count
		/// change.
		/// </summary>
		private void reqReceiveFatiguePostItem(PostItem item)
		{
			var account = Account.instance;

			MonoSingleton<SessionManager>.instance.receivePostItem
			(account.id, account.activeAvatar.id, item.postData.postId,
			(requestResultCode, value, rtCallback) =>
			{
				if (SessionManager.isOK(requestResultCode))
				{
					dialogPostRewards.gameObject.SetActive(true);

					dialogPostRewards.setRewardItemSingle(item, value);

					checkReceivedItem(item);
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, rtCallback);
				}
			});
		}

		/// <summary>
		/// Builds a PetData from the reply's info and skills and adds it to the pet inventory. It
		/// then decrements the local count: a coupon of 3 becomes 2 and the row stays, while 0
		/// removes the post from the account and the list. A null reply does nothing.
		/// </summary>
		private void reqReceivePostItemPet(PostItem item)
		{
			var account = Account.instance;

			MonoSingleton<SessionManager>.instance.receivePostItemPet
			(account.id, account.activeAvatar.id, item.postData.postId,
			(requestResultCode, value, rtCallback) =>
			{
				if (SessionManager.isOK(requestResultCode) == false)
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, rtCallback);
					return;
				}

				if (value == null)
				{
					return;
				}

				var petInfo = value.info;

				var petData = new PetData(petInfo);

				petData.setPassiveSkills(value.skills);

				Account.instance.petInventory.addPet(petData, true);

				item.postData.itemCount--;

				if (item.postData.itemCount > 0)
				{
					item.updateData(item.postData);
				}
				else
				{
					Account.instance.removeRewardedPostItem(item.postData.postId);

					checkReceivedItem(item);
				}

				showPetSummoning(petData);
			});
		}

		/// <summary>
		/// A reply carrying an item goes to getPostItem. Otherwise a buff is started at the current
		/// server UTC time, the post is removed and a bottom alert names the buff if a name exists.
		/// </summary>
		private void reqReceiveSinglePostItem(PostItem item)
		{
			if (Singleton<Account>.hasInstance() == false)
			{
				return;
			}

			var account = Account.instance;

			MonoSingleton<SessionManager>.instance.receivePostItem(account.id, item.postData.postId, (requestResultCode, value, rtCallback) =>
			{
				if (SessionManager.isOK(requestResultCode) == false)
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, rtCallback);
					return;
				}

				if (value == null)
				{
					return;
				}

				if(value.item != null)
				{
					getPostItem(item, value);
					return;
				}

				if(value.buff == null)
				{
					return;
				}

				value.buff.startTimeUTC = TimeManager.serverTimeUTC;
				account.addBuff(value.buff);

				account.removeRewardedPostItem(item.postData.postId);

				checkReceivedItem(item);

				var name = L10n.getDataCodeName((DataCode.Value)value.buff.buffCode);

				if(string.IsNullOrEmpty(name) == false)
				{
					var message = string.Format("{0} {1}", name, L10n.getText("txt_ui_title_effect"));
					AlertMessage.showBottomMessage(message, Colors.alertCampfireTitleColor, 1f);
				}
			});
		}

		/// <summary>
		/// Equipment, prefix items and item coupons show the gotcha popup, and Npc items show the
		/// summon popup. Each of these decrements the local count and keeps the row until it
		/// reaches zero. Other types show the reward panel and remove the row at once. The coupon
		/// test reads the post's item code, not the received item's.
		/// </summary>
		private void getPostItem(PostItem item, Protocol.ReceivedPostItem value)
		{
			var account = Account.instance;

			var codeType = DataCode.getCodeType(value.item.itemDataCode);

			switch (codeType)
			{
				case CodeType.Value.Equipment:
				case CodeType.Value.PrefixItem:
					{
						showItemboxGotcha(value.item);

						item.postData.itemCount--;

						if (item.postData.itemCount > 0)
						{
							item.updateData(item.postData);
						}
						else
						{
							account.removeRewardedPostItem(item.postData.postId);
							checkReceivedItem(item);
						}
					}
					break;
				case CodeType.Value.Npc:
					{
						showSummonSupporter(value.item);

						item.postData.itemCount--;

						if (item.postData.itemCount > 0)
						{
							item.updateData(item.postData);
						}
						else
						{
							account.removeRewardedPostItem(item.postData.postId);
							checkReceivedItem(item);
						}
					}
					break;
				case CodeType.Value.ConsumableItem:
					{
						var consumableItemClassType = ConsumableItemCode.getType(item.postData.itemCode);

						switch (consumableItemClassType)
						{
							case ConsumableItemType.Value.ItemCoupon:
								{
									showItemboxGotcha(value.item);

									item.postData.itemCount--;

									if (item.postData.itemCount > 0)
									{   
										item.updateData(item.postData);
									}
									else
									{
										account.removeRewardedPostItem(item.postData.postId);
										checkReceivedItem(item);
									}
								}
								break;
							default:
								{
									dialogPostRewards.gameObject.SetActive(true);

									dialogPostRewards.setRewardItemSingle(item, value);

									checkReceivedItem(item);
								}
								break;
						}
					}
					break;
				default:
					{
						dialogPostRewards.gameObject.SetActive(true);

						dialogPostRewards.setRewardItemSingle(item, value);

						checkReceivedItem(item);
					}
					break;
			}
		}


		/// <summary>
		/// Removes the first postList entry with the same postId, then rebuilds from postList
		/// without re-reading the account's posts. If no entry matches, it only rebuilds.
		/// </summary>
		private void checkReceivedItem(PostItem item)
		{
			var itemIndex = -1;

			var itemPostId = item.postData.postId;

			for (var i = 0; i < postList.Count; i++)
			{
				if (postList[i].postData.postId == itemPostId)
				{
					itemIndex = i;
					break;
				}
			}

			if (itemIndex != -1)
			{
				postList.RemoveAt(itemIndex);
			}

			updateContents();
		}

		/// <summary>
		/// Bulk claims cover the whole tab, so postList is emptied and the rebuild shows the blank
		/// label.
		/// </summary>
		private void checkReceivedItems()
		{
			postList.Clear();

			updateContents();
		}

		private void showSummonSupporter(Protocol.ItemInfo itemInfo)
		{
			_dialogSummonSupporter = GUIObject.activate<DialogSummonSupporter>(ref _summonSupporterObject, "SummonSupporter", this.transform);

			_dialogSummonSupporter.update(itemInfo.itemDataCode);
		}

		private void showItemboxGotcha(Protocol.ItemInfo itemInfo)
		{
			_dialogItemboxGotcha = GUIObject.activate<DialogItemboxGotcha>(ref _itemboxGotchaObject, "ItemBoxGotcha_N", this.transform);

			// The gotcha popup is given this dialog's UI before its update runs.
			_dialogItemboxGotcha.gameInfoUI = getDialogUI();

			_dialogItemboxGotcha.update(itemInfo, true);
		}

		/// <summary>
		/// Also bound to each row's eventUpdatePosts, so a row can ask for a full re-filter and
		/// rebuild.
		/// </summary>
		public void updatePosts()
		{
			updatePostList();
			updateContents();
		}

		private void showPetSummoning(PetData petData)
		{
			_summonPetPopup = GUIObject.activate<SummonPet>(ref _summonPetObject, "SummonPet", this.transform);
			_summonPetPopup.update(petData);
		}
		#endregion

		#region evenHandler

		/// <summary>
		/// Shows the offline message here and only starts a bulk claim when rows are shown.
		/// </summary>
		public void gevAcquireAllItem()
		{
			if (MonoSingleton<GameManager>.instance.isOnline == false)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"));
				return;
			}

			if (_postItems.Count > 0)
			{
				acquireAllItem();
			}
		}

		/// <summary>
		/// Also the completion callback for the first mail list request after activation.
		/// </summary>
		public void gevShoesTab()
		{
			changeTab(PostTabType.Shoes);
		}

		public void gevGoldTab()
		{
			changeTab(PostTabType.Gold, false);
		}

		public void gevCarrotTab()
		{
			changeTab(PostTabType.Carrot, false);
		}

		public void gevSummonTab()
		{
			changeTab(PostTabType.Summon, false);
		}

		public void gevGmMsgTab()
		{
			changeTab(PostTabType.GmMsg, false);
		}

		private void gevReceiveshoesPosts(RequestResultCode requestResultCode, Protocol.ReceiveShoesPosts value, System.Action retryCallback)
		{
			if (SessionManager.isOK(requestResultCode))
			{
				dialogPostRewards.gameObject.SetActive(true);
				// The reward panel reads _postItems before checkReceivedItems rebuilds, because
				// the rebuild clears that list.
				dialogPostRewards.recieveShoesPosts(_postItems, value);

				checkReceivedItems();
			}
			else
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
			}
		}

		private void reqReceiveGoldPosts()
		{
			MonoSingleton<SessionManager>.instance.receiveGoldPosts(Account.instance.id, gevReceiveGoldPosts);
		}

		private void reqReceiveCashPosts()
		{
			MonoSingleton<SessionManager>.instance.receiveCashPosts(Account.instance.id, gevReceiveCashPosts);
		}

		private void gevReceiveGoldPosts(RequestResultCode requestResultCode, Protocol.ReceiveGoldPosts value, System.Action retryCallback)
		{
			if (SessionManager.isOK(requestResultCode))
			{
				dialogPostRewards.gameObject.SetActive(true);

				dialogPostRewards.recieveGoldPosts(_postItems, value);

				checkReceivedItems();
			}
			else
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
			}
		}

		private void gevReceiveCashPosts(RequestResultCode requestResultCode, Protocol.ReceiveCashPosts value, System.Action retryCallback)
		{
			if (SessionManager.isOK(requestResultCode))
			{
				dialogPostRewards.gameObject.SetActive(true);
				dialogPostRewards.recieveCashPosts(_postItems, value);

				checkReceivedItems();
			}
			else
			{
				MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
			}
		}
		#endregion
	}
}
