/*
 * Account methods that request PvP, buff, event, shop, inventory, costume, dungeon, mail-reward
 * and notice data from the server and copy each reply into account state, plus a few local checks
 * on level, appearance and platform. Almost every request follows the same path: its reply handler
 * tests the result code, passes failures with their retry callback to
 * SessionManager.requestErrorAction, and on success updates fields such as pvpRankInfo, _buffList,
 * _gameEventList or dailyDungeonData before invoking the caller's optional callback. Callers
 * therefore can't count on a callback after a failed request, unless a method says otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2.Protocol;
using Protocol = Rs2.Protocol;

namespace Rs2
{
	public partial class Account : Singleton<Account>
	{
		#region Properties

		public Rs2.RaidManager curRaid { get; private set; }
		public string serverUrl { get { return PlayerDataCache.serverUrl; } }
		/// <summary>
		/// Zero counts as available; only a negative muGameMoney reads as unavailable.
		/// </summary>
		public bool hasGameMoneyAvailable { get { return muGameMoney >= 0; } }
		public Dictionary<string, ShopItemTemplate> shopitemData { get; private set; }
		public Dictionary<long, Rs2.Protocol.Item> items { get; private set; }

		public bool fetchedSaveCode { get; set; }
		public string saveAccessCode { get; set; }
		public bool hasTodayLoggedIn { get; set; }
		public int creationAgeInDays { get; set; }

		public bool uiReplaced { get; set; }

		private int _clothIndex = -1;
		/// <summary>
		/// Starts at -1 and is read and written here only through silklet.
		/// </summary>
		private int _silklet = -1;
		private int _baseShirtIndex = -1;
		private int _skinIndex = -1;
		private List<Rs2.Protocol.Item> _addItemTempVariable = new List<Item>();
		public int silklet { get { return _silklet; } set { _silklet = value; } }

		#endregion Properties

		#region Methods

		#region Game

		/// <summary>
		/// On OK, copies rank, score, ticket and ticket update time from the reply into
		/// pvpRankInfo.
		/// </summary>
		public void updatePvPInfo(System.Action callback)
		{
			MonoSingleton<SessionManager>.instance.reqPvpMyInfo(this.uid, (requestResultCode, result, retryCallback) =>
			{
				// The callback runs after the result is handled, on success only.

				switch (requestResultCode)
				{ 
					case RequestResultCode.OK:
						pvpRankInfo.rank = result.rank;
						pvpRankInfo.score = result.score;
						pvpRankInfo.setTicket(result.ticket);
						pvpRankInfo.setTicketUpdateTime(result.ticketUpdateTime);
						if (null != callback) callback.Invoke();
						break;

					default:
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
						break;
				}
			});
		}

		/// <summary>
		/// buffIconList is only tested for null: when it is null, a successful reply returns
		/// without clearing _buffList or invoking callback. Otherwise _buffList is rebuilt from the
		/// reply, and callback runs for an empty reply too.
		/// </summary>
		public void changeShowUIButton(BuffIconListInLobby buffIconList = null, System.Action callback = null)
		{
			reqBuffList((requestResultCode, value, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode) == false)
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
					return;
				}
				if (null == buffIconList)
				{
					return;
				}
				_buffList.Clear();

				if ((value == null) || (null == value.buffList) || (value.buffList.Count <= 0))
				{
					if (null != callback) callback.Invoke();
					return;
				}

				for (int i = 0, size = value.buffList.Count; i < size; ++i)
				{
					// A buff whose end tick equals the current server tick is dropped, so only
					// buffs ending strictly after now are kept.
					if (value.buffList[i].endTimeUTC.Ticks <= TimeManager.serverTimeUTC.Ticks)
						continue;
					_buffList.Add(value.buffList[i]);
				}

				if (null == callback)
				{
					return;
				}
				callback.Invoke();
			});
		}

		/// <summary>
		/// Same shape as changeShowUIButton: a null buffIconList skips both the rebuild and the
		/// callback. A null reply, null list or empty list leaves _gameEventList cleared and still
		/// runs callback.
		/// </summary>
		public void getServerEventInfo(BuffIconListInLobby buffIconList = null, System.Action callback = null)
		{
			reqGameEventInfo((requestResultCode, value, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode) == false)
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
					return;
				}

				if (null == buffIconList)
				{
					return;
				}
				_gameEventList.Clear();

				if (value == null)
				{
					if (null != callback) callback.Invoke();
					return;
				}
				if (null == value.list)
				{
					if (null != callback) callback.Invoke();
					return;
				}

				if (value.list.Count <= 0)
				{
					if (null != callback) callback.Invoke();
					return;
				}

				for (int i = 0, size = value.list.Count; i < size; ++i)
				{
					// Each entry is wrapped in a new GameEvent rather than stored as received.
					Rs2.Protocol.GameEvent a = new Rs2.Protocol.GameEvent(value.list[i]);
					_gameEventList.Add(a);
				}

				if (null == callback)
				{
					return;
				}
				callback.Invoke();
			});
		}

		public void updatePlayerInfo()
		{
			// Caps level at 800: 812 becomes 800, while 799 is left unchanged.
			if (this.level >= 800)
				this.level = 800;

		}
		public void updateSaveData()
		{

		}

		public void registeFcmToken(string deviceToken, System.Action callback = null)
		{
			ServerSendData.registerFcmToken.request(this.uno, deviceToken, (requestResultCode, result, retryCallback) =>
			{
				// Logs every result code, success or failure, before it is handled.
				Debug.LogFormat("registeFcmToken {0}", requestResultCode);

				if (requestResultCode == RequestResultCode.OK)
				{
					if (null != callback)
						callback.Invoke();
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

		/// <summary>
		/// The first handler passes result to callback without testing requestResultCode, so
		/// callback can receive a reply from a failed request. The second delegate given to request
		/// hands callback null instead.
		/// </summary>
		public void reqPvpScoreRanking(string platformCode, Protocol.PvpScoreRanking.SortType type, int num, bool isRenewal, System.Action<Protocol.PvpScoreRanking> callback)
		{
			ServerSendData.pvpRankingList.request(this.uid, platformCode, num, type, (requestResultCode, result, retryCallback) =>
			{
				if (null == callback)
					return;

				callback.Invoke(result);
			},
			() =>
			{
				if (null == callback)
					return;

				callback.Invoke(null);
			});

		}

		public PopupIsPossibleChangeAppearance checkIsPossibleChangeAppearance()
		{
			// When the appearance flag is false, the required parts costume for level 400 is
			// looked up. If none is found, the assert fires and control falls through to the
			// equip-parts check below.
			if (false == this.isPossibleChaneAppearance)
			{
				short level = 400;

				CostumePartsTableItem requireCostumeData = Rs2.CostumeTableData.findPartsCostume(level);
				if (null != requireCostumeData)
				{
					// The sub message is formatted with the level as text, here "400".
					return new PopupIsPossibleChangeAppearance(requireCostumeData.slotId, this.getKorExtra("appNeedEquipPartsMain"), this.getKorExtra("appNeedEquipPartsSub", System.Convert.ToString(level)));
				}
				else
				{
					DebugUtil.Assert(false, "need definition of level.");
				}
			}

			if (false == this.chractorAppearance.isEquipParts())
			{
				return new PopupIsPossibleChangeAppearance(this.getKorExtra("appNeedEquipParts"), this.getKorExtra("appNeedEquipPartsSub"));
			}

			// Reached when no earlier check returned a popup; the popup is built with 0.
			return new PopupIsPossibleChangeAppearance(0);
		}

		public void checkShopInfo(System.Action callback)
		{
			MonoSingleton<SessionManager>.instance.reqShopData((requestResultCode, value, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode))
				{
					if (value != null)
					{
						// Shop templates are updated first, then the buy-info request is chained
						// with the same callback. A null reply ends here without invoking
						// callback.
						updateShopInfo(value.version, value.list);
						reqGetShopBuyInfos(callback);
					}
					else
					{
						return;
					}
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
					return;
				}
			});
		}

		public void addItem(Rs2.Protocol.ItemInfo item, System.Action action)
		{
			// Defaults to Buy; it becomes Get only for ITEM-type ids whose table entry is
			// singular.
			MessageBoxAction messageType = MessageBoxAction.Buy;
			if (Rs2.ItemTableItem.getType(item.id) == Rs2.eItemType.ITEM)
			{
				if (Rs2.ItemTableData.instance.get(item.id).isSingular() == true)
				{
					messageType = MessageBoxAction.Get;
				}
			}

			Consumable consumable = ConsumableData.get(item.id);
			if (null != consumable)
			{
				// Ids with a consumable entry also get the chosen type stored on that entry.
				consumable.closeMessageActionType = messageType;
			}
			DialogTipMessageGetItem.openDialog((eMessageBoxAction)messageType, item.id, item.amount, false, (value) =>
			{
				// The item is added through the single-argument overload only once the dialog's
				// callback fires, and action runs after it.
				addItem(item);

				if (null != action)
					action.Invoke();
			});
		}

		public void openPreReggisterPackagePopup(ShopItemTemplate shopitemtemplate)
		{
			// Each call opens a new dialog and adds its own listener to that dialog's buy button.
			SimpleDialog preRegisterPopup = DialogManager.instance.openDialogToAlert<SimpleDialog>(AssetPath.pathDialogPreRegisterReward, true, true);
			if ((null != preRegisterPopup) && (null != preRegisterPopup.buttonBuy))
			{
				preRegisterPopup.buttonBuy.onClick.AddListener(() =>
				{
					if (shopitemtemplate.shopItemCode == PropertyTable.levelupPackage)
					{
						// Only the level-up package code opens the level-up package. Every other
						// code opens the adventure package.
						DialogLobby.instance.openLevelupPackage();
					}
					else
					{
						DialogLobby.instance.openAdventurePackage();
					}
				});
			}
		}

		public void reqUpdateInventoryInfo(System.Action callback)
		{
			MonoSingleton<SessionManager>.instance.reqInventory((requestResultCode, value, retryCallback) =>
			{
				switch (requestResultCode)
				{
					case RequestResultCode.OK:
						{
							// Items and equipments are replaced together from the same reply.
							setInventoryItemsAndEquipments(value.items, value.equipments);

							if (null == callback)
								break;
							callback.Invoke();
						} break;

					default:
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
						break;
				}
			});
		}

		public void reqUpdateCostumeData(System.Action callback)
		{
			MonoSingleton<SessionManager>.instance.reqUpdateCostumeData((requestResultCode, value, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode))
				{
					// The costume inventory is rebuilt and its new costumes are updated on any
					// successful reply. callback, though, runs only while a SquareManager instance
					// exists.
					this.costumeInventory.initCostumeInventory(value.list);

					costumeInventory.updateNewCostumes();

					if (MonoSingleton<SquareManager>.hasInstance())
					{
						if (null != callback)
							callback.Invoke();
					}
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

		public void reqUpdateDailyDungeonData(System.Action callback)
		{
			MonoSingleton<SessionManager>.instance.reqDailyDungeonData((requestResultCode, value, retryCallback) =>
			{
				switch (requestResultCode)
				{
					case RequestResultCode.OK:
						{
							if (null == dailyDungeonData)
							{
								// Created on first success and reused afterwards, so setData
								// always has a target.
								dailyDungeonData = new DailyDungeonData();
							}

							dailyDungeonData.setData(value);

							if (null == callback)
								break;
							callback.Invoke();
						} break;

					default:
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
						break;
				}
			});
		}

		public void reqPostRewardNoticeAction(int noticeType, string codeId, System.Action rewardCallback, int amount=1)
		{
			var actionType = PostRewardNoticeAction.TakeReward;

			// For example, amount 3 selects TakeAllReward, while the default of 1 keeps
			// TakeReward.
			if( amount > 1 )
			{
				actionType = PostRewardNoticeAction.TakeAllReward;
			}
			ServerSendData.PostRewardNotice.request(this.uno, noticeType, codeId, amount, (int)actionType, (requestResultCode, result, retryCallback) =>
			{
				switch ( requestResultCode )
				{
					case RequestResultCode.OK:
						{
							if ( actionType == PostRewardNoticeAction.TakeReward )
							{
								// The mail list is refreshed, followed by a PvP dialog refresh,
								// only for single-reward claims. rewardCallback does not wait for
								// the refresh.
								reqUpdateMailList(() =>
								{
									DialogPVP.refresh(true);
								});
							}

							if (null != rewardCallback) rewardCallback.Invoke();
						} break;

					default:
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
						break;
				}
			});
		}

		public void initCostumeInventory(List<CostumeFromServer> listItemInfo)
		{
			this.costumeInventory.initCostumeInventory(listItemInfo);
		}

		public void reqChatNoticeList(System.Action callback)
		{
			ServerSendData.NoticeList.request(this.uno, (requestResultCode, value, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode))
				{
					// A reply without notices leaves the previous _chatNoticeDataList in place.
					if (value.hasNotice())
					{
						_chatNoticeDataList = value.list;
					}
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}

				// Runs after both success and failure, unlike most requests in this class.
				if (null != callback) callback.Invoke();
			});
		}

		public void reqPublicResult(Protocol.PublicResultParam param, System.Action callback)
		{
			ServerSendData.publicResult.request(this.uno, param, (requestResultCode, result, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode))
				{
					callback.Invoke();
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

		/// <summary>
		/// Returns true when a requested platform matches the running platform code. Editor,
		/// development and both RD builds count as every platform.
		/// </summary>
		public bool checkPlatformCode(bool isAndroid, bool isiOS)
		{
			var pc = Rs2AppInfo.instance.platformCode;
			var pcs = new Rs2AppInfo.PlatformCode[] { Rs2AppInfo.PlatformCode.Editor, Rs2AppInfo.PlatformCode.Development, Rs2AppInfo.PlatformCode.RD_Android, Rs2AppInfo.PlatformCode.RD_iOS };
			bool c = System.Array.Exists(pcs, p => p == pc);

			// For example, an RD_iOS build asked with isAndroid true and isiOS false still returns
			// true through c. A plain iOS build asked only for Android returns false.
			if (isAndroid && (pc == Rs2AppInfo.PlatformCode.Android || pc == Rs2AppInfo.PlatformCode.RD_Android || c == true))
				return true;

			if (isiOS && (pc == Rs2AppInfo.PlatformCode.iOS || pc == Rs2AppInfo.PlatformCode.RD_iOS || c == true))
				return true;

			return false;
		}

		#endregion Game

		#endregion Methods
	} //public class Account
} //namespace Rs2
