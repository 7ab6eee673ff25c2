/*
 * Builds and sends game-server HTTP requests for one account's job changes, equipment, delegate
 * avatar, campfires, carrot farm, cash points, costumes, daily dungeons, expeditions, events and
 * friends. Each public method builds a URL from Url.getGameServerUrl() plus the account ID and,
 * where needed, avatar, expedition or event IDs. It may fill the shared _formFields list with
 * string key/value pairs, then hands URL, fields and the caller's callback to RequestGet,
 * RequestPost, RequestPut or RequestDelete, typed with the expected response. Methods that send
 * fields clear _formFields first so no pair from an earlier call rides along, while methods with
 * nothing to send pass null or an empty list. Every method returns void, so results reach the
 * caller through the callback.
 */
using Rs2.Protocol;
using System;

namespace Rs2
{
    public partial class SessionManager : MonoSingleton<SessionManager>
    {
        /// <summary>
        /// PUTs to the avatar's jobs/initialize path with payment_type "1" when payCash is true and
        /// "0" when false; for example accountId 42 and avatarId 7 give
        /// "{server}/game/accounts/42/avatars/7/jobs/initialize". The response is parsed as
        /// JobChangeResult.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void initJob(ulong accountId, ulong avatarId, bool payCash, Action<RequestResultCode, JobChangeResult, Action> callback)
        {
            // _formFields is shared by every method in this class, so it must be cleared before
            // adding; without this the previous call's pairs would be sent along with
            // payment_type.
            _formFields.Clear();
            _formFields.Add(new KeyValue("payment_type", payCash ? "1" : "0"));
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/jobs/initialize", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<JobChangeResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// GETs the avatar's equipments resource as InventoryInfo; it sends no form fields and
        /// leaves _formFields untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getAvatarEquip(ulong accountId, ulong avatarId, Action<RequestResultCode, InventoryInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/equipments", Url.getGameServerUrl(), accountId, avatarId);
            RequestGet<InventoryInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// Same URL shape as getAvatarEquip, ending in passive, but passes false where
        /// getAvatarEquip passes true as RequestGet's third argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getAvatarPassiveSkills(ulong accountId, ulong avatarId, Action<RequestResultCode, PassiveSkillList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/passive", Url.getGameServerUrl(), accountId, avatarId);
            RequestGet<PassiveSkillList>(url, callback, false, 0f);
            return;
        }

        /// <summary>
        /// The URL here is scoped to the account only, so the chosen avatar travels in the body;
        /// for example avatarId 7 is sent as avatar_id=7.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setDelegateAvatar(ulong accountId, ulong avatarId, Action<RequestResultCode, AvatarResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("avatar_id", string.Format("{0}", avatarId)));
            string url = string.Format("{0}/game/accounts/{1}/delegate_avatar", Url.getGameServerUrl(), accountId);
            RequestPut<AvatarResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// PUTs to the account's transform path with the cleared, empty _formFields list rather
        /// than null, so the request carries no pairs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void transformQuestUpdate(ulong accountId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            string url = string.Format("{0}/game/accounts/{1}/transform", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Uses the RequestGet overload that takes form fields, sending channel as a decimal
        /// string; the same campfires URL serves getCampfire and makeCampfire, which differ only by
        /// verb and fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getCampfireList(ulong accountId, uint channel, Action<RequestResultCode, CampfireList, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("channel", channel.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/campfires", Url.getGameServerUrl(), accountId);
            RequestGet<CampfireList>(url, _formFields, callback, false);
            return;
        }

