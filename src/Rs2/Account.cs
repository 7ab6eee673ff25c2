/*
 * Keeps the account-wide client state in one singleton: identity, inventories, mail, shop lists,
 * friend lists, pets, season events and attendance. Most members are plain data slots that other
 * parts of the partial class fill and read. Only the attendance and event-attendance members have
 * logic here. Storing a new reward raises a show-menu flag when a record was already held, the new
 * group is nonzero and the date check on the old receive time is nonzero. The flag then stays
 * raised until the matching menu-checked method clears it.
 */
using System.Collections.Generic;
using System;
using Rs2.Protocol;
using UnityEngine;
using Rs2;
using Value = Rs2.DataCode.Value;
using PostTabType = Rs2.DialogPost.PostTabType;

namespace Rs2
{
    public partial class Account : Singleton<Account>
    {
        public ulong id;
        public string accountNick;
        public int _clearedRegion;
        public ulong createdAvatarId;
        public string statusMessage;
        /// <summary>
        /// These inventories are built together with the singleton, so callers can use them without
        /// a null check unless they are replaced later.
        /// </summary>
        public Inventory inventory = new Inventory();
        public CostumeInventory costumeInventory = new CostumeInventory();
        public PrefixInventory prefixInventory = new PrefixInventory();
        public PetInventory petInventory = new PetInventory();
        public List<ExpeditionInfo> expeditions = new List<ExpeditionInfo>();
        public List<PostData> posts = new List<PostData>();
        public Dictionary<PostTabType, int> newPosts = new Dictionary<PostTabType, int>();
        public List<GmMessageData> gmMessageList = new List<GmMessageData>();
        public System.DateTime gmMessageUpdateTime;
        public List<Value> sortedPartyMembers = new List<Value>();
        public uint _slotCount;
        /// <summary>
        /// Only setLastAttendanceRecord sets this to true, and only attendanceMenuChecked sets it
        /// back to false; outside code can read it but not assign it.
        /// </summary>
        public bool shouldShowAttendanceMenu
        {
            get;
            private set;
        }
        public bool shouldShowEventAttendanceMenu
        {
            get;
            private set;
        }
        Rs2.Protocol.AttendanceReward _lastAttendanceRecord
        {
            get;
            set;
        }
        public short attendanceGroup
        {
            get;
            private set;
        }

        /// <summary>
        /// Stores the newest attendance reward and decides whether the attendance menu should be
        /// shown. For example, if a record is already held, the new reward has group 3, and
        /// TimeManager.dateDiffWithServerTime on the old recvTime returns a nonzero value, the flag
        /// is raised and attendanceGroup becomes 3.
        /// </summary>
        public void setLastAttendanceRecord(AttendanceReward reward)
        {
            // The first record stored after startup never raises the flag, because there is no
            // earlier record to compare with; a reward whose group is 0 never raises it either.
            if (_lastAttendanceRecord != null
                && reward.group != 0
                && TimeManager.dateDiffWithServerTime(_lastAttendanceRecord.recvTime) != 0)
            {
                shouldShowAttendanceMenu = true;
            }

            // The reward is stored and its group copied whether or not the flag was raised; reward
            // must be non-null, since reward.group is read here.
            _lastAttendanceRecord = reward;
            attendanceGroup = reward.group;
        }

        /// <summary>
        /// Clears the flag only, so the stored record and attendanceGroup are left as they were.
        /// </summary>
        public void attendanceMenuChecked()
        {
            shouldShowAttendanceMenu = false;
        }

        public AttendanceReward getLastAttendanceRecord()
        {
            return _lastAttendanceRecord;
        }
        public charSelectState curCharSelectState;
        List<Avatar> _avatars = new List<Avatar>();
        Avatar _selectedAvatar;
        /// <summary>
        /// Unlike the other Value-keyed dictionaries in this class, this one compares keys with
        /// DataCodeComparer; the others use default equality for Value.
        /// </summary>
        Dictionary<Value, Supporter> _supporters = new Dictionary<Value, Supporter>(new DataCodeComparer());
        public Dictionary<int, CatalogData> supporterCatalogs
        {
            get
            {
                // Returns the live dictionary, not a copy, so changes made by callers show up in
                // the account's own state.
                return _supporterCatalogs;
            }
        }
        Dictionary<int, CatalogData> _supporterCatalogs = new Dictionary<int, CatalogData>();
        public Dictionary<Value, CatalogData> equipCatalogs
        {
            get
            {
                // Also hands out the live backing dictionary, so whatever callers change lands in
                // the account.
                return _equipCatalogs;
            }
        }
        Dictionary<Value, CatalogData> _equipCatalogs = new Dictionary<Value, CatalogData>();
        AchievementManager _achievementManager;
        RelationshipManager _relationshipManager;
        QuestManager _questManager;
        PlatformGameService _platformGameService;
        SeasonBundleController _seasonBundleController;
        public ClearedTowersManager clearedTowersManager
        {
            get
            {
                // The manager is created on first access and reused afterwards, so this getter
                // never returns null.
                if (_clearedTowersManager == null)
                {
                    _clearedTowersManager = new ClearedTowersManager();
                }
                return _clearedTowersManager;
            }
        }

