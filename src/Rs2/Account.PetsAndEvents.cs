/*
 * Keeps the account's pet, compose-stack, summon-stone, operator-message, tower, event-shop and
 * survey state, and loads most of it from the server. Each request goes through SessionManager
 * with a callback that takes a result code, a payload and a retry action. On success the callback
 * writes the payload into fields of the Account singleton. On failure it passes the code and retry
 * action to requestErrorAction. Some loaders skip the request when pets are already loaded
 * (reqPetList) or the data was fetched today (reqGetComposeStack), and the compose and event
 * lookups read only these cached fields without sending a request.
 */
using Rs2.Protocol;
using System;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        /// <summary>
        /// Index 0 of _ingamePetData holds the main pet and index 1 the sub pet. A null argument
        /// leaves that entry as it was, so one pet can be replaced on its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setInGamePetForTest(PetData mainPetData, PetData subPetData)
        {
            if (mainPetData != null)
                _ingamePetData[0] = mainPetData;

            if (subPetData != null)
                _ingamePetData[1] = subPetData;
        }

        /// <summary>
        /// Empties every entry of _ingamePetData but keeps the array itself, so later writes by
        /// index still work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void clearIngamePet()
        {
            for (int i = 0; i < _ingamePetData.Length; ++i)
                _ingamePetData[i] = null;
        }


        /// <summary>
        /// Plain setter for petSlot; the byte type limits the value to 0 through 255.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setPetSlotCount(byte slot)
        {
            petSlot = slot;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setPetBagExpandCount(byte count)
        {
            petExpandCount = count;
        }

        /// <summary>
        /// The previous main pet, if any, is marked with slot -1 before it is replaced, so it no
        /// longer carries slot 1. petData must not be null, because its slot is written right away.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setMainPet(PetData petData)
        {
            if (mainPet == null)
            {
                mainPet = petData;
                mainPet.slot = 1;
            }
            else
            {
                mainPet.slot = -1;
                mainPet = petData;
                mainPet.slot = 1;
            }
        }

        /// <summary>
        /// Works like setMainPet but uses slot 2. For example, replacing sub pet A with B leaves
        /// A.slot at -1 and B.slot at 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSubPet(PetData petData)
        {
            if (subPet == null)
            {
                subPet = petData;
                subPet.slot = 2;
            }
            else
            {
                subPet.slot = -1;
                subPet = petData;
                subPet.slot = 2;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqPetList(Action callback = null)
        {
            // When any pet is already loaded, no request is sent and the callback is called at once.
            if (petInventory.petCount > 0)
            {
                callback?.Invoke();
                return;
            }

            // This point is only reached with an empty pet inventory, so pets from the reply are
            // added without checking for ones already present.
            SessionManager.instance.getPetInfo(id, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    // The pets (slot 1 is the main pet, 2 the sub pet), then their passive skills.
                    foreach (PetInfo info in value.pet_list)
                    {
                        PetData pet = new PetData(info);
                        petInventory.addPet(pet);
                        // mainPet and subPet are assigned directly here, not through setMainPet or
                        // setSubPet, so no PetData slot value is changed.
                        if (info.slot == 1) mainPet = pet;
                        else if (info.slot == 2) subPet = pet;
                    }
                    // Skills are attached only after every pet has been added, so the petId lookup
                    // can find any pet from this reply. A skill whose petId matches no pet is
                    // skipped.
                    foreach (PetPassiveSkill skill in value.skills)
                    {
                        PetData pet = petInventory.getPetByPetId(skill.petId);
                        if (pet != null) pet.setPassiveSkill(skill);
                    }
                    // The callback runs only on success. On failure only the error handler gets
                    // the retry action.
                    callback?.Invoke();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Returns the cached stack for the four grades that have one. Any other grade gives 0, the
        /// same value as a grade whose stack was reset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getComposeStack(ItemGrade.Value grade)
        {
            switch (grade)
            {

                case ItemGrade.Value.Normal:
                    return _composeNormalStack;
                case ItemGrade.Value.Masterpiece:
                    return _composeMasterpiecStack;
                case ItemGrade.Value.Artifact:
                    return _composeArtifactStack;
                case ItemGrade.Value.Legend:
                    return _composeLegendStack;
            }
            return 0;
        }

        /// <summary>
        /// Writes the stack for one of the four grades. Any other grade is ignored, so
        /// reqGetComposeStack does not fail on a grade it does not know.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setComposeStack(ItemGrade.Value grade, int stack)
        {
            switch (grade)
            {
                case ItemGrade.Value.Normal:
                    _composeNormalStack = stack;
                    break;
                case ItemGrade.Value.Masterpiece:
                    _composeMasterpiecStack = stack;
                    break;
                case ItemGrade.Value.Artifact:
                    _composeArtifactStack = stack;
                    break;
                case ItemGrade.Value.Legend:
                    _composeLegendStack = stack;
                    break;
            }
        }

        /// <summary>
        /// Sets one grade's stack to 0, so getComposeStack returns 0 for it until setComposeStack
        /// writes it again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void extinctionComposeStack(ItemGrade.Value grade)
        {
            switch (grade)
            {
                case ItemGrade.Value.Normal:
                    _composeNormalStack = 0;
                    break;
                case ItemGrade.Value.Masterpiece:
                    _composeMasterpiecStack = 0;
                    break;
                case ItemGrade.Value.Artifact:
                    _composeArtifactStack = 0;
                    break;
                case ItemGrade.Value.Legend:
                    _composeLegendStack = 0;
                    break;
            }
        }

        /// <summary>
        /// getSummonStoneAmount, getSummonStoneItem and decreaseSummonStone all build the same item
        /// code from the ElementEssence type and 201, so they address one inventory entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getSummonStoneAmount()
        {
            DataCode.Value itemCode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence, 201);
            return inventory.getItemAmount(itemCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public InventoryItem getSummonStoneItem()
        {
            DataCode.Value itemCode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence, 201);
            return inventory.getItem(itemCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void decreaseSummonStone(int count)
        {
            DataCode.Value itemCode = ConsumableItemCode.getDataCode((int)ConsumableItemType.Value.ElementEssence, 201);
            inventory.decreaseAmount(itemCode, count);
        }

        /// <summary>
        /// Loads compose stacks at most once per day. If _composeUpdateTime is today according to
        /// DateTimeUtil.isToDay, the cached values are kept and no request is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqGetComposeStack()
        {
            if (DateTimeUtil.isToDay(_composeUpdateTime))
            {
                return;
            }

            SessionManager.instance.getComposePoint(Account.instance.id, (requestResultCode, composePointList, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    for (int i = 0; i < composePointList.list.Count; ++i)
                    {
                        setComposeStack((ItemGrade.Value)composePointList.list[i].grade, composePointList.list[i].point);
                        // The timestamp is set inside the loop, so an empty reply leaves
                        // _composeUpdateTime unchanged and the next call asks the server again.
                        _composeUpdateTime = TimeManager.serverTimeUTC;
                    }
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Both connect-time fields are stored first. Only when the resulting connectTimeUTC is
        /// today does it go on to request the roulette use info.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void callbackRouletteConnectTime(RequestResultCode requestResultCode, RouletteConnectTime value, Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                _rouletteInfo.connectTime = value.connectTime;
                _rouletteInfo.connectMinute = value.connectMinute;
                if (DateTimeUtil.isToDay(_rouletteInfo.connectTimeUTC))
                {
                    reqRouletteUseInfo();
                }
            }
            else
            {
                // The rouletteTimeError code ends here without reaching requestErrorAction, so no
                // retry action is offered for it.
                if (requestResultCode.errorCode == PropertyTable.rouletteTimeError)
                {
                    return;
                }

                SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
            }
        }

        /// <summary>
        /// Orders avatars with the selected one first, then by ascending jobType, then by ascending
        /// jobStep. For example, with selectedAvatarId 7, avatar 7 of jobType 3 sorts before avatar
        /// 2 of jobType 1, because the selection test runs before jobType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortComparer(Avatar lhs, Avatar rhs)
        {
            // 선택한 Avatar인 경우에는 무조건 리스트의 맨 앞에 둔다.
            if (lhs.id == selectedAvatarId && rhs.id != selectedAvatarId)
                return -1;
            else if (rhs.id == selectedAvatarId && lhs.id != selectedAvatarId)
                return 1;

            // jobType이 높은 Avatar가 낮은 Avatar보다 뒤로 간다.
            if (lhs.jobType > rhs.jobType)
                return 1;
            else if (lhs.jobType < rhs.jobType)
                return -1;

            // 동일한 jobType이라면 jobStep이 높은 Avatar가 낮은 Avatar보다 뒤로 간다.
            if (lhs.jobStep > rhs.jobStep)
                return 1;
            else if (lhs.jobStep < rhs.jobStep)
                return -1;

            // Avatars with equal jobType and jobStep, or two avatars that both have the selected
            // id, compare as equal, so their relative order depends on the sort that uses this
            // comparer.
            return 0;
        }

        /// <summary>
        /// The reply is handled by callbackGmMessageList, which replaces gmMessageList as a whole.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqUpdateGmMsgList()
        {
            MonoSingleton<SessionManager>.instance.getGmMessage(id, callbackGmMessageList);
        }

        /// <summary>
        /// True while an operator message is unread and not yet expired, the same test the post
        /// dialog uses for its GmMsg tab.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasNewGmMsg()
        {
            // A null list counts as having no new message.
            if (gmMessageList == null)
                return false;

            for (int i = 0; i < gmMessageList.Count; i++)
            {
                if (DateTimeUtil.isExpired(gmMessageList[i].expireDateTime))
                    continue;

                if (gmMessageList[i].isRead == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Asks for the clear list of the active avatar, so activeAvatar must be set before this
        /// call. The reply goes to callbackTowerClearList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqTowerClearLlist()
        {
            MonoSingleton<SessionManager>.instance.getTowerClearList(id, activeAvatar.id, callbackTowerClearList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void callbackGmMessageList(RequestResultCode requestResultCode, GmMessageDataList value, Action retryCallback)
        {
            // The whole list is replaced, not merged, and gmMessageUpdateTime records the server
            // time of that replacement.
            if (SessionManager.isOK(requestResultCode))
            {
                gmMessageList = value.list;
                gmMessageUpdateTime = TimeManager.serverTimeUTC;
            }
            else
            {
                SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
            }
        }

        /// <summary>
        /// On success the whole AvatarTowerClearList is handed to clearedTowersManager. On failure
        /// the retry action goes to requestErrorAction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void callbackTowerClearList(RequestResultCode requestResultCode, AvatarTowerClearList towerClearList, Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                clearedTowersManager.setTowerClearList(towerClearList);
            }
            else
            {
                SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
            }
        }

        /// <summary>
        /// On success value.list is passed to prefixInventory.GetPrefixScrollList. On failure the
        /// retry action goes to requestErrorAction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void callbackPrefixList(RequestResultCode requestResultCode, PrefixList value, Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                prefixInventory.GetPrefixScrollList(value.list);
            }
            else
            {
                SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
            }
        }

        #region Event
        /// <summary>
        /// The reply list is kept in seasonEventInfo. callback must be non-null, because it is
        /// called without a null check, and it runs only on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqSeasonEventInfo(Action callback)
        {
             SessionManager.instance.getSeasonEvent((requestResultCode, seasonEventShopList, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    seasonEventInfo = seasonEventShopList.list;
                    callback();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }
       
        
        /// <summary>
        /// The shop counts as open when at least one entry of seasonEventShopInfo covers the
        /// current server time. Both bounds are inclusive, so at exactly endDateUTC the shop still
        /// counts as open, and one tick later that entry is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isEnableEventShop()
        {
            if (seasonEventShopInfo.Count == 0)
                return false;

            for (int i = 0; i < seasonEventShopInfo.Count; ++i)
            {
                if (TimeManager.serverTimeUTC < seasonEventShopInfo[i].startDateUTC
                    || TimeManager.serverTimeUTC > seasonEventShopInfo[i].endDateUTC)
                    continue;

                return true; //해당 되는 이벤트가 하나라도 있으면 열림.
            }

            return false;
        }

        /// <summary>
        /// Searches seasonEventShopInfo by eventGroup and returns the first match, so with
        /// duplicate groups the later entries are never returned. When nothing matches it returns
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SeasonEventCommonInfo getEventInfoByGroup(DataCode.Value groupCode)
        {
            for (int i = 0; i < seasonEventShopInfo.Count; ++i)
            {
                if (seasonEventShopInfo[i].eventGroup == (int)groupCode)
                {
                    return seasonEventShopInfo[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns endDate, not endDateUTC, of the group's entry. When no entry has that group it
        /// returns DateTime.MinValue, so callers test for MinValue instead of null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime getEventEndTime(DataCode.Value groupCode)
        {
            SeasonEventCommonInfo seasonEventInfo = getEventInfoByGroup(groupCode);
            if (seasonEventInfo != null)
            {
                return seasonEventInfo.endDate;
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        #endregion

        #region EventShop
        /// <summary>
        /// Replaces seasonEventShopInfo with the reply on success. No callback is taken, so callers
        /// see the update only by reading the field afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqSeasonEventShopInfo()
        {
            SessionManager.instance.getSeasonEventShop((requestResultCode, value, retryCallback) =>
            {
                if (!SessionManager.isOK(requestResultCode))
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
                else
                {
                    seasonEventShopInfo = value.list;
                }
            });
        }

        /// <summary>
        /// Runs the same search over the same list as getEventInfoByGroup, so both return the same
        /// entry for a given group.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SeasonEventCommonInfo getEventShopInfoByGroup(DataCode.Value groupCode)
        {
            for (int i = 0; i < seasonEventShopInfo.Count; ++i)
            {
                if (seasonEventShopInfo[i].eventGroup == (int)groupCode)
                {
                    return seasonEventShopInfo[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Like getEventEndTime, returns endDate of the first matching entry, or DateTime.MinValue
        /// when the group is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime getEventShopEndTime(DataCode.Value groupCode)
        {
            SeasonEventCommonInfo seasonEventInfo = getEventShopInfoByGroup(groupCode);
            if (seasonEventInfo != null)
            {
                return seasonEventInfo.endDate;
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        #endregion

        /// <summary>
        /// Public to read, private to write. Within this file only reqGetHasSurvey changes it.
        /// </summary>
        public bool shouldCBTSurvey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _shouldCBTSurvey; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _shouldCBTSurvey = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqGetHasSurvey(int surveyIndex, Action callback = null)
        {
            SessionManager.instance.hasEnqueteDone(id, surveyIndex, (requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    // The server reports whether the survey is done, and the flag stores the
                    // opposite, so a result of true sets shouldCBTSurvey to false.
                    shouldCBTSurvey = !result.result;

                    if (callback != null)
                        callback();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// A success changes no local state, so shouldCBTSurvey keeps its value until
        /// reqGetHasSurvey runs again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqSetDoneSurvey(int surveyIndex)
        {
            SessionManager.instance.setEnqueteDone(id, surveyIndex, (requestResultCode, enqueteReward, retryCallback) =>
            {
                if (!SessionManager.isOK(requestResultCode))
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }


        #region With Dialog
        /// <summary>
        /// Steps back one dialog only when GuildMain is the current menu. In any other menu it does
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void requestFreeCashRefresh()
        {
            if (DialogMenuManager.instance.currnetMenu == SceneSubType.GuildMain)
                DialogBaseOrderController.instance.back();
        }

        /// <summary>
        /// Refreshes the shop only when ShopMenu is the current menu and dialogShop exists.
        /// Otherwise it does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void updateShopMenu()
        {
            if (DialogMenuManager.instance.currnetMenu == SceneSubType.ShopMenu)
            {
                if (DialogMenuManager.instance.dialogShop != null)
                {
                    DialogMenuManager.instance.dialogShop.refreshShopMenu();
                }
            }
        }

        /// <summary>
        /// Uses the same two checks as updateShopMenu, applied to the costume menu and
        /// dialogCostume.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void updateCostumeList()
        {
            if (DialogMenuManager.instance.currnetMenu == SceneSubType.CostumeMenu)
            {
                if (DialogMenuManager.instance.dialogCostume != null)
                {
                    DialogMenuManager.instance.dialogCostume.updateCostumeItem();
                }
            }
        }

        #endregion
    }
}
