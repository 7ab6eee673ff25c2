using UnityEngine;
using System.Collections.Generic;
using Rs2.Protocol;
using System;
using System.Runtime.CompilerServices;

namespace Rs2 {
    public partial class SessionManager : MonoSingleton<SessionManager>
    {
        #region 친구

        // 친구신청을 취소
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void requestFriendCancel(ulong accountId, ulong targetId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            // _formFields is one shared list reused by every request in this class, so it is
            // cleared first; skipping the clear would send fields left over from the previous
            // call.
            _formFields.Clear();
            _formFields.Add(new KeyValue("target", targetId.ToString()));

            // The target goes in the body while the requesting account goes in the path.
            string url = string.Format("{0}/game/accounts/{1}/friends/request_cancel", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true);
        }
        // 친구를 삭제
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deleteFriend(ulong accountId, ulong targetId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("target", targetId.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/friends", Url.getGameServerUrl(), accountId);
            // This is a DELETE that carries the target in a form body rather than in the URL.
            RequestDelete<PublicResult>(url, _formFields, callback, true);
        }
        #endregion

        #region 인벤토리

        // 보유한 아이템 열람
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getInventory(ulong accountId, System.Action<RequestResultCode, InventoryInfo, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/inventory", Url.getGameServerUrl(), accountId);
            RequestGet<InventoryInfo>(url, callback, true);
        }
        // 장비 착용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void equip(ulong accountId, ulong avatarId, List<EquipInfo> equipList, System.Action<RequestResultCode, EquipResult, Action> callback)
        {

            _formFields.Clear();
            // The count is read once before the loop, so the list must not change while the fields
            // are built.
            for (int i = 0, count = equipList.Count; i < count; i++ ) {
                EquipInfo equipinfo = equipList[i];
                // Each item becomes its own "requests" field holding a small JSON object, e.g. uid
                // 42 in slot 3 gives {"uid":42, "slot":3}. The key repeats once per item, and an
                // empty list sends the PUT with no fields.
                _formFields.Add(new KeyValue("requests", string.Format("{{\"uid\":{0}, \"slot\":{1}}}", equipinfo.uid, equipinfo.slot)));
            }

            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/equipments/equip", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<EquipResult>(url, _formFields, callback, true);
        }

        // 장착 해제
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void unequip(ulong accountId, ulong avatarId, ulong itemId, System.Action<RequestResultCode, ItemBase, Action> callback)
        {
            // The item id is cast to uint before formatting, so only its low 32 bits reach the
            // URL; an id above 4294967295 would address a different item.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/unequip", Url.getGameServerUrl(), accountId, (uint)itemId);
            RequestPut<ItemBase>(url, null, callback, true);
        }

        // 장착 해제 - 전체
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void unequipAll(ulong accountId, long targetId, int isSupporter, System.Action<RequestResultCode, UnEquipAllResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));
            _formFields.Add(new KeyValue("isSupporter", isSupporter.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/unequip/all", Url.getGameServerUrl(), accountId);
            RequestPut<UnEquipAllResult>(url, _formFields, callback, true);
        }

        // 아이템사용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useItem(ulong accountId, ulong itemId, System.Action<RequestResultCode, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/items/{2}/use", Url.getGameServerUrl(), accountId, (uint)itemId);
            // The last argument is false here, while most requests in this file pass true.
            RequestPut(url, null, callback, false);
        }