        /// <summary>
        /// A fixed three-second span that sits beside the three friend dictionaries, each of which
        /// has its own update timestamp.
        /// </summary>
        TimeSpan _friendUpdateTerm = TimeSpan.FromSeconds(3);
        Dictionary<ulong, FriendAccountInfo> _friends = new Dictionary<ulong, FriendAccountInfo>();
        System.DateTime friendUpdateTime;
        Dictionary<ulong, FriendAccountInfo> _requestedFriends = new Dictionary<ulong, FriendAccountInfo>();
        System.DateTime requestedFriendUpdateTime;
        Dictionary<ulong, FriendAccountInfo> _requestFriendsByMe = new Dictionary<ulong, FriendAccountInfo>();
        System.DateTime requestFriendByMeUpdateTime;

        Dictionary<Value, bool> _newSupporters = new Dictionary<Value, bool>();
        AutoValues autoSkills = new AutoValues();
        public bool expeditionFlag = false;
        List<Fish> _fishList = new List<Fish>();
        public bool alreadyHasAccountInfo = false;
        /// <summary>
        /// Set by checkHasEventAttendance and cleared by setNoEventAttendance; outside code cannot
        /// assign it directly.
        /// </summary>
        public bool hasEventAttendance
        {
            get;
            private set;
        }
        Rs2.Protocol.AttendanceEventReward _lastAttendanceEventRecord
        {
            get;
            set;
        }

        ClearedTowersManager _clearedTowersManager;
        public short attendanceEventGroup
        {
            get;
            private set;
        }

        /// <summary>
        /// Follows the same steps as setLastAttendanceRecord, but for the event record, its group
        /// and the event menu flag.
        /// </summary>
        public void setLastAttendanceEventRecord(Rs2.Protocol.AttendanceEventReward reward)
        {
            if (_lastAttendanceEventRecord != null
                && reward.group != 0
                && TimeManager.dateDiffWithServerTime(_lastAttendanceEventRecord.recvTime) != 0)
            {
                shouldShowEventAttendanceMenu = true;
            }

            _lastAttendanceEventRecord = reward;
            attendanceEventGroup = reward.group;
        }

        public void attendanceEventMenuChecked()
        {
            shouldShowEventAttendanceMenu = false;
        }

        public AttendanceEventReward getLastAttendanceEventRecord()
        {
            return _lastAttendanceEventRecord;
        }

        /// <summary>
        /// Assumes an event is available, then withdraws that answer only when the stored event
        /// record already finishes this same event.
        /// </summary>
        public void checkHasEventAttendance(AttendanceEvent value)
        {
            hasEventAttendance = true;

            // All four conditions must hold to turn the value to false. The stored record must not
            // report isNull, must share the event's group, must have been received on or after the
            // event's startDate, and must report isLastDay. An older record from an earlier run of
            // the same group fails the date test, so the event still counts.
            if (!_lastAttendanceEventRecord.isNull()
                && _lastAttendanceEventRecord.group == value.group
                && _lastAttendanceEventRecord.recvTime >= value.startDate
                && _lastAttendanceEventRecord.isLastDay())
            {
                hasEventAttendance = false;
            }
        }

        public void setNoEventAttendance()
        {
            hasEventAttendance = false;
        }

        Dictionary<Value, System.DateTime> _latestShopBonusReceivedTimes = new Dictionary<Value, System.DateTime>();

