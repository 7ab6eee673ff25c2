/*
 * Builds and sends game-server requests for experience transfer between supporters, tower runs,
 * tutorials, battle power, fishing and guild management. Each public method formats an endpoint
 * URL from Url.getGameServerUrl() plus account, avatar, guild or tower identifiers. It may also
 * fill the shared _formFields list, then passes both to RequestGet, RequestPut, RequestPost or
 * RequestDelete together with the caller's callback. The callback receives a RequestResultCode, a
 * typed result object and an Action; none of these methods returns a value or reads the response
 * itself. Because _formFields is a single list on the SessionManager, every method that adds
 * fields clears it first and then adds its key-value pairs in a fixed order.
 */
using System;
using System.Net.Security;
using System.Runtime.CompilerServices;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
    public partial class SessionManager : MonoSingleton<SessionManager>
    {
        /// <summary>
        /// Sends a PUT to supporters/change_exp with the payment method, supporter id and target id
        /// as form fields, and delivers a MetastasizeResult to the callback. For example, a
        /// PaymentMethod whose underlying value is 2, supporterId 10 and targetId 11 produce the
        /// fields "2", "10" and "11".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeExp(ulong accountId, PaymentMethod payment_method, int supporterId, int targetId, Action<RequestResultCode, MetastasizeResult, Action> callback)
        {
            // _formFields is shared by every request method in this class, so it is emptied here;
            // otherwise keys left over from the previous request would be sent along with this
            // one.
            _formFields.Clear();
            _formFields.Add(new KeyValue("payment_method", ((int)payment_method).ToString()));
            _formFields.Add(new KeyValue("supporter_id", supporterId.ToString()));
            _formFields.Add(new KeyValue("target_id", targetId.ToString()));

            // The first placeholder is the server base URL and the second is the account. With
            // accountId 42 the path becomes ".../game/accounts/42/supporters/change_exp".
            string url = string.Format("{0}/game/accounts/{1}/supporters/change_exp", Url.getGameServerUrl(), accountId);
            RequestPut<MetastasizeResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Sends the same three fields in the same order as changeExp and expects the same
        /// MetastasizeResult type; only the final path segment, metastasize_exp, tells the server
        /// which operation is meant.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void metastasizeExp(ulong accountId, PaymentMethod payment_method, int supporterId, int targetId, Action<RequestResultCode, MetastasizeResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("payment_method", ((int)payment_method).ToString()));
            _formFields.Add(new KeyValue("supporter_id", supporterId.ToString()));
            _formFields.Add(new KeyValue("target_id", targetId.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/supporters/metastasize_exp", Url.getGameServerUrl(), accountId);
            RequestPut<MetastasizeResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Reads the tower ticket state for one avatar with a bodyless GET. It uses the
        /// two-argument RequestGet overload, whereas most calls below pass an explicit null field
        /// list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getTowerTicketInfo(ulong accountId, ulong avatarId, Action<RequestResultCode, AvatarTowerTicketInfo, Action> callback)
        {
            string url = String.Format("{0}/game/accounts/{1}/avatars/{2}/towers/ticket", Url.getGameServerUrl(), accountId, avatarId);
            RequestGet<AvatarTowerTicketInfo>(url, callback);
        }
        /// <summary>
        /// Account-level GET with no avatar segment in the path; the TowerKey result goes straight
        /// to the callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getTowerKey(ulong accountId, Action<RequestResultCode, TowerKey, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/towers/key", Url.getGameServerUrl(), accountId);
            RequestGet<TowerKey>(url, callback);
        }
        /// <summary>
        /// GET for one avatar's tower floor clear list; the path ends in towers/floor rather than
        /// carrying a tower code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getTowerClearList(ulong accountId, ulong avatarId, Action<RequestResultCode, AvatarTowerClearList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/towers/floor", Url.getGameServerUrl(), accountId, avatarId);
            RequestGet<AvatarTowerClearList>(url, callback);
        }
        /// <summary>
        /// Starts a tower run for one avatar. The tower is identified in the URL and the run
        /// settings go in the form body, then the request is sent as a PUT that yields a
        /// StartTowerResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void startTowerScene(ulong accountId, ulong avatarId, DataCode.Value towerCode, bool isAutoSkill, byte partyNumber, ulong friendId, DataCode.Value npcCode, Action<RequestResultCode, StartTowerResult, Action> callback)
        {
            _formFields.Clear();
            // The bool is written as "1" or "0" here. hook_fish, by contrast, sends
            // bool.ToString(), which gives "True" or "False".
            _formFields.Add(new KeyValue("autoSkill", isAutoSkill ? "1" : "0" ));
            _formFields.Add(new KeyValue("partyNumber", partyNumber.ToString()));
            _formFields.Add(new KeyValue("friendId", friendId != 0 ? friendId.ToString() : "0"));
            _formFields.Add(new KeyValue("npcCode", npcCode.ToString()));
            _formFields.Add(new KeyValue("party_no", "1"));
            // towerCode is inserted through string.Format and therefore uses its own ToString.
            // buyGuildShopItem, by contrast, casts its DataCode.Value to uint before formatting.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/towers/{3}/start", Url.getGameServerUrl(), accountId, avatarId, towerCode);
            RequestPut<StartTowerResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Reports a finished tower run with its playtime as a single form field and receives a
        /// TowerClearResult. The URL is built before the list is cleared; this order is harmless
        /// because building the URL does not read _formFields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearTowerScene(ulong accountId, ulong avatarId, DataCode.Value towerCode, int playtime, Action<RequestResultCode, TowerClearResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/towers/{3}/clear", Url.getGameServerUrl(), accountId, avatarId, (towerCode));
            _formFields.Clear();
            // playtime is sent as the plain decimal text of the int, for example 95 becomes "95".
            _formFields.Add(new KeyValue("playtime", playtime.ToString()));
            RequestPut<TowerClearResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Sends a PUT to towers/{towerCode}/retire for the given avatar and passes a PublicResult
        /// to the callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void retireTowerScene(ulong accountId, ulong avatarId, DataCode.Value towerCode, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/towers/{3}/retire", Url.getGameServerUrl(), accountId, avatarId, (towerCode));
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Resets a tower by its number with a POST. Unlike start, clear and retire, the tower goes
        /// in the form body as tower_no rather than in the path, and no avatar id is involved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetTower(ulong accountId, int towerNo, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("tower_no", towerNo.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/towers/reset", Url.getGameServerUrl(), accountId);
            RequestPost<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Bodyless PUT that marks the avatar's tutorial as begun; the null field list means no
        /// form data is attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void beginTutorial(ulong accountId, ulong avatarId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/tutorial/begin", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<PublicResult>(url, null, callback);
        }
        /// <summary>
        /// Bodyless PUT to tutorial/end for the avatar. Unlike begin and skip, it expects a
        /// StageClearResult rather than a PublicResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void endTutorial(ulong accountId, ulong avatarId, Action<RequestResultCode, StageClearResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/tutorial/end", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<StageClearResult>(url, null, callback);
        }
        /// <summary>
        /// Bodyless PUT to tutorial/skip for the avatar, with a PublicResult returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void skipTutorial(ulong accountId, ulong avatarId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/tutorial/skip", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<PublicResult>(url, null, callback);
        }
        /// <summary>
        /// Completes one tutorial category at account level. The category goes into the path as a
        /// byte and the order and index go in the form body. For example, a category with value 3,
        /// an order with value 1 and index 0 give the path ".../tutorial/3/end" and the fields "1"
        /// and "0".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearTutorial(ulong accountId, TutorialCategory category, TutorialOrderType order, int index, Action<RequestResultCode, TutorialEndCategoryResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("order", ((int)order).ToString()));
            _formFields.Add(new KeyValue("index", index.ToString()));
            // Casting to byte makes the path segment the category's numeric value rather than its
            // enum name.
            string url = string.Format("{0}/game/accounts/{1}/tutorial/{2}/end", Url.getGameServerUrl(), accountId, (byte)category);
            RequestPut<TutorialEndCategoryResult>(url, _formFields, callback);
        }
        /// <summary>
        /// GET of the avatar's battle power. shouldLockUI defaults to true and is forwarded
        /// unchanged as the fourth RequestGet argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getBattlePower(ulong accountId, ulong avatarId, Action<RequestResultCode, PublicResult, Action> callback, bool shouldLockUI = true)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/battle_power", Url.getGameServerUrl(), accountId, avatarId);
            RequestGet<PublicResult>(url, null, callback, shouldLockUI);
        }
        /// <summary>
        /// Uses the same battle_power URL as getBattlePower; the two are told apart only by the PUT
        /// verb and the battle_power form field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setBattlePower(ulong accountId, ulong avatarId, int battlepower, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("battle_power", battlepower.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/battle_power", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }

        /// <summary>
        /// The fourth RequestGet argument, which other methods fill from shouldLockUI, is fixed to
        /// false here, so callers have no option to change it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getFishBowl(ulong accountId, Action<RequestResultCode, FishBowl, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/fish_bowl", Url.getGameServerUrl(), accountId);
            RequestGet<FishBowl>(url, null, callback, false);
        }

        
        /// <summary>
        /// Account-level GET that returns a FishInfoList; start_fish calls the same kind of request
        /// and differs only in its path segment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void enterFishZone(ulong accountId, Action<RequestResultCode, FishInfoList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/enter_fish_zone", Url.getGameServerUrl(), accountId);
            RequestGet<FishInfoList>(url, null, callback);
        }

        /// <summary>
        /// GET to start_fish with no body, returning the same FishInfoList type as enterFishZone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void start_fish(ulong accountId, Action<RequestResultCode, FishInfoList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/start_fish", Url.getGameServerUrl(), accountId);
            RequestGet<FishInfoList>(url, null, callback);
        }

        /// <summary>
        /// Sends a PUT for one fish, identified in the path by fishId, and expects a Fish result.
        /// The two trailing true arguments are passed through to RequestPut.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void hook_fish(ulong accountId, int fishId , bool chance, Action<RequestResultCode, Fish, Action> callback)
        {
            _formFields.Clear();
            // bool.ToString() produces "True" or "False" with a capital letter, unlike the "1"/"0"
            // encoding that startTowerScene uses.
            _formFields.Add(new KeyValue("bobber_event", chance.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/hook_fish/{2}", Url.getGameServerUrl(), accountId, fishId);
            RequestPut<Fish>(url, _formFields, callback, true, true);
        }

        #region Guild
        /// <summary>
        /// Reads the caller's own guild through the account-level guild path, without a guild id,
        /// and forwards shouldLockUI (default true) to RequestGet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getMyGuildInfo(ulong accountId, Action<RequestResultCode, MyGuildInfoResult, Action> callback, bool shouldLockUI = true)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild", Url.getGameServerUrl(), accountId);
            RequestGet<MyGuildInfoResult>(url, null, callback, shouldLockUI);
        }
        /// <summary>
        /// Asks the server whether a guild name is taken by sending it as guild_name in a PUT.
        /// Calling ToString on a null name throws a NullReferenceException before any request is
        /// built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void duplicationCheckGuildName(ulong accountId, string name, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("guild_name", name.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/duplication", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Bodyless GET returning a GuildSimpleList of recommended guilds for the account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recommendGuild(ulong accountId, Action<RequestResultCode, GuildSimpleList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/recommend", Url.getGameServerUrl(), accountId);
            RequestGet<GuildSimpleList>(url, null, callback);
        }
        /// <summary>
        /// GET for a specific guild; guildId is placed directly into the path after guild/.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildInfo(ulong accountId, int guildId, Action<RequestResultCode, GuildInfoResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}", Url.getGameServerUrl(), accountId, guildId);
            RequestGet<GuildInfoResult>(url, null, callback);
        }
        /// <summary>
        /// Creates a guild with a POST that carries three fields. The keys here are camelCase
        /// ("guildName"), whereas the name check and findGuild use "guild_name". All three strings
        /// must be non-null, because ToString is called on each of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeGuild(ulong accountId, string guildName, string emblem, string introduction, Action<RequestResultCode, MakeGuildResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("guildName", guildName.ToString()));
            _formFields.Add(new KeyValue("emblem", emblem.ToString()));
            _formFields.Add(new KeyValue("introduction", introduction.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/make", Url.getGameServerUrl(), accountId);
            RequestPost<MakeGuildResult>(url, _formFields, callback);
        }
        /// <summary>
        /// The RequestGet type argument is inferred from the callback, so the result is parsed as
        /// GuildMemberResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildMember(ulong accountId, int guildId, Action<RequestResultCode, GuildMemberResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/member", Url.getGameServerUrl(), accountId, guildId);
            RequestGet(url, null, callback);
        }
        /// <summary>
        /// Fetches guild history, sending historyId as a form field on a GET; how fields are
        /// carried on a GET is decided inside RequestGet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildHistory(ulong accountId, int guildId, long historyId, Action<RequestResultCode, GuildHistoryResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("historyId", historyId.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/history", Url.getGameServerUrl(), accountId, guildId);
            RequestGet(url, _formFields, callback);
        }
        /// <summary>
        /// Reads the guild's pending applications, parsed into the same GuildMemberResult type that
        /// getGuildMember uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getApplyListGuild(ulong accountId, int guildId, Action<RequestResultCode, GuildMemberResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/apply/list", Url.getGameServerUrl(), accountId, guildId);
            RequestGet<GuildMemberResult>(url, null, callback);
        }
        /// <summary>
        /// Disbands the guild with a bodyless DELETE and passes a PublicResult to the callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void disbandGuild(ulong accountId, int guildId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/disband", Url.getGameServerUrl(), accountId, guildId);
            RequestDelete<PublicResult>(url, null, callback);
        }
        /// <summary>
        /// Bodyless DELETE that removes the calling account from the given guild.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void leaveGuild(ulong accountId, int guildId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/leave", Url.getGameServerUrl(), accountId, guildId);
            RequestDelete<PublicResult>(url, null, callback);
        }
        /// <summary>
        /// DELETE that removes another member; the member to remove is sent as targetId in the form
        /// body, not in the path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void banishGuild(ulong accountId, int guildId, ulong targetId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/banish", Url.getGameServerUrl(), accountId, guildId);
            RequestDelete<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Bodyless PUT that submits an application to the guild and returns an ApplyResult.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void applyGuild(ulong accountId, int guildId, Action<RequestResultCode, ApplyResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/apply", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<ApplyResult>(url, null, callback);
        }
        /// <summary>
        /// Bodyless PUT to the guild's apply/cancel path, withdrawing the account's application.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void applyCancelGuild(ulong accountId, int guildId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/apply/cancel", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, null, callback);
        }
        /// <summary>
        /// Lists the account's own applications through guild/apply/list with no guild id, unlike
        /// getApplyListGuild, which lists one guild's applicants.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getApplylistPersonal(ulong accountId, Action<RequestResultCode, GuildSimpleList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/apply/list", Url.getGameServerUrl(), accountId);
            RequestGet(url, null, callback);
        }
        /// <summary>
        /// Accepts the applicant given as targetId and expects a GuildMemberInfo result, as opposed
        /// to the PublicResult used by refuseGuild.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void acceptGuild(ulong accountId, int guildId, ulong targetId, Action<RequestResultCode, GuildMemberInfo, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/accept", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<GuildMemberInfo>(url, _formFields, callback);
        }
        /// <summary>
        /// Rejects the applicant given as targetId with a PUT; it takes the same form shape as
        /// acceptGuild.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void refuseGuild(ulong accountId, int guildId, ulong targetId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/refuse", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Hands the master role to targetId through delegate/master with a single form field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void delegateMaster(ulong accountId, int guildId, ulong targetId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/delegate/master", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Sends targetId and delegateState to delegate/submaster; the byte state is written as its
        /// decimal text, for example 1 becomes "1".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void delegateSubMaster(ulong accountId, int guildId, ulong targetId, byte delegateState, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));
            _formFields.Add(new KeyValue("delegateState", delegateState.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/delegate/submaster", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Replaces the guild emblem string through change/emblem. The emblem must be non-null
        /// because ToString is called on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeEmblem(ulong accountId, int guildId, string emblem, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("emblem", emblem.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/change/emblem", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Sets the guild notice through change/notice, following the same single-field PUT pattern
        /// as the other change methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeNotice(ulong accountId, int guildId, string notice, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("notice", notice.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/change/notice", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Sets the guild introduction through change/introduction; the introduction must be
        /// non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeIntroduction(ulong accountId, int guildId, string introduction, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("introduction", introduction.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/change/introduction", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Sends applyType as decimal text under the snake_case key apply_type to
        /// change/apply_type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeApplyType(ulong accountId, int guildId, byte applyType, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("apply_type", applyType.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/change/apply_type", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// GET returning an AccountIdList from the guild's attendance/list path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void attendanceGuildList(ulong accountId, int guildId, Action<RequestResultCode, AccountIdList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/attendance/list", Url.getGameServerUrl(), accountId, guildId);
            RequestGet<AccountIdList>(url, null, callback);
        }
        /// <summary>
        /// Bodyless PUT that records attendance for the account in the guild.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void attendanceGuild(ulong accountId, int guildId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/attendance", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<PublicResult>(url, null, callback);
        }
        /// <summary>
        /// Bodyless POST to attendance/reward; this is the only attendance call that uses POST.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void attendanceGuildReward(ulong accountId, int guildId, Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/attendance/reward", Url.getGameServerUrl(), accountId, guildId);
            RequestPost<PublicResult>(url, null, callback);
        }
        /// <summary>
        /// Searches for a guild by name using a GET with guild_name as a field, the same key that
        /// duplicationCheckGuildName uses, and expects a single GuildSimpleInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void findGuild(ulong accountId, string name, Action<RequestResultCode, GuildSimpleInfo, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("guild_name", name.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/find", Url.getGameServerUrl(), accountId);
            RequestGet<GuildSimpleInfo>(url, _formFields, callback);
        }

        /// <summary>
        /// Refreshes the guild shop at account level with no guild id in the path. The payment
        /// method is cast to uint here, whereas changeExp casts it to int; both give the same
        /// digits for non-negative values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void refreshGuildShop(ulong accountId, PaymentMethod method, Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("payment_method", ((uint)method).ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/shop/refresh", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback);
        }
        /// <summary>
        /// Buys an item from the given guild's shop. The item code is cast to uint so that the
        /// shopitem_code field carries its number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buyGuildShopItem(ulong accountId, int guildId, DataCode.Value itemCode, Action<RequestResultCode, GuildShopBuyResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("shopitem_code", ((uint)itemCode).ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/shop/buy", Url.getGameServerUrl(), accountId, guildId);
            RequestPut<GuildShopBuyResult>(url, _formFields, callback);
        }

        /// <summary>
        /// Fetches every object for the guild with a GET and forwards shouldLockUI (default true)
        /// as the fourth argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getObjectAll(ulong accountId, int guildId, Action<RequestResultCode, GetObjectAllResult, Action> callback, bool shouldLockUI = true)
        {
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/object", Url.getGameServerUrl(), accountId, guildId);
            RequestGet<GetObjectAllResult>(url, null, callback, shouldLockUI);
        }
        #endregion
    }
}
