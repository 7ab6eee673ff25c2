/*
 * Shows the shop dialog. It lists the purchasable items for one category at a time, keeps their
 * timers current and sends purchases to the server. openShop refreshes the account's shop data,
 * then builds the category buttons; choosing a category starts the updateShopMenu coroutine, which
 * filters and sorts that category's items and fills the item grid, reusing existing cells. Timed
 * icons are polled by updateTimeLimitedItems, and items that have not started yet are watched by
 * updatePreparedItems, which rebuilds the list once one starts. A click on an item goes through
 * purchaseItemPopup, showPurchaseItemPopup, the pay box, purchaseItem, checkPrice and
 * purchaseDecided to one of the reqBuy methods; on success these deduct the price locally, show
 * results and rebuild the list. All of these share _shopCategory, the three item lists and the
 * three coroutine handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2;

namespace Rs2
{
	/// <summary>
	/// The dialog shop.
	/// </summary>
	public class DialogShop : DialogBase
	{
		/// <summary>
		/// Scroll view and grid for the category buttons; createMenuIcon clears and refills this
		/// grid every time it runs.
		/// </summary>
		[UnityEngine.SerializeField] private UIScrollView menuScrollview;
		[UnityEngine.SerializeField] private GridController menuGridController;
		/// <summary>
		/// Scroll view and grid for the item icons; updateShopMenu reuses cells by grid index and
		/// removes the surplus cells from the end.
		/// </summary>
		[UnityEngine.SerializeField] private UIScrollView itemScrollview;
		[UnityEngine.SerializeField] private GridController itemGridController;
		[UnityEngine.SerializeField] private UnityEngine.GameObject[] bannerArrow;
		// DialogSummonSupporter
		private UnityEngine.GameObject _summonSupporterObject = null;
		/// <summary>
		/// Child dialogs are created lazily: the GameObject field is passed by ref to
		/// GUIObject.activate with a prefab name, and the returned component is kept for later
		/// calls.
		/// </summary>
		private DialogSummonSupporter _dialogSummonSupporter = null;
		// DialogSummonSupporterX10
		private UnityEngine.GameObject _summonSupporterX10Object = null;
		private DialogSummonSupporterX10 _dialogSummonSupporterX10 = null;
		// DialogItemboxGotcha
		private UnityEngine.GameObject _itemboxGotchaObject = null;
		private DialogItemboxGotcha _dialogItemboxGotcha = null;
		// Shop menu
		private ShopCategory _shopCategory = ShopCategory.Invalid;
		/// <summary>
		/// Set when another dialog takes over and cleared after backFromOtherDialogMenu reopens the
		/// shop; while it is true, updateByCategory rebuilds even if the category has not changed.
		/// </summary>
		private bool _isBackFromOtherMenu = false;
		// Item
		private List<ShopItemIcon> _freeItems = new List<ShopItemIcon>();
		/// <summary>
		/// Icons polled every half second by updateTimeLimitedItems; each is removed once its time
		/// check reports done.
		/// </summary>
		private List<ShopItemIcon> _timelimitedItems = new List<ShopItemIcon>();
		/// <summary>
		/// Scratch list reused on each polling pass, so done icons are collected first and removed
		/// only after the scan.
		/// </summary>
		private List<int> _timeLimitedItemIndicesToRemove = new List<int>();
		/// <summary>
		/// Items whose start time is still in the future; they are kept out of the grid and watched
		/// by updatePreparedItems.
		/// </summary>
		private List<Rs2.Protocol.ShopItemInfo> _preparedItems = new List<Rs2.Protocol.ShopItemInfo>();
		private UnityEngine.Camera _uiCamera = null;
		// Coroutine variable
		private UnityEngine.Coroutine _updateTimeLimitedItemsCoroutine = null;
		private UnityEngine.Coroutine _updatePreparedItemsCoroutine = null;
		private UnityEngine.Coroutine _updateShopMenuCoroutine = null;
		// PackageItemList
		private UnityEngine.GameObject _packageItemListObject = null;
		private PackageItemList _packateItemList = null;
		// SalesPopup
		private UnityEngine.GameObject _salesPopupObject = null;
		private SalesPopup _salesPopup = null;
		// Menu icon
		private List<ShopMenuIcon> _shopMenuIcons = new List<ShopMenuIcon>();

		/// <summary>
		/// Creates the menu of the dialog.
		/// </summary>
		public override void createDialogMenu(){
			base.createDialogMenu ();
			// Forces the next updateByCategory to rebuild whatever category is chosen.
			this._shopCategory = ShopCategory.Invalid;
			if (this._uiCamera == null) {
				// Looked up only once, from the parent object's Camera component.
				this._uiCamera = base.transform.parent.gameObject.GetComponent<UnityEngine.Camera>();
			}
		}

		/// <summary>
		/// Ons the activate dialog menu.
		/// </summary>
		public override void onActivateDialogMenu(){
			base.onActivateDialogMenu ();
			base.init (L10n.getText ("txt_ui_shop"), base.gameObject);
			this.uiUpdate ();

			// close 하지 않고 다른 다이얼로그를 열었다가 왔을경우 다시 열어 지연처리를 시도한다.
			Singleton<InAppPurchaseManager>.instance.restorePendingProducts();
		}
		/// <summary>
		/// Ons the deactivate dialog menu.
		/// </summary>
		public override void onDeactivateDialogMenu(){
			// Remembered so that backFromOtherDialogMenu forces a rebuild of the same category.
			this._isBackFromOtherMenu = true;
			base.onDeactivateDialogMenu ();
		}

		public override void backFromOtherDialogMenu()
		{
			base.backFromOtherDialogMenu ();
			// Reopens the remembered category; openShop fetches shop data again before the menu is
			// rebuilt.
			this.openShop (this._shopCategory);
			this._isBackFromOtherMenu = false;
		}

		/// <summary>
		/// Updates the the time limited items.
		/// </summary>
		private System.Collections.IEnumerator updateTimeLimitedItems(){
			// Each pass asks every tracked icon to update its time. done starts true and is ANDed
			// with each result, so the loop ends only when all remaining icons report done; with
			// an empty list it ends on the first pass.
			while (true) {
				DateTime utcNow = TimeManager.serverTimeUTC;
				bool done = true;
				this._timeLimitedItemIndicesToRemove.Clear ();
				for (int i = 0, max = this._timelimitedItems.Count; i < max; ++i) {
					// A true result means this icon needs no further polling, so its index is
					// queued for removal.
					bool itemDone = this._timelimitedItems [i].needUpdateShopItemTime (utcNow);
					if (itemDone) {
						this._timeLimitedItemIndicesToRemove.Add (i);
					}
					done &= itemDone;
				}

				// 쿨타임 끝난아이템 지우기
				for (int i = this._timeLimitedItemIndicesToRemove.Count - 1; i >= 0; --i) {
					this._timelimitedItems.RemoveAt (this._timeLimitedItemIndicesToRemove [i]);
				}

				if (done) {
					break;
				}

				yield return new UnityEngine.WaitForSeconds (0.5f);
			}

			// Stops and clears the stored handle so later rebuilds see the coroutine as finished.
			if (null != this._updateTimeLimitedItemsCoroutine)
			{
				this.StopCoroutine (this._updateTimeLimitedItemsCoroutine);
				this._updateTimeLimitedItemsCoroutine = null;
			}
		}

		/// <summary>
		/// Updates the prepared items.
		/// </summary>
		private System.Collections.IEnumerator updatePreparedItems(){
			// Waits until at least one prepared item's start time has been reached, then rebuilds
			// the list so that item is placed in the grid.
			while (true) {
				DateTime utcNow = TimeManager.serverTimeUTC;
				bool hasStartedItem = false;
				// 쿨타임되는 아이템 찾기
				for (int i = 0, max = this._preparedItems.Count; i < max; ++i) {
					// A positive span means the start is still ahead: start 10:00:05 with now
					// 10:00:04 gives +1 s and the loop keeps waiting; zero or negative ends it.
					TimeSpan remainedTime = this._preparedItems [i].startTimeUTC.Subtract (utcNow);
					if (0 < remainedTime.Ticks)
						continue;
					hasStartedItem = true;
					break;
				}
				if (hasStartedItem) {
					break;
				}

				yield return new UnityEngine.WaitForSeconds (0.5f);
			}

			if (null != this._updatePreparedItemsCoroutine)
			{
				this.StopCoroutine (this._updatePreparedItemsCoroutine);
				this._updatePreparedItemsCoroutine = null;
			}
			// Stops any rebuild already running before starting a new one, so two updateShopMenu
			// runs never fill the grid at the same time.
			if (null != this._updateShopMenuCoroutine)
			{
				this.StopCoroutine (this._updateShopMenuCoroutine);
				this._updateShopMenuCoroutine = null;
			}
			this._updateShopMenuCoroutine = this.StartCoroutine (this.updateShopMenu ());
		}

		/// <summary>
		/// Ons the ui update.
		/// </summary>
		protected override void uiUpdate(){
			base.uiUpdate ();
		}

		/// <summary>
		/// Opens the shop.
		/// </summary>
		/// <param name="category">Category.</param>
		public void openShop(ShopCategory category){
			// 소모품을 사용해 이미 업데이트 됬을 수 있으므로 항상 업데이트
			Singleton<Account>.instance.reqGetShopItemsEnterShopMenu (() => {
				// Runs only after the request completes, so createMenuIcon reads the refreshed
				// menu and item lists.
				this.createMenuIcon(category);
			});
		}

		/// <summary>
		/// Rebuilds one button per category in the account's shopMenuList and selects the button
		/// for category. If no entry matches, such as for Invalid, the first button is selected.
		/// </summary>
		private void createMenuIcon(ShopCategory category){
			this.menuGridController.removeAllItem ();
			this._shopMenuIcons.Clear ();
			int selectedIndex = 0;
			List<ShopCategory> shopMenuList = Singleton<Account>.instance.shopMenuList;

			for (int i = 0, max = shopMenuList.Count; i < max; ++i) {
				UnityEngine.GameObject buttonObject = this.menuGridController.addItem (false);
				// Each button's click passes its index to selectShopMenu.
				buttonObject.GetComponent<GridItemClick> ().eventClicked += this.selectShopMenu;
				ShopMenuIcon new_icon = buttonObject.GetComponent<ShopMenuIcon> ();
				new_icon.updateContent (shopMenuList [i]);
				if (category == shopMenuList [i]) {
					// The list count before Add equals the new button's index.
					selectedIndex = this._shopMenuIcons.Count;
				}
				this._shopMenuIcons.Add (new_icon);
			}

			this.menuGridController.reposition ();
			this.menuScrollview.ResetPosition();
			// Selecting also triggers updateByCategory, which starts the item rebuild.
			this.selectShopMenu (selectedIndex);
		}

		/// <summary>
		/// Selects the shop menu.
		/// </summary>
		private void selectShopMenu(int index){
			// An index outside the list falls back to the first button; exactly one button is then
			// marked selected.
			if (index < 0 || this._shopMenuIcons.Count <= index) {
				index = 0;
			}
			for (int i = 0, max = this._shopMenuIcons.Count; i < max; ++i) {
				this._shopMenuIcons [i].select (index == i);
			}
			this.updateByCategory(this._shopMenuIcons[index].shopCategory);
		}

		/// <summary>
		/// Updates the by category.
		/// </summary>
		/// <param name="category">Category.</param>
		private void updateByCategory(ShopCategory category){
			// Re-selecting the shown category does nothing unless the dialog is returning from
			// another menu.
			if (this._shopCategory == category && this._isBackFromOtherMenu == false)
			{
				return;
			}
			this._shopCategory = category;

			// Stops the running rebuild and the time polling before restarting, so no coroutine
			// keeps working on stale icons.
			if (null != this._updateShopMenuCoroutine)
			{
				this.StopCoroutine (this._updateShopMenuCoroutine);
				this._updateShopMenuCoroutine = null;
			}
			if (null != this._updateTimeLimitedItemsCoroutine)
			{
				this.StopCoroutine (this._updateTimeLimitedItemsCoroutine);
				this._updateTimeLimitedItemsCoroutine = null;
			}

			this._updateShopMenuCoroutine = this.StartCoroutine(this.updateShopMenu());
		}

		/// <summary>
		/// Updates the shop menu.
		/// </summary>
		private System.Collections.IEnumerator updateShopMenu(){
			// Lists are cleared here because addShopItem and this method refill them during the
			// rebuild.
			this._freeItems.Clear ();
			this._timelimitedItems.Clear ();
			this._preparedItems.Clear ();
			// Waits one frame before reading the shop data and filling the grid.
			yield return null;

			List <Rs2.Protocol.ShopItemInfo> shopItemList = this.getSortedShopItemList ();
			DateTime utcNow = TimeManager.serverTimeUTC;
			int count = 0;
			int gridItemCount = this.itemGridController.getItemCount ();
			Rs2.Protocol.ShopItemInfo shopItemInfo;
			System.TimeSpan remainingTime;
			ShopItemTemplate shopItemTemplate;
			for (int i = 0, maxCount = shopItemList.Count; i < maxCount; ++i) {
				shopItemInfo = shopItemList [i];
				// Items without a start time skip both timing checks and are always candidates.
				if (true == shopItemInfo.hasStartTime) {
					remainingTime = shopItemInfo.startTimeUTC.Subtract (utcNow);
					// Not started yet: remembered for updatePreparedItems and not shown.
					if (0 < remainingTime.Ticks) {
						this._preparedItems.Add (shopItemInfo);
						continue;
					}
					// Already started but isOnShop rejects it at this moment, so it is skipped.
					if (false == shopItemInfo.isOnShop (utcNow))
					{
						continue;
					}
				}

				shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate (shopItemInfo.shopItemDataCode);
				// Items marked Returner are shown only to accounts in the returner attendance
				// group; Private items are never shown.
				if (Singleton<Account>.instance.attendanceGroup != PropertyTable.codeGroupReturner
				    && shopItemTemplate.displayInShop == ShopDisplayType.Returner)
					continue;
				if (shopItemTemplate.displayInShop == ShopDisplayType.Private)
					continue;

				// count is both the visible position and the grid index, so shown items fill cells
				// 0, 1, 2 and so on without gaps.
				this.addShopItem (count, shopItemInfo, utcNow, shopItemTemplate.hasCooltime, gridItemCount);
				++count;
			}

			// Removes surplus cells from the end: with 8 existing cells and 5 shown items, indices
			// 7, 6 and 5 are removed.
			if (count < gridItemCount)
			{
				for (int i = gridItemCount; count < i; --i)
				{
					this.itemGridController.removeAt(i - 1);
				}
			}

			this.itemGridController.reposition();
			this.itemScrollview.ResetPosition ();

			// Polling starts only when there is something to poll.
			if (0 < this._timelimitedItems.Count)
			{
				this._updateTimeLimitedItemsCoroutine = this.StartCoroutine(this.updateTimeLimitedItems());
			}
			if (0 < this._preparedItems.Count)
			{
				this._updatePreparedItemsCoroutine = this.StartCoroutine(this.updatePreparedItems());
			}
		}

		/// <summary>
		/// Sorts the shop item list.
		/// </summary>
		/// <returns>sorted shopItemList.</returns>
		private List<Rs2.Protocol.ShopItemInfo> getSortedShopItemList(){
			// Builds the display order for the current category from the account's item list.
			// Sold-out limited items are hidden or pushed to the end, items with display_order 0
			// are dropped, and the rest are sorted by the order key.
			List <Rs2.Protocol.ShopItemInfo> shopItemList = Singleton<Account>.instance.shopItemList[this._shopCategory];
			List <Rs2.Protocol.ShopItemInfo> sortedShopItemList = new List<Rs2.Protocol.ShopItemInfo>();
			int maxCount = shopItemList.Count;
			for (int i = 0; i < maxCount; ++i) {
				// Only items with a purchase limit and a purchase record are checked against that
				// limit.
				if (shopItemList [i].buylimit > 0
				   && Singleton<Account>.instance.shopbuyItemList.ContainsKey (shopItemList [i].shopItemDataCode)) {
					if (Singleton<Account>.instance.shopbuyItemList [shopItemList [i].shopItemDataCode].buycount >= shopItemList [i].buylimit) {
						// Sold out with a limit of 1, or sold out with display_order 1: the item
						// is dropped entirely.
						if (shopItemList [i].buylimit == 1) {
							continue;
						} else if (shopItemList [i].display_order == 1) {
							continue;
						} else {
							// Other sold-out items get the list size as an offset, so they sort
							// after all unsold items: in a list of 6, order 3 becomes key 9 and
							// follows an unsold item with order 8.
							shopItemList [i].displayOrderOffet = (byte)maxCount;
						}
					} else {
						// The offset is written on the account's shared info objects, so it is
						// reset to 0 whenever the item is not sold out.
						shopItemList [i].displayOrderOffet = (byte)0;
					}
				} else {
					shopItemList [i].displayOrderOffet = (byte)0;
				}

				if (shopItemList [i].display_order == 0)
					continue;

				sortedShopItemList.Add (shopItemList [i]);
			}
			sortedShopItemList.Sort (this.sortItems);

			return sortedShopItemList;
		}

		/// <summary>
		/// Sorts the items.
		/// </summary>
		/// <returns>The items.</returns>
		/// <param name="lhs">Lhs.</param>
		/// <param name="rhs">Rhs.</param>
		private int sortItems(Rs2.Protocol.ShopItemInfo lhs, Rs2.Protocol.ShopItemInfo rhs)
		{
			// Ascending by display_order plus offset; equal keys fall back to the numeric item
			// code.
			if(lhs.display_order + lhs.displayOrderOffet > rhs.display_order + rhs.displayOrderOffet)
			{
				return 1;
			}
			else if(lhs.display_order + lhs.displayOrderOffet < rhs.display_order + rhs.displayOrderOffet)
			{
				return -1;
			}
			return this.sortTargetItemCode (lhs.shopItemDataCode, rhs.shopItemDataCode);
		}

		/// <summary>
		/// Sorts the target item code.
		/// </summary>
		/// <returns>The target item code.</returns>
		/// <param name="lhs">Lhs.</param>
		/// <param name="rhs">Rhs.</param>
		private int sortTargetItemCode(DataCode.Value lhs, DataCode.Value rhs)
		{
			// Numeric comparison of item codes; 0 only for equal codes.
			if ((int)lhs > (int)rhs)
			{
				return 1;
			}
			else if ((int)lhs < (int)rhs)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Checks the price.
		/// </summary>
		/// <returns><c>true</c>, if price was checked, <c>false</c> otherwise.</returns>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="itemCost">Item cost.</param>
		private bool checkPrice(PaymentMethod paymentMethod, uint itemCost){
			Account account = Singleton<Account>.instance;
			// When the balance is short, the account shows its not-enough message and false stops
			// purchaseItem before any request is sent.
			bool hasEnoughPayment = account.hasEnoughPayment(paymentMethod, itemCost);
			if (false == hasEnoughPayment)
				account.notEnoughPaymentMessage(paymentMethod, null);
			
			return hasEnoughPayment;
		}

		/// <summary>
		/// Purchases the item.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="itemCost">Item cost.</param>
		private void purchaseItem(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost){
			if (false == this.checkPrice(paymentMethod, itemCost))
				return;
			
			this.purchaseDecided(shopItemCode, paymentMethod, itemCost);
		}

		/// <summary>
		/// Purchases the decided.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="itemCost">Item cost.</param>
		private void purchaseDecided(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost){
			// Sends the request that fits the template's category: Event buys a package; Supporter
			// coupons go to the free, paid or ten-card coupon request; Item first checks the stack
			// limit. All other categories use reqBuyItem.
			ShopItemTemplate shopItemTemp = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
			if (shopItemTemp.shopCategoty == ShopCategory.Event) {
				this.reqBuyPackage (shopItemCode, paymentMethod, itemCost);
			}
			else if (shopItemTemp.shopCategoty == ShopCategory.Supporter) {
				ConsumableItemType.Value type = ConsumableItemCode.getType (shopItemTemp.targetItemCode);
				if (type == ConsumableItemType.Value.ItemCoupon) {
					bool roleTypeGatcha = false;
					// The three role summon cards mark a role-type gacha, which is passed through
					// to the summon result dialog.
					if (shopItemTemp.targetItemCode == PropertyTable.summonCardTanker
					    || shopItemTemp.targetItemCode == PropertyTable.summonCardDealer
					    || shopItemTemp.targetItemCode == PropertyTable.summonCardSupporter) {
						roleTypeGatcha = true;
					}

					// A coupon whose free cooltime is ready is claimed through the free-coupon
					// request and is not paid for.
					if (this.checkItemisFree(shopItemCode)){
						this.reqBuyFreeCoupon(shopItemCode, paymentMethod, roleTypeGatcha);
					}
					else{
						this.reqBuyCoupon(shopItemCode, paymentMethod, itemCost, roleTypeGatcha);
					}
				} else if (type == ConsumableItemType.Value.ItemCoupon10) {
					this.reqBuy10Coupon (shopItemCode, paymentMethod, itemCost);
				}
			}
			else if (shopItemTemp.shopCategoty == ShopCategory.Item) {
				ConsumableItemTemplate itemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate (shopItemTemp.targetItemCode);
				int itemCount = Singleton<Account> .instance.inventory.getItemAmount (shopItemTemp.targetItemCode);
				// Blocks the purchase when the inventory already holds the stack maximum: with a
				// maximum of 99 and 99 held, the message is shown and no request is made.
				if (itemTemplate.entry.max_stack_count <= itemCount) {
					MonoSingleton<CommonMessageBox>.instance.showOk (L10n.getText ("txt_msg_over_maxcandy"));
					return;
				}
				this.reqBuyItem(shopItemCode, paymentMethod, itemCost);
			}
			else {
				this.reqBuyItem(shopItemCode, paymentMethod, itemCost);
			}
		}

		/// <summary>
		/// Pushs the state of the content management game to gain.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="amount">Amount.</param>
		private void pushGameConfigToGain(ConsumableItemType.Value type, uint amount){
			MonoSingleton<ContentManager>.instance.pushGameConfig(type, amount);
		}

		/// <summary>
		/// Pushs the state of the content management game to use.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="amount">Amount.</param>
		private void pushGameConfigToUse(ConsumableItemType.Value type, uint amount){
			MonoSingleton<ContentManager>.instance.pushGameConfigToUse(type, amount);
		}

		/// <summary>
		/// Uses the currency.
		/// </summary>
		/// <param name="paymentMethod">PaymentMethod.</param>
		private void usePaymentMethod(PaymentMethod paymentMethod, uint amount){
			// Deducts the price locally only after the server has confirmed the purchase. Cash,
			// Gold and SubCash go through ContentManager, the three shard kinds go through the
			// account, and any other method changes nothing.
			switch (paymentMethod) {
			case PaymentMethod.Cash:
				this.pushGameConfigToUse(ConsumableItemType.Value.Cash, amount);
				break;
			case PaymentMethod.Gold:
				this.pushGameConfigToUse(ConsumableItemType.Value.Gold, amount);
				break;
			case PaymentMethod.ArmorShard:
				Singleton<Account>.instance.decreaseArmorShard(amount);
				break;
			case PaymentMethod.AccessoryShard:
				Singleton<Account>.instance.decreaseAccessoryShard(amount);
				break;
			case PaymentMethod.WeaponShard:
				Singleton<Account>.instance.decreaseWeaponShard(amount);
				break;
			case PaymentMethod.SubCash:
				this.pushGameConfigToUse(ConsumableItemType.Value.SubCash, amount);
				break;
			default:
				break;
			} // end of switch (paymentMethod)
		}

		/// <summary>
		/// Shows the summon supporter.
		/// </summary>
		/// <param name="itemResult">Item result.</param>
		/// <param name="isPremium">If set to <c>true</c> is premium.</param>
		/// <param name="roleTypeGatcha">If set to <c>true</c> gatcha type.</param>
		public void showSummonSupporter(Rs2.Protocol.ShopItemResult itemResult, bool isPremium, bool roleTypeGatcha, DataCode.Value shopcode, bool consecutionSummon){
			// Opens or reuses the single-summon result dialog and wires reqBuyCoupon into it, so
			// the dialog can buy again with the same shop code.
			this._dialogSummonSupporter = GUIObject.activate<DialogSummonSupporter>(ref this._summonSupporterObject, "SummonSupporter", this.transform);

			this._dialogSummonSupporter.setShopcode (shopcode);
			this._dialogSummonSupporter.setBuyCoupon(this.reqBuyCoupon);
			this._dialogSummonSupporter.update(itemResult.item.itemDataCode, roleTypeGatcha, consecutionSummon, false);

			// 프리미엄 재화에 대한 mileage 카운팅
			if (isPremium) {
				Singleton<Account>.instance.addPremiumMileage ();
				Singleton<Account>.instance.setHasPremiumMileageReward (itemResult.hasMileageReward);
			} else {
				Singleton<Account>.instance.addNormalMileage ();
				Singleton<Account>.instance.setHasNormalMileageReward (itemResult.hasMileageReward);
			}
			this._dialogSummonSupporter.setPremium (isPremium);
			this._dialogSummonSupporter.setCheckMileageFunc(this.checkMileage);
		}

	
		/// <summary>
		/// Shows the summon supporter x 10.
		/// </summary>
		/// <param name="result">Result.</param>
		public void showSummonSupporterX10(Rs2.Protocol.Shop10CardResult result, bool consecutionSummon){
			// Opens or reuses the ten-card result dialog; ten-card buys always count on the
			// premium mileage track.
			this._dialogSummonSupporterX10 = GUIObject.activate<DialogSummonSupporterX10>(ref this._summonSupporterX10Object, "SummonSupporterX10", this.transform);

			this._dialogSummonSupporterX10.setBuyCoupon(this.reqBuy10Coupon);

			this._dialogSummonSupporterX10.update (result.cards, consecutionSummon);
			Singleton<Account>.instance.addPremiumMileagex10();
			Singleton<Account>.instance.setHasPremiumMileageReward (result.hasMileageReward);
			this._dialogSummonSupporterX10.setCheckMileageFunc(this.checkMileage);
		}

		/// <summary>
		/// Checks the mileage.
		/// </summary>
		private void checkMileage(bool isPremium){
			// Runs only when the server flagged a reward for that track: it resets the points,
			// shows the reward message and refreshes the post indicator.
			if (isPremium) {
				if (Singleton<Account> .instance.hasPremiumMileageReward) {
					// 프리미엄 포인트 초기화
					Singleton<Account> .instance.resetPremiumMileagePoint();
					MonoSingleton<CommonMessageBox>.instance.showOk (L10n.getDataCodeName (PropertyTable.premiumMileageReward) + "\n" + L10n.getText ("txt_msg_post_send_reward"));
					MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updatePost ();
				}
			} else {
				if (Singleton<Account> .instance.hasNormalMileageReward) {
					// 일반 포인트 초기화
					Singleton<Account> .instance.resetNormalMileagePoint();
					MonoSingleton<CommonMessageBox>.instance.showOk (L10n.getDataCodeName (PropertyTable.normalMileageReward) + "\n" + L10n.getText ("txt_msg_post_send_reward"));
					MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updatePost ();
				}
			}
		}
		
		/// <summary>
		/// Shows the itembox gotcha.
		/// </summary>
		/// <param name="itemInfo">Item info.</param>
		public void showItemboxGotcha(Rs2.Protocol.ItemInfo itemInfo){
			// Opens or reuses the item box result dialog and gives it this dialog's UI so it can
			// update shared UI.
			this._dialogItemboxGotcha = GUIObject.activate<DialogItemboxGotcha>(ref this._itemboxGotchaObject, "ItemBoxGotcha_N", this.transform);

			this._dialogItemboxGotcha.gameInfoUI = this.getDialogUI();
			this._dialogItemboxGotcha.update(itemInfo, true);
		}

		/// <summary>
		/// Adds the shop item.
		/// </summary>
		/// <param name="index">Index is value of grid index.</param>
		/// <param name="shopItemInfo">Shop item info.</param>
		/// <param name="utcNow">UTC time now.</param>
		/// <param name="hasCooltime">If set to <c>true</c> has cooltime.</param>
		/// <param name="gridItemCount">Grid item count is value of grid item count.</param>
		private void addShopItem(int index, Rs2.Protocol.ShopItemInfo shopItemInfo, DateTime utcNow, bool hasCooltime, int gridItemCount){
			// Fills the grid cell at index, creating a cell only when index is beyond the existing
			// cells. Event handlers are attached only to new cells, so a reused cell is never
			// subscribed twice.
			UnityEngine.GameObject itemObject = null;
			ShopItemIcon shopItemIcon;
			if (index >= gridItemCount) {
				itemObject = this.itemGridController.addItem (false);

				ShopItemIcon newItemIcon = itemObject.GetComponent<ShopItemIcon> ();
				newItemIcon.eventPurchasePopup += this.purchaseItemPopup;
				newItemIcon.eventDestroyThis += this.removeItem;
			} else {
				itemObject = this.itemGridController.getItemObject(index);
			}

			shopItemIcon = itemObject.GetComponent<ShopItemIcon> ();
			shopItemIcon.setIndex (index);
			shopItemIcon.showPackageItemList = this.showPackageItemList;
			shopItemIcon.updateShopItem (shopItemInfo, utcNow);

			// Icons with a cooltime, a start and end window, or a discount are polled; the first
			// time update is done right away, and cooltime icons are also recorded as possibly
			// free.
			if (hasCooltime || shopItemInfo.hasStartEndTime || shopItemInfo.hasDiscount) {
				shopItemIcon.needUpdateShopItemTime(utcNow);
				this._timelimitedItems.Add (shopItemIcon);
				if (hasCooltime) {
					this._freeItems.Add (shopItemIcon);
				}
			}
		}

		/// <summary>
		/// Shows the package item list.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		private void showPackageItemList(DataCode.Value shopItemCode){
			// Opens or reuses the package contents list for the template's target item, titled
			// with the shop item's localized name.
			this._packateItemList = GUIObject.activate<PackageItemList> (ref this._packageItemListObject, "PackageItemList", this.transform);
			ShopItemTemplate tmpShopItem = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
			this._packateItemList.update (tmpShopItem.targetItemCode, L10n.getDataCodeName(tmpShopItem.shopItemCode));
		}

		/// <summary>
		/// Pops the sales popup.
		/// </summary>
		private void popSalesPopup(DataCode.Value shopItemCode){
			// Invalid codes open nothing.
			if (!DataCode.isValid (shopItemCode))
			{
				return;
			}
			this._salesPopup = GUIObject.activate<SalesPopup> (ref this._salesPopupObject, "SalesPopup_Single", this.transform);
			this._salesPopup.setSalesPopupInfo(shopItemCode, true);
		}

		/// <summary>
		/// Gevs the purchase item popup.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="hasDiscount">If set to <c>true</c> has discount.</param>
		/// <param name="ratio">Ratio.</param>
		private void purchaseItemPopup(DataCode.Value shopItemCode, bool hasDiscount, int ratio){
			// Handles a click on an item icon. For consumable targets the popup opens only in the
			// callback of checkMaxAmountProperty, which is given the template's item count; other
			// targets open it at once.
			ShopItemTemplate shopTemp = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
			if (DataCode.getCodeType (shopTemp.targetItemCode) == CodeType.Value.ConsumableItem) {
				ContentHelper.Item.checkMaxAmountProperty (ConsumableItemCode.getType (shopTemp.targetItemCode), shopTemp.itemCount, () => {
					this.showPurchaseItemPopup (shopTemp, hasDiscount, ratio);
				});
			} else {
				this.showPurchaseItemPopup (shopTemp, hasDiscount, ratio);
			}
		}

		/// <summary>
		/// Purchases the cash.
		/// </summary>
		/// <param name="shopItemTemplate">Shop item template.</param>
		private void purchaseCash(ShopItemTemplate shopItemTemplate){
			DataCode.Value shopItemCode = shopItemTemplate.shopItemCode;
			// Real-money cash is bought through InAppPurchaseManager instead of the in-game pay
			// box.
			Singleton<InAppPurchaseManager>.instance.purchase (shopItemTemplate);
		}

		/// <summary>
		/// Shows the purchase item popup.
		/// </summary>
		/// <param name="shopItemTemplate">Shop item template.</param>
		/// <param name="hasDiscount">If set to <c>true</c> has discount.</param>
		/// <param name="ratio">Ratio.</param>
		private void showPurchaseItemPopup(ShopItemTemplate shopItemTemplate, bool hasDiscount, int ratio){
			DataCode.Value shopItemCode = shopItemTemplate.shopItemCode;
			// Real-money Cash items go to the in-app purchase after a cash limit check, and
			// real-money Event items open the sales popup; real-money items of other categories
			// fall through to the pay box.
			if (shopItemTemplate.isRealMoneyItem) {
				if (shopItemTemplate.shopCategoty == ShopCategory.Cash) {
					ContentHelper.Item.checkMaxAmountProperty (ConsumableItemType.Value.Cash, shopItemTemplate.itemCount, () => {
						this.purchaseCash (shopItemTemplate);
					});
					return;
				}
				if (shopItemTemplate.shopCategoty == ShopCategory.Event) {
					this.popSalesPopup (shopItemCode);
					return;
				}
			}

			string itemName = L10n.getDataCodeName(shopItemCode);
			string itemDesc = L10n.getDataCodeDesc(shopItemCode);
			CommonPayBox payBox = MonoSingleton<CommonPayBox>.instance;
			bool isFreeItem = this.checkItemisFree (shopItemCode);

			// Items with a second payment method offer both prices, unless the free cooltime is
			// ready, in which case the single-price path charges 0.
			if (shopItemTemplate.hasSubPaymentMethod && false == isFreeItem) {
				uint cost = shopItemTemplate.itemCost;
				uint cost2 = shopItemTemplate.itemCost2;
				if (hasDiscount) {
					// The discount is floored: cost 300 with ratio 15 gives 300 × 100 × 85 / 10000
					// = 255.
					cost = (uint)UnityEngine.Mathf.FloorToInt(shopItemTemplate.itemCost * 100 * (100 - ratio) / 10000f);
					cost2 = (uint)UnityEngine.Mathf.FloorToInt(shopItemTemplate.itemCost2 * 100 * (100 - ratio) / 10000f);
				}
				payBox.multiplePurchaseItem (shopItemTemplate.targetItemCode, shopItemTemplate.paymentMethod, cost, shopItemTemplate.paymentMethod2, cost2,
					itemName, itemDesc,
					(PaymentMessageBoxAction clickedType) => {
						if(clickedType == PaymentMessageBoxAction.UsePaymentType1){
							// The chosen button picks which payment method and discounted price
							// are checked and charged.
							this.purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, cost);
						}
						else if(clickedType == PaymentMessageBoxAction.UsePaymentType2)
						{
							this.purchaseItem(shopItemCode, shopItemTemplate.paymentMethod2, cost2);
						}
					}, null);
			}
			else {
				uint cost = shopItemTemplate.itemCost;
				if (hasDiscount) {
					cost = (uint)UnityEngine.Mathf.FloorToInt(shopItemTemplate.itemCost * 100 * (100 - ratio) / 10000f);
				}
				// A ready free item is charged 0 no matter what discount applies.
				if (isFreeItem) {
					cost = 0;
				}
				payBox.purchaseItem (shopItemTemplate.targetItemCode, shopItemTemplate.paymentMethod, cost, 
					itemName, itemDesc,
					(PaymentMessageBoxAction clickedType) => {
						if(clickedType == PaymentMessageBoxAction.PurchaseOk){
							this.purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, cost);
						}
					}, null, false == isFreeItem, 0, string.Empty);
			}

			// After the pay box opens, Supporter coupons also show their mileage track: single
			// coupons paid with Gold use normal mileage, other single coupons and ten-card coupons
			// use premium. ManaShard items show the mana shard menu.
			if (shopItemTemplate.shopCategoty == ShopCategory.Supporter) {
				ConsumableItemType.Value type = ConsumableItemCode.getType (shopItemTemplate.targetItemCode);
				if (type == ConsumableItemType.Value.ItemCoupon) {
					if (shopItemTemplate.paymentMethod == PaymentMethod.Gold) {
						payBox.showMileageMenu(PropertyTable.normalMileageReward , false);
					} else {
						payBox.showMileageMenu(PropertyTable.premiumMileageReward , true);
					}
				}
				else if (type == ConsumableItemType.Value.ItemCoupon10) {
					payBox.showMileageMenu(PropertyTable.premiumMileageReward, true);
				}
			}
			else if (shopItemTemplate.shopCategoty == ShopCategory.ManaShard) {
				payBox.showManashardMenu ();
			}
		}



		public void gevOpenSubscriptionWithdrawGuide()
		{
			// Public entry point that opens the subscription withdraw guide.
			Pelvedex.openSubscriptionWithdrawGuide();
		}

		/// <summary>
		/// Removes the item.
		/// </summary>
		/// <param name="index">Index.</param>
		private void removeItem(int index)
		{
			// Called by an icon's destroy event; after removal the remaining cells are renumbered
			// from 0 so each icon's stored index again matches its grid position.
			this.itemGridController.removeAt (index);
			int itemCount = this.itemGridController.transform.childCount;
			for (int i = 0; i < itemCount; ++i)
			{
				this.itemGridController.getItemObject(i).GetComponent<ShopItemIcon>().setIndex(i);
			}
			this.itemGridController.reposition ();
			this.itemScrollview.ResetPosition ();
		}


		/// <summary>
		/// Refreshs the setting of bought item count.
		/// </summary>
		public void refreshBuyItemCountAfterPurchasePackage(){
			// Closes the sales popup if it is visible, then fetches purchase records and rebuilds
			// the list, but only if some item in the current category has a purchase limit; at
			// most one request is sent.
			if (null != this._salesPopupObject
			    && this._salesPopupObject.activeInHierarchy) {
				this._salesPopup.gevClose ();
			}

			List <Rs2.Protocol.ShopItemInfo> shopItemList = Singleton<Account>.instance.shopItemList[this._shopCategory];
			for (int i = 0, maxCount = shopItemList.Count; i < maxCount; ++i)
			{
				if (shopItemList[i].buylimit <= 0)
					continue;

				Singleton<Account>.instance.reqGetShopBuyInfos(() => {
					this.refreshShopMenu();
				});
				return;
			}
		}

		/// <summary>
		/// Checkings the itemis free and refresh shop menu.
		/// </summary>
		/// <param name="itemCode">Item code.</param>
		private void checkItemisFreeAndRefreshShopMenu(DataCode.Value itemCode)
		{
			// Picks the refresh a finished purchase needs. A limited item in the current category
			// fetches purchase records and rebuilds, then returns early and skips the Supporter
			// badge update; otherwise a ready free item rebuilds at once.
			List <Rs2.Protocol.ShopItemInfo> shopItemList = Singleton<Account>.instance.shopItemList[this._shopCategory];
			int maxCount = shopItemList.Count;
			for (int i = 0; i < maxCount; i++)
			{
				if (shopItemList[i].shopItemDataCode != itemCode)
					continue;
				if (shopItemList[i].buylimit <= 0)
					continue;

				Singleton<Account>.instance.reqGetShopBuyInfos(() => {
					this.refreshShopMenu();
				});
				return;
			}
			if (this.checkItemisFree(itemCode)) {
				this.refreshShopMenu();
			}
			// While the Supporter category is shown, its menu button updates its new-item badge
			// after every purchase that does not return early.
			if (this._shopCategory == ShopCategory.Supporter) {
				for (int i = 0, maxShopMenuCount = this._shopMenuIcons.Count; i < maxShopMenuCount; ++i) {
					if (this._shopMenuIcons [i].shopCategory == ShopCategory.Supporter) {
						this._shopMenuIcons [i].updateSupporterNewIcon ();
					}
				}
			}
		}

		/// <summary>
		/// Refreshs the shop menu.
		/// </summary>
		public void refreshShopMenu(){
			// Same restart as updateByCategory but with no same-category check.
			if (null != this._updateShopMenuCoroutine) {
				this.StopCoroutine (this._updateShopMenuCoroutine);
				this._updateShopMenuCoroutine = null;
			}
			if (null != this._updateTimeLimitedItemsCoroutine) {
				this.StopCoroutine (this._updateTimeLimitedItemsCoroutine);
				this._updateTimeLimitedItemsCoroutine = null;
			}
			this._updateShopMenuCoroutine = this.StartCoroutine(this.updateShopMenu());
		}

		/// <summary>
		/// Checkings the itemis free.
		/// </summary>
		/// <returns><c>true</c>, if itemis free was checked, <c>false</c> otherwise.</returns>
		/// <param name="itemCode">Item code.</param>
		private bool checkItemisFree(DataCode.Value itemCode)
		{
			// The first cooltime icon with a matching code decides; a code not tracked as a
			// cooltime icon counts as not free.
			int itemCount = this._freeItems.Count;
			for (int i = 0; i < itemCount; i++) {
				if (this._freeItems [i].thisItemCode == itemCode) {
					return this._freeItems[i].isFreeItemReady;
				}
			}
			return false;
		}

		/// <summary>
		/// Reqs the purchase item.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="itemCost">Item cost.</param>
		private void reqBuyItem(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost){			
			// On a failed result the session manager handles the error with the retry callback and
			// nothing is deducted. On success the price is deducted locally, the item is added to
			// the inventory and the list is refreshed.
			MonoSingleton<SessionManager>.instance.buyItem(Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id, shopItemCode, paymentMethod, itemCost,
					(requestResultCode, value, retryCallback)=>{
						if (SessionManager.isOK(requestResultCode) == false){
							MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
							return;
						}

						this.usePaymentMethod(paymentMethod, itemCost);

						Singleton<Account>.instance.addPurchasedItemToInventory(value.item, null);

						this.checkItemisFreeAndRefreshShopMenu(shopItemCode);
					});
		}

		/// <summary>
		/// Reqs the purchase free coupon.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="roleTypeGatcha">If set to <c>true</c> role type gatcha.</param>
		private void reqBuyFreeCoupon(DataCode.Value shopItemCode, PaymentMethod paymentMethod, bool roleTypeGatcha)
		{

			// A free claim deducts nothing. Gold coupons count as normal summons and Cash or
			// SubCash coupons as premium; other methods show no result dialog.
			MonoSingleton<SessionManager>.instance.buyFreeCoupon(Singleton<Account>.instance.id, shopItemCode,
				(requestResultCode, value, retryCallback)=>{
					if (SessionManager.isOK(requestResultCode) == false){
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
						return;
					}
					if (paymentMethod == PaymentMethod.Gold) {
						this.showSummonSupporter (value, false, roleTypeGatcha, shopItemCode, false);
					} else if (paymentMethod == PaymentMethod.Cash || paymentMethod == PaymentMethod.SubCash) {
						this.showSummonSupporter (value, true, roleTypeGatcha, shopItemCode, false);
					}
					// The receive time from the server is stored under the returned shop code, and
					// that code is also the one used for the refresh.
					Singleton<Account>.instance.updateShopBonusReceivedTime((DataCode.Value)value.shopItemCode, value.recvTime);
					this.checkItemisFreeAndRefreshShopMenu((DataCode.Value)value.shopItemCode);
				});
		}

		/// <summary>
		/// Reqs the purchase coupon.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="itemCost">Item cost.</param>
		/// <param name="roleTypeGatcha">If set to <c>true</c> role type gatcha.</param>
		private void reqBuyCoupon(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost, bool roleTypeGatcha)
		{
			// A paid single summon deducts the price locally; Cash and SubCash results are opened
			// as consecutive summons, Gold results are not.
			MonoSingleton<SessionManager>.instance.buyCoupon(Singleton<Account>.instance.id, shopItemCode, paymentMethod, itemCost,
				(requestResultCode, value, retryCallback)=>{
					
					if (SessionManager.isOK(requestResultCode) == false){
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
						return;
					}

					usePaymentMethod (paymentMethod, itemCost);

					if (paymentMethod == PaymentMethod.Gold) {
						this.showSummonSupporter (value, false, roleTypeGatcha, shopItemCode, false);
					} else if (paymentMethod == PaymentMethod.Cash) {
						this.showSummonSupporter (value, true, roleTypeGatcha, shopItemCode, true);
					} else if (paymentMethod == PaymentMethod.SubCash) {
						this.showSummonSupporter (value, true, roleTypeGatcha, shopItemCode, true);
					}

					this.checkItemisFreeAndRefreshShopMenu((DataCode.Value)value.shopItemCode);
				});
		}

		/// <summary>
		/// Reqs the buy 10 coupon.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="itemCost">Item cost.</param>
		private void reqBuy10Coupon(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
		{
			// A ten-card summon deducts locally only when paid with Cash or SubCash, then shows
			// the ten results and refreshes.
			MonoSingleton<SessionManager>.instance.buy10Coupon(Singleton<Account>.instance.id, shopItemCode, paymentMethod, itemCost,
				(requestResultCode, value, retryCallback)=>{
					if (SessionManager.isOK(requestResultCode) == false){
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
						return;
					}
					if (paymentMethod == PaymentMethod.Cash) {
						this.pushGameConfigToUse (ConsumableItemType.Value.Cash, itemCost);
					} else if (paymentMethod == PaymentMethod.SubCash) {
						this.pushGameConfigToUse (ConsumableItemType.Value.SubCash, itemCost);
					}
					this.showSummonSupporterX10 (value, true);
					this.checkItemisFreeAndRefreshShopMenu(shopItemCode);
				});
		}

		/// <summary>
		/// Reqs the buy package.
		/// </summary>
		/// <param name="shopItemCode">Shop item code.</param>
		/// <param name="paymentMethod">Payment method.</param>
		/// <param name="itemCost">Item cost.</param>
		private void reqBuyPackage(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
		{
			// The package request sends only the account and shop code; the price is deducted
			// locally on success, and the goods are announced as sent to the post box, whose
			// indicator is refreshed.
			MonoSingleton<SessionManager>.instance.buyPackage(Singleton<Account>.instance.id, shopItemCode,
				(requestResultCode, value, retryCallback)=>{
					if (SessionManager.isOK( requestResultCode) == false){
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
						return;
					}
					usePaymentMethod (paymentMethod, itemCost);
					this.checkItemisFreeAndRefreshShopMenu(shopItemCode);
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_post_buy_goods") );
					MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updatePost();
				});
		}
	}
}
