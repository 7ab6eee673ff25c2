using System;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Shop entry for one offer of the consumable and summon shops: icon, name, price and the
	/// new, hot, sale and time-limited marks. A tap raises eventPurchasePopup with the offer's code
	/// and its current discount. Offers with a free-summon cooldown, a sale window or a time limit
	/// are ticked by their shop through needUpdateShopItemTime.
	/// </summary>
	public class ShopItemIcon : MonoBehaviour
	{
		[SerializeField]
		private GUIShopItemIcon guiLinker;

		/// <summary>
		/// Arguments: the offer code, whether a discount runs now and its ratio in percent.
		/// </summary>
		public event Action<DataCode.Value, bool, int> eventPurchasePopup;

		/// <summary>
		/// Raised with this icon's index when its sale time has run out, so the shop removes it.
		/// </summary>
		public event Action<int> eventDestroyThis;

		public Action<DataCode.Value> showPackageItemList;

		public DataCode.Value thisItemCode { get; private set; }

		/// <summary>
		/// True once the free summon cooldown of this offer is over; offers without a cooldown stay
		/// false.
		/// </summary>
		public bool isFreeItemReady { get; private set; }

		private int _index;
		private Rs2.Protocol.ShopItemInfo _shopItemInfo;
		private ShopItemTemplate _thisItemTemplate;

		public void setIndex(int index)
		{
			_index = index;
		}

		/// <summary>
		/// The offer code is stored before the template lookup, so a tap still reports it even when
		/// no template exists; in that case the rest of the entry is left as it was.
		/// </summary>
		public void updateShopItem(Rs2.Protocol.ShopItemInfo shopItemInfo, DateTime utcNow)
		{
			_shopItemInfo = shopItemInfo;
			thisItemCode = shopItemInfo.shopItemDataCode;
			isFreeItemReady = false;
			_thisItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(thisItemCode);
			if (_thisItemTemplate == null)
			{
				return;
			}

			guiLinker.itemIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(_thisItemTemplate.atlasName);
			guiLinker.itemIcon.spriteName = _thisItemTemplate.iconName;
			guiLinker.itemName.text = L10n.getDataCodeName(thisItemCode);
			guiLinker.itemDesc.text = L10n.getDataCodeDesc(thisItemCode);

			guiLinker.packageDetailInfoButton.SetActive(DataCode.getCodeType(_thisItemTemplate.targetItemCode) == CodeType.Value.PackageGroup);
			guiLinker.newIcon.SetActive(shopItemInfo.isNew(utcNow));
			guiLinker.hotProduct.SetActive(shopItemInfo.isHotItem);
			guiLinker.freeSummon.SetActive(false);
			guiLinker.limitedTimeProduct.SetActive(false);
			guiLinker.saleProduct.SetActive(false);

			setItemPaymentInfo(isOnDiscount(utcNow));

			// The description is laid out around the progress bar only when one is shown.
			bool hasProgressBar = _thisItemTemplate.hasCooltime || shopItemInfo.hasStartEndTime;
			guiLinker.itemDesc.pivot = hasProgressBar ? guiLinker.itemDescPivot_WithProgressBar : guiLinker.itemDescPivot_NoProgressBar;
			guiLinker.itemDesc.height = hasProgressBar ? guiLinker.itemDescHeight_WithProgressBar : guiLinker.itemDescHeight_NoProgressBar;
			Vector3 position = guiLinker.itemDesc.transform.localPosition;
			position.y = hasProgressBar ? guiLinker.itemDescPosY_WithProgressBar : guiLinker.itemDescPosY_NoProgressBar;
			guiLinker.itemDesc.transform.localPosition = position;
		}

		/// <summary>
		/// Refreshes the cooldown, time-limit and sale counters for utcNow. Returns true when none
		/// of them needs further ticks: the free summon is ready, the sale has ended and the time
		/// limit (if any) has run out, in which case eventDestroyThis is raised.
		/// </summary>
		public bool needUpdateShopItemTime(DateTime utcNow)
		{
			if (_thisItemTemplate == null || _shopItemInfo == null)
			{
				return true;
			}

			bool done = true;
			if (_thisItemTemplate.hasCooltime)
			{
				done &= updateCooltime(utcNow);
			}
			if (_shopItemInfo.hasDiscount)
			{
				done &= updateDiscount(utcNow);
			}
			if (_shopItemInfo.hasStartEndTime)
			{
				done &= updateLimitedTime(utcNow);
			}
			return done;
		}

		private bool updateCooltime(DateTime utcNow)
		{
			// The cooldown counts in minutes from the last free summon; with no record it is over.
			DateTime receivedTime = Singleton<Account>.instance.getShopBonusReceivedTime(thisItemCode);
			TimeSpan cooltime = new TimeSpan(0, _thisItemTemplate.getCooltime, 0);
			TimeSpan remain = TimeSpan.Zero;
			if (receivedTime != DateTime.MinValue)
			{
				remain = receivedTime.ToUniversalTime().Add(cooltime) - utcNow;
			}

			guiLinker.freeSummon.SetActive(true);
			if (remain.Ticks <= 0)
			{
				isFreeItemReady = true;
				guiLinker.freeTime.text = string.Empty;
				guiLinker.timeProgress.value = 1f;
				return true;
			}

			isFreeItemReady = false;
			guiLinker.freeTime.text = toTimeText(remain);
			guiLinker.timeProgress.value = (cooltime.Ticks > 0) ? 1f - (float)remain.Ticks / cooltime.Ticks : 1f;
			return false;
		}

		private bool updateDiscount(DateTime utcNow)
		{
			bool onDiscount = isOnDiscount(utcNow);
			guiLinker.saleProduct.SetActive(onDiscount);
			setItemPaymentInfo(onDiscount);
			if (!onDiscount)
			{
				// Before the sale starts the icon keeps waiting for it; after it ends nothing is left.
				return utcNow >= _shopItemInfo.discountEndTimeUTC;
			}

			TimeSpan total = _shopItemInfo.discountEndTimeUTC - _shopItemInfo.discountStartTimeUTC;
			TimeSpan remain = _shopItemInfo.discountEndTimeUTC - utcNow;
			guiLinker.saleRatioLabel.text = string.Format("{0}%", _shopItemInfo.discount);
			guiLinker.saleTimeLabel.text = toTimeText(remain);
			guiLinker.saleTimeProgress.value = (total.Ticks > 0) ? (float)remain.Ticks / total.Ticks : 0f;
			return false;
		}

		private bool updateLimitedTime(DateTime utcNow)
		{
			TimeSpan remain = _shopItemInfo.endTimeUTC - utcNow;
			if (remain.Ticks <= 0)
			{
				guiLinker.limitedTimeProduct.SetActive(false);
				if (eventDestroyThis != null)
				{
					eventDestroyThis(_index);
				}
				return true;
			}

			TimeSpan total = _shopItemInfo.endTimeUTC - _shopItemInfo.startTimeUTC;
			guiLinker.limitedTimeProduct.SetActive(true);
			guiLinker.limitedTimeLabel.text = toTimeText(remain);
			guiLinker.limitedTimeProgress.value = (total.Ticks > 0) ? (float)remain.Ticks / total.Ticks : 0f;
			return false;
		}

		private bool isOnDiscount(DateTime utcNow)
		{
			return _shopItemInfo.hasDiscount && _shopItemInfo.isOnDiscount(utcNow) && _shopItemInfo.discount > 0;
		}

		/// <summary>
		/// One price shows alone; an offer with a second payment method shows both. A running
		/// discount lowers the price as the purchase popup does: floor(cost * (100 - ratio) / 100).
		/// </summary>
		private void setItemPaymentInfo(bool onDiscount)
		{
			int ratio = onDiscount ? _shopItemInfo.discount : 0;
			if (_thisItemTemplate.hasSubPaymentMethod)
			{
				guiLinker.singlePaymentObject.SetActive(false);
				guiLinker.multiPaymentObject.SetActive(true);
				setPayment(guiLinker.mainPaymentInfo, _thisItemTemplate.paymentMethod, _thisItemTemplate.itemCost, ratio);
				setPayment(guiLinker.subPaymentInfo, _thisItemTemplate.paymentMethod2, _thisItemTemplate.itemCost2, ratio);
				return;
			}

			guiLinker.singlePaymentObject.SetActive(true);
			guiLinker.multiPaymentObject.SetActive(false);
			setPayment(guiLinker.singlePaymentInfo, _thisItemTemplate.paymentMethod, _thisItemTemplate.itemCost, ratio);

			// A matching entry in singlePaymentOffset places the price for its payment method.
			for (int i = 0; i < guiLinker.singlePaymentOffset.Length; i++)
			{
				if (_thisItemTemplate.paymentMethod != guiLinker.singlePaymentOffset[i].paymentMethod)
				{
					continue;
				}
				guiLinker.singlePaymentObject.transform.localPosition = new Vector3(guiLinker.singlePaymentOffset[i].offset.x, guiLinker.singlePaymentOffset[i].offset.y, 0f);
				break;
			}
		}

		private void setPayment(GUIPaymentInfo paymentInfo, PaymentMethod paymentMethod, uint cost, int ratio)
		{
			uint price = (ratio > 0) ? (uint)Mathf.FloorToInt(cost * (100 - ratio) / 100f) : cost;
			paymentInfo.itemCost.text = L10n.toIntString(price);
			paymentInfo.paymentIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcItem");
			paymentInfo.paymentIcon.spriteName = IconPayment.getPaymentIcon(paymentMethod);
		}

		/// <summary>
		/// Hours keep counting past a day, e.g. 26 hours 3 minutes 4 seconds reads "26:03:04".
		/// </summary>
		private static string toTimeText(TimeSpan remain)
		{
			return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
		}

		public void gevClicked()
		{
			if (eventPurchasePopup == null || _shopItemInfo == null)
			{
				return;
			}
			bool onDiscount = isOnDiscount(TimeManager.serverTimeUTC);
			eventPurchasePopup(thisItemCode, onDiscount, onDiscount ? _shopItemInfo.discount : 0);
		}

		public void gevShowDetailInfo()
		{
			if (showPackageItemList != null)
			{
				showPackageItemList(thisItemCode);
			}
		}
	}
}
