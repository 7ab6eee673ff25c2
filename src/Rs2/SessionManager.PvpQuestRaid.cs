/*
 * Builds the client's game-server requests for prefix items, PvP, in-app purchases, quests,
 * world-clear and season-bundle rewards, raids and the shop. Each method formats a URL from
 * Url.getGameServerUrl() plus the account id, and often an avatar or item id, as path segments.
 * Methods that send parameters first clear the shared _formFields list and then refill it. They
 * pass the path, the fields (or null) and the caller's callback on to RequestGet, RequestPut,
 * RequestPost or RequestDelete. None of them reads a response directly; the second type argument
 * of each callback names the result type for that endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rs2.Protocol;
using Value = Rs2.DataCode.Value;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Rs2
{
	public partial class SessionManager : MonoSingleton<SessionManager>
	{
		/// <summary>
		/// One list reused by every method here that sends fields. Each one calls Clear() before
		/// adding, so fields from an earlier call never carry over into the next request.
		/// </summary>
		private List<KeyValue> _formFields = new List<KeyValue>();

		/// <summary>
		/// Sends the costume code, slot and payment method as form fields. The account id goes into
		/// the path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void detachPrefixCostume(
			ulong accountId,
			Value costumeCode,
			PrefixSlot slot,
			PaymentMethod payment_method,
			Action<RequestResultCode, PrefixDetachCostumeResult, Action> callback)
		{
			_formFields.Clear();
			// The costume code Value is cast to uint, so the field holds its plain decimal number.
			_formFields.Add(new KeyValue("costume_code", ((uint)costumeCode).ToString()));
			// The slot enum is cast to sbyte before formatting, so it is sent as a signed decimal
			// number.
			_formFields.Add(new KeyValue("slot", ((sbyte)slot).ToString()));
			_formFields.Add(new KeyValue("payment_method", ((int)payment_method).ToString()));
			string path = string.Format("{0}/game/accounts/{1}/prefixes/detach_costume", Url.getGameServerUrl(), accountId);

			RequestPut(path, _formFields, callback);
		}

		/// <summary>
		/// Takes the first five entries of spendIds as material and sends them together with the
		/// target grade.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void rankupPrefix(
			ulong accountId,
			List<ulong> spendIds,
			PrefixData.Grade target_rank,
			Action<RequestResultCode, PrefixRankupResult, Action> callback)
		{
			// If fewer than five ids are given, the method returns without sending anything, and
			// the callback is never invoked.
			if (spendIds.Count < 5)
			{
				return;
			}

			_formFields.Clear();
			// Only indices 0 to 4 are read; any extra entries in spendIds are ignored.
			for (int i = 0; i < 5; ++i)
			{
				ulong id = spendIds[i];
				// Zero ids are skipped, so the request can carry fewer than five spend_list
				// fields. Every field uses the same key. For example, [11, 0, 12, 13, 14, 15]
				// sends spend_list 11, 12, 13 and 14 and drops 15.
				if (id != 0)
				{
					_formFields.Add(new KeyValue("spend_list", ((uint)id).ToString()));
				}
			}
			// The Grade enum is cast to uint and sent as its numeric value.
			_formFields.Add(new KeyValue("target_rank", ((uint)target_rank).ToString()));
			string path = string.Format("{0}/game/accounts/{1}/prefixes/rankup", Url.getGameServerUrl(), accountId);

			RequestPut(path, _formFields, callback);
		}

		/// <summary>
		/// The prefix to reroll is named only by uid in the path; no form fields are sent (null).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void rerollPrefix(
			ulong accountId,
			ulong uid,
			Action<RequestResultCode, PrefixRerollResult, Action> callback)
		{
			string path = string.Format("{0}/game/accounts/{1}/prefixes/{2}/reroll", Url.getGameServerUrl(), accountId, uid);

			RequestPut(path, null, callback);
		}

		/// <summary>
		/// Identifies the prefix by uid in the path and sends no body.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void rankupConfirmPrefix(
			ulong accountId,
			ulong uid,
			Action<RequestResultCode, PrefixRankupConfirmResult, Action> callback)
		{
			string path = string.Format("{0}/game/accounts/{1}/prefixes/{2}/rankupConfirm", Url.getGameServerUrl(), accountId, uid);

			RequestPut(path, null, callback);
		}

		/// <summary>
		/// The only prefix call that goes through RequestDelete. It targets the prefix's own
		/// resource path, with no subresource after the uid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void sellPrefix(
			ulong accountId,
			ulong uid,
			Action<RequestResultCode, PrefixSellResult, Action> callback)
		{
			string path = string.Format("{0}/game/accounts/{1}/prefixes/{2}", Url.getGameServerUrl(), accountId, uid);

			RequestDelete(path, null, callback);
		}

		/// <summary>
		/// Sends no form fields; the account id in the path is the only input.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void expandPrefixInventory(
			ulong accountId,
			Action<RequestResultCode, ExpandInventoryResult, Action> callback)
		{
			string path = string.Format("{0}/game/accounts/{1}/prefixes/expand", Url.getGameServerUrl(), accountId);

			RequestPut(path, null, callback);
		}

		// PvP

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getPvPInfo(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPMyInfo, Action> callback)
		{
			// PvP lookups are scoped to one avatar: both the account id and the avatar id appear
			// in the path.
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/info", Url.getGameServerUrl(), accountId, avatarId);
			RequestGet(path, callback);
		}

		/// <summary>
		/// Uses the same path as getPvPInfo with an info_mini segment, and it is delivered as
		/// PvPMyInfo_mini rather than PvPMyInfo.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getPvPInfoMini(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPMyInfo_mini, Action> callback)
		{
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/info_mini", Url.getGameServerUrl(), accountId, avatarId);
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getPvPRank(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPTopRanking, Action> callback)
		{
			// Shares its result type PvPTopRanking with getPvPTopRank, but this path is under the
			// avatar.
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/rank", Url.getGameServerUrl(), accountId, avatarId, this.name);
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getPvPTopRank(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPTopRanking, Action> callback)
		{
			// The format string has no avatar segment, so this path is account-level and only {0}
			// and {1} are filled.
			string path = string.Format("{0}/game/accounts/{1}/pvp/top", Url.getGameServerUrl(), accountId, avatarId);
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void requestPvPTicketBuy(
			ulong accountId, ulong avatarId, bool payCash,
			Action<RequestResultCode, PublicResult, Action> callback)
		{
			_formFields.Clear();
			// The flag is encoded as "1" or "0", not as "True" or "False".
			_formFields.Add(new KeyValue("payCash", payCash ? "1" : "0"));

			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/ticket", Url.getGameServerUrl(), accountId, avatarId);
			RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getPvPLeagueReward(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPReward, Action> callback)
		{
			// A claim call that goes through RequestPut with no form fields; the avatar in the
			// path identifies the recipient.
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/reward", Url.getGameServerUrl(), accountId, avatarId);

			RequestPut(path, null, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getPvPRankingReward(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPRankReward, Action> callback)
		{
			// Same shape as getPvPLeagueReward, but it uses the rank_reward segment and a
			// PvPRankReward result.
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/rank_reward", Url.getGameServerUrl(), accountId, avatarId);

			RequestPut(path, null, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void requestPvPWincontinueReturn(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPReturnWinContinue, Action> callback)
		{
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/return_wincontinue", Url.getGameServerUrl(), accountId, avatarId);
			// Carries no form fields; the avatar in the path is the only input.
			RequestPut(path, null, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void requestPvPWinReward(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, PvPWinReward, Action> callback)
		{
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/pvp/win_reward", Url.getGameServerUrl(), accountId, avatarId);
			// Uses the RequestGet overload that takes a field list, here passed as null, instead
			// of the two-argument form used by the other PvP reads.
			RequestGet(path, null, callback);
		}
		
		/// <summary>
		/// Opens a purchase on the server through RequestPost, sending the shop item code, store
		/// product id, market, both price strings, platform and currency. finishPurchase later
		/// sends the receipt to a separate endpoint.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void startPurchase(
			ulong accountId, DataCode.Value shopCode,
			string productId, int market, string price, string price_kr,
			string platform, int currency,
			Action<RequestResultCode, Rs2.Protocol.InAppPurchaseStartResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("shop_item_code", ((uint)shopCode).ToString()));
			_formFields.Add(new KeyValue("product_id", productId));
			_formFields.Add(new KeyValue("market", market.ToString()));
			// ToString() is called on the price and price_kr strings, so both must be non-null or
			// a NullReferenceException is thrown before any request is made.
			_formFields.Add(new KeyValue("price", price.ToString()));
			_formFields.Add(new KeyValue("price_kr", price_kr.ToString()));
			_formFields.Add(new KeyValue("platform", platform));
			_formFields.Add(new KeyValue("currency", currency.ToString()));
			string path = string.Format("{0}/game/accounts/{1}/purchase/new", Url.getGameServerUrl(), accountId);
			this.RequestPost(path, _formFields, callback);
		}

		/// <summary>
		/// Sends the store product id, the purchase_idx value, the market and the raw receipt text
		/// for validation, all as form fields through RequestPut. The strings are added as given,
		/// without conversion.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void finishPurchase(
			ulong accountId, string productId, string purchase_idx, int market,
			string rawReceipt, string price,
			Action<RequestResultCode, Rs2.Protocol.InAppPurchaseFinishResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("product_id", productId));
			_formFields.Add(new KeyValue("purchase_idx", purchase_idx));
			_formFields.Add(new KeyValue("market", market.ToString()));
			_formFields.Add(new KeyValue("raw_receipt", rawReceipt));
			_formFields.Add(new KeyValue("price", price));
			string path = string.Format("{0}/game/accounts/{1}/purchase/receipt_validate", Url.getGameServerUrl(), accountId);
			this.RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getQuests(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, QuestDataList, Action> callback)
		{
			// Fetches every quest for the avatar; getQuest fetches a single quest by code.
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/quests", Url.getGameServerUrl(), accountId, avatarId);

			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getQuest(
			ulong accountId, ulong avatarId, Value questCode,
			Action<RequestResultCode, QuestData, Action> callback,
			bool shouldLockUI = true)
		{
			// The quest code is formatted through Value's own ToString(), unlike the uint casts
			// used for other codes in this file.
			string path = string.Format(
				"{0}/game/accounts/{1}/avatars/{2}/quests/{3}", 
				Url.getGameServerUrl(),
				accountId, avatarId, questCode.ToString());

			// shouldLockUI defaults to true and is forwarded as RequestGet's third argument, so
			// callers can opt out per request.
			RequestGet(path, callback, shouldLockUI);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void resetTownQuest(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, QuestDataList, Action> callback)
		{
			// The list is cleared and then sent empty rather than as null, so the request carries
			// an empty field set.
			_formFields.Clear();

			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/quests/reset",
				Url.getGameServerUrl(), accountId, avatarId);

			RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void acceptQuest(
			ulong accountId, ulong avatarId, Value questCode,
			Action<RequestResultCode, QuestBaseResult, Action> callback)
		{
			_formFields.Clear();
			// acceptQuest, clearQuest and retireQuest build the same single quest_code field and
			// differ only in the last path segment and the result type.
			_formFields.Add(new KeyValue("quest_code", questCode.ToString()));

			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/quests/accept",
				Url.getGameServerUrl(), accountId, avatarId);

			RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void clearQuest(
			ulong accountId, ulong avatarId, Value questCode,
			Action<RequestResultCode, QuestClearResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("quest_code", questCode.ToString()));

			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/quests/clear",
				Url.getGameServerUrl(), accountId, avatarId);

			RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void retireQuest(
			ulong accountId, ulong avatarId, Value questCode,
			Action<RequestResultCode, QuestBaseResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("quest_code", questCode.ToString()));

			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/quests/retire",
				Url.getGameServerUrl(), accountId, avatarId);

			RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getWorldClearReward(
			ulong accountId, ulong avatarId,
			Action<RequestResultCode, GetWorldClearReward, Action> callback
		)
		{
			// Reads the world-clear reward state through the three-argument RequestGet with null
			// fields.
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/worldclear",
				Url.getGameServerUrl(), accountId, avatarId);

			RequestGet(path, null, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void recvWorldClearReward(
			ulong accountId, ulong avatarId, int worldRewardCode,
			Action<RequestResultCode, PostRewardResult, Action> callback
		)
		{
			_formFields.Clear();
			// The reward code is sent as a form field; the PUT goes to the clear subpath of the
			// same worldclear resource.
			_formFields.Add(new KeyValue("world_reward_code", worldRewardCode.ToString()));
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/worldclear/clear",
				Url.getGameServerUrl(), accountId, avatarId);

			RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getSeasonBundles(
			ulong accountId,
			Action<RequestResultCode, SeasonBundleListResult, Action> callback)
		{
			// Account-level list with no avatar segment, fetched through the three-argument
			// RequestGet with null fields.
			string path = string.Format(
				"{0}/game/accounts/{1}/season_bundle",
				Url.getGameServerUrl(), accountId);

			RequestGet(path, null, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void completeSeasonBundle(
			ulong accountId, Value bundleId,
			Action<RequestResultCode, PublicResult, Action> callback
		)
		{
			// The bundle id Value is placed into the path through string.Format, so its own
			// formatting is used. No form fields are sent.
			string path = string.Format(
				"{0}/game/accounts/{1}/season_bundle/{2}",
				Url.getGameServerUrl(), accountId, bundleId);

			RequestPut(path, null, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getRaidInfo(ulong accountId, Action<RequestResultCode, RaidScoreInfo, Action> callback)
		{
			// Raid data is account-scoped; none of the raid calls take an avatar id.
			string path = string.Format("{0}/game/accounts/{1}/raid", Url.getGameServerUrl(), accountId);
			
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getRaidRankerList(
			ulong accountId, int pageNumber,
			Action<RequestResultCode, RaidRankerList, Action> callback)
		{
			_formFields.Clear();
			// The page number goes into the form-field list that is handed to RequestGet, not into
			// a query string.
			_formFields.Add(new KeyValue("page_number", pageNumber.ToString()));
			
			string path = string.Format("{0}/game/accounts/{1}/raid/rankers", Url.getGameServerUrl(), accountId);
			
			RequestGet(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getRaidRankerListAroundMe(
			ulong accountId,
			Action<RequestResultCode, RaidRankerList, Action> callback)
		{
			// Takes no page number; the path alone selects the rankings near the account.
			string path = string.Format("{0}/game/accounts/{1}/raid/rankers_around_me",
				Url.getGameServerUrl(), accountId);
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getRaidRankReward(ulong accountId, Action<RequestResultCode, RaidRankReward, Action> callback)
		{
			// Clears the shared list and sends it empty through RequestPut.
			_formFields.Clear();
			string path = string.Format("{0}/game/accounts/{1}/raid/rank_reward", Url.getGameServerUrl(), accountId);
			
			RequestPut(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getRaidPartyAll(ulong accountId, Action<RequestResultCode, RaidPartyList, Action> callback)
		{
			// Fetches all party sets at once; getRaidParty fetches a single set by number.
			string path = string.Format("{0}/game/accounts/{1}/raid/party/all", Url.getGameServerUrl(), accountId);
			
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getRaidParty(ulong accountId, byte setNumber, Action<RequestResultCode, RaidPartyInfo, Action> callback)
		{
			// setNumber is a byte here, so it prints as 0 to 255 in the path.
			string path = string.Format("{0}/game/accounts/{1}/raid/party/{2}", Url.getGameServerUrl(), accountId, setNumber);
			
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void releaseRaidPartyMember(ulong accountId, byte setNumber, int slot, Action<RequestResultCode, RaidPartyMemberSet, Action> callback)
		{
			// The slot path is shared with setRaidPartyMember: DELETE on it empties the slot,
			// while POST fills it.
			string path = string.Format("{0}/game/accounts/{1}/raid/party/{2}/slot/{3}", Url.getGameServerUrl(), accountId, setNumber, slot);
			
			RequestDelete(path, null, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setRaidPartyMember(
			ulong accountId,
			byte setNumber,
			int slot,
			DataCode.Value npcCode,
			Action<RequestResultCode, RaidPartyMemberSet, Action> callback)
		{
			_formFields.Clear();
			// The NPC code is cast to uint and sent as its decimal number.
			_formFields.Add(new KeyValue("npc_code", ((uint)npcCode).ToString()));
			
			string path = string.Format("{0}/game/accounts/{1}/raid/party/{2}/slot/{3}", Url.getGameServerUrl(), accountId, setNumber, slot);
			
			RequestPost(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setRaidParty(ulong accountId, sbyte setNumber, DataCode.Value npc1,DataCode.Value npc2,DataCode.Value npc3,DataCode.Value npc4,DataCode.Value npc5,  Action<RequestResultCode, RaidPartyInfo, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("slot1", ((uint)npc1).ToString()));
			_formFields.Add(new KeyValue("slot2", ((uint)npc2).ToString()));
			_formFields.Add(new KeyValue("slot3", ((uint)npc3).ToString()));
			_formFields.Add(new KeyValue("slot4", ((uint)npc4).ToString()));
			_formFields.Add(new KeyValue("slot5", ((uint)npc5).ToString()));
			// setNumber is an sbyte here, unlike the byte used by the other party methods, so a
			// negative value would appear in the path with a minus sign.
			string path = string.Format("{0}/game/accounts/{1}/raid/party/{2}", Url.getGameServerUrl(), accountId, setNumber);
			
			RequestPost(path, _formFields, callback);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getShopBonusInfo(ulong accountId, Action<RequestResultCode, ShopBonusInfo, Action> callback)
		{
			string path = string.Format(
				"{0}/game/accounts/{1}/shop/free",
				Url.getGameServerUrl(), accountId);
			// The third argument false sits where getQuest forwards shouldLockUI. GET on shop/free
			// reads the bonus info, and buyFreeCoupon POSTs to the same path.
			RequestGet(path, callback, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getShopInfo(ulong accountId, int version, Action<RequestResultCode, ShopInfo, Action> callback)
		{
			// The version number is placed in a query string inside the path, not sent as a form
			// field.
			string path = string.Format(
				"{0}/game/accounts/{1}/shop?version={2}",
				Url.getGameServerUrl(), accountId, version);
			
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void getShopBuyInfo(ulong accountId, Action<RequestResultCode, ShopBuyInfo, Action> callback)
		{
			string path = string.Format(
				"{0}/game/accounts/{1}/shop/info",
				Url.getGameServerUrl(), accountId);
			
			// Account-level read of shop buy data with no parameters beyond the account id.
			RequestGet(path, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void buyItem(ulong accountId, Value shopItemCode, Action<RequestResultCode, ShopItemResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			string path = string.Format("{0}/game/accounts/{1}/shop", Url.getGameServerUrl(), accountId);
			RequestPost(path, _formFields, callback);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void buyEquipment(ulong accountId, ulong avatarId, Value shopItemCode, PaymentMethod paymentMethod, ushort level, uint cost, Action<RequestResultCode, ShopItemResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			_formFields.Add(new KeyValue("payment_method", ((uint)paymentMethod).ToString()));
			_formFields.Add(new KeyValue("level", ((ushort)level).ToString()));
			_formFields.Add(new KeyValue("item_cost", ((uint)cost).ToString()));
			
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/shop", Url.getGameServerUrl(), accountId, avatarId);
			RequestPost(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void buySelectionEquipment(ulong accountId, ulong avatarId, Value shopItemCode, PaymentMethod paymentMethod
			, ushort level, uint cost,int group_id, int type,  Action<RequestResultCode, ShopItemResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			_formFields.Add(new KeyValue("payment_method", ((uint)paymentMethod).ToString()));
			_formFields.Add(new KeyValue("level", ((ushort)level).ToString()));
			_formFields.Add(new KeyValue("item_cost", ((uint)cost).ToString()));
			_formFields.Add(new KeyValue("group_id", ((int)group_id).ToString()));
			_formFields.Add(new KeyValue("equip_type", ((int)type).ToString()));
			
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/shop", Url.getGameServerUrl(), accountId, avatarId);
			RequestPost(path, _formFields, callback);
		}
				
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void buyItem(ulong accountId, ulong avatarId, Value shopItemCode, PaymentMethod paymentMethod, uint cost, Action<RequestResultCode, ShopItemResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			_formFields.Add(new KeyValue("payment_method", ((uint)paymentMethod).ToString()));
			_formFields.Add(new KeyValue("item_cost", ((uint)cost).ToString()));
			
			string path = string.Format("{0}/game/accounts/{1}/avatars/{2}/shop", Url.getGameServerUrl(), accountId, avatarId);
			RequestPost(path, _formFields, callback);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void buyFreeCoupon(ulong accountId, Value shopItemCode, Action<RequestResultCode, ShopItemResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			string path = string.Format("{0}/game/accounts/{1}/shop/free", Url.getGameServerUrl(), accountId);
			RequestPost(path, _formFields, callback);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void buyCoupon(ulong accountId, Value shopItemCode, PaymentMethod paymentMethod, uint cost, Action<RequestResultCode, ShopItemResult, Action> callback)
		{
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			string path = string.Format("{0}/game/accounts/{1}/shop", Url.getGameServerUrl(), accountId);
			_formFields.Add(new KeyValue("payment_method", ((uint)paymentMethod).ToString()));
			_formFields.Add(new KeyValue("item_cost", ((uint)cost).ToString()));
			RequestPost(path, _formFields, callback);
		}
		
	}
}
