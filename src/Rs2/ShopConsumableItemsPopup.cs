/*
 * Shows the consumable entries of the shop's Item category in a scrollable grid and runs the
 * purchases started from them. Only entries matching the consumable type and index given to update
 * are shown. update stores that filter and asks the account for shop items, passing updateItems as
 * the callback that rebuilds the grid. Entries whose start time is still ahead are held back, and
 * a polling coroutine rebuilds the grid once one starts. A second coroutine refreshes timed
 * entries every half second. A purchase goes through a confirmation box, a local balance check and
 * a server request, and success deducts the payment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Rs2.Protocol;
using Facebook.Unity;

namespace Rs2
{
	public class ShopConsumableItemsPopup : MonoBehaviour
	{
		//##############################################################################
		//
		// Instance variables
		//
		//##############################################################################

		[SerializeField] private UIScrollView scrollView;
		[SerializeField] private GridController gridController;
		[SerializeField] private GameObject prefabShopTooltip;
				
		/// <summary>
		/// Filter set by update: _targetType may be Boundary to accept any type, while _targetIndex
		/// must always match.
		/// </summary>
		private ConsumableItemType.Value _targetType;
		private int _targetIndex;
		private Action _callback;
		/// <summary>
		/// Icons with a cooltime, scanned by checkItemisFree to decide whether a purchase costs
		/// nothing; a subset of _timelimitedItems.
		/// </summary>
		private List<ShopItemIcon> _freeItems = new List<ShopItemIcon>();
		/// <summary>
		/// Icons still needing periodic time refreshes; updateTimeLimitedItems drops each one once
		/// its refresh call reports true.
		/// </summary>
		private List<ShopItemIcon> _timelimitedItems = new List<ShopItemIcon>();

		/// <summary>
		/// Reused buffer of positions to drop from _timelimitedItems in one polling pass, kept as a
		/// field so the buffer is not reallocated on each tick.
		/// </summary>
		private List<int> _timeLimitedItemIndicesToRemove = new List<int>();
		/// <summary>
		/// Shop infos whose start time is still in the future; they get no icon until
		/// updatePreparedItems triggers a rebuild.
		/// </summary>
		private List<ShopItemInfo> _preparedItems = new List<ShopItemInfo>();

		/// <summary>
		/// Handles for the two polling loops, kept so the loops can be stopped before a rebuild;
		/// null means not running.
		/// </summary>
		private Coroutine _updateTimeLimitedItemsCoroutine;
		private Coroutine _updatePreparedItemsCoroutine;

		public delegate void dRefreshTicketCount();
		public dRefreshTicketCount refreshTickCount;
		
		//##############################################################################
		//
		// Instance methods
		//
		//##############################################################################
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool isSameConsumableItemType(DataCode.Value targetItemCode)
		{
			// Boundary acts as a wildcard for the type, so e.g. (Boundary, 3) accepts any
			// consumable with index 3, while (Gold, 3) also needs the type to be Gold.
			if (_targetType != ConsumableItemType.Value.Boundary)
			{
				if (_targetType != ConsumableItemCode.getType(targetItemCode))
				{
					return false;
				}
			}
			
			if (_targetIndex != ConsumableItemCode.getIndex(targetItemCode))
			{
				return false;
			}
			
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void updateItems()
		{
			// Clears the grid and all three lists so a rebuild never keeps stale icons or infos
			// from an earlier pass.
			gridController.removeAllItem();
			
			_freeItems.Clear();
			_timelimitedItems.Clear();
			_preparedItems.Clear();

			var shopItemList = Singleton<Account>.instance.shopItemList[ShopCategory.Item];
			var now = TimeManager.serverTimeUTC;

			// Counts only entries actually added, so grid indices stay contiguous even when
			// entries are skipped or held back.
			int menuIndex = 0;

			int listCount = shopItemList.Count;
			for (int i = 0; i < listCount; ++i)
			{
				var shopItemInfo = shopItemList[i];

				var targetItemCode =  BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance
				   .getTemplate(shopItemInfo.shopItemDataCode).targetItemCode;

				if (DataCode.getCodeType(targetItemCode) != CodeType.Value.ConsumableItem)
				{
					continue;
				}

				if (!isSameConsumableItemType(targetItemCode))
				{
					continue;
				}
				
				// Entries without a start time are always shown; timed ones are held back while
				// pending and dropped once isOnShop reports them off the shop.
				if (shopItemInfo.hasStartTime)
				{
					TimeSpan timeSpan = shopItemInfo.startTimeUTC.Subtract(now);

					if (timeSpan.Ticks > 0)
					{
						_preparedItems.Add(shopItemInfo);
						continue;
					}

					if (!shopItemInfo.isOnShop(now))
					{
						continue;
					}
				}

				addShopItem(index : menuIndex, shopItemInfo : shopItemInfo, utcNow : now);
				++menuIndex;
			}

			gridController.reposition();
			scrollView.ResetPosition();

			// Each loop starts only when it has work, so an untimed list runs no coroutine.
			if (_timelimitedItems.Count > 0)
			{
				_updateTimeLimitedItemsCoroutine = StartCoroutine(updateTimeLimitedItems());
			}

			if (_preparedItems.Count > 0)
			{
				_updatePreparedItemsCoroutine = StartCoroutine(updatePreparedItems());
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void addShopItem(int index, ShopItemInfo shopItemInfo
		                       , DateTime utcNow)
		{
			var shopItemObject = gridController.addItem(false);
			var shopItemIcon = shopItemObject.GetComponent<ShopItemIcon>();

			shopItemIcon.setIndex(index);
			shopItemIcon.updateShopItem(shopItemInfo, utcNow);
			// Both handlers are subscribed once per icon; updateItems clears the grid before each
			// rebuild.
			shopItemIcon.eventPurchasePopup += purchaseItemPopup;
			shopItemIcon.eventDestroyThis += removeItem;

			var shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance
															.getTemplate(shopItemInfo.shopItemDataCode);
			
			// A cooltime, a start/end window or a discount makes the icon's display depend on
			// time, so it joins the polled list after one immediate refresh.
			if (shopItemTemplate.hasCooltime
			    || shopItemInfo.hasStartEndTime
			    || shopItemInfo.hasDiscount)
			{
				shopItemIcon.needUpdateShopItemTime(utcNow);
				_timelimitedItems.Add(shopItemIcon);

				if (shopItemTemplate.hasCooltime)
				{
					_freeItems.Add(shopItemIcon);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void purchaseItemPopup(DataCode.Value shopItemCode, bool hasDiscount, int ratio)
		{
			var shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance
															.getTemplate(shopItemCode);

			// Real-money items go straight to in-app purchase and return early, so they skip the
			// pay box and the follow-up mileage or shard menus.
			if (shopItemTemplate.isRealMoneyItem)
			{
				Singleton<InAppPurchaseManager>.instance.purchase(shopItemTemplate);
				return;
			}

			var commonPayBox = MonoSingleton<CommonPayBox>.instance;

			if (shopItemTemplate.hasSubPaymentMethod)
			{
				uint cost1 = shopItemTemplate.itemCost;
				uint cost2 = shopItemTemplate.itemCost2;

				if (hasDiscount)
				{
					// Applies the discount percentage and rounds down: itemCost 7 with ratio 15
					// gives 700 * 85 / 10000 = 5.95, floored to 5.
					cost1 = (uint) Mathf.FloorToInt((shopItemTemplate.itemCost * 100) * (100 - ratio) / 10000f);
					cost2 = (uint) Mathf.FloorToInt((shopItemTemplate.itemCost2 * 100) * (100 - ratio) / 10000f);
				}

				// A ready free item overrides any discount and makes both costs zero.
				if (checkItemisFree(shopItemCode))
				{
					cost1 = 0;
					cost2 = 0;
				}

				// The lambda captures the costs computed above, so the amount charged is fixed
				// when the box opens, not when the button is clicked.
				Action<PaymentMessageBoxAction> multipleMessageAction = clickedType =>
				{ 
					if (clickedType == PaymentMessageBoxAction.UsePaymentType1)
					{
						purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, cost1);
					}
					else if (clickedType == PaymentMessageBoxAction.UsePaymentType2)
					{
						purchaseItem(shopItemCode, shopItemTemplate.paymentMethod2, cost2);
					}
				};

				commonPayBox.multiplePurchaseItem(shopItemTemplate.targetItemCode
					, shopItemTemplate.paymentMethod, cost1
					, shopItemTemplate.paymentMethod2, cost2
					, L10n.getDataCodeName(shopItemTemplate.shopItemCode)
					, L10n.getDataCodeDesc(shopItemTemplate.shopItemCode)
					, multipleMessageAction, null);
			}
			else
			{
				uint changedCost = shopItemTemplate.itemCost;

				if (hasDiscount)
				{
					changedCost = (uint) Mathf.FloorToInt((shopItemTemplate.itemCost * 100) * (100 - ratio) / 10000f);
				}

				if (checkItemisFree(shopItemCode))
				{
					changedCost = 0;
				}

				Action<PaymentMessageBoxAction> messageAction = clickedType =>
				{ 
					if (clickedType == PaymentMessageBoxAction.PurchaseOk)
					{
						purchaseItem(shopItemCode, shopItemTemplate.paymentMethod, changedCost);
					}
				};

				commonPayBox.purchaseItem(shopItemTemplate.targetItemCode
					, shopItemTemplate.paymentMethod, changedCost
					, L10n.getDataCodeName(shopItemTemplate.shopItemCode)
					, L10n.getDataCodeDesc(shopItemTemplate.shopItemCode)
					, messageAction, null, true, 0, string.Empty);
			}

			// Opens a category menu after the pay box: for Supporter coupons, a Gold-paid
			// ItemCoupon shows the normal mileage reward and any other payment the premium one;
			// ItemCoupon10 always shows premium.
			if (shopItemTemplate.shopCategoty == ShopCategory.Supporter)
			{
				var targetType = ConsumableItemCode.getType(shopItemTemplate.targetItemCode);
				bool requireSubCash = (shopItemTemplate.paymentMethod == PaymentMethod.Gold);

				if (targetType == ConsumableItemType.Value.ItemCoupon)
				{
					if (requireSubCash)
					{
						commonPayBox.showMileageMenu(PropertyTable.normalMileageReward, false);
					}
					else
					{
						commonPayBox.showMileageMenu(PropertyTable.premiumMileageReward, true);
					}
				}
				else if (targetType == ConsumableItemType.Value.ItemCoupon10)
				{
					commonPayBox.showMileageMenu(PropertyTable.premiumMileageReward, true);
				}
			}
			else if (shopItemTemplate.shopCategoty == ShopCategory.Equipment
			         || shopItemTemplate.shopCategoty == ShopCategory.ManaShard)
			{
				commonPayBox.showManashardMenu();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void removeItem(int index)
		{
			// After removal every remaining child is renumbered, so each icon's stored index again
			// equals its grid position for later removals.
			gridController.removeAt(index);

			int itemCount = gridController.transform.childCount;
			for (int i = 0; i < itemCount; ++i)
			{
				var shopItemIcon = gridController.getItemObject(i).GetComponent<ShopItemIcon>();

				shopItemIcon.setIndex(i);
			}

			gridController.reposition();
			scrollView.ResetPosition();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void checkItemisFreeAndRefreshShopMenu(DataCode.Value itemCode)
		{
			// Only a purchase of a ready free item rebuilds the list; other purchases leave the
			// grid as it is.
			if (checkItemisFree(itemCode))
			{
				refreshShopMenu();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void refreshShopMenu()
		{
			// The time-limited loop is stopped first because updateItems clears _timelimitedItems
			// and may start a new loop.
			if (_updateTimeLimitedItemsCoroutine != null)
			{
				StopCoroutine(_updateTimeLimitedItemsCoroutine);
				_updateTimeLimitedItemsCoroutine = null;
			}
			
			updateItems();			
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool checkItemisFree(DataCode.Value itemCode)
		{
			// The first icon with the code decides; a code with no cooltime icon returns false, so
			// the item is charged normally.
			int count = _freeItems.Count;

			for (int i = 0; i < count; ++i)
			{
				if (_freeItems[i].thisItemCode == itemCode)
				{
					return _freeItems[i].isFreeItemReady;
				}
			}
			
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool checkPrice(PaymentMethod paymentMethod, uint itemCost)
		{
			var account = Singleton<Account>.instance;
			bool hasEnoughPayment = account.hasEnoughPayment(paymentMethod, itemCost);
			
			// On a shortfall the account shows its own message, and the purchase stops before any
			// server request.
			if (!hasEnoughPayment)
			{
				account.notEnoughPaymentMessage(paymentMethod);				
				return false;
			}

			return hasEnoughPayment;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void purchaseItem(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
		{
			if (!checkPrice(paymentMethod, itemCost))
			{
				return;
			}

			reqBuyItem(shopItemCode, paymentMethod, itemCost);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void pushGameConfigToGain(ConsumableItemType.Value type, uint amount)
		{		
			MonoSingleton<ContentManager>.instance.pushGameConfig(type, amount);
		}
	
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void pushGameConfigToUse(ConsumableItemType.Value type, uint amount)
		{
			MonoSingleton<ContentManager>.instance.pushGameConfigToUse(type, amount);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void usePaymentMethod(PaymentMethod paymentMethod, uint amount)
		{
			// Runs only after the server confirms the purchase, so local balances change only for
			// accepted buys; Cash, Gold and SubCash go through ContentManager, shard types are
			// decremented on the account directly.
			switch (paymentMethod)
			{
			case PaymentMethod.Cash:
				pushGameConfigToUse(ConsumableItemType.Value.Cash, amount);
				break;
			case PaymentMethod.Gold:
				pushGameConfigToUse(ConsumableItemType.Value.Gold, amount);
				break;
			case PaymentMethod.ArmorShard:
				Singleton<Account>.instance.decreaseArmorShard(amount);
				break;
			case PaymentMethod.WeaponShard:
				Singleton<Account>.instance.decreaseWeaponShard(amount);
				break;
			case PaymentMethod.AccessoryShard:
				Singleton<Account>.instance.decreaseAccessoryShard(amount);
				break;
			case PaymentMethod.SubCash:
				pushGameConfigToUse(ConsumableItemType.Value.SubCash, amount);
				break;
			// Real money spends nothing here; real-money purchases never reach this path.
			case PaymentMethod.RealMoney:
			default:
				break;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void reqBuyItem(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost)
		{
			MonoSingleton<SessionManager>.instance.buyItem(
				   Singleton<Account>.instance.id
				 , Singleton<Account>.instance.activeAvatar.id
				 , shopItemCode
				 , paymentMethod
				 , itemCost					
				 , (requestResultCode, value, retryCallback) =>
			{
				// On success the cost is deducted locally, the item is added to the inventory, and
				// the list may be rebuilt; failures go to the session's shared error handling with
				// its retry callback.
				if (SessionManager.isOK(requestResultCode))
				{
					usePaymentMethod(paymentMethod, itemCost);
					
					Singleton<Account>.instance.addPurchasedItemToInventory(value.item);
					checkItemisFreeAndRefreshShopMenu(shopItemCode);
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void update(ConsumableItemType.Value targetType, int targetIndex, Action callback = null)
		{
			// Filter and callback are stored before the request because updateItems and gevClose
			// read them later.
			_targetType = targetType;
			_targetIndex = targetIndex;
			_callback = callback;
			
			Singleton<Account>.instance.reqGetShopItemsEnterShopMenu(updateItems);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IEnumerator updateTimeLimitedItems()
		{
			bool quit = false;
			DateTime now;
			var waitMomentary = new WaitForSeconds(0.5f);
					
			while (true)
			{
				now = TimeManager.serverTimeUTC;
				// quit starts true and is ANDed with each result, so the loop ends only in a pass
				// where every remaining icon reported true; an empty list ends it at once.
				quit = true;

				_timeLimitedItemIndicesToRemove.Clear();

				int itemCount = _timelimitedItems.Count;

				for (int i = 0; i < itemCount; ++i)
				{
					var gotUpdate = _timelimitedItems[i].needUpdateShopItemTime(now);
					
					if (gotUpdate)
					{
						_timeLimitedItemIndicesToRemove.Add(i);
					}

					quit &= gotUpdate;
				}
				
				// Removes from the back so earlier positions stay valid: with hits at 1 and 3,
				// index 3 goes first, then 1.
				int count = _timeLimitedItemIndicesToRemove.Count - 1;
				for (int i = count; i >= 0; --i)
				{
					_timelimitedItems.RemoveAt(_timeLimitedItemIndicesToRemove[i]);
				}

				if (quit)
				{
					break;
				}

				yield return waitMomentary;
			}

			// Clears its own handle on exit so refreshShopMenu does not stop a finished loop.
			if (_updateTimeLimitedItemsCoroutine != null)
			{
				StopCoroutine(_updateTimeLimitedItemsCoroutine);
				_updateTimeLimitedItemsCoroutine = null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IEnumerator updatePreparedItems()
		{
			DateTime now;
			var waitMomentary = new WaitForSeconds(0.5f);
			bool showTimeLimitedItems = false;

			while (true)
			{
				now = TimeManager.serverTimeUTC;
				showTimeLimitedItems = false;
				
				// Checks whether any held-back entry has reached its start time, leaving at the
				// first one found.
				for (int i = 0, itemCount = _preparedItems.Count; i < itemCount; ++i)
				{
					TimeSpan timeSpan = _preparedItems[i].startTimeUTC.Subtract(now);
					
					if (timeSpan.Ticks > 0)
					{
						continue;
					}

					showTimeLimitedItems = true;
					break;
				}

				if (!showTimeLimitedItems)
				{
					yield return waitMomentary;
					continue;
				}

				// The handle is cleared before updateItems because that call may start a new
				// prepared-items loop and store its handle here, which clearing afterwards would
				// lose.
				if (_updatePreparedItemsCoroutine != null)
				{
					StopCoroutine(_updatePreparedItemsCoroutine);
					_updatePreparedItemsCoroutine = null;
				}

				if (_updateTimeLimitedItemsCoroutine != null)
				{
					StopCoroutine(_updateTimeLimitedItemsCoroutine);
					_updateTimeLimitedItemsCoroutine = null;
				}
				
				// A full rebuild, not a single insert, places newly started entries among the
				// shown ones and sorts the rest back into _preparedItems.
				updateItems();

				break;
			}
		}
	
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void gevClose()
		{
			// Both optional listeners are called before the popup is deactivated, with
			// refreshTickCount first.
			if (refreshTickCount != null)
			{
				refreshTickCount();
			}

			if (_callback != null)
			{
				_callback();
			}

			gameObject.SetActive(false);
		}
	}
}
