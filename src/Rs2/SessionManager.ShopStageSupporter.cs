/*
 * Builds the game server's shop, roulette, skill, stage, supporter, party and compose requests,
 * then sends them without waiting for the reply. Each method makes a URL from
 * Url.getGameServerUrl() and the account, avatar, stage or supporter ids. It can fill the shared
 * _formFields list as a form body, and it passes the URL, body and callback to RequestGet,
 * RequestPost or RequestPut. Results arrive later through the callback, typed by the Protocol
 * class the method names. Methods that send form data clear _formFields first, so fields from an
 * earlier request are not mixed into this one. Methods with no body pass null or use a GET.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace Rs2
{
	/// <summary>
	/// Requests with session.
	/// </summary>
	public partial class SessionManager : MonoSingleton<SessionManager>
	{
		#region Shop
		/// <summary>
		/// Buy the 10-card item from the shop.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void buy10Coupon(ulong accountId, DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint cost, Action<RequestResultCode, Protocol.Shop10CardResult, Action> callback)
		{
			// _formFields is shared by every request method in this class, so it is emptied before
			// this purchase's fields go in. The item code is cast to uint so the form carries its
			// numeric value and not an enum name.
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));

			// This is the same /shop URL that buyPackage posts to. Only the payment_method and
			// item_cost fields added below set this request apart.
			string statement = string.Format("{0}/game/accounts/{1}/shop", Url.getGameServerUrl(), accountId);
			// PaymentMethod is cast to uint for the same reason as the item code: the server gets
			// a number. The cost is sent as given, with no check against a price table.
			_formFields.Add(new KeyValue("payment_method", ((uint)paymentMethod).ToString()));
			_formFields.Add(new KeyValue("item_cost", cost.ToString()));
			RequestPost<Protocol.Shop10CardResult>(statement, _formFields, callback, true);
		}
		#endregion

		#region Shop2
		/// <summary>
		/// Buy the package from the shop.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void buyPackage(ulong accountId, DataCode.Value shopItemCode, Action<RequestResultCode, Protocol.ShopPackageResult, Action> callback)
		{
			// Same endpoint and "target" field as buy10Coupon, but with no payment_method or
			// item_cost, so the body holds this single field.
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));

			string stateement = string.Format("{0}/game/accounts/{1}/shop", Url.getGameServerUrl(), accountId);
			RequestPost<Protocol.ShopPackageResult>(stateement, _formFields, callback, true);
		}

		/// <summary>
		/// Buy the package from the shop for Test.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void buyDummyPacakage(ulong accountId, DataCode.Value shopItemCode, Action<RequestResultCode, Protocol.ShopPackageResult, Action> callback)
		{
			_formFields.Clear();
			// The test purchase uses the key "shop_item_code" rather than "target" and posts to
			// purchase/test_call instead of /shop.
			_formFields.Add(new KeyValue("shop_item_code", ((uint)shopItemCode).ToString()));

			string stateement = string.Format("{0}/game/accounts/{1}/purchase/test_call", Url.getGameServerUrl(), accountId);
			RequestPost<Protocol.ShopPackageResult>(stateement, _formFields, callback, true);
		}
		#endregion

		#region Shop3 Gift
		/// <summary>
		/// Send a gift.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void sendGift(Account accountId, DataCode.Value shopItemCode, string targetNickname, Action<RequestResultCode, Protocol.PublicResult, Action> callback)
		{
			// The receiver nickname is sent exactly as passed. An empty or null name is not
			// checked here and goes to the server unchanged.
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			_formFields.Add(new KeyValue("receiverNickname", targetNickname));

			string statement = string.Format("{0}/game/accounts/{1}/shop/gift", Url.getGameServerUrl(), accountId);
			RequestPost<Protocol.PublicResult>(statement, _formFields, callback, true);
		}
		#endregion

		#region Shop4 Avatar
		/// <summary>
		/// Request shop avatar
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void buyPet(ulong accountId, ulong avatarId, DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint cost, Action<RequestResultCode, Protocol.ShopPetResult, Action> callback)
		{
			// Sends the same three fields as buy10Coupon, but the URL adds the avatar id, so the
			// purchase is addressed to one avatar's shop path.
			_formFields.Clear();
			_formFields.Add(new KeyValue("target", ((uint)shopItemCode).ToString()));
			_formFields.Add(new KeyValue("payment_method", ((uint)paymentMethod).ToString()));
			_formFields.Add(new KeyValue("item_cost", cost.ToString()));

			string stateement = string.Format("{0}/game/accounts/{1}/avatars/{2}/shop", Url.getGameServerUrl(), accountId, avatarId);
			RequestPost<Protocol.ShopPetResult>(stateement, _formFields, callback, true);
		}
		#endregion

		#region RouletteStart
		/// <summary>
		/// This function is about getting Roulette Use Information.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getRouletteUseInfo(ulong accountId, Action<RequestResultCode, Protocol.AccountRouletteInfo, Action> callback)
		{
			// A plain GET with no form body. The third argument is false here, while most calls
			// pass true. getSupporters fills that same position from its shouldLockUI parameter.
			string statement = string.Format("{0}/game/accounts/{1}/roulette/info", Url.getGameServerUrl(), accountId);
			RequestGet<Protocol.AccountRouletteInfo>(statement, callback, false, 0.0f);
		}

		/// <summary>
		/// Get Roulette Reward.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getRouletteRewards(ulong accountId, Action<RequestResultCode, Protocol.RouletteRewardList, Action> callback)
		{
			string statement = string.Format("{0}/roulette/goods/daily", Url.getGameServerUrl(), accountId);
			RequestGet<Protocol.RouletteRewardList>(statement, callback, true, 0.0f);
		}

		/// <summary>
		/// Get Roulette Weekly Reward.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getRouletteWeeklyRewardInfo(ulong accountId, Action<RequestResultCode, Protocol.RouletteWeeklyRewardItemList, Action> callback)
		{
			string statement = string.Format("{0}/roulette/goods/weekly", Url.getGameServerUrl(), accountId);
			RequestGet<Protocol.RouletteWeeklyRewardItemList>(statement, callback, true, 0.0f);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void refreshRouletteConnectTime(ulong accountId, Action<RequestResultCode, Protocol.RouletteConnectTime, Action> callback)
		{
			string statement = string.Format("{0}/game/accounts/{1}/roulette/time_update", Url.getGameServerUrl(), accountId);
			RequestPost<Protocol.RouletteConnectTime>(statement, _formFields, callback, false);
		}

		/// <summary>
		/// Play Roulette
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void playRoulette(ulong accountId, int playCount, Action<RequestResultCode, Protocol.RouletteReward, Action> callback)
		{
			// playCount is sent as its decimal text. Zero or a negative count is not rejected
			// here, so the server decides what such a value means.
			_formFields.Clear();
			_formFields.Add(new KeyValue("target_count", playCount.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/roulette/play", Url.getGameServerUrl(), accountId);
			RequestPost<Protocol.RouletteReward>(statement, _formFields, callback, true);
		}

		/// <summary>
		/// Play Roulette For Cash.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void playRouletteCash(ulong accountId, Action<RequestResultCode, Protocol.RouletteReward, Action> callback)
		{
			string statement = string.Format("{0}/game/accounts/{1}/roulette/play_cash", Url.getGameServerUrl(), accountId);
			RequestPost<Protocol.RouletteReward>(statement, _formFields, callback, true);
		}
		#endregion RouletteEnd

		#region Skill
		/// <summary>
		/// This is about Skill LevelUp.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void skillLevelUp(ulong accountId, ulong avatarId, List<Protocol.SkillInfo> targetList, Action<RequestResultCode, Protocol.SkillLevelupResult, Action> callback)
		{
			// Adds one "skill_list" field per SkillInfo under the same repeated key, so the server
			// receives the list in targetList order. An empty list sends a PUT with no fields, and
			// a null list throws at targetList.Count.
			_formFields.Clear();
			for (int i = 0, count = targetList.Count; i < count; i++)
			{
				Protocol.SkillInfo skillInfo = targetList[i];
				// Packs each skill as "category/slot/level", with category cast to byte so it
				// prints as a number. For example, category 3, slot 1 and level 7 become "3/1/7".
				string skill = string.Format("{0}/{1}/{2}", (byte)skillInfo.category, skillInfo.slotIndex, skillInfo.level);
				_formFields.Add(new KeyValue("skill_list", skill));
			}
			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/skills/levelup", Url.getGameServerUrl(), accountId, avatarId);
			// Skill level-up uses PUT rather than POST, with the generic overload's extra
			// arguments true, false and 0.0f, as do the stage and supporter updates below.
			RequestPut<Protocol.SkillLevelupResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Skill Reset
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void skillReset(ulong accountId, ulong avatarId, bool payCash, Action<RequestResultCode, Action> callback)
		{
			_formFields.Clear();
			// The bool is turned into "1" or "0" because the form carries text only. The callback
			// type has no result payload, which matches the non-generic RequestPut overload.
			_formFields.Add(new KeyValue("payment_type", payCash ? "1" : "0"));

			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/skill_reset", Url.getGameServerUrl(), accountId, avatarId);
			RequestPut(statement, _formFields, callback, true);
		}
		#endregion

		#region Stage
		/// <summary>
		/// GetStageList
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getStageClearList(ulong accountId, ulong avatarId, Action<RequestResultCode, Protocol.StageClearListFromServer, Action> callback)
		{
			// Reads one avatar's stage clear list. All the ids travel in the path, so no form body
			// is built.
			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages", Url.getGameServerUrl(), accountId, avatarId);
			RequestGet<Protocol.StageClearListFromServer>(statement, callback, true, 0.0f);
		}

		/// <summary>
		/// Start Stage
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void startStage(ulong accountId, ulong avatarId, DataCode.Value sceneCode, bool isAutoSkill, byte partyNumber, bool continuous, ulong friendId, DataCode.Value npcCode, Action<RequestResultCode, Protocol.StageStartResult, Action> callback)
		{
			// Rebuilds the body for this start request. The bools are sent as "1"/"0", and
			// partyNumber as its byte value, for example "2".
			_formFields.Clear();
			_formFields.Add(new KeyValue("autoSkill", isAutoSkill ? "1" : "0"));
			_formFields.Add(new KeyValue("partyNumber", partyNumber.ToString()));
			_formFields.Add(new KeyValue("continuous", continuous ? "1" : "0"));
			// A zero friendId yields "0" and any other id yields its decimal digits, so both
			// branches give the same text as friendId.ToString().
			_formFields.Add(new KeyValue("friendId", friendId != 0UL ? friendId.ToString() : "0"));
			// npcCode is written through DataCode.Value's own ToString, unlike the shop methods,
			// which cast item codes to uint first.
			_formFields.Add(new KeyValue("npcCode", npcCode.ToString()));
			_formFields.Add(new KeyValue("party_no", (1).ToString()));	// Add Because server require it from AlbumStage

			// sceneCode is placed into the path by string.Format, so the stage segment is whatever
			// text that value formats to.
			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages/{3}/start", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
			RequestPut<Protocol.StageStartResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Clear Stage
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void clearStage(ulong accountId, ulong avatarId, DataCode.Value sceneCode, int grade, int boxGold, int combo, int overkill, int playtime, bool continuous, bool auto_recycle, Action<RequestResultCode, Protocol.StageClearResultEx, Action> callback)
		{
			// Sends the run's results as seven fields. continuous and auto_recycle become "1"/"0",
			// and auto_recycle goes under the key "recycle". Numbers are sent as given, without
			// range checks.
			_formFields.Clear();
			_formFields.Add(new KeyValue("grade", grade.ToString()));
			_formFields.Add(new KeyValue("boxGold", boxGold.ToString()));
			_formFields.Add(new KeyValue("combo", combo.ToString()));
			_formFields.Add(new KeyValue("overkill", overkill.ToString()));
			_formFields.Add(new KeyValue("playtime", playtime.ToString()));
			_formFields.Add(new KeyValue("continuous", continuous ? "1" : "0"));
			_formFields.Add(new KeyValue("recycle", auto_recycle ? "1" : "0"));

			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages/{3}/clear", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
			RequestPut<Protocol.StageClearResultEx>(statement, _formFields, callback, true, false, 0.0f);
		}
		#endregion

		#region DialogEvent
		/// <summary>
		/// get Levelup Reward for DialogEvent Stage
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void dialogEventReward(ulong accountId, ulong avatarId, DataCode.Value stageId, Action<RequestResultCode, Protocol.DialogClearResult, Action> callback)
		{
			// The body is null because the avatar and stage ids in the path are all this request
			// carries.
			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages/{3}/dialog/clear", Url.getGameServerUrl(), accountId, avatarId, stageId);
			RequestPut<Protocol.DialogClearResult>(statement, null, callback, true, false, 0.0f);
		}
		#endregion

		#region StageRetire
		/// <summary>
		/// Stage Retire
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void retireStage(ulong accountId, ulong avatarId, DataCode.Value stageId, Action<RequestResultCode, Action> callback)
		{
			// Uses the non-generic RequestPut, so the callback gets only a result code and no
			// decoded payload.
			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages/{3}/retire", Url.getGameServerUrl(), accountId, avatarId, stageId);
			RequestPut(statement, null, callback, true);
		}
		#endregion

		#region Hidden
		/// <summary>
		/// Get Hidden Stage List.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getHiddenStages(ulong accountId, ulong avatarId, Action<RequestResultCode, Protocol.HiddenStageList, Action> callback)
		{
			// Fetches the avatar's hidden stage list with a GET, with no body.
			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/hidden_stages", Url.getGameServerUrl(), accountId, avatarId);
			RequestGet<Protocol.HiddenStageList>(statement, callback, true, 0.0f);
		}

		/// <summary>
		/// Start Hidden Stage.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void startHiddenStage(ulong accountId, ulong avatarId, DataCode.Value sceneCode, bool isAutoSkill, byte partyNumber, Action<RequestResultCode, Protocol.RaidStartInfo, Action> callback)
		{
			// Sends the same autoSkill, partyNumber and party_no fields as startStage, but without
			// continuous, friendId or npcCode. (1).ToString() and (0).ToString() yield "1" and
			// "0".
			_formFields.Clear();
			_formFields.Add(new KeyValue("autoSkill", isAutoSkill ? (1).ToString() : (0).ToString()));
			_formFields.Add(new KeyValue("partyNumber", partyNumber.ToString()));
			_formFields.Add(new KeyValue("party_no", (1).ToString()));	// Add Because server require it from AlbumStage

			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages/{3}/start_hidden", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
			RequestPut<Protocol.RaidStartInfo>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Cancle Hidden Stage
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void retireHidden(ulong accountId, ulong avatarId, DataCode.Value sceneCode, Action<RequestResultCode, Action> callback)
		{
			// Counterpart of retireStage on the retire_hidden path. It has no body and no typed
			// result.
			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages/{3}/retire_hidden", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
			RequestPut(statement, null, callback, true);
		}

		/// <summary>
		/// HiddenStage Clear
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void clearHidden(ulong accountId, ulong avatarId, DataCode.Value sceneCode, int combo, int overkill, int playtime, Action<RequestResultCode, Protocol.StageClearResultEx, Action> callback)
		{
			// Hidden-stage clear sends only combo, overkill and playtime. The grade, boxGold,
			// continuous and recycle fields that clearStage sends are not part of this request.
			_formFields.Clear();
			_formFields.Add(new KeyValue("combo", combo.ToString()));
			_formFields.Add(new KeyValue("overkill", overkill.ToString()));
			_formFields.Add(new KeyValue("playtime", playtime.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/avatars/{2}/stages/{3}/clear_hidden", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
			RequestPut<Protocol.StageClearResultEx>(statement, _formFields, callback, true, false, 0.0f);
		}
		#endregion

		#region Revive
		/// <summary>
		/// For Stage Revive.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void stageRevive(ulong accountId, bool payCash, byte reviveCount, Action<RequestResultCode, Protocol.PublicResult, Action> callback)
		{
			// The revive URL holds only the account, not an avatar or stage. payCash becomes
			// "1"/"0", and reviveCount its byte value.
			_formFields.Clear();
			_formFields.Add(new KeyValue("payCash", payCash ? "1" : "0"));
			_formFields.Add(new KeyValue("revive_count", reviveCount.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/stage_revive", Url.getGameServerUrl(), accountId);
			RequestPut<Protocol.PublicResult>(statement, _formFields, callback, false, false, 0.0f);
		}
		#endregion

		#region Summon
		/// <summary>
		/// Get Supporter List.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getSupporters(ulong accountId, Action<RequestResultCode, Protocol.SupporterInfoList, Action> callback, bool shouldLockUI)
		{
			// The only supporter call whose third RequestGet argument comes from the caller. The
			// others pass true.
			string statement = string.Format("{0}/game/accounts/{1}/supporters", Url.getGameServerUrl(), accountId);
			RequestGet<Protocol.SupporterInfoList>(statement, callback, shouldLockUI, 0.0f);
		}

		/// <summary>
		/// Get Supporter
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getSupporter(ulong accountId, int supporterId, Action<RequestResultCode, Protocol.SupporterInfo, Action> callback)
		{
			// supporterId is an int here and becomes the last path segment, for example
			// .../supporters/12.
			string statement = string.Format("{0}/game/accounts/{1}/supporters/{2}", Url.getGameServerUrl(), accountId, supporterId);
			RequestGet<Protocol.SupporterInfo>(statement, callback, true, 0.0f);
		}

		/// <summary>
		/// Supporter Upgrade
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void upgradeSupporter(ulong accountId, int supporterId, int nowGrade, int isClassUp, Action<RequestResultCode, Protocol.SupporterUpgradeResult, Action> callback)
		{
			// isClassUp is an int and is sent as its decimal text. The current grade goes into the
			// path, so supporter 12 at grade 3 posts to .../supporters/12/upgrade/3.
			_formFields.Clear();
			_formFields.Add(new KeyValue("isClassUp", isClassUp.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/supporters/{2}/upgrade/{3}", Url.getGameServerUrl(), accountId, supporterId, nowGrade);
			RequestPut<Protocol.SupporterUpgradeResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// maxGradeReward
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void upgradeSupporter(ulong accountId, int supporterId, Action<RequestResultCode, Protocol.SupporterMaxRewardResult, Action> callback)
		{
			// This overload of upgradeSupporter has no grade arguments and a different callback
			// type. It claims the max-grade reward through a bodiless PUT.
			string stat = string.Format("{0}/game/accounts/{1}/supporters/{2}/max_reward", Url.getGameServerUrl(), accountId, supporterId);
			RequestPut<Protocol.SupporterMaxRewardResult>(stat, null, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Supporter Initialize Grade
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void initializeSupporterGrade(ulong accountId, uint npcCode, Action<RequestResultCode, Protocol.SupporterGradeInitializationdResult, Action> callback)
		{
			// Here the supporter segment is a uint npcCode rather than the int supporterId that
			// getSupporter uses. The request has no body.
			string statement = string.Format("{0}/game/accounts/{1}/supporters/{2}/initialize_grade", Url.getGameServerUrl(), accountId, npcCode);
			RequestPut<Protocol.SupporterGradeInitializationdResult>(statement, null, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Extract Element Essence Stone
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void extractElementEssence(ulong accountId, uint npcCode, int cardCount, Action<RequestResultCode, Protocol.SupporterExtractElementEssenceResult, Action> callback)
		{
			// cardCount is sent as decimal text, and zero or negative values are not rejected
			// here.
			_formFields.Clear();
			_formFields.Add(new KeyValue("card_count", cardCount.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/supporters/{2}/extract_element_essence", Url.getGameServerUrl(), accountId, npcCode);
			RequestPut<Protocol.SupporterExtractElementEssenceResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Supporter Skill LevelUp
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void supporterSkillLevelUp(ulong accountId, uint npcCode, int originLevel, int targetLevel, Action<RequestResultCode, Protocol.SupporterSkillLevelupResult, Action> callback)
		{
			// Both levels are sent as given. Nothing here checks that targetLevel is above
			// originLevel.
			_formFields.Clear();
			_formFields.Add(new KeyValue("origin_level", originLevel.ToString()));
			_formFields.Add(new KeyValue("target_level", targetLevel.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/supporters/{2}/skill/levelup", Url.getGameServerUrl(), accountId, npcCode);
			RequestPut<Protocol.SupporterSkillLevelupResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Supporter Equip
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void equipSupporter(ulong accountId, int supporterId, List<Protocol.EquipInfo> equipList, Action<RequestResultCode, Protocol.EquipResult, Action> callback)
		{
			// Adds one "requests" field per EquipInfo, each holding a small JSON object. An empty
			// list sends no fields.
			_formFields.Clear();
			for (int i = 0, count = equipList.Count; i < count; i++)
			{
				Protocol.EquipInfo equipInfo = equipList[i];
				// Doubled braces are string.Format escapes for literal braces. uid 1001 with slot
				// 2 yields {"uid":1001, "slot":2}.
				string json = string.Format("{{\"uid\":{0}, \"slot\":{1}}}", equipInfo.uid, equipInfo.slot);
				_formFields.Add(new KeyValue("requests", json));
			}
			string statement = string.Format("{0}/game/accounts/{1}/supporters/{2}/equip", Url.getGameServerUrl(), accountId, supporterId);
			RequestPut<Protocol.EquipResult>(statement, _formFields, callback, true, false, 0.0f);
		}
		#endregion

		#region Party
		/// <summary>
		/// Get Party.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getPartyAll(ulong accountId, bool shouldLockUI, Action<RequestResultCode, Protocol.PartyInfoAll, Action> callback)
		{
			// This overload returns every party. Unlike the PartyType overload, it lets the caller
			// choose the third RequestGet argument.
			string statement = string.Format("{0}/game/accounts/{1}/parties", Url.getGameServerUrl(), accountId);
			RequestGet<Rs2.Protocol.PartyInfoAll>(statement, callback, shouldLockUI, 0.0f);
		}

		/// <summary>
		/// Get Party
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getPartyAll(ulong accountId, PartyType type, Action<RequestResultCode, Protocol.PartyInfo, Action> callback)
		{
			// Splits the PartyType's int value into two path segments: value / 10 + 1, then value
			// % 10. An enum value of 12 gives .../parties/2/2, and a value of 5 gives
			// .../parties/1/5.
			string statement = string.Format("{0}/game/accounts/{1}/parties/{2}/{3}", Url.getGameServerUrl(), accountId, ((int)type / 10) + 1, ((int)type % 10));
			RequestGet<Rs2.Protocol.PartyInfo>(statement, callback, true, 0.0f);
		}

		/// <summary>
		/// Set Party One Member.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setPartyOne(ulong accountId, PartyType type, byte slot, DataCode.Value npcDataCode, Action<RequestResultCode, Protocol.PublicResult, Action> callback)
		{
			// The NPC data code is split into a group code, sent as supporterId, and a group
			// index, sent as grade, next to the slot number.
			_formFields.Clear();
			_formFields.Add(new KeyValue("slot", slot.ToString()));
			_formFields.Add(new KeyValue("supporterId", NpcCode.getNpcGroupCode(npcDataCode).ToString()));
			_formFields.Add(new KeyValue("grade", NpcCode.getNpcGroupIndex(npcDataCode).ToString()));

			// The same PartyType-to-path split as getPartyAll, under the "one" segment.
			string statement = string.Format("{0}/game/accounts/{1}/parties/one/{2}/{3}", Url.getGameServerUrl(), accountId, ((int)type / 10) + 1, ((int)type % 10));
			RequestPut<Rs2.Protocol.PublicResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Set Party Two Members.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setPartyTwo(ulong accountId, PartyType type, byte slot1, DataCode.Value npcDataCode1, byte slot2, DataCode.Value npcDataCode2, Action<RequestResultCode, Protocol.PublicResult, Action> callback)
		{
			// Two members, with the keys numbered 1 and 2. Each data code is split into
			// supporterId and grade, the same way setPartyOne does it.
			_formFields.Clear();
			_formFields.Add(new KeyValue("slot1", slot1.ToString()));
			_formFields.Add(new KeyValue("supporterId1", NpcCode.getNpcGroupCode(npcDataCode1).ToString()));
			_formFields.Add(new KeyValue("grade1", NpcCode.getNpcGroupIndex(npcDataCode1).ToString()));
			_formFields.Add(new KeyValue("slot2", slot2.ToString()));
			_formFields.Add(new KeyValue("supporterId2", NpcCode.getNpcGroupCode(npcDataCode2).ToString()));
			_formFields.Add(new KeyValue("grade2", NpcCode.getNpcGroupIndex(npcDataCode2).ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/parties/two/{2}/{3}", Url.getGameServerUrl(), accountId, ((int)type / 10) + 1, ((int)type % 10));
			RequestPut<Rs2.Protocol.PublicResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Set Party Five Member.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setPartyFive(ulong accountId, PartyType type, List<DataCode.Value> list, Action<RequestResultCode, Protocol.PublicResult, Action> callback)
		{
			// This overload takes any number of members, not only five. Each becomes a
			// "memberList[]" field in list order, and an empty list sends none.
			_formFields.Clear();
			for (int i = 0; i < list.Count; i++)
			{
				// Both values are quoted strings in this JSON. A group code of 7 with index 2
				// yields {"supporterId":"7", "grade":"2"}.
				_formFields.Add(new KeyValue("memberList[]", string.Format("{{\"supporterId\":\"{0}\", \"grade\":\"{1}\"}}", NpcCode.getNpcGroupCode(list[i]), NpcCode.getNpcGroupIndex(list[i]))));
			}

			string statement = string.Format("{0}/game/accounts/{1}/parties/five/{2}/{3}", Url.getGameServerUrl(), accountId, ((int)type / 10) + 1, ((int)type % 10));
			RequestPut<Rs2.Protocol.PublicResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// Set Party Five Members
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void setPartyFive(ulong accountId, PartyType type, byte slot1, DataCode.Value npcDataCode1, byte slot2, DataCode.Value npcDataCode2, byte slot3, DataCode.Value npcDataCode3, byte slot4, DataCode.Value npcDataCode4, byte slot5, DataCode.Value npcDataCode5, Action<RequestResultCode, Protocol.PublicResult, Action> callback)
		{
			// This overload writes exactly five "memberList[]" entries in argument order, in the
			// form {supporterId:7, grade:2}, with unquoted keys and values.
			_formFields.Clear();
			_formFields.Add(new KeyValue("memberList[]", string.Format("{{supporterId:{0}, grade:{1}}}", NpcCode.getNpcGroupCode(npcDataCode1), NpcCode.getNpcGroupIndex(npcDataCode1))));
			_formFields.Add(new KeyValue("memberList[]", string.Format("{{supporterId:{0}, grade:{1}}}", NpcCode.getNpcGroupCode(npcDataCode2), NpcCode.getNpcGroupIndex(npcDataCode2))));
			_formFields.Add(new KeyValue("memberList[]", string.Format("{{supporterId:{0}, grade:{1}}}", NpcCode.getNpcGroupCode(npcDataCode3), NpcCode.getNpcGroupIndex(npcDataCode3))));
			_formFields.Add(new KeyValue("memberList[]", string.Format("{{supporterId:{0}, grade:{1}}}", NpcCode.getNpcGroupCode(npcDataCode4), NpcCode.getNpcGroupIndex(npcDataCode4))));
			_formFields.Add(new KeyValue("memberList[]", string.Format("{{supporterId:{0}, grade:{1}}}", NpcCode.getNpcGroupCode(npcDataCode5), NpcCode.getNpcGroupIndex(npcDataCode5))));

			string statement = string.Format("{0}/game/accounts/{1}/parties/five/{2}/{3}", Url.getGameServerUrl(), accountId, ((int)type / 10) + 1, ((int)type % 10));
			RequestPut<Rs2.Protocol.PublicResult>(statement, _formFields, callback, true, false, 0.0f);
		}
		#endregion

		#region Compose
		/// <summary>
		/// Get Compose Point
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void getComposePoint(ulong accountId, Action<RequestResultCode, Protocol.ComposePointList, Action> callback)
		{
			// Reads the compose point list with a GET and no body.
			string statement = string.Format("{0}/game/accounts/{1}/supporters/point", Url.getGameServerUrl(), accountId);
			RequestGet<Rs2.Protocol.ComposePointList>(statement, callback, true, 0.0f);
		}

		/// <summary>
		/// Do Compose Cards
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void compose(ulong accountId, List<ComposeCardItem> supporter_list, byte grade, Action<RequestResultCode, Protocol.ComposeResult, Action> callback)
		{
			// Adds one "material_list[]" entry per card item in list order, then appends a single
			// "grade" field after them.
			_formFields.Clear();
			for (int i = 0; i < supporter_list.Count; i++)
			{
				ComposeCardItem item = supporter_list[i];
				// Each entry pairs the supporter code with its currentAmount. Code 301 with amount
				// 4 yields {"npc_code":301, "value":4}.
				_formFields.Add(new KeyValue("material_list[]", string.Format("{{\"npc_code\":{0}, \"value\":{1}}}", item.supporterCode, item.currentAmount)));
			}
			_formFields.Add(new KeyValue("grade", grade.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/supporters/compose", Url.getGameServerUrl(), accountId);
			RequestPut<Rs2.Protocol.ComposeResult>(statement, _formFields, callback, true, false, 0.0f);
		}

		/// <summary>
		/// ComposeSummon
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void composeSummon(ulong accountId, byte grade, Action<RequestResultCode, Protocol.ComposeSummonResult, Action> callback)
		{
			// The summon request carries only the grade, sent as the byte's decimal text.
			_formFields.Clear();
			_formFields.Add(new KeyValue("grade", grade.ToString()));

			string statement = string.Format("{0}/game/accounts/{1}/supporters/summon", Url.getGameServerUrl(), accountId);
			RequestPut<Rs2.Protocol.ComposeSummonResult>(statement, _formFields, callback, true, false, 0.0f);
		}
		#endregion
	}
}
