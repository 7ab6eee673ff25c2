/*
 * Builds and sends game-server HTTP requests for guild object upgrades and the guild campfire,
 * guild total war, team total war, community relationships, event quests, pets and season events.
 * Each method formats a URL from Url.getGameServerUrl() plus path segments, which are usually the
 * account id and sometimes a guild, avatar, pet or code id. It then passes the URL, an optional
 * field list and the caller's callback to RequestGet, RequestPut or RequestPost. The only state
 * the methods share is the _formFields list: every method that adds fields clears it first, while
 * methods with no fields either clear it and send it empty or pass null. Each callback is typed
 * per endpoint and receives a RequestResultCode, a typed payload and an Action, and no method here
 * requires another to be called before it.
 */
using Rs2.Protocol;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public partial class SessionManager : MonoSingleton<SessionManager>
    {
        #region 새장벽대전 관련

        /// <summary>
        /// Every method in this class portion has the NoInlining attribute, which stops the JIT
        /// from inlining its body into callers, so each request builder stays a separate method at
        /// run time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void upgradeObject(ulong accountId, int guildId, byte object_type, System.Action<RequestResultCode, GuildObjectUpgradeResult, System.Action> callback)
        {
            // _formFields is a single list shared by all the request builders, so it is cleared
            // before anything is added. Without the clear, fields from the previous call, such as
            // team entries or pet ids, would be sent with this upgrade request.
            _formFields.Clear();
            // The byte is sent as decimal text, so an object_type of 3 becomes the field
            // object_type=3.
            _formFields.Add(new KeyValue("object_type", object_type.ToString()));
            // With accountId 1001 and guildId 7 the path becomes
            // /game/accounts/1001/guild/7/object/upgrade after the server base. Only object_type
            // travels as a field; both ids are in the path.
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/object/upgrade", Url.getGameServerUrl(), accountId, guildId);
            RequestPut(url, _formFields, callback, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void upgradeCancel(ulong accountId, int guildId, System.Action<RequestResultCode, GuildUpgradeCancelResult, System.Action> callback)
        {
            // Cancel and complete use the same guild object path as upgrade but with a different
            // final segment. Neither needs a field, because the server identifies the upgrade from
            // the account and guild alone.
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/object/cancel", Url.getGameServerUrl(), accountId, guildId);
            // Null is passed instead of _formFields, so this call neither clears nor sends the
            // shared list, and anything left in it from an earlier call stays there untouched.
            RequestPut(url, null, callback, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void upgradeComplete(ulong accountId, int guildId, System.Action<RequestResultCode, GuildUpgradeCompleteResult, System.Action> callback)
        {
            // The request shape matches upgradeCancel, but the callback payload is a
            // GuildUpgradeCompleteResult rather than a GuildUpgradeCancelResult.
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/object/complete", Url.getGameServerUrl(), accountId, guildId);
            RequestPut(url, null, callback, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getCampfire(ulong accountId, int guildId, System.Action<RequestResultCode, GuildCampfireInfo, System.Action> callback)
        {
            // The campfire read is a GET with no fields. Its payload type, GuildCampfireInfo, is
            // the same one makeGuildCampfire returns, so one handler can serve both.
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/campfire", Url.getGameServerUrl(), accountId, guildId);
            RequestGet(url, null, callback, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeGuildCampfire(ulong accountId, int guildId, System.Action<RequestResultCode, GuildCampfireInfo, System.Action> callback)
        {
            // Creating the campfire is a PUT on the campfire path with a trailing make segment.
            // The result reuses GuildCampfireInfo, so callers receive the campfire state directly
            // from the creation call.
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/campfire/make", Url.getGameServerUrl(), accountId, guildId);
            RequestPut(url, null, callback, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recvGuildCampfireBuff(ulong accountId, int guildId, System.Action<RequestResultCode, GuildCampfireBuffResult, System.Action> callback)
        {
            // Claiming the campfire buff is a PUT on the recv segment with no fields, and its
            // result arrives as a GuildCampfireBuffResult.
            string url = string.Format("{0}/game/accounts/{1}/guild/{2}/campfire/recv", Url.getGameServerUrl(), accountId, guildId);
            RequestPut(url, null, callback, true);
        }

        #endregion

        #region 전파연합
        /// <summary>
        /// 전파연합 정보 요청
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildTotalWarInfo(ulong accountId, System.Action<RequestResultCode, GuildTotalWarInfo, System.Action> callback)
        {
            // The list is cleared and then sent empty instead of passing null. This means an empty
            // field collection is what reaches RequestGet, whereas getTeamTotalwar passes null for
            // the same case.
            _formFields.Clear();
            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/info", Url.getGameServerUrl(), accountId);
            RequestGet(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 협동전 데미지 리스트 요청
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildTotalWarCoopDamageList(ulong accountId, System.Action<RequestResultCode, GuildTotalWarCoopDamageList, System.Action> callback)
        {
            _formFields.Clear();
            // The coop damage list follows the same pattern of a cleared, empty field list sent
            // with a GET on the coop path.
            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/coop", Url.getGameServerUrl(), accountId);
            RequestGet(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 경쟁전 요청
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildTotalWarCompetLobbyInfo(ulong accountId, System.Action<RequestResultCode, GuildTotalWarCompetLobbyInfo, System.Action> callback)
        {
            _formFields.Clear();
            // The competition lobby info comes from compet/info, and compet/list, used by the next
            // method, adds one field.
            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/compet/info", Url.getGameServerUrl(), accountId);
            RequestGet(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 경쟁전 리스트 요청
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="isPrev">이전 리스트 검색</param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildTotalWarCompetList(ulong accountId, bool isPrev, System.Action<RequestResultCode, GuildTotalWarCompetList, System.Action> callback)
        {
            _formFields.Clear();
            // The bool is encoded as "1" or "0", so passing true asks for the previous list with
            // isPrev=1.
            _formFields.Add(new KeyValue("isPrev", (isPrev ? "1" : "0")));

            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/compet/list", Url.getGameServerUrl(), accountId);
            RequestGet(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 팀 설정
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="type">공격,방어 설정</param>
        /// <param name="team1">보스레이드 파티 1</param>
        /// <param name="team2">보스레이드 파티 2</param>
        /// <param name="team3">보스레이드 파티 3</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setGuildTotalWarTeam(ulong accountId, PartyType type, RaidParty team1, RaidParty team2, RaidParty team3, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            // All three teams are added to this one list before the request is sent, so the clear
            // must come first, or earlier fields would mix with the team entries.
            _formFields.Clear();
            // One counter is reused for all three loops, and each loop resets it to 0 before it
            // starts.
            int i;
            // Each party is scanned over exactly five member positions, 0 through 4. A party with
            // more members would have the extra ones ignored.
            for (i = 0; i < 5; i++)
            {
                // If team1 itself is null, this call throws a NullReferenceException before any
                // request is built.
                Supporter s = team1.getMember(i);
                // Empty positions are skipped rather than sent as placeholders, so a party with
                // members only at positions 0 and 3 yields two team1[] entries, with slots 1 and
                // 4.
                if (s != null)
                {
                    // The double braces escape to literal braces, so supporterId 42, groupIndex 3
                    // at position 0 produces {"supporterId":42, "grade":3, "slot":1}. The slot is
                    // the 1-based position, and grade is taken from groupIndex. Repeating the
                    // team1[] key once per member is how the array is expressed.
                    _formFields.Add(new KeyValue("team1[]", string.Format("{{\"supporterId\":{0}, \"grade\":{1}, \"slot\":{2}}}", s.supporterId, s.groupIndex, i + 1)));
                }
            }

            // The same five-position scan runs for the second party, writing its members under the
            // team2[] key.
            for (i = 0; i < 5; i++)
            {
                Supporter s = team2.getMember(i);
                if (s != null)
                {
                    _formFields.Add(new KeyValue("team2[]", string.Format("{{\"supporterId\":{0}, \"grade\":{1}, \"slot\":{2}}}", s.supporterId, s.groupIndex, i + 1)));
                }
            }

            // The third party is scanned last, under team3[], so fields arrive ordered team1, then
            // team2, then team3, each in slot order.
            for (i = 0; i < 5; i++)
            {
                Supporter s = team3.getMember(i);
                if (s != null)
                {
                    _formFields.Add(new KeyValue("team3[]", string.Format("{{\"supporterId\":{0}, \"grade\":{1}, \"slot\":{2}}}", s.supporterId, s.groupIndex, i + 1)));
                }
            }

            // The last path segment comes from the party type's integer value through integer
            // division. A value of 0 gives 0/10+1 = 1, while 10 and 19 both give 2 and 20 gives 3,
            // so values within the same ten map to the same segment.
            string url = string.Format("{0}/game/accounts/{1}/parties/guild_totalwar/{2}", Url.getGameServerUrl(), accountId, (int)type / 10 + 1);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 구매하기
        /// 수첩+1
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="paymentMethod">결제수단</param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buyGuildTotalWarTicket(ulong accountId, PaymentMethod paymentMethod, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // The payment method is sent as its underlying integer value in decimal text, under
            // the camelCase key paymentMethod.
            _formFields.Add(new KeyValue("paymentMethod", ((int)paymentMethod).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/buy_ticket", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합전 시작(사용자 정보)
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="avatarId"></param>
        /// <param name="giuldTotalWarCode"></param>
        /// <param name="isAutoSkill"></param>
        /// <param name="isAutoTransform"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void startGuildTotalWar(ulong accountId, ulong avatarId, DataCode.Value giuldTotalWarCode, bool isAutoSkill, bool isAutoTransform, System.Action<RequestResultCode, GuildTotalWarStartResult, System.Action> callback)
        {
            _formFields.Clear();
            // Both auto flags are encoded as "1" or "0".
            _formFields.Add(new KeyValue("autoSkill", (isAutoSkill ? "1" : "0")));
            _formFields.Add(new KeyValue("autoTransform", (isAutoTransform ? "1" : "0")));
            // party_no is always sent as "1", whatever the caller passes, because this method has
            // no party parameter.
            _formFields.Add(new KeyValue("party_no", "1"));

            // The total war code is written into the path using string.Format's default formatting
            // of DataCode.Value, between the avatar id and the start segment.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/guild_totalwar/battle/{3}/start", Url.getGameServerUrl(), accountId, avatarId, giuldTotalWarCode);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합전 클리어(적 공격력 데미지값)
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="avatarId"></param>
        /// <param name="giuldTotalWarCode"></param>
        /// <param name="playtime"></param>
        /// <param name="damage"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearGuildTotalWar(ulong accountId, ulong avatarId, DataCode.Value giuldTotalWarCode, int playtime, long damage, System.Action<RequestResultCode, GuildTotalWarClearResult, System.Action> callback)
        {
            _formFields.Clear();
            // Damage is a long, so totals beyond the int range are sent in full as decimal text.
            // playtime follows as an int.
            _formFields.Add(new KeyValue("damage", damage.ToString()));
            _formFields.Add(new KeyValue("playtime", playtime.ToString()));
            // The clear path differs from the start path only in its last segment, so both target
            // the same avatar and code pair.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/guild_totalwar/battle/{3}/clear", Url.getGameServerUrl(), accountId, avatarId, giuldTotalWarCode);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 협동전 한 개 보상
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="rewardCount"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildTotalWarCoopReward(ulong accountId, int rewardCount, System.Action<RequestResultCode, GuildTotalWarCoopReward, System.Action> callback)
        {
            _formFields.Clear();
            // The single-reward variant sends rewardCount as a path segment with an empty field
            // list, so a rewardCount of 3 ends the path in reward/coop/3.
            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/reward/coop/{2}", Url.getGameServerUrl(), accountId, rewardCount);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 협동전 한 번에 보상받기.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildTotalWarCoopRewardAll(ulong accountId, int startIndex, int endIndex, System.Action<RequestResultCode, GuildTotalWarCoopReward, System.Action> callback)
        {
            _formFields.Clear();
            // The bulk variant sends its range as start and end fields instead of in the path, and
            // it returns the same GuildTotalWarCoopReward type as the single claim.
            _formFields.Add(new KeyValue("start", startIndex.ToString()));
            _formFields.Add(new KeyValue("end", endIndex.ToString()));
            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/reward/coop_all", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 전파연합 경쟁전 보상
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGuildTotalWarCompetReward(ulong accountId, System.Action<RequestResultCode, GuildTotalWarCompetReward, System.Action> callback)
        {
            _formFields.Clear();
            // The competition reward claim is a PUT with an empty, cleared field list and no
            // parameters beyond the account.
            string url = string.Format("{0}/game/accounts/{1}/guild_totalwar/reward/compet", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        #endregion 전파연합

        #region 팀대항전
        /// <summary>
        /// 팀대항전 초기화
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getTeamTotalwar(ulong accountId, System.Action<RequestResultCode, TotalwarInfoResult, System.Action> callback)
        {
            // The team total war paths sit under /totalwar rather than /guild_totalwar. This read
            // passes null fields.
            string url = string.Format("{0}/game/accounts/{1}/totalwar", Url.getGameServerUrl(), accountId);
            RequestGet(url, null, callback, true);
        }

        /// <summary>
        /// 대항전 상대 정보 검색
        /// </summary>
        /// <param name="accountId"></param>        
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getEnemyTeamTotalwar(ulong accountId, ulong targetId, System.Action<RequestResultCode, TotalwarInfo, System.Action> callback)
        {
            _formFields.Clear();
            // The enemy lookup sends targetId as a field on a GET, and the payload is a single
            // TotalwarInfo rather than a list.
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/totalwar/enemy", Url.getGameServerUrl(), accountId);
            RequestGet(url, _formFields, callback, true);
        }

        /// <summary>
        /// 대항전 타겟 리스트 검색
        /// </summary>
        /// <param name="accountId"></param>        
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getTargetList(ulong accountId, System.Action<RequestResultCode, TotalwarInfoList, System.Action> callback)
        {
            // Both getTargetList and refreshTargetList are GETs with no fields, and they differ
            // only in path and payload type.
            string url = string.Format("{0}/game/accounts/{1}/totalwar/list", Url.getGameServerUrl(), accountId);
            RequestGet(url, null, callback, true);
        }

        /// <summary>
        /// 대항전 리스트 리프레쉬
        /// </summary>
        /// <param name="accountId"></param>        
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void refreshTargetList(ulong accountId, System.Action<RequestResultCode, RefreshTotalwarListResult, System.Action> callback)
        {
            // The refresh is issued as a GET even though it may change the list, and its result is
            // a RefreshTotalwarListResult rather than a TotalwarInfoList.
            string url = string.Format("{0}/game/accounts/{1}/totalwar/refresh", Url.getGameServerUrl(), accountId);
            RequestGet(url, null, callback, true);
        }

        /// <summary>
        /// 팀대항전 에서 서포터 등록
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="team1"></param>
        /// <param name="team2"></param>
        /// <param name="team3"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void saveTeamTotalwar(ulong accountId, TotalwarTeamInfo team1, TotalwarTeamInfo team2, TotalwarTeamInfo team3, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // Unlike setGuildTotalWarTeam, this method sends every entry in teamInfo with no fixed
            // slot count and no null filtering. Each entry contributes only its supporterId as
            // plain text.
            for (int i = 0, cnt = team1.teamInfo.Count; i < cnt; ++i)
            {
                // If an element of teamInfo is null, reading supporterId throws a
                // NullReferenceException, and the request is never sent.
                TotalwarSupporterInfo info = team1.teamInfo[i];
                _formFields.Add(new KeyValue("team1[]", info.supporterId.ToString()));
            }

            // The count is read once into cnt before the loop, so the list must not change while
            // the fields are being built.
            for (int i = 0, cnt = team2.teamInfo.Count; i < cnt; ++i)
            {
                TotalwarSupporterInfo info = team2.teamInfo[i];
                _formFields.Add(new KeyValue("team2[]", info.supporterId.ToString()));
            }

            // The third team is added last, so the fields are ordered team1[], then team2[], then
            // team3[].
            for (int i = 0, cnt = team3.teamInfo.Count; i < cnt; ++i)
            {
                TotalwarSupporterInfo info = team3.teamInfo[i];
                _formFields.Add(new KeyValue("team3[]", info.supporterId.ToString()));
            }

            string url = string.Format("{0}/game/accounts/{1}/totalwar/save", Url.getGameServerUrl(), accountId);
            // This is the only request in the file sent with RequestPost. All the others use GET
            // or PUT.
            RequestPost(url, _formFields, callback, true);
        }

        /// <summary>
        /// 대항전 배틀 시작
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="targetId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void startTotalwar(ulong accountId, ulong targetId, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // The battle start sends targetId in the body of a PUT, whereas getEnemyTeamTotalwar
            // sends the same key on a GET.
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/totalwar/start", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 대항전 배틀 종료
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="targetId"></param>
        /// <param name="isWin"></param>
        /// <param name="roundResult"></param>
        /// <param name="targetGrade"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void endTotalwar(ulong accountId, ulong targetId, int isWin, string roundResult, int targetGrade, System.Action<RequestResultCode, EndTotalwarResult, System.Action> callback)
        {
            _formFields.Clear();
            // is_win is an int, sent without conversion to "1" or "0", so any integer the caller
            // passes reaches the server as is.
            _formFields.Add(new KeyValue("is_win", isWin.ToString()));
            // roundResult is added verbatim; this method applies no formatting or escaping to it.
            _formFields.Add(new KeyValue("round_result", roundResult));
            _formFields.Add(new KeyValue("target_grade", targetGrade.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/totalwar/end", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 대항전 입장권 구매
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buyTotalwarTicket(ulong accountId, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            // The ticket purchase takes no payment field, unlike the guild total war ticket and
            // the shop refresh.
            string url = string.Format("{0}/game/accounts/{1}/totalwar/buy_ticket", Url.getGameServerUrl(), accountId);
            RequestPut(url, null, callback, true);
        }

        /// <summary>
        /// 대항전 상점 리프레쉬
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="method"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void refreshTotalwarShop(ulong accountId, PaymentMethod method, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // The payment method is cast to uint here but to int in buyGuildTotalWarTicket. Both
            // write the underlying value as decimal digits when that value is non-negative.
            _formFields.Add(new KeyValue("payment_method", ((uint)method).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/totalwar/shop/refresh", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 대항전 상점 아이템 구매
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="itemCode"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buyTotalwarShopItem(ulong accountId, DataCode.Value itemCode, System.Action<RequestResultCode, TotalwarShopBuyResult, System.Action> callback)
        {
            _formFields.Clear();
            // The item code is converted to uint before formatting, so the field carries its
            // numeric value rather than the default string form used for codes in URL paths.
            _formFields.Add(new KeyValue("shopitem_code", ((uint)itemCode).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/totalwar/shop/buy", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }
        #endregion 팀대항전

        #region 커뮤니티 컨텐츠

        /// <summary>
        /// 커뮤니티 연동상태 확인
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getRelationship(ulong accountId, System.Action<RequestResultCode, RelationshipList, System.Action> callback)
        {
            // The community relationship status is read with a plain GET and no fields.
            string url = string.Format("{0}/game/accounts/{1}/relationship", Url.getGameServerUrl(), accountId);
            // This is the only request in the file whose final argument is false. Every other call
            // passes true.
            RequestGet(url, null, callback, false);
        }

        /// <summary>
        /// 커뮤니티 연동 활성
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="relationshipCode"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void activeRelationship(ulong accountId, int relationshipCode, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            // The relationship code goes in the path, so activating code 5 ends the path in
            // relationship/5.
            string url = string.Format("{0}/game/accounts/{1}/relationship/{2}", Url.getGameServerUrl(), accountId, relationshipCode);
            RequestPut(url, null, callback, true);
        }
        #endregion 커뮤니티 컨텐츠

        #region 이벤트 퀘스트
        /// <summary>
        /// 이벤트 퀘스트 요청
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getEventQuest(ulong accountId, System.Action<RequestResultCode, EventQuestList, System.Action> callback)
        {
            // The event quest list is read with no fields.
            string url = string.Format("{0}/game/accounts/{1}/event_quest", Url.getGameServerUrl(), accountId);
            RequestGet(url, null, callback, true);
        }

        /// <summary>
        /// 이벤트퀘스트 보상받기
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="questCode"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recvEventQuestReward(ulong accountId, int questCode, System.Action<RequestResultCode, PostRewardResult, System.Action> callback)
        {
            // The quest code is the final path segment, and the reward comes back as a
            // PostRewardResult.
            string url = string.Format("{0}/game/accounts/{1}/event_quest/{2}", Url.getGameServerUrl(), accountId, questCode);
            RequestPut(url, null, callback, true);
        }
        #endregion // 이벤트 퀘스트

        #region 펫

        /// <summary>
        /// 펫 인벤토리 요청
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPetInfo(ulong accountId, System.Action<RequestResultCode, PetResult, System.Action> callback)
        {
            // The pet inventory is read with a GET and no fields, and the payload is a PetResult.
            string url = string.Format("{0}/game/accounts/{1}/pet", Url.getGameServerUrl(), accountId);
            RequestGet(url, null, callback, true);
        }

        /// <summary>
        /// 펫 장착
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="petId"></param>
        /// <param name="slot"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void equipPet(ulong accountId, ulong petId, int slot, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // The slot is sent as a field while the pet id goes in the path, so equipping pet 88
            // into slot 2 targets pet/equip/88 with slot=2.
            _formFields.Add(new KeyValue("slot", slot.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/pet/equip/{2}", Url.getGameServerUrl(), accountId, petId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 펫 방생
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="petId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void farewell(ulong accountId, ulong petId, byte grade, System.Action<RequestResultCode, ItemInfo, System.Action> callback)
        {
            _formFields.Clear();
            // Here grade is a field and petId is a path segment. evolution, below, instead sends
            // both pet_id and grade as fields.
            _formFields.Add(new KeyValue("grade", grade.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/pet/farewell/{2}", Url.getGameServerUrl(), accountId, petId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 펫의 진화
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="petId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void evolution(ulong accountId, ulong petId, byte grade, System.Action<RequestResultCode, EvolutionPetResult, System.Action> callback)
        {
            _formFields.Clear();
            // The evolution path has no pet segment, so the pet is identified only by the pet_id
            // field.
            _formFields.Add(new KeyValue("pet_id", petId.ToString()));
            _formFields.Add(new KeyValue("grade", grade.ToString())); 

            string url = string.Format("{0}/game/accounts/{1}/pet/evolution", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 스킬 조합
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="petId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void combineSkillPet(ulong accountId, ulong petId, ulong targetId, uint lockSkill1, uint lockSkill2, byte grade, System.Action<RequestResultCode, CombineSkillPetResult, System.Action> callback)
        {
            _formFields.Clear();
            // pet_id is the pet being changed and target_id is the second pet involved in the
            // combine.
            _formFields.Add(new KeyValue("pet_id", petId.ToString()));
            _formFields.Add(new KeyValue("target_id", targetId.ToString()));
            // The two lock_skill fields are sent as unsigned decimal text, so the lock values
            // reach the server as given.
            _formFields.Add(new KeyValue("lock_skill1", lockSkill1.ToString()));
            _formFields.Add(new KeyValue("lock_skill2", lockSkill2.ToString()));
            _formFields.Add(new KeyValue("grade", grade.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/pet/combine_skill", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 펫 스킬 레벨업
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="petId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void levelUpSkillPet(ulong accountId, ulong petId, ulong targetId, byte level, byte grade, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // Skill level-up uses the same pet_id and target_id pair as combineSkillPet, with
            // skill_level as a byte.
            _formFields.Add(new KeyValue("pet_id", petId.ToString()));
            _formFields.Add(new KeyValue("target_id", targetId.ToString()));
            _formFields.Add(new KeyValue("skill_level", level.ToString()));
            _formFields.Add(new KeyValue("grade", grade.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/pet/level_up_skill", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }


        /// <summary>
        /// 펫 잠금
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="petId"></param>
        /// <param name="lockState"> 1:lock, 0:unlock</param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void lockPet(ulong accountId, ulong petId, byte lockState, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // The lock state byte is sent as decimal text, for example lockState=1.
            _formFields.Add(new KeyValue("lockState", lockState.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/pet/lock/{2}", Url.getGameServerUrl(), accountId, petId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 펫 슬롯 구매
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="payCash">결제수단. false:gold, true:cash</param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buySlotPet(ulong accountId, bool payCash, System.Action<RequestResultCode, PublicResult, System.Action> callback)
        {
            _formFields.Clear();
            // The bool picks the payment type field, so true becomes payment_type=1 and false
            // becomes payment_type=0.
            _formFields.Add(new KeyValue("payment_type", (payCash ? "1": "0")));

            string url = string.Format("{0}/game/accounts/{1}/pet/buy_slot", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        /// 펫 인벤토리 확장
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void expandPetInventory(ulong accountId, System.Action<RequestResultCode, ExpandInventoryResult, System.Action> callback)
        {
            // The inventory expansion is a PUT with no fields, and its result is an
            // ExpandInventoryResult.
            string url = string.Format("{0}/game/accounts/{1}/pet/inventory_expand", Url.getGameServerUrl(), accountId);
            RequestPut(url, null, callback, true);
        }

        #endregion // 펫


        #region 시즌이벤트

        /// <summary>
        /// 시즌 이벤트 리스트 요청
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getSeasonEvent(System.Action<RequestResultCode, SeasonEventCommonList, System.Action> callback)
        {
            // The season event list has no account segment, so the URL is just the server base
            // followed by /season_event.
            string url = string.Format("{0}{1}", Url.getGameServerUrl(), "/season_event");
            RequestGet(url, null, callback, true);
        }

        /// <summary>
        /// 시즌 이벤트 상점 정보
        /// </summary>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getSeasonEventShop(System.Action<RequestResultCode, SeasonEventCommonList, System.Action> callback)
        {
            // The shop listing is also account-independent, and it returns the same
            // SeasonEventCommonList type as getSeasonEvent.
            string url = string.Format("{0}/season_event_shop", Url.getGameServerUrl());
            RequestGet(url, null, callback, true);
        }

        /// <summary>
        /// 시즌 이벤트 상점 구매
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="eventGroup"></param>
        /// <param name="shopItemCode"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buySeasonEventShopItem(ulong accountId, int eventGroup, int shopItemCode, System.Action<RequestResultCode, SeasonEventShopBuyResult, System.Action> callback)
        {
            _formFields.Clear();
            // The event group and shop item code are both sent as int fields, and the account id
            // goes in the path.
            _formFields.Add(new KeyValue("event_group", eventGroup.ToString()));
            _formFields.Add(new KeyValue("shop_item_code", shopItemCode.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/event/buy", Url.getGameServerUrl(), accountId);
            RequestPut(url, _formFields, callback, true);
        }

        /// <summary>
        ///  시즌 이벤트 스테이지 입장
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="avatarId"></param>
        /// <param name="sceneCode"></param>
        /// <param name="isAutoSkill"></param>
        /// <param name="partyNumber"></param>
        /// <param name="eventGroup"></param>
        /// <param name="callback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void startEventStage(ulong accountId, ulong avatarId, DataCode.Value sceneCode, bool isAutoSkill, byte partyNumber, int eventGroup, System.Action<RequestResultCode, RaidStartInfo, System.Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("autoSkill", (isAutoSkill ? "1" : "0")));
            // The caller's partyNumber is sent under partyNumber, while party_no is always "1", as
            // in startGuildTotalWar.
            _formFields.Add(new KeyValue("partyNumber", partyNumber.ToString()));
            _formFields.Add(new KeyValue("party_no", "1"));
            _formFields.Add(new KeyValue("event_group", eventGroup.ToString()));

            // The scene code fills the path segment after event, using string.Format's default
            // formatting of DataCode.Value.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/event/{3}/start", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
            RequestPut(url, _formFields, callback, true);
        }
        #endregion // 시즌이벤트

    }
}