        // 펫 경험치 아이템 사용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useItemPet(ulong accountId, ulong itemId, ulong petId, System.Action<RequestResultCode, Action> callback)
        {
            // This uses the same use URL as useItem; only the added pet_id field sets it apart.
            _formFields.Clear();
            _formFields.Add(new KeyValue("pet_id", petId.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/items/{2}/use", Url.getGameServerUrl(), accountId, (uint)itemId);
            // Like useItem, this passes false as the last argument.
            RequestPut(url, _formFields, callback, false);
        }

        // 경험치 포션 사용 - 유저
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useExpPotionAvatar(ulong accountId, ulong avatarId, List<ItemUseResult> itemIds, System.Action<RequestResultCode, ExpPotionResult, Action> callback)
        {
            // This builds the same body as useExpPotionSupporter, except the target is sent as
            // avatar_id instead of supporter_id; both go to the same use_exp endpoint.
            _formFields.Clear();
            _formFields.Add(new KeyValue("avatar_id", avatarId.ToString()));
            for (int i = 0, count = itemIds.Count; i < count; i++ ) {
                ItemUseResult itemInfo = itemIds[i];
                // The uid and quantity fields are added in pairs, so the Nth uid_list[] entry
                // lines up with the Nth quantity_list[] entry; keep them added together so the two
                // arrays stay the same length and order.
                _formFields.Add(new KeyValue("uid_list[]", itemInfo.uid.ToString()));
                _formFields.Add(new KeyValue("quantity_list[]", itemInfo.use.ToString()));
            }

            string url = string.Format("{0}/game/accounts/{1}/items/use_exp", Url.getGameServerUrl(), accountId);
            RequestPut<ExpPotionResult>(url, _formFields, callback, true);
        }

        // 경험치 포션 사용 - 서포터
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useExpPotionSupporter(ulong accountId, int supporterId, List<ItemUseResult> itemIds, System.Action<RequestResultCode, ExpPotionResult, Action> callback)
        {
            // The target is sent as supporter_id, which is the only difference from the avatar
            // version of this request.
            _formFields.Clear();
            _formFields.Add(new KeyValue("supporter_id", supporterId.ToString()));
            for (int i = 0, count = itemIds.Count; i < count; i++) {
                ItemUseResult itemInfo = itemIds[i];
                _formFields.Add(new KeyValue("uid_list[]", itemInfo.uid.ToString()));
                _formFields.Add(new KeyValue("quantity_list[]", itemInfo.use.ToString()));
            }

            string url = string.Format("{0}/game/accounts/{1}/items/use_exp", Url.getGameServerUrl(), accountId);
            RequestPut<ExpPotionResult>(url, _formFields, callback, true);
        }

        // 아이템  재생 경매장 등록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recycleEquipment(ulong accountId, ulong itemId, System.Action<RequestResultCode, RecycleItemResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/recycle", Url.getGameServerUrl(), accountId, (uint)itemId);
            // These recycle and sell requests use DELETE, and some of them also carry form fields
            // in the body.
            RequestDelete<RecycleItemResult>(url, null, callback, true);
        }
        // 아이템 판매
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sellEquipment(ulong accountId, ulong itemId, System.Action<RequestResultCode, SoldItemResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/sell", Url.getGameServerUrl(), accountId, (uint)itemId);
            RequestDelete<SoldItemResult>(url, null, callback, true);
        }
        // 아이템 재생 경매장 등록 - 등급별
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recycleEquipmentByGrade(ulong accountId, List<ItemGrade.Value> targetList, System.Action<RequestResultCode, RecycleItemByGradeResult, Action> callback)
        {
            _formFields.Clear();
            for (int i = 0, count = targetList.Count; i < count; i++ ) {
                ItemGrade.Value v = targetList[i];
                // Each grade is sent as its integer enum value under a repeated "rarities" key. An
                // empty list sends no rarities at all.
                _formFields.Add(new KeyValue("rarities", ((int)v).ToString()));
            }

            string url = string.Format("{0}/game/accounts/{1}/equipments/recycleByGrade", Url.getGameServerUrl(), accountId);
            RequestDelete<RecycleItemByGradeResult>(url, _formFields, callback, true);
        }

        // 아이템 재생 경매장 등록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recycleEquipments(ulong accountId, List<ItemGrade.Value> gradeList, List<CategoryType> equipTypeList, int prefix, System.Action<RequestResultCode, RecycleItemsResult, Action> callback)
        {
            // The grades are added before the equipment types and includePrefix comes last, so the
            // body lists the fields in that order.
            _formFields.Clear();
            for (int i = 0, count = gradeList.Count; i < count; i++)
            {
                ItemGrade.Value grade = gradeList[i];
                _formFields.Add(new KeyValue("rarities", ((int)grade).ToString()));
            }
            for (int i = 0, count = equipTypeList.Count; i < count; i++)
            {
                CategoryType equipType = equipTypeList[i];
                _formFields.Add(new KeyValue("equipTypes", ((int)equipType).ToString()));
            }
            // The prefix flag is sent as the raw int passed in, with no check on its value.
            _formFields.Add(new KeyValue("includePrefix", prefix.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/recycles", Url.getGameServerUrl(), accountId);
            RequestDelete<RecycleItemsResult>(url, _formFields, callback, true);
        }

        // 아이템 판매 - 등급별
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sellEquipmentByGrade(ulong accountId, List<ItemGrade.Value> targetList, List<CategoryType> equipTypeList, int prefix, System.Action<RequestResultCode, SoldItemByGradeResult, Action> callback)
        {
            // This body is built exactly like the one in recycleEquipments; only the endpoint
            // differs.
            _formFields.Clear();
            for (int i = 0, count = targetList.Count; i < count; i++)
            {
                ItemGrade.Value v = targetList[i];
                _formFields.Add(new KeyValue("rarities", ((int)v).ToString()));
            }
            for (int i = 0, count = equipTypeList.Count; i < count; i++)
            {
                CategoryType equipType = equipTypeList[i];
                _formFields.Add(new KeyValue("equipTypes", ((int)equipType).ToString()));
            }
            _formFields.Add(new KeyValue("includePrefix", prefix.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/sellByGrade", Url.getGameServerUrl(), accountId);
            RequestDelete<SoldItemByGradeResult>(url, _formFields, callback, true);
        }

        // 인벤토리 확장
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void expandEquipmentInventory(ulong accountId, System.Action<RequestResultCode, ExpandInventoryResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/equipments/expand", Url.getGameServerUrl(), accountId);
            RequestPut<ExpandInventoryResult>(url, null, callback
            , true );
        }

        // 아이템 강화
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void enchantEquipment(ulong accountId, ulong itemId, int enchant_level, System.Action<RequestResultCode, EnchantEquipmentResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("enchant_level", enchant_level.ToString()));

            // Unlike unequip and useItem, the full 64-bit item id is written into the URL here
            // with no cast.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/enchant", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<EnchantEquipmentResult>(url, _formFields, callback
            , true);
        }

        // 아이템 최대 강화
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void maxEnchantEquipment(ulong accountId, ulong itemId, int enchant_level, System.Action<RequestResultCode, EnchantEquipmentResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("enchant_level", enchant_level.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/max_enchant", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<EnchantEquipmentResult>(url, _formFields, callback
            , true);
        }

        // 아이템 레벨 업
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void levelUpEquipment(ulong accountId, ulong itemId, bool useCoupon, DataCode.Value couponCode, System.Action<RequestResultCode, EquipmentLevelUpResult, Action> callback)
        {
            _formFields.Clear();
            // The bool is sent as "1" or "0", not as "True" or "False".
            _formFields.Add(new KeyValue("use_coupon", useCoupon == true ? "1" : "0"));
            // The coupon code is sent even when useCoupon is false, so the server gets both fields
            // either way.
            _formFields.Add(new KeyValue("coupon_code", couponCode.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/levelUp", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<EquipmentLevelUpResult>(url, _formFields, callback
            , true);
        }

        // 아이템 잠금 상태변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void equipLock(ulong accountId, ulong itemId, int lockState, System.Action<RequestResultCode, LockResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("lockState", lockState.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/lock", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<LockResult>(url, _formFields, callback
            , true);
        }

        // 신화력  획득
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void myth(ulong accountId, ulong itemId, int optionCode, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("option", optionCode.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/myth", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<PublicResult>(url, _formFields, callback
            , true);
        }

        // 신화력 증폭
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void mythAmplification(ulong accountId, ulong itemId, int isBless, System.Action<RequestResultCode, MythAmplificationResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("is_bless", isBless.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/myth/amplification", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<MythAmplificationResult>(url, _formFields, callback
            , true);
        }

        // 신화력 옵션 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void mythChangeOption(ulong accountId, ulong itemId, int optionCode, System.Action<RequestResultCode, MythChangeOptionResult, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("option", optionCode.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/myth/change_option", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<MythChangeOptionResult>(url, _formFields, callback
            , true);
        }

