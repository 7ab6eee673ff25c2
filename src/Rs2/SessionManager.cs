/*
 * Builds and sends the client's REST calls to the game server. Each public method turns its
 * arguments into a URL under Url.getGameServerUrl(), or under a Pelvedex URL for service info, and
 * where needed into key/value form fields. It then passes both, with the caller's callback, to
 * RequestGet, RequestPut, RequestPost or RequestDelete. Fields go into the shared _formFields
 * list, which a method clears before adding its own keys, so a request's fields must be built and
 * sent within the same call. The last Request argument is the flag that saveSetting and
 * getOtherBattlePower take as shouldLockUI. The req wrappers at the end fill in the logged-in
 * account from Account and forward to the account-based methods.
 */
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
            // Empties the shared _formFields so keys left by the previous request are not sent
            // with this one; every method below that sends fields begins with this step.
            _formFields.Clear();
            // The target account id goes as a decimal string, so 42 becomes "42"; the caller's own
            // account id goes in the path instead.
            _formFields.Add(new KeyValue("target", targetId.ToString()));

            // PUT on request_cancel withdraws a pending request, while deleteFriend below uses
            // DELETE on the bare friends path to remove a friend already made.
            string url = string.Format("{0}/game/accounts/{1}/friends/request_cancel", Url.getGameServerUrl(), accountId);
            // Locks the UI and hands the PublicResult to the callback with a RequestResultCode and
            // an Action.
            RequestPut<PublicResult>(url, _formFields, callback, true);
        }
        // 친구를 삭제
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deleteFriend(ulong accountId, ulong targetId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            // Cleared here too, because _formFields may still hold the fields of whichever request
            // ran last.
            _formFields.Clear();
            // The same single "target" field as requestFriendCancel; only the path and the HTTP
            // verb differ.
            _formFields.Add(new KeyValue("target", targetId.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/friends", Url.getGameServerUrl(), accountId);
            // A DELETE that carries a field list; how that list is encoded is left to
            // RequestDelete.
            RequestDelete<PublicResult>(url, _formFields, callback, true);
        }
        #endregion

        #region 인벤토리

        // 보유한 아이템 열람
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getInventory(ulong accountId, System.Action<RequestResultCode, InventoryInfo, Action> callback)
        {
            // Reads the whole inventory of one account, so the only variable part of the request
            // is the account id in the path.
            string url = string.Format("{0}/game/accounts/{1}/inventory", Url.getGameServerUrl(), accountId);
            // A GET with no fields, so the overload without a field list is used and _formFields
            // is not touched.
            RequestGet<InventoryInfo>(url, callback, true);
        }
        // 장비 착용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void equip(ulong accountId, ulong avatarId, List<EquipInfo> equipList, System.Action<RequestResultCode, EquipResult, Action> callback)
        {

            // Cleared before the loop so only the entries of equipList are sent.
            _formFields.Clear();
            // The count is read once before looping; equipList must not be null, and an empty list
            // sends no "requests" field at all.
            for (int i = 0, count = equipList.Count; i < count; i++ ) {
                EquipInfo equipinfo = equipList[i];
                // Each entry becomes a small JSON object under a repeated "requests" key, in list
                // order; uid 12 in slot 3 gives {"uid":12, "slot":3}. The braces are doubled
                // because string.Format would otherwise read them as placeholders.
                _formFields.Add(new KeyValue("requests", string.Format("{{\"uid\":{0}, \"slot\":{1}}}", equipinfo.uid, equipinfo.slot)));
            }

            // Both the account and the avatar appear in the path, since the equipment is put on
            // that avatar.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/equipments/equip", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<EquipResult>(url, _formFields, callback, true);
        }

        // 장착 해제
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void unequip(ulong accountId, ulong avatarId, ulong itemId, System.Action<RequestResultCode, ItemBase, Action> callback)
        {
            // The (uint) cast keeps only the low 32 bits of itemId, so an id of 4294967301 would
            // appear in the path as 5; enchantEquipment and later methods format the full ulong
            // instead.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/unequip", Url.getGameServerUrl(), accountId, (uint)itemId);
            // No body is sent: null is passed in place of _formFields because the item is named by
            // the path alone.
            RequestPut<ItemBase>(url, null, callback, true);
        }

        // 장착 해제 - 전체
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void unequipAll(ulong accountId, long targetId, int isSupporter, System.Action<RequestResultCode, UnEquipAllResult, Action> callback)
        {
            _formFields.Clear();
            // targetId is a signed long here, so a negative value would be sent with its minus
            // sign.
            _formFields.Add(new KeyValue("targetId", targetId.ToString()));
            // isSupporter is an int sent as its decimal text, not as a bool word.
            _formFields.Add(new KeyValue("isSupporter", isSupporter.ToString()));

            // The path has no avatar or item segment; what to strip is named only by the two
            // fields.
            string url = string.Format("{0}/game/accounts/{1}/equipments/unequip/all", Url.getGameServerUrl(), accountId);
            RequestPut<UnEquipAllResult>(url, _formFields, callback, true);
        }

        // 아이템사용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useItem(ulong accountId, ulong itemId, System.Action<RequestResultCode, Action> callback)
        {
            // Same low-32-bit cast of itemId as unequip.
            string url = string.Format("{0}/game/accounts/{1}/items/{2}/use", Url.getGameServerUrl(), accountId, (uint)itemId);
            // The non-generic RequestPut is used, so the callback receives only a code and an
            // Action, and the UI is not locked.
            RequestPut(url, null, callback, false);
        }

        // 펫 경험치 아이템 사용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useItemPet(ulong accountId, ulong itemId, ulong petId, System.Action<RequestResultCode, Action> callback)
        {
            _formFields.Clear();
            // pet_id is the only thing that sets this request apart from useItem.
            _formFields.Add(new KeyValue("pet_id", petId.ToString()));

            // The same use path as useItem; adding the pet_id field is the whole difference.
            string url = string.Format("{0}/game/accounts/{1}/items/{2}/use", Url.getGameServerUrl(), accountId, (uint)itemId);
            RequestPut(url, _formFields, callback, false);
        }

        // 경험치 포션 사용 - 유저
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useExpPotionAvatar(ulong accountId, ulong avatarId, List<ItemUseResult> itemIds, System.Action<RequestResultCode, ExpPotionResult, Action> callback)
        {
            _formFields.Clear();
            // avatar_id is added first, before the item pairs.
            _formFields.Add(new KeyValue("avatar_id", avatarId.ToString()));
            // itemIds must not be null; an empty list sends only avatar_id.
            for (int i = 0, count = itemIds.Count; i < count; i++ ) {
                ItemUseResult itemInfo = itemIds[i];
                // uid_list[] and quantity_list[] are added in pairs, so the nth uid lines up with
                // the nth quantity; items (7, use 2) and (9, use 1) give uid_list[]=7,
                // quantity_list[]=2, uid_list[]=9, quantity_list[]=1.
                _formFields.Add(new KeyValue("uid_list[]", itemInfo.uid.ToString()));
                // The quantity comes from the item's use value, paired with the uid just added.
                _formFields.Add(new KeyValue("quantity_list[]", itemInfo.use.ToString()));
            }

            // Potions go to the account-level use_exp path rather than to a per-item path.
            string url = string.Format("{0}/game/accounts/{1}/items/use_exp", Url.getGameServerUrl(), accountId);
            RequestPut<ExpPotionResult>(url, _formFields, callback, true);
        }

        // 경험치 포션 사용 - 서포터
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useExpPotionSupporter(ulong accountId, int supporterId, List<ItemUseResult> itemIds, System.Action<RequestResultCode, ExpPotionResult, Action> callback)
        {
            _formFields.Clear();
            // supporter_id takes the place of avatar_id; the rest of the request matches
            // useExpPotionAvatar.
            _formFields.Add(new KeyValue("supporter_id", supporterId.ToString()));
            for (int i = 0, count = itemIds.Count; i < count; i++) {
                ItemUseResult itemInfo = itemIds[i];
                // Same paired uid/quantity layout as the avatar version, so both lists stay
                // aligned by position.
                _formFields.Add(new KeyValue("uid_list[]", itemInfo.uid.ToString()));
                _formFields.Add(new KeyValue("quantity_list[]", itemInfo.use.ToString()));
            }

            // The same use_exp path as useExpPotionAvatar; only the first field's key and value
            // tell the two requests apart.
            string url = string.Format("{0}/game/accounts/{1}/items/use_exp", Url.getGameServerUrl(), accountId);
            RequestPut<ExpPotionResult>(url, _formFields, callback, true);
        }

        // 아이템  재생 경매장 등록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recycleEquipment(ulong accountId, ulong itemId, System.Action<RequestResultCode, RecycleItemResult, Action> callback)
        {
            // A single item is removed with DELETE on its recycle path, using the same 32-bit cast
            // of itemId as unequip.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/recycle", Url.getGameServerUrl(), accountId, (uint)itemId);
            RequestDelete<RecycleItemResult>(url, null, callback, true);
        }
        // 아이템 판매
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sellEquipment(ulong accountId, ulong itemId, System.Action<RequestResultCode, SoldItemResult, Action> callback)
        {
            // Selling also uses DELETE, with the sell segment in place of recycle.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/sell", Url.getGameServerUrl(), accountId, (uint)itemId);
            RequestDelete<SoldItemResult>(url, null, callback, true);
        }
        // 아이템 재생 경매장 등록 - 등급별
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recycleEquipmentByGrade(ulong accountId, List<ItemGrade.Value> targetList, System.Action<RequestResultCode, RecycleItemByGradeResult, Action> callback)
        {
            _formFields.Clear();
            // targetList must not be null; an empty list sends no fields.
            for (int i = 0, count = targetList.Count; i < count; i++ ) {
                ItemGrade.Value v = targetList[i];
                // Each grade is sent by its numeric enum value under a repeated "rarities" key, so
                // three grades give three rarities fields.
                _formFields.Add(new KeyValue("rarities", ((int)v).ToString()));
            }

            // recycleByGrade filters by grade only, unlike recycleEquipments below, which also
            // takes equipment types and a prefix flag.
            string url = string.Format("{0}/game/accounts/{1}/equipments/recycleByGrade", Url.getGameServerUrl(), accountId);
            RequestDelete<RecycleItemByGradeResult>(url, _formFields, callback, true);
        }

        // 아이템 재생 경매장 등록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void recycleEquipments(ulong accountId, List<ItemGrade.Value> gradeList, List<CategoryType> equipTypeList, int prefix, System.Action<RequestResultCode, RecycleItemsResult, Action> callback)
        {
            _formFields.Clear();
            // Grades are added first, then equipment types, then includePrefix, so the fields
            // always come in that order.
            for (int i = 0, count = gradeList.Count; i < count; i++)
            {
                ItemGrade.Value grade = gradeList[i];
                // The same numeric "rarities" encoding as recycleEquipmentByGrade.
                _formFields.Add(new KeyValue("rarities", ((int)grade).ToString()));
            }
            for (int i = 0, count = equipTypeList.Count; i < count; i++)
            {
                CategoryType equipType = equipTypeList[i];
                // Each category is sent by its numeric value under a repeated "equipTypes" key.
                _formFields.Add(new KeyValue("equipTypes", ((int)equipType).ToString()));
            }
            // includePrefix is added once after both lists, even when both lists are empty.
            _formFields.Add(new KeyValue("includePrefix", prefix.ToString()));

            // The plural recycles path, distinct from recycleByGrade.
            string url = string.Format("{0}/game/accounts/{1}/equipments/recycles", Url.getGameServerUrl(), accountId);
            RequestDelete<RecycleItemsResult>(url, _formFields, callback, true);
        }

        // 아이템 판매 - 등급별
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sellEquipmentByGrade(ulong accountId, List<ItemGrade.Value> targetList, List<CategoryType> equipTypeList, int prefix, System.Action<RequestResultCode, SoldItemByGradeResult, Action> callback)
        {
            _formFields.Clear();
            // Builds exactly the fields of recycleEquipments; only the path and result type
            // differ.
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
            // As in recycleEquipments, the prefix flag follows all the grade and type fields.
            _formFields.Add(new KeyValue("includePrefix", prefix.ToString()));

            // sellByGrade uses DELETE like the single-item sell.
            string url = string.Format("{0}/game/accounts/{1}/equipments/sellByGrade", Url.getGameServerUrl(), accountId);
            RequestDelete<SoldItemByGradeResult>(url, _formFields, callback, true);
        }

        // 인벤토리 확장
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void expandEquipmentInventory(ulong accountId, System.Action<RequestResultCode, ExpandInventoryResult, Action> callback)
        {
            // No fields: the expansion is named by the path alone.
            string url = string.Format("{0}/game/accounts/{1}/equipments/expand", Url.getGameServerUrl(), accountId);
            RequestPut<ExpandInventoryResult>(url, null, callback
            , true );
        }

        // 아이템 강화
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void enchantEquipment(ulong accountId, ulong itemId, int enchant_level, System.Action<RequestResultCode, EnchantEquipmentResult, Action> callback)
        {
            _formFields.Clear();
            // The requested enchant level goes as a field, while the item is named in the path.
            _formFields.Add(new KeyValue("enchant_level", enchant_level.ToString()));

            // Here itemId is formatted as a full ulong, without the 32-bit cast used by unequip.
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

            // The same enchant_level field as enchantEquipment, sent to max_enchant instead of
            // enchant.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/max_enchant", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<EnchantEquipmentResult>(url, _formFields, callback
            , true);
        }

        // 아이템 레벨 업
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void levelUpEquipment(ulong accountId, ulong itemId, bool useCoupon, DataCode.Value couponCode, System.Action<RequestResultCode, EquipmentLevelUpResult, Action> callback)
        {
            _formFields.Clear();
            // The bool becomes "1" or "0".
            _formFields.Add(new KeyValue("use_coupon", useCoupon == true ? "1" : "0"));
            // couponCode is formatted with its own ToString rather than cast to uint, and is sent
            // even when useCoupon is false.
            _formFields.Add(new KeyValue("coupon_code", couponCode.ToString()));

            // The same levelUp path that upgradeItem uses with an int coupon flag.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/levelUp", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<EquipmentLevelUpResult>(url, _formFields, callback
            , true);
        }

        // 아이템 잠금 상태변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void equipLock(ulong accountId, ulong itemId, int lockState, System.Action<RequestResultCode, LockResult, Action> callback)
        {
            _formFields.Clear();
            // lockState is sent as given in decimal.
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
            // The chosen option code is sent under "option".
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
            // is_bless is an int sent as its decimal text.
            _formFields.Add(new KeyValue("is_bless", isBless.ToString()));

            // Amplification sits one level below the item's myth path.
            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/myth/amplification", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<MythAmplificationResult>(url, _formFields, callback
            , true);
        }

        // 신화력 옵션 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void mythChangeOption(ulong accountId, ulong itemId, int optionCode, System.Action<RequestResultCode, MythChangeOptionResult, Action> callback)
        {
            _formFields.Clear();
            // The same "option" key as myth, sent to change_option.
            _formFields.Add(new KeyValue("option", optionCode.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/myth/change_option", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<MythChangeOptionResult>(url, _formFields, callback
            , true);
        }

        // 장비 합성
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void composeEquipment(ulong accountId, ulong uid1, DataCode.Value code1, int level1, ulong uid2, DataCode.Value code2, int level2, System.Action<RequestResultCode, ComposeEquipmentResult, Action> callback)
        {
            _formFields.Clear();
            // Two items are described by three fields each: uid, code and level, in that order per
            // item.
            _formFields.Add(new KeyValue("uid1", uid1.ToString()));
            // Codes are formatted with their own ToString here, not cast to uint as createAvatar
            // does.
            _formFields.Add(new KeyValue("code1", code1.ToString()));
            _formFields.Add(new KeyValue("level1", level1.ToString()));
            // The second item repeats the same three fields with a 2 suffix.
            _formFields.Add(new KeyValue("uid2", uid2.ToString()));
            _formFields.Add(new KeyValue("code2", code2.ToString()));
            _formFields.Add(new KeyValue("level2", level2.ToString()));

            // Composition is an account-level call; neither item id appears in the path.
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
            // Fetches the full post list, locking the UI.
            string url = string.Format("{0}/game/accounts/{1}/posts", Url.getGameServerUrl(), accountId);
            RequestGet<PostList>(url, callback, true);
        }


        // 우편목록 확인 - 마지막 우편번호 이후
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPostAfter(ulong accountId, PostId lastId, System.Action<RequestResultCode, PostList, Action> callback)
        {
            // lastId is formatted with its own ToString into the path; posts after it are asked
            // for under the after segment.
            string url = string.Format("{0}/game/accounts/{1}/posts/{2}/after", Url.getGameServerUrl(), accountId, lastId);
            RequestGet<PostList>(url, callback, true);
        }

        // 우편 내용 확인
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPostOne(ulong accountId, ulong postId, System.Action<RequestResultCode, PostList, Action> callback)
        {
            // The same path as receivePostItem; GET reads the post while that method's PUT
            // receives its attachment.
            string url = string.Format("{0}/game/accounts/{1}/posts/{2}", Url.getGameServerUrl(), accountId, postId);
            RequestGet<PostList>(url, callback, true);
        }

        // 우편 첨부파일 수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostItem(ulong accountId, PostId postId, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            // PUT with no body on the post's own path claims its attachment.
            string url = string.Format("{0}/game/accounts/{1}/posts/{2}", Url.getGameServerUrl(), accountId, postId);
            RequestPut<ReceivedPostItem>(url, null, callback
            , true);
        }
        // 우편 첨부파일 수령 - 슈퍼서포터용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostItem(ulong accountId, ulong avatarId, PostId postId, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            // This overload adds the avatar to the path, so the attachment goes to that avatar.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/posts/{3}", Url.getGameServerUrl(), accountId, avatarId, postId);
            RequestPut<ReceivedPostItem>(url, null, callback, true);
        }
        // 펫 우편 첨부파일 수령 - 펫 착용중
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostItemPet(ulong accountId, ulong avatarId, PostId postId, System.Action<RequestResultCode, ShopPetResult, Action> callback)
        {
            // The same URL as the avatar overload of receivePostItem; only the result type,
            // ShopPetResult, differs.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/posts/{3}", Url.getGameServerUrl(), accountId, avatarId, postId);
            RequestPut<ShopPetResult>(url, null, callback, true);
        }
        // 우편 첨부파일 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receivePostsAtOnce(ulong accountId, System.Action<RequestResultCode, ReceivePostsAtOnce, Action> callback)
        {
            // Claims all attachments through the posts/all path in one PUT.
            string url = string.Format("{0}/game/accounts/{1}/posts/all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceivePostsAtOnce>(url, null, callback
            , true);
        }

        // 골드 우편 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveGoldPosts(ulong accountId, System.Action<RequestResultCode, ReceiveGoldPosts, Action> callback)
        {
            // gold_all, cash_all and ticket_all follow the same pattern, each filtered by the last
            // path segment.
            string url = string.Format("{0}/game/accounts/{1}/posts/gold_all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceiveGoldPosts>(url, null, callback
            , true);
        }

        // 캐시 우편 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveCashPosts(ulong accountId, System.Action<RequestResultCode, ReceiveCashPosts, Action> callback)
        {
            // The cash counterpart of receiveGoldPosts.
            string url = string.Format("{0}/game/accounts/{1}/posts/cash_all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceiveCashPosts>(url, null, callback
            , true);
        }

        // 피로도 우편 일괄수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveFatiguePosts(ulong accountId, System.Action<RequestResultCode, ReceiveShoesPosts, Action> callback)
        {
            // ticket_all is the path used here, and the reply is parsed as ReceiveShoesPosts.
            string url = string.Format("{0}/game/accounts/{1}/posts/ticket_all", Url.getGameServerUrl(), accountId);
            RequestPut<ReceiveShoesPosts>(url, null, callback
            , true);
        }

        // 선물상자 우편 첨부파일 수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveSelectionCoupon(ulong accountId, PostId postId, DataCode.Value selectionCode, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            _formFields.Clear();
            // The chosen item goes as selection_item_code, formatted by its own ToString.
            _formFields.Add(new KeyValue("selection_item_code", selectionCode.ToString()));

            // Selection coupons use their own selection_coupon path with the post id last.
            string url = string.Format("{0}/game/accounts/{1}/posts/selection_coupon/{2}", Url.getGameServerUrl(), accountId, postId);
            RequestPut<ReceivedPostItem>(url, _formFields, callback
            , true);
        }
        // 선물상자 장비 우편 첨부파일 수령
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void receiveEquipmentSelectionCoupon(ulong accountId, PostId postId, int level, int group_id, EquipType.Value type, System.Action<RequestResultCode, ReceivedPostItem, Action> callback)
        {
            _formFields.Clear();
            // The three choices are level, equip_type and group_id, added in that order.
            _formFields.Add(new KeyValue("level", level.ToString()));
            // The equipment type is cast to byte and sent as its number.
            _formFields.Add(new KeyValue("equip_type", ((byte)type).ToString()));
            _formFields.Add(new KeyValue("group_id", group_id.ToString()));

            // The same post path as receivePostItem; only the added fields mark this as an
            // equipment choice.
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
            // The generic type of RequestGet is inferred from the callback, so the reply is parsed
            // as GmMessageDataList.
            string url = string.Format("{0}/game/accounts/{1}/message", Url.getGameServerUrl(), accountId);
            RequestGet(url, callback, true);
        }
        // GM 메세지 읽은 상태로 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void readGmMessage(ulong accountId, ulong messageId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            // PUT with no body on the message's path marks it read.
            string url = string.Format("{0}/game/accounts/{1}/message/{2}", Url.getGameServerUrl(), accountId, messageId);
            RequestPut<PublicResult>(url, null, callback, true);
        }
        #endregion

        #region 스크롤
        // 소유중인 접두어 전체에 대한 스크롤 정보 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPrefixes(ulong accountId, System.Action<RequestResultCode, PrefixList, Action> callback)
        {
            // Lists the scroll info of every owned prefix; the result type is inferred from the
            // callback.
            string url = string.Format("{0}/game/accounts/{1}/prefixes", Url.getGameServerUrl(), accountId);
            RequestGet(url, callback, true);
        }
        // 소유중인 접두어 하나에 대한 스크롤 정보 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPrefix(ulong accountId, int uid, System.Action<RequestResultCode, PrefixScroll, Action> callback)
        {
            // uid here is an int, formatted straight into the path.
            string url = string.Format("{0}/game/accounts/{1}/prefixes/{2}", Url.getGameServerUrl(), accountId, uid);
            RequestGet(url, callback, true);
        }
        // 스크롤 장착
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void attachPrefix(ulong accountId, ulong uid, ulong equip_id, PrefixSlot slot, System.Action<RequestResultCode, PrefixAttachResult, Action> callback)
        {
            _formFields.Clear();
            // The equipment id is cut to its low 32 bits, and the slot is sent as a signed 8-bit
            // number.
            _formFields.Add(new KeyValue("equip_uid", ((uint)equip_id).ToString()));
            _formFields.Add(new KeyValue("slot", ((sbyte)slot).ToString()));

            // The scroll uid goes into the path as a full ulong, while the equipment id only goes
            // in a field.
            string url = string.Format("{0}/game/accounts/{1}/prefixes/{2}/attach", Url.getGameServerUrl(), accountId, uid);
            RequestPut<PrefixAttachResult>(url, _formFields, callback
            , true);
        }
        // 스크롤 강제 탈착
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void dttachPrefix(ulong accountId, ulong equipId, PrefixSlot slot, PaymentMethod payment_method, System.Action<RequestResultCode, PrefixDetachResult, Action> callback)
        {
            _formFields.Clear();
            // Detach names the scroll by equipment and slot, so its path has no scroll uid.
            _formFields.Add(new KeyValue("equip_uid", ((uint)equipId).ToString()));
            _formFields.Add(new KeyValue("slot", ((sbyte)slot).ToString()));
            // The payment method is sent as its int value.
            _formFields.Add(new KeyValue("payment_method", ((int)payment_method).ToString()));

            // The account-level detach path; all specifics are in the three fields.
            string url = string.Format("{0}/game/accounts/{1}/prefixes/detach", Url.getGameServerUrl(), accountId);
            RequestPut<PrefixDetachResult>(url, _formFields, callback
            , true);
        }
        // 스크롤 코스튬 장착
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void attachPrefixCostume(ulong accountId, ulong uid, DataCode.Value costumeCode, PrefixSlot slot, System.Action<RequestResultCode, PrefixAttachCostumeResult, Action> callback)
        {
            _formFields.Clear();
            // The cast to uint sends a negative code value as its unsigned 32-bit form rather than
            // with a minus sign.
            _formFields.Add(new KeyValue("costume_code", ((uint)costumeCode).ToString()));
            // The slot is sent as a signed 8-bit number, as in attachPrefix.
            _formFields.Add(new KeyValue("slot", ((sbyte)slot).ToString()));

            // The scroll uid is in the path and the costume in the fields, mirroring attachPrefix.
            string url = string.Format("{0}/game/accounts/{1}/prefixes/{2}/attach_costume", Url.getGameServerUrl(), accountId, uid);
            RequestPut<PrefixAttachCostumeResult>(url, _formFields, callback
            , true);
        }

        #endregion

        #region 서비스 정보

        // 서버 목록과 서비스 상태
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void request433UDW(System.Action<RequestResultCode, UDWOutput, Action> callback)
        {
            // The URL comes from Pelvedex rather than the game server, and the UI is not locked.
            RequestGet<UDWOutput>(Pelvedex.getUdwUrl(), callback, false);
        }

        // 공지사항
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void get433Notice(System.Action<RequestResultCode, NoticeOutput, Action> callback)
        {
            // Notices come from another Pelvedex URL, also without locking the UI.
            RequestGet<NoticeOutput>(Pelvedex.getNoticeUrl(), callback, false);
        }

        // 종료 안내
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void get433Quit(System.Action<RequestResultCode, QuitOutput, Action> callback)
        {
            // The quit notice follows the same pattern as the other Pelvedex requests.
            RequestGet<QuitOutput>(Pelvedex.getQuitUrl(), callback, false);
        }

        // 서버 시간
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getServerTime(System.Action<RequestResultCode, ServerTime, Action> callback)
        {
            // Like events and daily_dungeon_day, the time sits under the server root with no
            // account segment. It is synced in the background, so the UI is not locked.
            string url = string.Format("{0}/time", Url.getGameServerUrl());
            RequestGet<ServerTime>(url, callback, false);
        }

        // 기간 한정 컨텐츠
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getLimitedContents(System.Action<RequestResultCode, LimitedContentsList, Action> callback)
        {
            // Limited contents are read from the server root with no account segment.
            string url = string.Format("{0}/limited_contents", Url.getGameServerUrl());
            RequestGet<LimitedContentsList>(url, callback, false);
        }

        // 채팅 공지
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getChatNotice(System.Action<RequestResultCode, chatNoticeList, Action> callback)
        {
            // Chat notices also sit at the server root and are fetched without a UI lock.
            string url = string.Format("{0}/chat_notices", Url.getGameServerUrl());
            RequestGet<chatNoticeList>(url, callback, false);
        }

        // 출석 이벤트
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAttendanceEvent(System.Action<RequestResultCode, AttendanceEvent, Action> callback)
        {
            string url = string.Format("{0}/attendance_event", Url.getGameServerUrl());
            // Unlike its server-root neighbours, this request locks the UI.
            RequestGet<AttendanceEvent>(url, callback, true);
        }
        #endregion

        #region 계정

        // 플랫폼 로그인
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void login_by_platform(string type, string token, Rs2AppInfo.PlatformCode platform, List<KeyValue> keyValues, System.Action<RequestResultCode, RS2M_LoginResult, Action> callback)
        {
            // The platform's own fields, if any, follow the three common ones. The session the
            // server opens comes back as a cookie.
            _formFields.Clear();
            _formFields.Add(new KeyValue("type", type));
            _formFields.Add(new KeyValue("token", token));
            _formFields.Add(new KeyValue("platform", ((int)platform).ToString()));
            // keyValues may be null, in which case only the three common fields are sent; any
            // extra pairs are appended as given, with no check for duplicate keys.
            if (keyValues != null)
                _formFields.AddRange(keyValues);

            string url = string.Format("{0}/game/login", Url.getGameServerUrl());
            // Login is a POST, where most other calls use PUT or GET.
            RequestPost<RS2M_LoginResult>(url, _formFields, callback, true);
        }

        // 플랫폼 연결
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void platform_link(ulong accountId, string type, string token, Rs2AppInfo.PlatformCode platform, List<KeyValue> keyValues, System.Action<RequestResultCode, RS2M_PlatformLinkResult, Action> callback)
        {
            _formFields.Clear();
            // The same three common fields as login_by_platform.
            _formFields.Add(new KeyValue("type", type));
            _formFields.Add(new KeyValue("token", token));
            _formFields.Add(new KeyValue("platform", ((int)platform).ToString()));
            // Optional platform fields are appended the same way as at login.
            if (keyValues != null)
                _formFields.AddRange(keyValues);

            string url = string.Format("{0}/game/accounts/{1}/platforms", Url.getGameServerUrl(), accountId);
            // Linking adds a platform to an existing account with PUT on its platforms path.
            RequestPut<RS2M_PlatformLinkResult>(url, _formFields, callback, true);
        }

        // 로그아웃
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void logout(System.Action<RequestResultCode, Action> callback)
        {
            // The session is dropped at once, so isLoggedIn is false even before the reply.
            _sessionId = null;

            string url = string.Format("{0}/game/logout", Url.getGameServerUrl());
            // The non-generic PUT sends no body, and the callback receives no result object.
            RequestPut(url, null, callback, false);
        }

        // 탈퇴한 계정 복원
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void restoreAccount(ulong accountId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            // Restoring a withdrawn account is a PUT with no body on the restore path.
            string url = string.Format("{0}/game/accounts/{1}/restore", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, null, callback, true);
        }

        // 탈퇴
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void withdrawAccount(ulong accountId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            // The bare account path: DELETE here withdraws the account, while getAccountInfo sends
            // GET to the same URL.
            string url = string.Format("{0}/game/accounts/{1}", Url.getGameServerUrl(), accountId);
            RequestDelete<PublicResult>(url, null, callback, true);
        }

        // 계정 정보
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAccountInfo(ulong accountId, string token, string token_secret, System.Action<RequestResultCode, AccountInfo, Action> callback)
        {
            _formFields.Clear();
            // token and token_secret are passed as fields to a GET; how they are encoded is left
            // to RequestGet.
            _formFields.Add(new KeyValue("token", token));
            _formFields.Add(new KeyValue("token_secret", token_secret));

            string url = string.Format("{0}/game/accounts/{1}", Url.getGameServerUrl(), accountId);
            RequestGet<AccountInfo>(url, _formFields, callback, true);
        }

        // 닉네임 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeNickname(ulong accountId, string nickname, System.Action<RequestResultCode, NicknameInfo, Action> callback)
        {
            _formFields.Clear();
            // The nickname is sent as given, with no check made here.
            _formFields.Add(new KeyValue("nickname", nickname));

            string url = string.Format("{0}/game/accounts/{1}/nickname", Url.getGameServerUrl(), accountId);
            RequestPut<NicknameInfo>(url, _formFields, callback, true);
        }

        // 캐릭터 슬롯 구매
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void buySlot(ulong accountId, bool payCash, short slot, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            // Cash is sent as payment_type=1, the other currency as 0, as in initJob.
            _formFields.Add(new KeyValue("payment_type", payCash ? "1" : "0"));
            // slot is a short sent in decimal.
            _formFields.Add(new KeyValue("slot", slot.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/slots", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true);
        }

        // 설정 불러오기
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void loadSetting(ulong accountId, System.Action<RequestResultCode, SettingResult, Action> callback)
        {
            // The same settings path that saveSetting writes with PUT.
            string url = string.Format("{0}/game/accounts/{1}/settings", Url.getGameServerUrl(), accountId);
            RequestGet<SettingResult>(url, callback, true);
        }

        // 설정 저장
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void saveSetting(ulong accountId, string values, System.Action<RequestResultCode, PublicResult, Action> callback, bool shouldLockUI)
        {
            // The settings travel as one JSON text, which loadSetting hands back as it is.
            _formFields.Clear();
            _formFields.Add(new KeyValue("values", values));

            string url = string.Format("{0}/game/accounts/{1}/settings", Url.getGameServerUrl(), accountId);
            // The caller decides here whether the UI is locked.
            RequestPut<PublicResult>(url, _formFields, callback, shouldLockUI);
        }

        // 푸시 알림 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changePushAlarmOption(ulong accountId, int optionValue, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            // The option is sent as its int value.
            _formFields.Add(new KeyValue("push_option", optionValue.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/push_option", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true);
        }

        // 푸시 토큰 등록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void send_push_token(ulong accountId, string token, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            // Push tokens are sent in the background without a UI lock.
            _formFields.Add(new KeyValue("push_token", token));

            string url = string.Format("{0}/game/accounts/{1}/push_token", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, false);
        }

        // 광고 ID 등록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void send_ad_id(ulong accountId, string adId, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            // The ad id is also sent without locking the UI.
            _formFields.Add(new KeyValue("ad_id", adId));

            string url = string.Format("{0}/game/accounts/{1}/ad_id", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, false);
        }

        // 쿠폰 사용
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useServiceCoupon(ulong accountId, string couponCode, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            // The coupon code is sent as typed, and the UI is locked.
            _formFields.Add(new KeyValue("coupon", couponCode));

            string url = string.Format("{0}/game/accounts/{1}/coupons", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true);
        }

        // 클라이언트 오류 보고
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sendError(ulong accountId, string log, string title, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            // title is added before log, though both go as plain fields.
            _formFields.Add(new KeyValue("title", title));
            _formFields.Add(new KeyValue("log", log));

            string url = string.Format("{0}/game/accounts/{1}/client_errors", Url.getGameServerUrl(), accountId);
            // Error reports are a POST and do not lock the UI.
            RequestPost<PublicResult>(url, _formFields, callback, false);
        }

        // 계정 버프
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAccountBuffs(ulong accountId, System.Action<RequestResultCode, BuffList, Action> callback)
        {
            // Buffs are fetched in the background without locking the UI.
            string url = string.Format("{0}/game/accounts/{1}/buffs", Url.getGameServerUrl(), accountId);
            RequestGet<BuffList>(url, callback, false);
        }

        // 출석 보상
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAttendanceReward(ulong accountId, System.Action<RequestResultCode, AttendanceReward, Action> callback)
        {
            // PUT with no body claims the daily attendance reward.
            string url = string.Format("{0}/game/accounts/{1}/attendance", Url.getGameServerUrl(), accountId);
            RequestPut<AttendanceReward>(url, null, callback, true);
        }

        // 출석 이벤트 보상
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAttendanceEventReward(ulong accountId, System.Action<RequestResultCode, AttendanceEventReward, Action> callback)
        {
            // The same attendance_event name as the server-root GET, here under the account for
            // claiming.
            string url = string.Format("{0}/game/accounts/{1}/attendance_event", Url.getGameServerUrl(), accountId);
            RequestPut<AttendanceEventReward>(url, null, callback, true);
        }

        // 설문 참여 여부
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void hasEnqueteDone(ulong accountId, int enqueteIndex, System.Action<RequestResultCode, EnqueteResult, Action> callback)
        {
            // Reads whether a survey was answered, without a UI lock.
            string url = string.Format("{0}/game/accounts/{1}/enquetes/{2}", Url.getGameServerUrl(), accountId, enqueteIndex);
            RequestGet<EnqueteResult>(url, callback, false);
        }

        // 설문 참여 완료
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setEnqueteDone(ulong accountId, int enqueteIndex, System.Action<RequestResultCode, EnqueteReward, Action> callback)
        {
            // The same path as hasEnqueteDone; the PUT marks the survey done and pays its reward.
            string url = string.Format("{0}/game/accounts/{1}/enquetes/{2}", Url.getGameServerUrl(), accountId, enqueteIndex);
            RequestPut<EnqueteReward>(url, null, callback, true);
        }

        // 업적 달성
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearAchievement(ulong accountId, DataCode.Value achievementCode, System.Action<RequestResultCode, AchievementClearResult, Action> callback)
        {
            // The achievement code goes into the path as uint.
            string url = string.Format("{0}/game/accounts/{1}/achievements/{2}", Url.getGameServerUrl(), accountId, (uint)achievementCode);
            RequestPut<AchievementClearResult>(url, null, callback, true);
        }

        // 달성 패키지 보상
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAttainmentReward(ulong accountId, DataCode.Value packageCode, DataCode.Value packageType, System.Action<RequestResultCode, AttainmentResultData, Action> callback)
        {
            _formFields.Clear();
            // The package type is sent as a uint field, while the package code goes in the path.
            _formFields.Add(new KeyValue("package_type", ((uint)packageType).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/attainments/{2}", Url.getGameServerUrl(), accountId, (uint)packageCode);
            RequestPut<AttainmentResultData>(url, _formFields, callback, true);
        }
        #endregion

        #region 아바타

        // 캐릭터 생성
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void createAvatar(ulong accountId, string name, DataCode.Value playerCode, System.Action<RequestResultCode, AvatarCreateInfo, Action> callback)
        {
            _formFields.Clear();
            // The name goes as given and the player code as its uint value.
            _formFields.Add(new KeyValue("name", name));
            _formFields.Add(new KeyValue("player_code", ((uint)playerCode).ToString()));

            string url = string.Format("{0}/game/accounts/{1}/avatars", Url.getGameServerUrl(), accountId);
            // Creating an avatar is a POST on the account's avatars collection.
            RequestPost<AvatarCreateInfo>(url, _formFields, callback, true);
        }

        // 캐릭터 선택
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void selectAvatar(ulong accountId, ulong avatarId, System.Action<RequestResultCode, AvatarInfo, Action> callback)
        {
            // PUT with no body selects the avatar and returns its AvatarInfo.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/select", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<AvatarInfo>(url, null, callback, true);
        }

        // 캐릭터 삭제
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deleteAvatar(ulong accountId, ulong avatarId, System.Action<RequestResultCode, Action> callback)
        {
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}", Url.getGameServerUrl(), accountId, avatarId);
            // The non-generic DELETE passes no result to the callback.
            RequestDelete(url, null, callback, true);
        }

        // 전직
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeJob(ulong accountId, ulong avatarId, DataCode.Value playerCode, System.Action<RequestResultCode, JobChangeResult, Action> callback)
        {
            _formFields.Clear();
            // The new job is sent as the uint value of the player code.
            _formFields.Add(new KeyValue("player_code", ((uint)playerCode).ToString()));

            // The same jobs path as initJob, which takes the avatar back to its first job.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/jobs/change", Url.getGameServerUrl(), accountId, avatarId);
            RequestPut<JobChangeResult>(url, _formFields, callback, true);
        }

        // 피로도 갱신
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateFatigue(ulong accountId, ulong avatarId, System.Action<RequestResultCode, FatiguInfo, Action> callback)
        {
            // Fatigue is refreshed in the background without a UI lock.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/fatigue", Url.getGameServerUrl(), accountId, avatarId);
            RequestGet<FatiguInfo>(url, callback, false);
        }

        // 이벤트 스테이지 완료
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearEventStage(ulong accountId, ulong avatarId, DataCode.Value sceneCode, int combo, int overkill, int playtime, int eventGroup, System.Action<RequestResultCode, StageClearResultEx, Action> callback)
        {
            // The path mirrors startEventStage, with clear in place of start.
            _formFields.Clear();
            _formFields.Add(new KeyValue("combo", combo.ToString()));
            _formFields.Add(new KeyValue("overkill", overkill.ToString()));
            _formFields.Add(new KeyValue("playtime", playtime.ToString()));
            _formFields.Add(new KeyValue("event_group", eventGroup.ToString()));

            // sceneCode is formatted with its own ToString into the path between event and clear.
            string url = string.Format("{0}/game/accounts/{1}/avatars/{2}/event/{3}/clear", Url.getGameServerUrl(), accountId, avatarId, sceneCode);
            RequestPut<StageClearResultEx>(url, _formFields, callback, true);
        }

        // 장비 레벨 업
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void upgradeItem(ulong accountId, ulong itemId, int useCoupon, System.Action<RequestResultCode, EquipmentLevelUpResult, Action> callback)
        {
            // The levelUp path of levelUpEquipment, without a coupon code.
            _formFields.Clear();
            // useCoupon is sent as the int given, with no coupon_code field.
            _formFields.Add(new KeyValue("use_coupon", useCoupon.ToString()));

            string url = string.Format("{0}/game/accounts/{1}/equipments/{2}/levelUp", Url.getGameServerUrl(), accountId, itemId);
            RequestPut<EquipmentLevelUpResult>(url, _formFields, callback, true);
        }
        #endregion

        #region 도감

        // 도감 목록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getCatalogList(ulong accountId, System.Action<RequestResultCode, CatalogList, Action> callback)
        {
            // The catalog list is read whole for one account.
            string url = string.Format("{0}/game/accounts/{1}/catalogs", Url.getGameServerUrl(), accountId);
            RequestGet<CatalogList>(url, callback, true);
        }

        // 장비 도감 보상
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getEquipmentCatalogReward(ulong accountId, DataCode.Value itemCode, System.Action<RequestResultCode, CatalogReward, Action> callback)
        {
            // A catalog entry is named by catalog_idx, which holds an equipment code or a
            // supporter id; both rewards use the same path.
            string url = string.Format("{0}/game/accounts/{1}/catalogs/{2}/reward", Url.getGameServerUrl(), accountId, (uint)itemCode);
            RequestPut<CatalogReward>(url, null, callback, true);
        }

        // 서포터 도감 보상
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getSupporterCatalogReward(ulong accountId, int supporterId, System.Action<RequestResultCode, CatalogReward, Action> callback)
        {
            // A supporter id takes the catalog slot that an item code takes in
            // getEquipmentCatalogReward.
            string url = string.Format("{0}/game/accounts/{1}/catalogs/{2}/reward", Url.getGameServerUrl(), accountId, supporterId);
            RequestPut<CatalogReward>(url, null, callback, true);
        }
        #endregion

        #region 대표 서포터

        // 대표 서포터 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getRepresentSupporter(ulong accountId, ulong targetId, System.Action<RequestResultCode, RepresentSupporterInfo, Action> callback)
        {
            // One target's representative supporter is looked up, named by the target id in the
            // path.
            string url = string.Format("{0}/game/accounts/{1}/represent_supporter/{2}", Url.getGameServerUrl(), accountId, targetId);
            RequestGet<RepresentSupporterInfo>(url, callback, true);
        }

        // 대표 서포터 목록 조회
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getRepresentSupporterList(ulong accountId, List<ulong> targetIds, System.Action<RequestResultCode, RepresentSupporterList, Action> callback)
        {
            _formFields.Clear();
            // One "targets" field per account, like the repeated keys of the equipment requests.
            for (int i = 0, count = targetIds.Count; i < count; i++)
            {
                // Each target id is sent in decimal; an empty list sends no targets field.
                _formFields.Add(new KeyValue("targets", targetIds[i].ToString()));
            }

            string url = string.Format("{0}/game/accounts/{1}/represent_supporter", Url.getGameServerUrl(), accountId);
            // This GET does not lock the UI, unlike the single lookup above.
            RequestGet<RepresentSupporterList>(url, _formFields, callback, false);
        }

        // 대표 서포터 지정
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setRepresentSupporter(ulong accountId, DataCode.Value npcCode, int battlePower, System.Action<RequestResultCode, PublicResult, Action> callback)
        {
            _formFields.Clear();
            // The NPC code goes as its uint value and the battle power as given.
            _formFields.Add(new KeyValue("npc_code", ((uint)npcCode).ToString()));
            _formFields.Add(new KeyValue("battle_power", battlePower.ToString()));

            // The same path as getRepresentSupporterList, with PUT in place of GET.
            string url = string.Format("{0}/game/accounts/{1}/represent_supporter", Url.getGameServerUrl(), accountId);
            RequestPut<PublicResult>(url, _formFields, callback, true);
        }
        #endregion

        #region 다른 유저

        // 다른 유저 정보
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOtherUserInfoByAvatarId(ulong avatarId, System.Action<RequestResultCode, OtherUserInfo, Action> callback)
        {
            // Another player's avatar is named by its own id, under no account of the caller.
            string url = string.Format("{0}/game/avatars/{1}", Url.getGameServerUrl(), avatarId);
            RequestGet<OtherUserInfo>(url, callback, true);
        }

        // 다른 유저 전투력
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOtherBattlePower(ulong avatarId, System.Action<RequestResultCode, PublicResult, Action> callback, bool shouldLockUI = true)
        {
            // Battle power is read under the avatar path without any account.
            string url = string.Format("{0}/game/avatars/{1}/battle_power", Url.getGameServerUrl(), avatarId);
            // shouldLockUI defaults to true, so callers that omit it lock the UI.
            RequestGet<PublicResult>(url, callback, shouldLockUI);
        }

        // 다른 유저 캐릭터 목록
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOtherUserAvatarList(ulong accountId, System.Action<RequestResultCode, SimpleAvatarInfoList, Action> callback)
        {
            // The same avatars path that createAvatar posts to; here GET lists another account's
            // avatars.
            string url = string.Format("{0}/game/accounts/{1}/avatars", Url.getGameServerUrl(), accountId);
            RequestGet<SimpleAvatarInfoList>(url, callback, true);
        }

        // 다른 유저 서포터 장비
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOtherUserSupporterEquips(ulong accountId, uint npcCode, System.Action<RequestResultCode, OtherUserSupporterEquips, Action> callback)
        {
            // npcCode is a uint here and goes straight into the path.
            string url = string.Format("{0}/game/accounts/{1}/supporters/{2}/equipments", Url.getGameServerUrl(), accountId, npcCode);
            RequestGet<OtherUserSupporterEquips>(url, callback, true);
        }
        #endregion
            #region 로그인한 계정의 정보

        // The requests below are those of the logged-in account, whose id they take from Account.

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqInventory(System.Action<RequestResultCode, InventoryInfo, Action> callback)
        {
            // Reads Account's id at call time, so the account must be loaded before this is
            // called.
            getInventory(Singleton<Account>.instance.id, callback);
        }

        /// <summary>
        /// Forwards to getCostumeList with the logged-in account's id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqUpdateCostumeData(System.Action<RequestResultCode, costumeFromServer, Action> callback)
        {
            getCostumeList(Singleton<Account>.instance.id, callback);
        }

        /// <summary>
        /// Takes no account id: getDailyDungeonInitData is called with the callback alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqDailyDungeonData(System.Action<RequestResultCode, DailyDungeonInitData, Action> callback)
        {
            getDailyDungeonInitData(callback);
        }

        /// <summary>
        /// Passes both the account id and the shop version held in Account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqShopData(System.Action<RequestResultCode, ShopInfo, Action> callback)
        {
            getShopInfo(Singleton<Account>.instance.id, Singleton<Account>.instance.shopVersion, callback);
        }

        /// <summary>
        /// Forwards to getShopBuyInfo with the logged-in account's id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqGetShopBuyInfos(System.Action<RequestResultCode, ShopBuyInfo, Action> callback)
        {
            getShopBuyInfo(Singleton<Account>.instance.id, callback);
        }

        /// <summary>
        /// The account id comes from the caller, but the avatar id is read from Account's active
        /// avatar, so an avatar must be active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqPvpMyInfo(ulong accountId, System.Action<RequestResultCode, PvPMyInfo, Action> callback)
        {
            getPvPInfo(accountId, Singleton<Account>.instance.activeAvatar.id, callback);
        }
        #endregion
    }
}