        public int shopVersion;
        /// <summary>
        /// Entries are ordered by the default comparer of the category enum; the three equipment
        /// lists below use the same ordering for EquipShopCategory.
        /// </summary>
        public MultiSortedDictionary<ShopCategory, ShopItemInfo> shopItemList = new MultiSortedDictionary<ShopCategory, ShopItemInfo>(System.Collections.Generic.Comparer<ShopCategory>.Default);
        public List<ShopItemInfo> costumeList = new List<ShopItemInfo>();
        public MultiSortedDictionary<EquipShopCategory, ShopItemInfo> normalEquipmentList = new MultiSortedDictionary<EquipShopCategory, ShopItemInfo>(System.Collections.Generic.Comparer<EquipShopCategory>.Default);
        public MultiSortedDictionary<EquipShopCategory, ShopItemInfo> legendaryEquipmentList = new MultiSortedDictionary<EquipShopCategory, ShopItemInfo>(System.Collections.Generic.Comparer<EquipShopCategory>.Default);
        public List<ShopItemInfo> petItemList = new List<ShopItemInfo>();
        public MultiSortedDictionary<EquipShopCategory, ShopItemInfo> raidEquipmentList = new MultiSortedDictionary<EquipShopCategory, ShopItemInfo>(System.Collections.Generic.Comparer<EquipShopCategory>.Default);
        public List<ShopItemInfo> supporterList = new List<ShopItemInfo>();
        /// <summary>
        /// Each mileage value has a private setter, so it changes only through its matching set
        /// method below.
        /// </summary>
        public int normalMileagePoint
        {
            get;
            private set;
        }

        public void setNormalMileagePoint(int point)
        {
            normalMileagePoint = point;
        }

        public int normalMileageMax
        {
            get;
            private set;
        }

        public void setNormalMileageMax(int point)
        {
            normalMileageMax = point;
        }

        public int premiumMileagePoint
        {
            get;
            private set;
        }
        public void setPremiumMileagePoint(int point)
        {
            premiumMileagePoint = point;
        }

        public int premiumMileageMax
        {
            get;
            private set;
        }
        public void setPremiumMileageMax(int point)
        {
            premiumMileageMax = point;
        }

        public int normalSupporterCouponTimeInterval
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Value keys here use default equality, not the DataCodeComparer used by _supporters.
        /// </summary>
        public Dictionary<Value, ShopBuyItemInfo> shopbuyItemList = new Dictionary<Value, ShopBuyItemInfo>();
        public ShopRecord record = new ShopRecord();
        System.DateTime _shopItemUpdated;
        System.DateTime _inventoryUpdated;
        public List<Value> attainmentList;
        long _tutorial;
        DailyDungeonData _dailyDungeonData;

        List<FriendSupporterData> _friendSupporterList;
        FriendSupporterData _friendSupporterData;

        //GuildShop 갱신관련.
        public short guildShopRefreshCount;
        public System.DateTime guildShopRefreshTime;

        public RaidScoreInfo raidRankInfo;
        List<BuffInfo> _buffList = new List<BuffInfo>();
        List<GameEvent> _gameEventList = new List<GameEvent>();

        public int minimumRemainTime;

        List<chatNoticeData> _chatNoticeDataList;
        List<BuffTemplate> _extraBuffs;

        List<ShopCategory> _shopMenuList = new List<ShopCategory>();

        public uint totalwarTicket;
        System.DateTime totalwarTicketUseTimeUTC;
        public short totalwarTicketChargeCount;
        public int totalwarRefreshCount;
        System.DateTime totalwarRefreshTimeUTC;
        public short totalwarShopRefreshCount;
        System.DateTime totalwarShopRefreshTimeUTC;

        public Dictionary<Value, SalesPopupTemplate> salesPopups = new Dictionary<Value, SalesPopupTemplate>();
        int _totalWeight;
        public bool wasContinuousBattleActivated;

        public System.Collections.Generic.List<RouletteWeeklyRewardItem> rouletteAccrueRewardList;
        private AccountRouletteInfo _rouletteInfo;
        private List<ItemInfo> _rouletteRewardList;

        public PetData mainPet;
        public PetData subPet;
        /// <summary>
        /// The array has exactly two slots, so valid indexes are 0 and 1.
        /// </summary>
        private PetData[] _ingamePetData = new PetData[2];
        public byte petSlot;
        public byte petExpandCount;

        #region 시즌 이벤트
        public List<SeasonEventCommonInfo> seasonEventInfo;             // 이벤트용
        public List<SeasonEventCommonInfo> seasonEventShopInfo;         // 상점용
        public Value currentEventGroupCode;         // 상점용
        #endregion

        int _composeLegendStack;
        int _composeArtifactStack;
        int _composeMasterpiecStack;
        int _composeNormalStack;
        System.DateTime _composeUpdateTime;

        bool _shouldCBTSurvey;
    }
}
