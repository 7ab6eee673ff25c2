/*
 * Keeps the client's copy of shop mileage, shop bonus cooldowns, roulette state, currencies, tower
 * keys, avatar selection and supporter lookups for the account singleton. reqShopBonusInfo first
 * zeroes the mileage fields and clears the bonus-time dictionary, then fills them from the
 * SessionManager response; getMileagePoint, getMileageMax and isShopBonusCooltimeOver read what
 * that response left behind. Roulette data arrives through reqRouletteUseInfo, and
 * reqRouletteAccrueTimeUpdate refreshes the connect time before checkLobbyRouletteFlag recomputes
 * the lobby marker. Most properties have private setters, so other code changes them only through
 * the named set, add and increase methods.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Ionic.Zlib;
using Rs2;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        /// <summary>
        /// Assigned only inside the reqShopBonusInfo response handler, copied as is from the
        /// server's shop bonus data.
        /// </summary>
        public int premiumSupporterCouponTimeInterval
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addNormalMileage()
        {
            // Changes only the local counter; the next reqShopBonusInfo response overwrites it
            // with the server's value.
            ++normalMileagePoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addPremiumMileage()
        {
            ++premiumMileagePoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addPremiumMileagex10()
        {
            // Adds ten points in one step rather than calling addPremiumMileage ten times.
            premiumMileagePoint += 10;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getMileagePoint(bool isPremium)
        {
            if (isPremium)
                return premiumMileagePoint;
            return normalMileagePoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getMileageMax(bool isPremium)
        {
            // Both maxima are zero until a reqShopBonusInfo response copies them from Common.
            if (isPremium)
                return premiumMileageMax;
            return normalMileageMax;
        }

        /// <summary>
        /// Changed only through setHasNormalMileageReward; nothing in this class derives it from
        /// the mileage counters.
        /// </summary>
        public bool hasNormalMileageReward
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public bool hasPremiumMileageReward
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setHasNormalMileageReward(bool hasReward)
        {
            hasNormalMileageReward = hasReward;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setHasPremiumMileageReward(bool hasReward)
        {
            hasPremiumMileageReward = hasReward;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetNormalMileagePoint()
        {
            // Subtracts the maximum instead of zeroing, so surplus points carry over: 23 points
            // with a maximum of 20 leaves 3. If called below the maximum, the counter goes
            // negative.
            normalMileagePoint -= normalMileageMax;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetPremiumMileagePoint()
        {
            premiumMileagePoint -= premiumMileageMax;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime getShopBonusReceivedTime(DataCode.Value code)
        {
            // A code with no entry yields DateTime.MinValue, which is earlier than any real
            // receive time.
            DateTime value = DateTime.MinValue;
            _latestShopBonusReceivedTimes.TryGetValue(code, out value);

            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addShopBonusReceivedTime(DataCode.Value itemCode, DateTime receivedTime)
        {
            // Dictionary.Add throws ArgumentException if the code already has an entry;
            // updateShopBonusReceivedTime handles codes that may already exist.
            _latestShopBonusReceivedTimes.Add(itemCode, receivedTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateShopBonusReceivedTime(DataCode.Value itemCode, DateTime receivedTime)
        {
            // The indexer inserts a missing code or overwrites an existing one, so this works in
            // both cases.
            _latestShopBonusReceivedTimes[itemCode] = receivedTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqShopBonusInfo(Action callback = null)
        {
            // Cleared before the request goes out, so any reader during the wait sees zero mileage
            // and no bonus history rather than stale values.
            this.premiumMileageMax = 0;
            this.normalMileageMax = 0;
            this.premiumMileagePoint = 0;
            this.normalMileagePoint = 0;
            this._latestShopBonusReceivedTimes.Clear();
            // The handler ignores result and action, so the fields are filled from resInfo
            // whatever the result value is.
            MonoSingleton<SessionManager>.instance.getShopBonusInfo(
                Singleton<Rs2.Account>.instance.id,
                (result, resInfo, action) =>
                {
                    this.premiumMileageMax = Common.premiumMileageMax;
                    this.normalMileageMax = Common.normalMileageMax;
                    this.premiumMileagePoint = resInfo.premiumMileage;
                    this.normalMileagePoint = resInfo.normalMileage;
                    this.premiumSupporterCouponTimeInterval = resInfo.premiumSupporterCouponTimeInterval;
                    // Each history item code is formatted as five zero-padded digits to build the
                    // data-code key, for example 42 becomes "_shop_item_00042". Because Add is
                    // used, two history entries that map to the same code throw.
                    for (int i = 0; i < resInfo.historyDatas.Length; i++)
                    {
                        var e = resInfo.historyDatas[i];
                        this._latestShopBonusReceivedTimes.Add(DataCode.get(string.Format("_shop_item_{0:D5}", e.itemCode)), e.receivedTime);
                    }

                    // The optional callback runs only after every field above is filled, so it can
                    // read the new values.
                    if (callback != null)
                        callback();
                });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isShopBonusCooltimeOver(DateTime utcNow)
        {
            // Results are ORed, so the method returns true as soon as any one item's cooldown has
            // passed, and false when the dictionary is empty.
            var result = false;
            var enumerator = _latestShopBonusReceivedTimes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var curr = enumerator.Current;
                // The template cooltime goes into the minutes slot (hours, minutes, seconds), so a
                // cooltime of 30 adds 30 minutes.
                var timeSpan = new TimeSpan(0, ShopItemTable.instance.getTemplate(curr.Key).getCooltime, 0);
                // ToUniversalTime leaves Utc values unchanged and treats Local or Unspecified
                // values as local time. Example: received at 10:00 UTC with a 30-minute cooltime,
                // this turns true once utcNow passes 10:30.
                result |= curr.Value.ToUniversalTime().Add(timeSpan) < utcNow;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setRouletteRewardList(List<Rs2.Protocol.ItemInfo> list)
        {
            // Keeps the caller's list reference, so later changes to that list show through
            // rouletteRewardList.
            _rouletteRewardList = list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Rs2.Protocol.ItemInfo> rouletteRewardList()
        {
            return _rouletteRewardList;
        }

        public Rs2.Protocol.AccountRouletteInfo rouletteInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _rouletteInfo;
            }
        }

        public int rouletteCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Reads straight from _rouletteInfo; until setRouletteCount or the server info has
                // set it, the reference is null and this throws NullReferenceException.
                return _rouletteInfo.useCount;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setRouletteCount(int count)
        {
            // Creates the info object on demand, so the count can be set before any server
            // roulette info has arrived.
            if (_rouletteInfo == null)
                _rouletteInfo = new Protocol.AccountRouletteInfo();
            _rouletteInfo.useCount = count;
        }

        public DateTime latestRouletteUpdateTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateRouletteTime()
        {
            // Stores server time in UTC, unlike the roulette checks below, which compare against
            // TimeManager.serverTime.
            latestRouletteUpdateTime = TimeManager.serverTimeUTC;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqRouletteUseInfo(Action callback = null)
        {
            // Passes the caller's optional callback on to OnReqGetAccountRouletteInfoResult along
            // with the server's result.
            MonoSingleton<SessionManager>.instance.getRouletteUseInfo(Singleton<Rs2.Account>.instance.id, (result, rouletteInfo, action) =>
                OnReqGetAccountRouletteInfoResult(result, rouletteInfo, action, callback));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqRouletteAccrueTimeUpdate()
        {
            // Used only for the same-day comparison below.
            DateTime cachedConnectTime = default(DateTime);

            // Updates the lobby marker right away only when a SquareManager instance exists; the
            // request path below updates it without that check.
            if (MonoSingleton<SquareManager>.hasInstance())
                DialogLobby.instance.updateRouletteNewFlag(this.checkLobbyRouletteFlag());

            // Skips the server refresh when the stored connect time is less than a minute before
            // the current server time and falls on the same day of the year. DayOfYear ignores the
            // year.
            if (_rouletteInfo.connectTime + new TimeSpan(0, 1, 0) > TimeManager.serverTime)
            {
                cachedConnectTime = _rouletteInfo.connectTime;
                if (cachedConnectTime.DayOfYear == TimeManager.serverTime.DayOfYear)
                    return;
            }

            // callbackRouletteConnectTime runs first, so the flag is recomputed from the refreshed
            // connect data.
            MonoSingleton<SessionManager>.instance.refreshRouletteConnectTime(Singleton<Rs2.Account>.instance.id, (result, connectTime, action) =>
            {
                callbackRouletteConnectTime(result, connectTime, action);
                DialogLobby.instance.updateRouletteNewFlag(this.checkLobbyRouletteFlag());
            });

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool checkLobbyRouletteFlag()
        {
            // The property is a slash-separated list of minute terms indexed by use count.
            string[] terms = PropertyTable.getValue("time.free.gacha.term").Split(new char[]
            {
                '/'
            });
            // The null check comes after the property lookup and split, so those still run when no
            // roulette info exists.
            if (null == this._rouletteInfo)
                return false;

            // Clamps the index to the last term. With "30/60/120", use count 0 picks 30, 1 picks
            // 60, and 5 picks 120.
            int termIndex = Mathf.Min(this._rouletteInfo.useCount, terms.Length - 1);
            TimeSpan term = new TimeSpan(0, Convert.ToInt32(terms[termIndex]), 0);
            // Accrued time is the time since connectTime plus the stored connectMinute. Example:
            // connectMinute 20 and 15 minutes since connect gives 35 minutes, which beats a
            // 30-minute term.
            TimeSpan accrued = (TimeManager.serverTime - this._rouletteInfo.connectTime).Add(new TimeSpan(0, this._rouletteInfo.connectMinute, 0));

            // Needs strictly more accrued time than the term and fewer than five uses; at five
            // uses the flag is always false.
            return term.Ticks < accrued.Ticks && 5 > this.rouletteCount;
        }

        public uint cash
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public uint gold
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public uint raidTicket
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public uint bait
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public uint subCash
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public uint cashPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public byte cashPointUsedCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public DateTime cashPointUpdateTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public bool enableRecieveCashPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Once the use cap is reached, no more points can be received regardless of time.
                if (cashPointUsedCount >= Common.MAX_CASH_POINT_USE_COUNT)
                    return false;

                // Points grow by two per hour of server time, counting the current hour, plus
                // cashPoint. Each use consumes one fifth of countMaxCashPoint. Example: hour 9,
                // cashPoint 0, countMaxCashPoint 50 gives 20 points and a unit of 10; with one
                // use, (20 − 10) / 10 = 1, so the result is true.
                uint point = (uint)((TimeManager.serverTime.Hour + 1) * 2) + cashPoint;
                uint received =  cashPointUsedCount * (PropertyTable.countMaxCashPoint / 5);
                return 0 < (int)((point - received) / (PropertyTable.countMaxCashPoint / 5));
            }
        }

        public uint equipExpansionItemCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public uint prefixExpansionItemCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public uint expandFatigueAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public int towerKeyCounts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The total is derived on each read; only the charged and free parts are stored.
                return towerChargedKeyCount + towerFreeKeyCount;
            }
        }

        public int towerChargedKeyCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public short towerFreeKeyCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public short towerMaxFreeKeyCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public DateTime towerFreeKeyUpdateTimeUTC
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTowerChargedKeyCount(int count)
        {
            towerChargedKeyCount = count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void increaseTowerChargedKeyCount(uint count)
        {
            // The unsigned amount is cast to int before adding to the charged count.
            towerChargedKeyCount += (int)count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTowerFreeKeyCount(short count)
        {
            towerFreeKeyCount = count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTowerMaxFreeKeyCount(short count)
        {
            towerMaxFreeKeyCount = count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTowerFreeKeyUpdateTime(DateTime updateTimeUTC)
        {
            towerFreeKeyUpdateTimeUTC = updateTimeUTC;
        }

        public ulong selectedAvatarId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns 0 when no avatar is selected.
                return null != _selectedAvatar ? _selectedAvatar.id : 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                // Setting the id stores whatever findAvatarFromID returns for it, not the id
                // itself.
                _selectedAvatar = findAvatarFromID(value);
            }
        }

        public List<Avatar> avatars
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _avatars;
            }
        }

        public bool hasAvatar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads through avatars, which returns the stored list itself, not a copy.
                return avatars.Count > 0;
            }
        }

        public AchievementManager achieveMgr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Created on first read and reused afterwards; the other manager properties below
                // follow the same pattern.
                if (null == _achievementManager)
                    _achievementManager = new AchievementManager();

                return _achievementManager;
            }
        }

        public RelationshipManager relationshipMgr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (null == _relationshipManager)
                    _relationshipManager = new RelationshipManager();

                return _relationshipManager;
            }
        }

        public QuestManager questMgr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (null == _questManager)
                    _questManager = new QuestManager();

                return _questManager;
            }
        }

        public SeasonBundleController seasonBundleController
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (null == _seasonBundleController)
                    _seasonBundleController = new SeasonBundleController();

                return _seasonBundleController;
            }
        }

        public PlatformGameService platformGameService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(null == _platformGameService)
                    _platformGameService = new PlatformGameService();
                
                return _platformGameService;
            }
        }

        public Avatar activeAvatar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // When nothing is selected, this picks the first avatar and stores that choice
                // through the selectedAvatarId setter, so later reads return the same avatar.
                if (null == _selectedAvatar && hasAvatar)
                    selectedAvatarId = _avatars[0].id;

                return _selectedAvatar;
            }
        }

        public List<Supporter> supporterValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Builds a new list on each call, so callers can change it without touching the
                // dictionary; the order follows dictionary enumeration.
                List<Supporter> values = new List<Supporter>();
                values.AddRange(_supporters.Values);
                return values;
            }
        }

        public Dictionary<DataCode.Value, Supporter>.Enumerator supporters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the dictionary's struct enumerator; changing _supporters during
                // iteration invalidates it, and the next MoveNext throws.
                return _supporters.GetEnumerator();
            }
        }

        public int supporterCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _supporters.Count;
            }
        }

        public Supporter mainSupporter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Read from SupporterManager rather than from this class's supporter dictionary.
                return SupporterManager.instance.mainSupporter;
            }
        }

        public int mainSupporterGroupCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // 0 stands for no main supporter, so callers need no null check.
                if(null == mainSupporter)
                    return 0;

                return mainSupporter.npcTemplate.npcGroupCode;
            }
        }

        public Supporter subSupporter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SupporterManager.instance.subSupporter;
            }
        }

        public int subSupporterGroupCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same rule as the main supporter: 0 when no sub supporter is set.
                if(null == subSupporter)
                    return 0;

                return subSupporter.npcTemplate.npcGroupCode;
            }
        }

        public Dictionary<DataCode.Value, bool>.Enumerator newSupporters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _newSupporters.GetEnumerator();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isNewSupporter(DataCode.Value datacode)
        {
            // True only when the code is present and its flag is set. The ContainsKey check comes
            // first, so the indexer never throws KeyNotFoundException.
            return _newSupporters.ContainsKey(datacode) && _newSupporters[datacode];
        }
    }
}