        /// <summary>
        /// Same GET as getCampfireList with slot added; for example channel 2 and slot 3 send
        /// channel=2 and slot=3, and a byte slot renders as 0 to 255. The result is still typed
        /// CampfireList.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getCampfire(ulong accountId, uint channel, byte slot, Action<RequestResultCode, CampfireList, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("channel", channel.ToString()));
            _formFields.Add(new KeyValue("slot", slot.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/campfires", Url.getGameServerUrl(), accountId);
            RequestGet<CampfireList>(url, _formFields, callback, false);
            return;
        }

        /// <summary>
        /// POSTs channel and slot to the same campfires URL that getCampfireList and getCampfire
        /// read with GET; the verb is what separates making a campfire from reading it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void makeCampfire(ulong accountId, uint channel, byte slot, Action<RequestResultCode, CampfireInfo, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("channel", channel.ToString()));
            _formFields.Add(new KeyValue("slot", slot.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/campfires", Url.getGameServerUrl(), accountId);
            RequestPost<CampfireInfo>(url, _formFields, callback, false);
            return;
        }

        /// <summary>
        /// Unlike the other campfire calls, the URL is scoped to an avatar and the verb is PUT;
        /// channel and slot in the body pick the campfire, and the reply is RecvCampfireBuff.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getCampfireBuff(ulong accountId, ulong avatarId, uint channel, byte slot, Action<RequestResultCode, RecvCampfireBuff, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("channel", channel.ToString()));
            _formFields.Add(new KeyValue("slot", slot.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/campfires", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<RecvCampfireBuff>(url, _formFields, callback, false, false, 0f);
            return;
        }

        /// <summary>
        /// GETs the account's carrot_farm resource with no fields; the harvest and buy calls below
        /// target sub-paths of this same URL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getCarrotFarm(ulong accountId, Action<RequestResultCode, Rs2.Protocol.CarrotFarmInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/carrot_farm", Url.getGameServerUrl(), accountId);
            RequestGet<Rs2.Protocol.CarrotFarmInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// fieldNum is sent as its decimal text under field_num, for example 4 becomes "4", in a
        /// PUT to carrot_farm/harvest.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void harvestCarrot(ulong accountId, byte fieldNum, Action<RequestResultCode, Rs2.Protocol.CarrotHarvestInfo, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("field_num", fieldNum.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/carrot_farm/harvest", Url.getGameServerUrl(), accountId);
            RequestPut<Rs2.Protocol.CarrotHarvestInfo>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// POSTs to carrot_farm/buy with null fields, so there is no body pair and _formFields is
        /// not touched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void buyCarrotField(ulong accountId, Action<RequestResultCode, CarrotFarmBuyResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/carrot_farm/buy", Url.getGameServerUrl(), accountId);
            RequestPost<CarrotFarmBuyResult>(url, null, callback, true);
            return;
        }

        /// <summary>
        /// The byte cast makes field_num carry the numeric value of type rather than a member name;
        /// a type whose underlying value is 2 sends field_num=2 to buy_carrot_farm_fairy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void buyCarrotFarmFairy(ulong accountId, FariyBuyType type, Action<RequestResultCode, CarrotFarmFariyBuyResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("field_num", ((byte)type).ToString()));
            string url = string.Format("{0}/game/accounts/{1}/carrot_farm/buy_carrot_farm_fairy", Url.getGameServerUrl(), accountId);
            RequestPost<CarrotFarmFariyBuyResult>(url, _formFields, callback, true);
            return;
        }

        /// <summary>
        /// Same pattern as buyCarrotFarmFairy: the byte value of type goes out under field_num,
        /// here posted to buy_carrot_farm_sprinkler and parsed as CarrotFarmSprinklerBuyResult.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void buyCarrotFarmSprinkler(ulong accountId, SprinklerBuyType type, Action<RequestResultCode, CarrotFarmSprinklerBuyResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("field_num", ((byte)type).ToString()));
            string url = string.Format("{0}/game/accounts/{1}/carrot_farm/buy_carrot_farm_sprinkler", Url.getGameServerUrl(), accountId);
            RequestPost<CarrotFarmSprinklerBuyResult>(url, _formFields, callback, true);
            return;
        }