        // 장비 합성
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void composeEquipment(ulong accountId, ulong uid1, DataCode.Value code1, int level1, ulong uid2, DataCode.Value code2, int level2, System.Action<RequestResultCode, ComposeEquipmentResult, Action> callback)
        {
            // Both items are sent with their uid, code and level, tagged 1 and 2. Swapping the
            // arguments swaps which item the server treats as the first.
            _formFields.Clear();
            _formFields.Add(new KeyValue("uid1", uid1.ToString()));
            _formFields.Add(new KeyValue("code1", code1.ToString()));
            _formFields.Add(new KeyValue("level1", level1.ToString()));
            _formFields.Add(new KeyValue("uid2", uid2.ToString()));
            _formFields.Add(new KeyValue("code2", code2.ToString()));
            _formFields.Add(new KeyValue("level2", level2.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/compose", Url.getGameServerUrl(), accountId);
            RequestPut<ComposeEquipmentResult>(url, _formFields, callback
            , true);
        }
        #endregion


        #region 유저우편

        // 우편목록 확인
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPostAll(ulong accountId, System.Action<RequestResultCode, PostList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/posts", Url.getGameServerUrl(), accountId);
            RequestGet<PostList>(url, callback, true);
        }


        // 우편목록 확인 - 마지막 우편번호 이후
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPostAfter(ulong accountId, PostId lastId, System.Action<RequestResultCode, PostList, Action> callback)
        {
            // lastId is formatted through its own ToString, so the URL depends on how PostId
            // formats itself.
            string url = string.Format("{0}/game/accounts/{1}/posts/{2}/after", Url.getGameServerUrl(), accountId, lastId);
            RequestGet<PostList>(url, callback, true);
        }

        // 우편 내용 확인
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPostOne(ulong accountId, ulong postId, System.Action<RequestResultCode, PostList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/posts/{2}", Url.getGameServerUrl(), accountId, postId);
            RequestGet<PostList>(url, callback, true);
        }

        // 우편 첨부파일 수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostItem(ulong accountId, PostId postId, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            // This uses the same URL as getPostOne; only the PUT verb, in place of GET, makes it a
            // claim rather than a read.
            string url = string.Format("{0}/game/accounts/{1}/posts/{2}", Url.getGameServerUrl(), accountId, postId);
            RequestPut<ReceivedPostItem>(url, null, callback
            , true);
        }
        // 우편 첨부파일 수령 - 슈퍼서포터용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostItem(ulong accountId, ulong avatarId, PostId postId, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            // This overload puts the avatar id into the path; otherwise it makes the same PUT as
            // the account-level claim.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/posts/{3}", Url.getGameServerUrl(), accountId, avatarId, postId);
            RequestPut<ReceivedPostItem>(url, null, callback, true);
        }
        // 펫 우편 첨부파일 수령 - 펫 착용중
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostItemPet(ulong accountId, ulong avatarId, PostId postId, System.Action<RequestResultCode, ShopPetResult, Action> callback)
        {
            // This uses the same URL as the avatar receivePostItem, but the reply is parsed as
            // ShopPetResult instead.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/posts/{3}", Url.getGameServerUrl(), accountId, avatarId, postId);
            RequestPut<ShopPetResult>(url, null, callback, true);
        }
        // 우편 첨부파일 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostsAtOnce(ulong accountId, System.Action<RequestResultCode, ReceivePostsAtOnce, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/posts/all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceivePostsAtOnce>(url, null, callback
            , true);
        }

        // 골드 우편 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveGoldPosts(ulong accountId, System.Action<RequestResultCode, ReceiveGoldPosts, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/posts/gold_all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceiveGoldPosts>(url, null, callback
            , true);
        }

        // 캐시 우편 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveCashPosts(ulong accountId, System.Action<RequestResultCode, ReceiveCashPosts, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/posts/cash_all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceiveCashPosts>(url, null, callback
            , true);
        }

        // 피로도 우편 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveFatiguePosts(ulong accountId, System.Action<RequestResultCode, ReceiveShoesPosts, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/posts/ticket_all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceiveShoesPosts>(url, null, callback
            , true);
        }

        // 선물상자 우편 첨부파일 수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveSelectionCoupon(ulong accountId, PostId postId, DataCode.Value selectionCode, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            _formFields.Clear();
            // The chosen item code is sent in the body, and the post id goes into the
            // selection_coupon path.
            _formFields.Add(new KeyValue("selection_item_code", selectionCode.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/posts/selection_coupon/{2}", Url.getGameServerUrl(), accountId, postId);
            RequestPut<ReceivedPostItem>(url, _formFields, callback
            , true);
        }
        // 선물상자 장비 우편 첨부파일 수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveEquipmentSelectionCoupon(ulong accountId, PostId postId, int level, int group_id, EquipType.Value type, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            _formFields.Clear();
            _formFields.Add(new KeyValue("level", level.ToString()));
            // The equipment type is sent as its byte value. The field order here is level,
            // equip_type, then group_id, which differs from the order of the parameters.
            _formFields.Add(new KeyValue("equip_type", ((byte)type).ToString()));
            _formFields.Add(new KeyValue("group_id", group_id.ToString()));

            // This uses the plain post URL, so it becomes an equipment selection claim only
            // because the form fields are attached.
            string url = string.Format("{0}/game/accounts/{1}/posts/{2}", Url.getGameServerUrl(), accountId, postId);
            RequestPut<ReceivedPostItem>(url, _formFields, callback
            , true);
        }
        #endregion

        #region GM메세지
        // GM 메세지 수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getGmMessage(ulong accountId, System.Action<RequestResultCode, GmMessageDataList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/message", Url.getGameServerUrl(), accountId);
            // The response type comes from the callback's GmMessageDataList parameter, so it is
            // not written out at this call.
            RequestGet(url, callback, true);
        }
        // GM 메세지 읽은 상태로 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void readGmMessage(ulong accountId, ulong messageId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/message/{2}", Url.getGameServerUrl(), accountId, messageId);
            RequestPut<PublicResult>(url, null, callback, true);
        }
        #endregion

        #region 스크롤
        // 소유중인 접두어 전체에 대한 스크롤 정보 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPrefixes(ulong accountId, System.Action<RequestResultCode, PrefixList, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/prefixes", Url.getGameServerUrl(), accountId);
            // The response type is taken from the callback, the same way as in getGmMessage.
            RequestGet(url, callback, true);
        }
        // 소유중인 접두어 하나에 대한 스크롤 정보 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPrefix(ulong accountId, int uid, System.Action<RequestResultCode, PrefixScroll, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/prefixes/{2}", Url.getGameServerUrl(), accountId, uid);
            RequestGet(url, callback, true);
        }
        // 스크롤 장착
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void attachPrefix(ulong accountId, ulong uid, ulong equip_id, PrefixSlot slot, System.Action<RequestResultCode, PrefixAttachResult, Action> callback)
        {
            _formFields.Clear();
            // Only the low 32 bits of the equipment id are sent, since the value is cast to uint
            // before formatting.
            _formFields.Add(new KeyValue("equip_uid", ((uint)equip_id).ToString()));
            // The slot goes out as a signed byte, so a slot value outside -128..127 wraps before
            // being sent.
            _formFields.Add(new KeyValue("slot", ((sbyte)slot).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/prefixes/{2}/attach", Url.getGameServerUrl(), accountId, uid);
            RequestPut<PrefixAttachResult>(url, _formFields, callback
            , true);
        }
        // 스크롤 강제 탈착
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void dttachPrefix(ulong accountId, ulong equipId, PrefixSlot slot, PaymentMethod payment_method, System.Action<RequestResultCode, PrefixDetachResult, Action> callback)
        {
            // There is no scroll uid in this request; the server is told which scroll to detach
            // only by the equipment and slot.
            _formFields.Clear();
            _formFields.Add(new KeyValue("equip_uid", ((uint)equipId).ToString()));
            _formFields.Add(new KeyValue("slot", ((sbyte)slot).ToString()));
            // The payment method is sent as its int enum value, so reordering that enum would
            // change what the server receives.
            _formFields.Add(new KeyValue("payment_method", ((int)payment_method).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/prefixes/detach", Url.getGameServerUrl(), accountId);
            RequestPut<PrefixDetachResult>(url, _formFields, callback
            , true);
        }
        // 스크롤 코스튬 장착
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void attachPrefixCostume(ulong accountId, ulong uid, DataCode.Value costumeCode, PrefixSlot slot, System.Action<RequestResultCode, PrefixAttachCostumeResult, Action> callback)
        {
            _formFields.Clear();
            // The double cast passes the code through int then uint, so a negative code value is
            // sent as its unsigned 32-bit form rather than with a minus sign.
            _formFields.Add(new KeyValue("costume_code", ((uint)(int)costumeCode).ToString()));
            _formFields.Add(new KeyValue("slot", ((sbyte)slot).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/prefixes/{2}/attach_costume", Url.getGameServerUrl(), accountId, uid);
            RequestPut<PrefixAttachCostumeResult>(url, _formFields, callback
            , true);
        }

        #endregion
    }
}
