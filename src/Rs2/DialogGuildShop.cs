/*
 * Runs the guild shop dialog. On opening it reads account state (today's refresh count, guild
 * coin, shop level) and builds one grid row per shop template, sorted by slot. Each row's
 * bought-today count comes from the account's shop buy list. A one-second coroutine counts down to
 * the next server midnight, then re-requests buy infos, and that callback reopens the dialog.
 * Purchases and refreshes go through a payment box and then a session request, whose callback
 * updates the account cache and the labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
    public class DialogGuildShop : MonoBehaviour
    {
		
		[SerializeField]
		GridController gridCtrlr;

		[SerializeField]
		UIScrollView scrollView;
        [SerializeField]
        GuildShopGUI guiLinker;
        public GUIHelpPage guiHelpPage;

        /// <summary>
        /// Filled once from the data table and kept across opens; sorted in place each time the
        /// rows are rebuilt.
        /// </summary>
        List<GuildShopTemplate> _guildShopTemplate = null;
        /// <summary>
        /// Row components on the grid, in the same order as the sorted templates; lookups by code
        /// scan it from the start.
        /// </summary>
        List<GuildShopItem> _guildShopItem = null;
        /// <summary>
        /// Next server midnight: a server time of 14:30 on any day gives 00:00 of the following
        /// day.
        /// </summary>
        DateTime _shopRefreshTime;
        /// <summary>
        /// Refreshes used today; it limits further refreshes and sets the cost doubling in
        /// gevRefresh.
        /// </summary>
        int _refreshcount = 0;

        Coroutine _updateCorutine = null;
        private HelpPage helpPage;

        /// <summary>
        /// initialization must run before shopItemUpdate, because updateContents relies on the
        /// lists it allocates.
        /// </summary>
        public void openGuildShopPopup() 
		{
			initialization();
			shopItemUpdate();
        }

		void initialization()
		{
            var account = Singleton<Account>.instance;

            guiLinker.titlebar.text = string.Format("Lv{0} {1}", account.guild.guildInfo.getGuildObjectLevel(GuildHallItemType.GuildShop), L10n.getText("txt_ui_guild_shop"));

		    var now = TimeManager.serverTime;
		    // Drops the time of day so that adding one day lands exactly on midnight.
		    DateTime serverDate = new DateTime(now.Year, now.Month, now.Day);
	        _shopRefreshTime = serverDate.AddDays(1);
            _refreshcount = account.guildShopRefreshCount;
            guiLinker.coin.text = L10n.toIntString(account.guildCoin);

            // Only DayOfYear is compared, so a stored refresh time with today's day number keeps
            // the count; any other day resets it to 0.
            if (account.guildShopRefreshTime.DayOfYear != TimeManager.serverTime.DayOfYear) _refreshcount = 0;

            int refreshMax = (int)PropertyTable.getUint32("count.max.guild.store.refresh");
            // Shows refreshes left, e.g. a maximum of 3 with 1 used shows 2.
            guiLinker.refreshButton.text = string.Format(L10n.getText("txt_ui_totalwar_shop_refresh"), refreshMax - _refreshcount);

			if(_guildShopTemplate == null) {
				_guildShopTemplate = new List<GuildShopTemplate>();

				foreach ( GuildShopTemplate template in BaseDataTable<GuildShopTable, GuildShopTemplate, DataCode.Value>.instance.templates) {
					_guildShopTemplate.Add( template );
				}
			}

			if (_guildShopItem == null) {
                _guildShopItem = new List<GuildShopItem>();
			}
		}
			
		/// <summary>
		/// Clears and rebuilds every row, so old rows and their event subscriptions go away with
		/// removeAllItem.
		/// </summary>
		void updateContents () 
		{
			GameObject obj;
			GuildShopItem item;
			int count = 0;
			DateTime timer;
			DateTime now;

            _guildShopItem.Clear();
			gridCtrlr.removeAllItem();

            _guildShopTemplate.Sort(sortByOrderNum);
			var dic = Singleton<Account>.instance.shopbuyItemList;

            for (int i = 0; i < _guildShopTemplate.Count; i++) {
				obj = gridCtrlr.addItem( false );
				item = obj.GetComponent<GuildShopItem>();
				count = 0;

				if (dic.ContainsKey (_guildShopTemplate [i].guildShopCode)) {
					timer = dic [_guildShopTemplate [i].guildShopCode].endTime;
					now = TimeManager.serverTime;

					// A purchase record counts only if its end time falls on today's day number;
					// otherwise the row shows 0 bought.
					if(timer.DayOfYear == now.DayOfYear) {
						count = dic [_guildShopTemplate [i].guildShopCode].buycount;
					}
				}

				item.setItem (_guildShopTemplate [i], count);
				// Each new row forwards its purchase event to selectedItem along with the template
				// and the bought count.
				item.eventpurchaseItem += selectedItem;
				_guildShopItem.Add(item);
			}
			gridCtrlr.reposition();
		}

        /// <summary>
        /// Sorts ascending by shopItemSlot and returns 0 on ties; List.Sort is unstable, so rows
        /// with equal slots may swap between rebuilds.
        /// </summary>
        int sortByOrderNum(GuildShopTemplate lhv, GuildShopTemplate rhv)
        {
            if (lhv.shopItemSlot < rhv.shopItemSlot) return -1;
            else if (lhv.shopItemSlot > rhv.shopItemSlot) return 1;
            return 0;
        }
		
		IEnumerator updateRefreshTimer()
		{
			var oneSecond = new WaitForSeconds(1);

			while (true)
			{
				yield return oneSecond;

				DateTime now = TimeManager.serverTime;
				TimeSpan restTime;

				// Past midnight, the timer asks for fresh buy infos and ends; the reopen in that
				// callback starts a new timer.
				if(now > _shopRefreshTime) 
				{
					reqShopBuyInfos();
					break;
				}
				else 
				{
					restTime = _shopRefreshTime - now;
					// Formats the remaining span, e.g. 1 h 5 min 9 s left shows 01:05:09.
					guiLinker.timer.text = string.Format("{0:00}:{1:00}:{2:00}", restTime.Hours, restTime.Minutes, restTime.Seconds);
				}
			}


		}
        
        /// <summary>
        /// Returns null when no row has the code.
        /// </summary>
        GuildShopItem getShopItem(DataCode.Value code)
        {
            int i = 0;
            for (; i < _guildShopItem.Count; ++i)
            {
                if (_guildShopItem[i].shopCode == code) return _guildShopItem[i];
            }

            return null;
        }

		GuildShopItem  getShopItemByTarget(DataCode.Value code)
		{
			int i = 0;
			for (; i < _guildShopItem.Count; ++i)
			{
				if (_guildShopItem[i].targetCode == code) return _guildShopItem[i];
			}

			return null;
		}

		void shopItemUpdate()
		{
			if(_updateCorutine != null) StopCoroutine(_updateCorutine);

			updateContents ();
			_updateCorutine = StartCoroutine(updateRefreshTimer());
		}

        /// <summary>
        /// Returns false as soon as any template has a positive buy count whose end time is 0 days
        /// from server time, so a purchase today blocks refreshing.
        /// </summary>
        bool isRefreshshop ()
		{
			var dic = Singleton<Account>.instance.shopbuyItemList;
			Rs2.Protocol.ShopBuyItemInfo shopItemInfo;
			int count = 0;

			for (int i =0; i < _guildShopTemplate.Count; i++) {
				if (dic.ContainsKey (_guildShopTemplate [i].guildShopCode)) {
					shopItemInfo = dic [_guildShopTemplate [i].guildShopCode];
					count = shopItemInfo.buycount;
						
					if (count > 0) {
						if( TimeManager.dateDiffWithServerTime(shopItemInfo.endTime) == 0 ) {
							return false;
						}
					}
				}
			}

		    return true;
        }

        #region help
        /// <summary>
        /// Stops the countdown so it cannot request buy infos and reopen a hidden dialog.
        /// </summary>
        public void gevClose()
        {
			if(_updateCorutine != null) StopCoroutine(_updateCorutine);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds the help page from its prefab on first use and afterwards only resets it to page
        /// 0. If AddChild yields null, helpPage stays null and the next call tries again.
        /// </summary>
        public void gevHelpPage()
        {
            if (helpPage == null)
            {
                var prefab = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab(guiHelpPage.prefabName);
                var helpPageObject = NGUITools.AddChild(guiHelpPage.addRoot, prefab);
                if (helpPageObject != null)
                {
                    helpPage = helpPageObject.GetComponent<HelpPage>();
                    helpPage.initialize(Rs2.Protocol.TutorialCategory.guildShop, 0);
                }
            }
            else
            {
                helpPage.setStartPage(0);
                helpPage.gameObject.SetActive(true);
            }
        }
        #endregion

        #region request
        void reqBuyShopItem(GuildShopTemplate shopItemTemp) 
		{
			MonoSingleton<SessionManager>.instance.buyGuildShopItem( Singleton<Account>.instance.id, Singleton<Account>.instance.guild.guildId, shopItemTemp.guildShopCode, (rqc, value, retry) => {
				
				if( SessionManager.isOK( rqc ) ) {
                    // The server's buycount is written into the matching row; if the row is gone,
                    // the account cache and coin label are left untouched.
                    var template = getShopItem( shopItemTemp.guildShopCode);
					if(template != null)
					{
						template.setItem(shopItemTemp, (int)value.buycount);

                        // With no cached record for this code, a full buy-info request is made,
                        // which reopens the dialog; otherwise the cached record is updated
                        // locally.
                        if(Singleton<Account>.instance.shopbuyItemList.ContainsKey(template.shopCode) == false)
                        {
                            reqShopBuyInfos();
                        }
                        else
                        {
                            Singleton<Account>.instance.shopbuyItemList[template.shopCode].buycount = (short)value.buycount;
                            // Stamps the record with the current time, so the same-day checks in
                            // updateContents and isRefreshshop treat this purchase as today's.
                            Singleton<Account>.instance.shopbuyItemList[template.shopCode].endTimeUTC = TimeManager.serverTimeUTC;
                        }

						Singleton<Account>.instance.setGuildCoin((uint)value.guildCoin);
                        guiLinker.coin.text = L10n.toIntString(value.guildCoin);
					}
				}
				else {
					MonoSingleton<SessionManager>.instance.requestErrorAction( rqc, retry, null );
				}
			} );		
		}

		void reqRefreshShopItem(bool subcash, uint sumcost, uint sumsubcost)
		{
			PaymentMethod type = subcash ? PaymentMethod.SubCash : PaymentMethod.Cash;
			MonoSingleton<SessionManager>.instance.refreshGuildShop(Singleton<Account>.instance.id, type, (rqc, value, retry) => {

				if( SessionManager.isOK(rqc) ) {

					ConsumableItemType.Value type2 = subcash ? ConsumableItemType.Value.SubCash : ConsumableItemType.Value.Cash;
					var sum = subcash ? sumsubcost : sumcost;
					
					// Reports the amount paid in the currency the user chose.
					MonoSingleton<ContentManager>.instance.pushGameConfigToUse( type2, sum );
					var appaccount = Singleton<Account>.instance;
					appaccount.guildShopRefreshTime = TimeManager.serverTime;
					// The server result becomes the new refresh count, both in the account and
					// locally.
					appaccount.guildShopRefreshCount = (short)value.result;
					_refreshcount = (short)value.result;
					int refreshMax = (int)PropertyTable.getUint32("count.max.guild.store.refresh");
					guiLinker.refreshButton.text = string.Format(L10n.getText("txt_ui_totalwar_shop_refresh"), refreshMax - _refreshcount);

					// Rebuilds the rows once the new buy infos arrive; the running countdown is
					// kept.
					appaccount.reqGetShopBuyInfos(updateContents);
				}
				else {
					MonoSingleton<SessionManager>.instance.requestErrorAction( rqc, retry, null );
				}
			});
		}

		/// <summary>
		/// Refuses once the daily maximum is reached or after any purchase today; otherwise it
		/// offers both currencies at a cost that doubles with each refresh used.
		/// </summary>
		public void gevRefresh()
		{
			uint sumcost = 0;
            uint sumsubcost = 0;
           
			int refreshMax = (int)PropertyTable.getUint32("count.max.guild.store.refresh");
			if(_refreshcount >= refreshMax) {
				return;
			}

			if(!isRefreshshop()) {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guildshop_cant_refesh"));
			    return;
            }

			uint guildRefreshSubCashCost = PropertyTable.getUint32("cost.guild.shop.refresh.subcash");
			uint guildRefreshCashCost = PropertyTable.getUint32("cost.guild.shop.refresh.cash");

			var remainMax = refreshMax - _refreshcount;
            // Cost is base × 2^used: a base of 50 with 2 refreshes used gives 200.
            sumsubcost = (uint)(guildRefreshSubCashCost * UnityEngine.Mathf.Pow(2, _refreshcount));
            sumcost = (uint)(guildRefreshCashCost * UnityEngine.Mathf.Pow(2, _refreshcount));

			if(sumcost == 0) {
				sumsubcost = guildRefreshSubCashCost;
				sumcost = guildRefreshCashCost;
			}

            MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.SubCash, sumsubcost, PaymentMethod.Cash, sumcost, 
				L10n.getText("txt_ui_refresh")
				, string.Format(L10n.getText("txt_msg_totalwar_shop_refreshitem"), remainMax, refreshMax)
				, (action) => {            
                if(action != PaymentMessageBoxAction.Exit) {
                    // SubCash is passed as the first payment type, so UsePaymentType1 means sub
                    // cash; any other non-exit action pays cash.
                    bool subcash = action == PaymentMessageBoxAction.UsePaymentType1;
					reqRefreshShopItem(subcash, sumcost, sumsubcost);
				}
			}
				, null, L10n.getText("txt_msg_totalwar_shop_refreshtime"));
        }

        void reqShopBuyInfos()
        {
            // The callback reruns openGuildShopPopup, which re-reads the refresh count and
            // restarts the timer.
            Singleton<Account>.instance.reqGetShopBuyInfos(openGuildShopPopup);
        }
		#endregion

		#region event callback
		public void selectedItem(GuildShopTemplate shopItemTemp, int count) 
		{
			if (shopItemTemp == null) return;

			// The count passed in is the amount bought today; the item is treated as sold out when
			// the sell limit minus that count is zero or less.
			if ((long)shopItemTemp.shopItemSellCount - count <= 0 ) return;

            uint consumeItemPrice = shopItemTemp.shopItemPrice;
			
			var targetItem = shopItemTemp.targetItemCode;

            // The price is charged in guild coin; only PurchaseOk sends the buy request.
            MonoSingleton<CommonPayBox>.instance.purchaseItem(targetItem, PaymentMethod.GuildCoin, consumeItemPrice, L10n.getDataCodeName(targetItem), L10n.getDataCodeDesc(targetItem), (clickedType) => {
				if (clickedType == PaymentMessageBoxAction.PurchaseOk) {
					reqBuyShopItem(shopItemTemp);
				}
			}, action => { }, true, (int)shopItemTemp.shopItemAmount, L10n.getText("txt_ui_totalwar_shop_info"));
        }
		#endregion
	}
}
