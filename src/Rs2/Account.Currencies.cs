/*
 * Keeps the account's balances of cash, sub cash, cash points, raid tickets, raid coin, reflecting
 * shards, bait and fish, and maintains held mail with a count of new posts per post tab. Field
 * balances are changed in place: most decreases drop to zero when asked for more than is held, and
 * most increases stop at a maximum from PropertyTable. Weapon, armor, accessory and mana shards
 * and light stones are not held here but read from and taken out of the inventory by item code.
 * The fish list, raid rank and mail are filled from asynchronous SessionManager requests whose
 * handlers run the caller's callback once the result is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PostTabType = Rs2.DialogPost.PostTabType;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        /// <summary>
        /// Spending more than is held sets cash to zero instead of failing, e.g. cash 5 and n 8
        /// gives 0; call hasEnoughCash first when a purchase must be refused.
        /// </summary>
        public void decreaseCash(uint n)
        {
            if (hasEnoughCash(n))
            {
                cash -= n;
            }
            else 
            {
                cash = 0;
            }
        }

        public bool hasEnoughCash(uint n)
        {
            return cash >= n;
        }

        public void setSubCash(uint n)
        {
            subCash = n;
        }

        public void increaseSubCash(uint n)
        {
            // The test is done as subCash >= max - n rather than subCash + n > max, and reaching
            // the maximum exactly also takes the clamp branch; e.g. with a maximum of 1000,
            // subCash 990 and n 20 give 990 >= 980, so subCash becomes 1000.
            if (subCash >= (PropertyTable.countMaxSubcash - n))
            {
                subCash = PropertyTable.countMaxSubcash;
            }
            else
            {
                subCash = subCash + n;
            }
        }

        public void decreaseSubCash(uint n)
        {
            if (hasEnoughSubCash(n))
            {
                subCash -= n;
            }
            else
            {
                subCash = 0;
            }

        }

        public bool hasEnoughSubCash(uint n)
        {
            return subCash >= n;
        }

        /// <summary>
        /// Sets the daily cash point state in one step; the update time is what rewardCashPoints
        /// and updateCashPointInfo compare with today.
        /// </summary>
        public void initCashPoints(byte point, byte count, DateTime time)
        {
            cashPoint = point;
            cashPointUsedCount = count;
            cashPointUpdateTime = time;
        }

        public void increaseCashPoint(uint point)
        {
            // Unlike the other increases this adds first and clamps afterwards, so a maximum of
            // 500 with 480 held and 30 added gives 500.
            cashPoint += point;
            if(cashPoint > PropertyTable.countMaxCashPoint)
            {
                cashPoint = PropertyTable.countMaxCashPoint;
            }
        }

        public void resetCashPoint()
        {
            initCashPoints(0, 0, TimeManager.serverTime);
        }

        public void rewardCashPoints(List<Protocol.ItemInfo> rewardList)
        {
            // Points from an earlier day are dropped before any reward is added, so a stale total
            // never carries into today's count.
            if(DateTimeUtil.isToDay(cashPointUpdateTime) == false)
            {
                resetCashPoint();
            }
            
            for(int i = 0; i < rewardList.Count; i++)
            {
                Protocol.ItemInfo info = rewardList[i];

                // Only consumable items of the CashPoint type count; every other reward in the
                // list is skipped here.
                if(DataCode.getCodeType(info.itemDataCode) != CodeType.Value.ConsumableItem ||
                    ConsumableItemCode.getType(info.itemDataCode) != ConsumableItemType.Value.CashPoint)
                {
                    continue;
                }

                increaseCashPoint((uint)info.itemCount);
            }
        }

        public void setCashPointUsedCount(byte count)
        {
            cashPointUsedCount = count;
        }

        public void updateCashPointInfo(Action callback)
        {
            // The callback runs on both paths; a stale day resets points and used count to zero
            // and stamps the server time before it runs. A null callback is allowed.
            if (DateTimeUtil.isToDay(cashPointUpdateTime))
            {
                if(callback != null)
                {
                    callback();
                }

                return;
            }
            
            resetCashPoint();

            if(callback != null)
            {
                callback();
            }
        }

        public void reqFishBowl(Action callback)
        {
            // The request is asynchronous; the lambda runs when the server answers and the
            // caller's callback runs only after the fish list has been replaced.
            SessionManager.instance.getFishBowl(id, (resCode, fishBowl, _callback) =>
            {
                // On a failed result code the handler returns without storing anything and without
                // calling the caller's callback; the retry callback is passed to the checker.
                if (false == RequestResult.checkResultOrigin(resCode, _callback))
                {
                    return;
                }

                setFishList(fishBowl);

                if (null != callback)
                {
                    callback();
                }
            });
        }

        public void setBait(uint value)
        {
            bait = value;
        }
        public void decreaseBait(uint value)
        {
            bait -= value;
        }

        public List<Protocol.Fish> getFishList()
        {
            // Returns the live list rather than a copy, so changes made through it are seen by
            // every method here.
            return _fishList;
        }

        public void setFishList(Protocol.FishBowl fishBowl)
        {
            // A null bowl leaves the held fish unchanged.
            if(fishBowl == null)
            {
                return;
            }

            // Clearing and refilling keeps the same list instance, so a list obtained earlier from
            // getFishList shows the new contents.
            _fishList.Clear();
            _fishList.AddRange(fishBowl.list);
        }

        public bool setFish(Protocol.Fish fish)
        {
            // Only the first entry of the matching type is looked at. Its value is overwritten,
            // not added to, and the call returns false without change when the held value is
            // already at or above Common.fishMaxCount; e.g. with a limit of 99, a held 99 refuses
            // while a held 40 becomes fish.value.
            for(int i = 0; i < _fishList.Count; i++)
            {
                if(_fishList[i].type != fish.type)
                {
                    continue;
                }
                
                if(_fishList[i].value >= Common.fishMaxCount)
                {
                    return false;
                }

                _fishList[i].value = fish.value;
                return true;
            }

            // With no entry of that type the given object itself is stored, so later changes to
            // the list entry also change the caller's object.
            _fishList.Add(fish);            
            return true;
        }

        public void addFish(Protocol.Fish fish)
        {            
            int i = 0;
            for (; i < _fishList.Count; ++i)
            {
                if (_fishList[i].type == fish.type)
                {
                    break;
                }
            }

            if (i >= _fishList.Count)
            {
                _fishList.Add(fish);
                return;
            }

            // Adds to the first entry of the same type, or appends the fish when none exists.
            _fishList[i].value += fish.value;
        }

        public void decreaseFish(PaymentMethod payMethod, uint amount)
        {
            int i = 0;
            for (; i < _fishList.Count; ++i)
            {
                // Fish entries are found by comparing their type with the payment method's integer
                // value.
                if (_fishList[i].type == (int)payMethod)
                {
                    break;
                }
            }

            // With no entry for the payment method nothing is changed.
            if (i >= _fishList.Count)
            {
                return;
            }

            _fishList[i].value -= (int)amount;
        }

        public bool hasEnougFish(PaymentMethod payMethod, uint amount)
        {
            int i = 0;
            for (; i < _fishList.Count; ++i)
            {
                if (_fishList[i].type == (int)payMethod)
                {
                    break;
                }
            }

            // A payment method with no fish entry counts as not enough.
            if (i >= _fishList.Count)
            {
                return false;
            }

            return _fishList[i].value >= (int)amount;
        }

        public int weaponShardCount()
        {
            return inventory.getConsumeItemAmount(PropertyTable.weaponShardCode);            
        }

        public void decreaseWeaponShard(uint n)
        {
            // Each shard decrease plays the sell sound before taking the amount out of the
            // inventory.
            AudioManager.instance.playEffectSound("UI_Sell_001");
            inventory.decreaseAmount(PropertyTable.weaponShardCode, (int)n);
        }

        public bool hasEnoughWeaponShard(uint n)
        {
            return inventory.getConsumeItemAmount(PropertyTable.weaponShardCode) >= n;
        }

        public int armorShardCount()
        {
            return inventory.getConsumeItemAmount(PropertyTable.armorShardCode);
        }

        public void decreaseArmorShard(uint n)
        {
            AudioManager.instance.playEffectSound("UI_Sell_001");
            inventory.decreaseAmount(PropertyTable.armorShardCode, (int)n);
        }

        public bool hasEnoughArmorShard(uint n)
        {
            return inventory.getConsumeItemAmount(PropertyTable.armorShardCode) >= n;
        }

        public int accessoryShardCount()
        {
            return inventory.getConsumeItemAmount(PropertyTable.accessoryShardCode);
        }

        public void decreaseAccessoryShard(uint n)
        {
            AudioManager.instance.playEffectSound("UI_Sell_001");
            inventory.decreaseAmount(PropertyTable.accessoryShardCode, (int)n);
        }

        public bool hasEnoughAccessoryShard(uint n)
        {
            return inventory.getConsumeItemAmount(PropertyTable.accessoryShardCode) >= n;
        }

        public int getManaShard(DataCode.Value code)
        {
            return inventory.getConsumeItemAmount(code);
        }

        public int getManaShard(ConsumableItemType.ManaShardType type)
        {
            int n = getManaShard(getManaShardCode(type));
            return n;
        }

        public DataCode.Value getManaShardCode(ConsumableItemType.ManaShardType type)
        {
            // The mana shard item code is built from the shard type through ConsumableItemCode, so
            // both overloads of getManaShard and decreaseManaShard use the same code.
            return ConsumableItemCode.getDataCode(1, (int)type);
        }

        public bool hasManaShard(ConsumableItemType.ManaShardType type, int n)
        {
            int count = getManaShard(type);

            if (count >= n)
            {
                return true;
            }
            return false;
        }

        public void decreaseManaShard(DataCode.Value datacode, int n)
        {
            inventory.decreaseAmount(datacode, n);
        }

        public void decreaseManaShard(ConsumableItemType.ManaShardType type, int n)
        {
            DataCode.Value datacode = getManaShardCode(type);
            decreaseManaShard(datacode, n);
        }

        public void setRaidTicket(uint n)
        {
            raidTicket = n;
        }

        public void increaseRaidTicket(uint n)
        {
            // Same clamp rule as sub cash but tested the other way round: below max - n the amount
            // is added, otherwise the count is set to the maximum; e.g. max 10, held 7 and n 5
            // give 7 < 5 false, so 10.
            if (raidTicket < (PropertyTable.countMaxRaidTicket - n))
            {
                raidTicket = raidTicket + n;
            }
            else
            {
                raidTicket = PropertyTable.countMaxRaidTicket;
            }
        }

        public void decreaseRaidTicket(uint n)
        {
            if (hasEnoughRaidTicket(n))
            {
                raidTicket -= n;
            }
            else
            {
                raidTicket = 0;
            }
        }

        public bool hasEnoughRaidTicket(uint n)
        {
            return raidTicket >= n;
        }

        public uint _raidCoin { get; private set; }

        public void setRaidCoin(uint n)
        {
            _raidCoin = n;
        }

        public void increaseRaidCoin(uint n)
        {
            // The raid coin maximum is PropertyTable.countMaxGuildCoin, also used by
            // isMaxRaidCoin.
            if (_raidCoin < (PropertyTable.countMaxGuildCoin - n))
            {
                _raidCoin = _raidCoin + n;
            }
            else
            {
                _raidCoin = PropertyTable.countMaxGuildCoin;
            }
        }

        public bool isMaxRaidCoin()
        {
            if(_raidCoin >= PropertyTable.countMaxGuildCoin)
            {
                return true;
            }

            return false;
        }

        public void decreaseRaidCoin(uint n)
        {
            if (hasEnoughRaidCoin(n))
            {
                _raidCoin -= n;
            }
            else
            {
                _raidCoin = 0;
            }
        }

        public bool hasEnoughRaidCoin(uint n)
        {
            return _raidCoin >= n;
        }

        public uint reflectingShard { get; private set; }

        public void setReflectingShard(uint n)
        {
            reflectingShard = n;
        }

        public void increaseReflectingShard(uint n)
        {
            if (reflectingShard < (PropertyTable.countMaxReflectingShard - n))
            {
                reflectingShard = reflectingShard + n;
            }
            else
            {
                reflectingShard = PropertyTable.countMaxReflectingShard;
            }
        }

        public void decreaseReflectingShard(uint n)
        {
            if (hasEnoughReflectingShard(n))
            {
                reflectingShard -= n;
            }
            else
            {
                reflectingShard = 0;
            }
        }

        public bool hasEnoughReflectingShard(uint n)
        {
            return reflectingShard >= n;
        }

        /// <summary>
        /// Read from the inventory on each access; with no light stone item held the amount is 0.
        /// </summary>
        public uint lightStoneAmount
        {
            get
            {
                var item = inventory.getItemByCode(PropertyTable.lightStoneCode);
                if (item == null)
                {
                    return 0;
                }
                return (uint)item.amount;
            }
        }

        public void decreaseLightStone(int amount)
        {
            // Removed through inventory.use, unlike the shards, which go through decreaseAmount.
            inventory.use(PropertyTable.lightStoneCode, amount);
        }

        public Int32 getMyRaidRankScore
        {
            get
            {
                // The rank getters read raidRankInfo directly and throw when it is null, so check
                // raidRankInfoNullOrCheckTime before using them.
                return raidRankInfo.score;
            }
        }

        public Int64 getMyRaidRank
        {
            get
            {
                return raidRankInfo.rank;
            }
        }

        public float getMyRaidRankRatio
        {
            get
            {
                return raidRankInfo.rankRatio;
            }
        }

        public Boolean raidRankInfoNullOrCheckTime
        {
            get
            {
                // True when no rank info is held or it is outside the valid PvP time, i.e.
                // whenever the rank getters should not be shown.
                return raidRankInfo == null || !TimeManager.isValidPvPTime;
            }
        }

        public void reqMyRaidRankInfo(Action callback = null)
        {
            // Outside the valid PvP time no request is sent and the callback is never called.
            if (!TimeManager.isValidPvPTime)
            {
                return;
            }

            // The caller's callback is carried into onRaidScoreInfo along with the result code and
            // retry callback.
            SessionManager.instance.getRaidInfo(id, (resCode, raidInfo, retryCallback) => onRaidScoreInfo(resCode, raidInfo, retryCallback, callback));
        }

        public void setEquipExpandCount(uint count)
        {
            equipExpansionItemCount = count;
        }

        public void addEquipExpandCount()
        {
            // Each call counts one more expansion item, whereas the set methods replace the count
            // with the server's value.
            equipExpansionItemCount += 1;
        }

        public void setPrefixBagExpandCount(uint count)
        {
            prefixExpansionItemCount = count;
        }

        public void addPrefixBagExpandCount()
        {
            prefixExpansionItemCount += 1;
        }

        public void setExpandFatigueCount(uint count)
        {
            expandFatigueAmount = count;
        }

        public void addExpandFatigueCount(uint count)
        {
            expandFatigueAmount += count;
        }

        private void SetPosts(List<Protocol.PostData> newPosts)
        {
            // The held posts are replaced, but the new post counts are not cleared, so every post
            // in the new list adds to its tab's count.
            posts.Clear();

            AddPosts(newPosts);
        }

        /// <summary>
        /// Appends the posts and counts each one as new on the post tab it is listed under.
        /// </summary>
        private void AddPosts(List<Protocol.PostData> addedPosts)
        {
            for (int i = 0; i < addedPosts.Count; i++)
            {
                posts.Add(addedPosts[i]);

                PostTabType tabType = getPostTabType(addedPosts[i]);
                int count;
                // An absent tab leaves count at 0, so the first post on a tab stores 1.
                newPosts.TryGetValue(tabType, out count);
                newPosts[tabType] = count + 1;
            }
        }

        /// <summary>
        /// The tab a post is listed under, by the same currency codes as the post dialog: shoes
        /// and raid tickets, gold, the three cash codes, and every other item under Summon.
        /// </summary>
        private PostTabType getPostTabType(Protocol.PostData post)
        {
            // Fatigue posts are grouped with raid tickets under the Shoes tab.
            if (post.itemCode == PropertyTable.fatigueCode || post.itemCode == PropertyTable.raidTicketCode)
                return PostTabType.Shoes;

            if (post.itemCode == PropertyTable.goldCode)
                return PostTabType.Gold;

            if (post.itemCode == PropertyTable.cashCode || post.itemCode == PropertyTable.subCashCode || post.itemCode == PropertyTable.cashPointCode)
                return PostTabType.Carrot;

            return PostTabType.Summon;
        }

        /// <summary>
        /// With no mail held the whole mailbox is fetched; otherwise only the posts after the
        /// newest one held are fetched and appended.
        /// </summary>
        public void reqUpdateMailList(Action callback)
        {
            if (posts.Count == 0)
            {
                // With nothing held the full list goes to onPostList; the caller's callback is
                // passed along.
                MonoSingleton<SessionManager>.instance.getPostAll(id, (requestResultCode, value, retryCallback) => onPostList(requestResultCode, value, retryCallback, callback));
                return;
            }

            // The newest id is found by scanning for the largest postId, so the held list need not
            // be sorted; e.g. ids 4, 9 and 7 ask for posts after 9.
            PostId lastId = PostId.invalid;
            for (int i = 0; i < posts.Count; i++)
            {
                if (posts[i].postId > lastId)
                    lastId = posts[i].postId;
            }

            // The reply goes to onNextPostList, a separate handler from the full fetch.
            MonoSingleton<SessionManager>.instance.getPostAfter(id, lastId, (requestResultCode, value, retryCallback) => onNextPostList(requestResultCode, value, retryCallback, callback));
        }

        public bool hasNewPosts()
        {
            // True when any tab has at least one new post.
            foreach (var count in newPosts.Values)
            {
                if (count > 0)
                    return true;
            }

            return false;
        }

        public bool hasNewPosts(PostTabType tabType)
        {
            int count;
            // A tab with no entry has no new posts.
            return newPosts.TryGetValue(tabType, out count) && count > 0;
        }

        public void resetNewPostsCount()
        {
            newPosts.Clear();
        }

        public void resetNewPostsCount(PostTabType tabType)
        {
            // Removing the key counts as zero, since every lookup treats a missing tab as having
            // no new posts.
            newPosts.Remove(tabType);
        }

        /// <summary>
        /// Drops a post whose reward was received from the held mail.
        /// </summary>
        public void removeRewardedPostItem(PostId postId)
        {
            // Removes every held post with this id; the new post counts per tab are left as they
            // are.
            posts.RemoveAll(post => post.postId == postId);
        }
    }
}