        /// <summary>
        /// PUTs to the account's cash_point path with the cleared, empty field list and parses
        /// CashPointExchangeResult.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void recvCashPoint(ulong accountId, Action<RequestResultCode, CashPointExchangeResult, Action> callback)
        {
            _formFields.Clear();
            string url = string.Format("{0}/game/accounts/{1}/cash_point", Url.getGameServerUrl(), accountId);
            RequestPut<CashPointExchangeResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// GETs costumes for the whole account; equip and unequip below are avatar-scoped, while
        /// upgrade and view stay account-scoped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getCostumeList(ulong accountId, Action<RequestResultCode, costumeFromServer, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/costumes", Url.getGameServerUrl(), accountId);
            RequestGet<costumeFromServer>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// The uint cast writes costume_code as a decimal number, and the avatar is picked by the
        /// URL path rather than the body.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void equipCostume(ulong accountId, ulong avatarId, DataCode.Value costumeCode, Action<RequestResultCode, EquipCostumeResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("costume_code", ((uint)costumeCode).ToString()));
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/costumes/equip", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<EquipCostumeResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Passes null instead of fields, so only the account and avatar in the path identify the
        /// request.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void unequipCostume(ulong accountId, ulong avatarId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/costumes/unequip", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<PublicResult>(url, null, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Account-scoped: no avatar in the path or body, only costume_code as the decimal form of
        /// the uint cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void upgradeCostume(ulong accountId, DataCode.Value costumeCode, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("costume_code", ((uint)costumeCode).ToString()));
            string url = string.Format("{0}/game/accounts/{1}/costumes/upgrade", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Both values go in the body of an account-scoped PUT: avatar_id from avatarId cast to
        /// uint, and costume_view as the signed decimal of view_status, for example -1 gives "-1"
        /// and 1 gives "1".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void viewCostume(ulong accountId, ulong avatarId, short view_status, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("avatar_id", ((uint)avatarId).ToString()));
            _formFields.Add(new KeyValue("costume_view", view_status.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/costumes/costume_view", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// The path has no account segment, just the server root plus /daily_dungeon_day, so every
        /// account requests the same URL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getDailyDungeonInitData(Action<RequestResultCode, DailyDungeonInitData, Action> callback)
        {
            string url = string.Format("{0}/daily_dungeon_day", Url.getGameServerUrl());
            RequestGet<DailyDungeonInitData>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// PUTs five body fields to daily_dungeon/{sceneCode}/start under the account and avatar;
        /// sceneCode is placed in the path through string.Format.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void startDailyDungeon(ulong accountId, ulong avatarId, DataCode.Value sceneCode, bool isAutoSkill, byte partyNumber, ulong friendId, DataCode.Value npcCode, Action<RequestResultCode, StageStartResult, Action> callback)
        {
            _formFields.Clear();
            // true becomes "1" and false becomes "0" under the key autoskill.
            _formFields.Add(new KeyValue("autoskill", (isAutoSkill != false) ? "1" : "0"));
            _formFields.Add(new KeyValue("partyNumber", partyNumber.ToString()));
            // Both branches give the same text for zero: 0 becomes "0" and 12345 becomes "12345".
            _formFields.Add(new KeyValue("friendId", (friendId != 0) ? friendId.ToString() : "0"));
            _formFields.Add(new KeyValue("npcCode", npcCode.ToString()));
            // party_no is fixed at "1" whatever partyNumber is, and partyNumber travels separately
            // under its own key.
            _formFields.Add(new KeyValue("party_no", "1"));
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/daily_dungeon/{3}/start", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
            RequestPut<StageStartResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Sends boxGold, combo, overkill and playtime as decimal strings, for example playtime 95
        /// becomes "95", in a PUT to the clear path built from the same account, avatar and
        /// sceneCode as startDailyDungeon's start path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void clearDailyDungeon(ulong accountId, ulong avatarId, DataCode.Value sceneCode, int grade, int boxGold, int combo, int overkill, int playtime, bool continuous, bool auto_recycle, Action<RequestResultCode, StageClearResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("boxGold", boxGold.ToString()));
            _formFields.Add(new KeyValue("combo", combo.ToString()));
            _formFields.Add(new KeyValue("overkill", overkill.ToString()));
            _formFields.Add(new KeyValue("playtime", playtime.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/daily_dungeon/{3}/clear", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
            RequestPut<StageClearResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// GETs the account's expeditions collection as ExpeditionList, with no fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getExpeditions(ulong accountId, Action<RequestResultCode, ExpeditionList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/expeditions", Url.getGameServerUrl(), accountId);
            RequestGet<ExpeditionList>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// The URL expeditions/{expeditionKey} is shared with retireExpedition (DELETE) and
        /// clearExpedition (PUT); the HTTP verb alone picks reading, retiring or clearing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getExpedition(ulong accountId, int expeditionKey, Action<RequestResultCode, ExpeditionInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}", Url.getGameServerUrl(), accountId, expeditionKey);
            RequestGet<ExpeditionInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// POSTs to expeditions/{code}, using the expedition code rather than an int key, with the
        /// avatar in the body; the uint cast puts the numeric code in the path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void startExpeditionAvatar(ulong accountId, DataCode.Value expeditionCode, ulong avatarId, String waitngMsg, Action<RequestResultCode, ExpeditionStartInfo, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("avatar_id", avatarId.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}", Url.getGameServerUrl(), accountId, (uint)expeditionCode);
            // This runs before the request is issued; a null or empty waitngMsg skips the call and
            // leaves _guiWaiting's message as it was.
            if (!string.IsNullOrEmpty(waitngMsg)) _guiWaiting.setWaitingMsg(waitngMsg);
            RequestPost<ExpeditionStartInfo>(url, _formFields, callback, true);
            return;
        }

        /// <summary>
        /// Same POST and waiting-message handling as startExpeditionAvatar, but an NPC is sent as
        /// npc_code, the decimal form of its uint cast, instead of avatar_id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void startExpeditionSupporter(ulong accountId, DataCode.Value expeditionCode, DataCode.Value npcCode, String waitngMsg, Action<RequestResultCode, ExpeditionStartInfo, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("npc_code", ((uint)npcCode).ToString()));
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}", Url.getGameServerUrl(), accountId, expeditionCode);
            if (!string.IsNullOrEmpty(waitngMsg)) _guiWaiting.setWaitingMsg(waitngMsg);
            RequestPost<ExpeditionStartInfo>(url, _formFields, callback, true);
            return;
        }

        /// <summary>
        /// DELETE with null fields on the same expeditions/{expeditionKey} URL that getExpedition
        /// reads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void retireExpedition(ulong accountId, int expeditionKey, Action<RequestResultCode, ExpeditionRetireInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}", Url.getGameServerUrl(), accountId, expeditionKey);
            RequestDelete<ExpeditionRetireInfo>(url, null, callback, true);
            return;
        }

        /// <summary>
        /// PUT with null fields on the same expeditions/{expeditionKey} URL, parsed as
        /// ExpeditionClearInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void clearExpedition(ulong accountId, int expeditionKey, Action<RequestResultCode, ExpeditionClearInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}", Url.getGameServerUrl(), accountId, expeditionKey);
            RequestPut<ExpeditionClearInfo>(url, null, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// eventNumber is an sbyte, so it formats as a signed decimal; for example key 5 and event
        /// 2 give ".../expeditions/5/events/2".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getExpeditionEvent(ulong accountId, int expeditionKey, sbyte eventNumber, Action<RequestResultCode, ExpeditionEvent, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}/events/{3}", Url.getGameServerUrl(), accountId, expeditionKey, eventNumber);
            RequestGet<ExpeditionEvent>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// PUT with null fields on the same event URL that getExpeditionEvent reads with GET.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void clearExpeditionEvent(ulong accountId, int expeditionKey, sbyte eventNumber, Action<RequestResultCode, ExpeditionEventClearInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}/events/{3}", Url.getGameServerUrl(), accountId, expeditionKey, eventNumber);
            RequestPut<ExpeditionEventClearInfo>(url, null, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// The URL nests the avatar after the event and ends in start_battle; the body uses the key
        /// autoSkill ("1" or "0"), partyNumber, and party_no fixed at "1".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void startExpeditionEventBattle(ulong accountId, int expeditionKey, sbyte eventNumber, ulong avatarId, bool isAutoSkill, byte partyNumber, Action<RequestResultCode, ExpeditionEventBattleStartInfo, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("autoSkill", (isAutoSkill != false) ? "1" : "0"));
            _formFields.Add(new KeyValue("partyNumber", partyNumber.ToString()));
            _formFields.Add(new KeyValue("party_no", "1"));
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}/events/{3}/avatars/{4}/start_battle", Url.getGameServerUrl(), accountId, expeditionKey, eventNumber, avatarId);
            RequestPut<ExpeditionEventBattleStartInfo>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Unlike clearDailyDungeon, sceneCode travels in the body as scene_code, the decimal form
        /// of its uint cast, and gold is keyed "gold"; the path ends in clear_battle under the same
        /// event and avatar as startExpeditionEventBattle.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void clearExpeditionEventBattle(ulong accountId, int expeditionKey, sbyte eventNumber, ulong avatarId, DataCode.Value sceneCode, int gold, int combo, int overkill, int playtime, Action<RequestResultCode, StageClearResultEx, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("scene_code", ((uint)sceneCode).ToString()));
            _formFields.Add(new KeyValue("gold", gold.ToString()));
            _formFields.Add(new KeyValue("combo", combo.ToString()));
            _formFields.Add(new KeyValue("overkill", overkill.ToString()));
            _formFields.Add(new KeyValue("playtime", playtime.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}/events/{3}/avatars/{4}/clear_battle", Url.getGameServerUrl(), accountId, expeditionKey, eventNumber, avatarId);
            RequestPut<StageClearResultEx>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// PUTs with null fields to immediate_commit and parses the reply as ExpeditionInfo, the
        /// same type getExpedition returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void expeditionImmediateCommit(ulong accountId, int expeditionKey, Action<RequestResultCode, ExpeditionInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/expeditions/{2}/immediate_commit", Url.getGameServerUrl(), accountId, expeditionKey);
            RequestPut<ExpeditionInfo>(url, null, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Not account-scoped: GETs the server root plus /events and passes false as RequestGet's
        /// third argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getGameEvents(Action<RequestResultCode, GameEventInfoList, Action> callback)
        {
            string url = string.Format("{0}/events", Url.getGameServerUrl());
            RequestGet<GameEventInfoList>(url, callback, false, 0f);
            return;
        }

        /// <summary>
        /// GETs the account's friends collection as FriendListInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getFriendList(ulong accountId, Action<RequestResultCode, FriendListInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends", Url.getGameServerUrl(), accountId);
            RequestGet<FriendListInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// Sibling of getFriendList at friends_new, parsed into the same FriendListInfo type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getNewFriendList(ulong accountId, Action<RequestResultCode, FriendListInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends_new", Url.getGameServerUrl(), accountId);
            RequestGet<FriendListInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// The target is written by string.Format, giving the same text as ToString for a ulong,
        /// for example 9001 becomes "9001", and is PUT to friends/send_seed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendCashPointToFriend(ulong accountId, ulong targetId, Action<RequestResultCode, FriendSendCashPoint, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("target", string.Format("{0}", targetId)));
            string url = string.Format("{0}/game/accounts/{1}/friends/send_seed", Url.getGameServerUrl(), accountId);
            RequestPut<FriendSendCashPoint>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// PUTs with null fields to friends/send_seed_all; no target is sent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendCashPointToAllFriends(ulong accountId, Action<RequestResultCode, FriendSendCashPointAll, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends/send_seed_all", Url.getGameServerUrl(), accountId);
            RequestPut<FriendSendCashPointAll>(url, null, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// GETs friends/requested; getFriendRequestedListByMe uses friends/requests, and
        /// requestFriend uses friends/request, so keep the three paths distinct when editing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getFriendRequestedList(ulong accountId, Action<RequestResultCode, FriendListInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends/requested", Url.getGameServerUrl(), accountId);
            RequestGet<FriendListInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// Sibling of getFriendRequestedList at friends/requested_new, parsed into the same
        /// FriendListInfo type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getNewFriendRequestedList(ulong accountId, Action<RequestResultCode, FriendListInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends/requested_new", Url.getGameServerUrl(), accountId);
            RequestGet<FriendListInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// GETs friends/requests, which differs from getFriendRequestedList's friends/requested by
        /// its ending.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getFriendRequestedListByMe(ulong accountId, Action<RequestResultCode, FriendListInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends/requests", Url.getGameServerUrl(), accountId);
            RequestGet<FriendListInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// target goes in the body and is PUT to friends/accept; rejectFriendRequest builds the
        /// same request against friends/reject.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void acceptFriendRequest(ulong accountId, ulong targetId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("target", string.Format("{0}", targetId)));
            string url = string.Format("{0}/game/accounts/{1}/friends/accept", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// Mirrors acceptFriendRequest exactly except for the friends/reject path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void rejectFriendRequest(ulong accountId, ulong targetId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("target", string.Format("{0}", targetId)));
            string url = string.Format("{0}/game/accounts/{1}/friends/reject", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

        /// <summary>
        /// GETs friends/recommand, spelled as the path shows, parsed as FriendListInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getRecommandFriends(ulong accountId, Action<RequestResultCode, FriendListInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends/recommand", Url.getGameServerUrl(), accountId);
            RequestGet<FriendListInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// nickname is placed into the query string by string.Format as given; a null nickname
        /// formats as empty text, giving "...friends/search?nickname=". The reply is a single
        /// FriendAccountInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void getFriendSearch(ulong accountId, String nickname, Action<RequestResultCode, FriendAccountInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/friends/search?nickname={2}", Url.getGameServerUrl(), accountId, nickname);
            RequestGet<FriendAccountInfo>(url, callback, true, 0f);
            return;
        }

        /// <summary>
        /// Sends target through ToString and PUTs to friends/request, singular, which is a
        /// different path from friends/requests and friends/requested.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void requestFriend(ulong accountId, ulong targetId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("target", targetId.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/friends/request", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true, false, 0f);
            return;
        }

    }
}
