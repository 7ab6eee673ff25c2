/*
 * Defines the serializable messages and data shapes that client and server exchange for raid
 * membership actions, the shop, the roulette, pets and skills. Most times are stored in UTC
 * fields. A companion property converts each one to local or server-local time on read and back to
 * UTC on write. A zero-tick value passes through unchanged, so it can still be compared with
 * DateTime.MinValue to mean "not set". Shop sale, discount and new-item checks take a
 * caller-supplied UTC now. PetPassiveSkill and SkillInfo each write and read their fields in one
 * fixed order through a single serialize method.
 */
using sne;
using System.Collections.Generic;

namespace Rs2.Protocol
{
    /// <summary>
    /// A withdraw request carries method and avatarId from the client. The reply adds masterId,
    /// which stays 0 unless the server fills it.
    /// </summary>
    [System.Serializable]
    public class RaidWithdrawMember : ErrorResult {
        /*C2S*/ public string method = null;
        /*C2S*/ public ulong avatarId = 0;

        /*S2C*/ public ulong masterId = 0;
        public ulong asMasterAvatarId { get { return masterId; } }
        public ulong asAvatarId { get { return avatarId; } }

        /// <summary>
        /// Returns true for any nonzero masterId in the reply. A zero masterId is read as "the
        /// master did not change".
        /// </summary>
        public bool isMasterChanged() { return 0 != asMasterAvatarId; }
    };
    
    /// <summary>
    /// Same request shape as RaidWithdrawMember, but the reply has no master field.
    /// </summary>
    [System.Serializable]
    public class RaidCancelMember : ErrorResult {
        /*C2S*/ public string method = null;
        /*C2S*/ public ulong avatarId = 0;
        
        public ulong asAvatarId { get { return avatarId; } }
    };

    [System.Serializable]
    public class RaidReturnToLobby : ErrorResult {
        /*C2S*/ public string method = null;
        /*C2S*/ public ulong avatarId = 0;

        public ulong asAvatarId { get { return avatarId; } }
    };	

    /// <summary>
    /// Each bonus setting comes as a normal and a premium pair, both filled by the server.
    /// </summary>
    [System.Serializable]
    public class ShopBonusInfo {
        /// <summary>
        /// 서포터 쿠폰 자동 지급 시간 간격 (분)
        /// </summary>
        public int normalSupporterCouponTimeInterval = 0; /*S2C*/
        public int premiumSupporterCouponTimeInterval = 0; /*S2C*/

        /// <summary>
        /// 마일리지
        /// </summary>
        public int normalMileage = 0; /*S2C*/
        public int premiumMileage = 0; /*S2C*/

        /// <summary>
        /// 무료 보상큐브 구매 시간
        /// </summary>
        public System.DateTime normalBuyTimeUTC = new System.DateTime(); /*S2C*/
        public System.DateTime premiumBuyTimeUTC = new System.DateTime(); /*S2C*/

        public System.DateTime normalBuyTime {
            // Converts to local time only when ticks are nonzero. The unset default (0 ticks,
            // equal to MinValue) is returned as is and is not shifted by the zone offset. The
            // setter relies on ToUniversalTime, which treats a Local or Unspecified value as
            // local, so 18:00 local at UTC+9 is stored as 09:00.
            get { return normalBuyTimeUTC.Ticks != 0 ? normalBuyTimeUTC.ToLocalTime() : normalBuyTimeUTC; } 
            set { normalBuyTimeUTC = value.ToUniversalTime(); }
        }

        public System.DateTime premiumBuyTime {
            get { return premiumBuyTimeUTC.Ticks != 0 ? premiumBuyTimeUTC.ToLocalTime() : premiumBuyTimeUTC; }
            set { premiumBuyTimeUTC = value.ToUniversalTime(); }
        }

        /// <summary>
        /// Free shop items received, one entry per item with its latest receive time.
        /// </summary>
        public ShopBonusHistoryData[] historyDatas = new ShopBonusHistoryData[0]; /*S2C*/
    };

    [System.Serializable]
    public class ShopBonusHistoryData {
        public int itemCode = 0; /*S2C*/
        /// <summary>
        /// An entry starts at zero ticks, and receivedTime reports that as MinValue until the
        /// server fills the field.
        /// </summary>
        public System.DateTime receivedTimeUTC = new System.DateTime(); /*S2C*/

        public System.DateTime receivedTime {
            get { return receivedTimeUTC.Ticks != 0 ? receivedTimeUTC.ToLocalTime() : receivedTimeUTC; }
            set { receivedTimeUTC = value.ToUniversalTime(); }
        }
    };

    [System.Serializable]
    public class ShopItemInfo {
        public int shopItemCode = 0; /*C2S, S2C*/
        public int version = 0; /*C2S, S2C*/
        public byte display_order = 0; /*S2C*/
        /// <summary>
        /// 상점 노출 순서 오프셋. 큐브 > 카드 > 룰렛 등등 큰 단위로 보내기 위해 추가한 변수
        /// </summary>
        public byte displayOrderOffet = 0; /*S2C*/

        public int discount = 0; /*S2C*/
        /// <summary>
        /// These have no initializer, so they default to zero ticks, which equals MinValue, and
        /// hasDiscount stays false until both are set.
        /// </summary>
        public System.DateTime discountStartTimeUTC; /*S2C*/
        public System.DateTime discountEndTimeUTC; /*S2C*/
        /// <summary>
        /// 1이면 Hot
        /// </summary>
        public short icon = 0; /*S2C*/
        public bool isHotItem { get { return 0 != icon; } }
        public short buylimit = 0; /*S2C*/

        public System.DateTime limitEndTimeUTC; /*S2C*/

        /// <summary>
        /// Time Attack Start/End Time 시작날짜 없으면 초기값
        /// 현재 상품이 판매되는 날인지 체크
        /// </summary>
        public System.DateTime startTimeUTC; /*S2C*/
        public System.DateTime endTimeUTC; /*S2C*/

        /// <summary>
        /// The startTime getter returns a zero-tick field unchanged, so this is true only when
        /// startTimeUTC has been set.
        /// </summary>
        public bool hasStartTime { get { return System.DateTime.MinValue != startTime; } }
        public bool hasStartEndTime { get { return System.DateTime.MinValue != startTime && System.DateTime.MinValue != endTime; } }
        /// <summary>
        /// utcNow must be UTC, because it is subtracted directly from startTimeUTC and Subtract
        /// ignores DateTimeKind.
        /// </summary>
        public bool isNew(System.DateTime utcNow)
        {
            if (!hasStartTime)
                return false;

            var timeDiff = utcNow.Subtract(startTimeUTC);
            // Whole days are counted by integer division, which truncates. A gap of 7 days 23
            // hours gives 7 and is still new, while 8 days is not. A start later than utcNow gives
            // a negative gap, which also passes the test.
            return timeDiff.Ticks / System.TimeSpan.TicksPerDay <= 7;
        }

        /// <summary>
        /// Both bounds are exclusive. With an end time set, the item is on sale only while start
        /// &lt; now &lt; end. With no end time, it is on sale only once now is past the start.
        /// </summary>
        public bool isOnShop(System.DateTime utcNow)
        {
            if (System.DateTime.MinValue != endTime)
            {
                var d1 = utcNow.Subtract(startTimeUTC);
                var d2 = endTimeUTC.Subtract(utcNow);
                return d1.Ticks > 0 && d2.Ticks > 0;
            }
            else
            {
                // If startTimeUTC is also unset, now minus MinValue is positive, so an item with
                // neither bound counts as on sale.
                var d = utcNow.Subtract(startTimeUTC);
                return d.Ticks > 0;
            }
        }

        public bool hasDiscount { get { return System.DateTime.MinValue != discountStartTime && System.DateTime.MinValue != discountEndTime; } }
        /// <summary>
        /// This does not consult hasDiscount. With both fields unset, discountEndTimeUTC minus now
        /// is negative, so the result is false anyway. Both bounds are exclusive, as in isOnShop.
        /// </summary>
        public bool isOnDiscount(System.DateTime utcNow)
        {
            var d1 = utcNow.Subtract(discountStartTimeUTC);
            var d2 = discountEndTimeUTC.Subtract(utcNow);

            return d1.Ticks > 0 && d2.Ticks > 0;
        }

        public DataCode.Value shopItemDataCode
        {
            // A plain cast, so any int round-trips even if no named DataCode.Value matches it.
            get { return (DataCode.Value)shopItemCode; }
            set { shopItemCode = (int)value; }
        }

        public System.DateTime startTime
        {
            get { return startTimeUTC.Ticks != 0 ? startTimeUTC.ToLocalTime() : startTimeUTC; }
            set { startTimeUTC = value.ToUniversalTime(); }
        }

        public System.DateTime endTime
        {
            get { return endTimeUTC.Ticks != 0 ? endTimeUTC.ToLocalTime() : endTimeUTC; }
            set { endTimeUTC = value.ToUniversalTime(); }
        }

        public System.DateTime discountStartTime
        {
            get { return discountStartTimeUTC.Ticks != 0 ? discountStartTimeUTC.ToLocalTime() : discountStartTimeUTC; }
            set { discountStartTimeUTC = value.ToUniversalTime(); }
        }

        public System.DateTime discountEndTime
        {
            get { return discountEndTimeUTC.Ticks != 0 ? discountEndTimeUTC.ToLocalTime() : discountEndTimeUTC; }
            set { discountEndTimeUTC = value.ToUniversalTime(); }
        }

        public System.DateTime limitEndTime
        {
            get { return limitEndTimeUTC.Ticks != 0 ? limitEndTimeUTC.ToLocalTime() : limitEndTimeUTC; }
            set { limitEndTimeUTC = value.ToUniversalTime(); }
        }
    };

    [System.Serializable]
    public class ShopBuyItemInfo {
        public int shopItemCode = 0;
        public short buycount = 0;
        /// <summary>
        /// DBWork를 거친 기존 아이템 종료시간
        /// </summary>
        public System.DateTime endTimeUTC;

        public DataCode.Value shopItemDataCode
        {
            get { return (DataCode.Value)shopItemCode; }
            set { shopItemCode = (int)value; }
        }

        public System.DateTime endTime
        {
            // Converts through TimeManager.toServerLocalTime instead of ToLocalTime as the
            // ShopItemInfo times do. Callers should not mix the two kinds of value.
            get { return endTimeUTC.Ticks != 0 ? TimeManager.toServerLocalTime(endTimeUTC) : endTimeUTC; }
            set { endTimeUTC = value.ToUniversalTime(); }
        }
    };

    [System.Serializable]
    public class ShopBuyInfo
    {
        /// <summary>
        /// Both lists have no initializer and stay null unless filled.
        /// </summary>
        public List<ShopBuyItemInfo> list;
        /// <summary>
        /// Shop item codes open to the account.
        /// </summary>
        public List<int> enableList;
    };

    [System.Serializable]
    public class ShopInfo {
        public int version = 0; /*s2c*/
        public List<ShopItemInfo> list; /*s2c*/
        /// <summary>
        /// The holder is created up front, but its lists inside are still null.
        /// </summary>
        public ShopBuyInfo shopBuyInfo = new ShopBuyInfo(); /*s2c*/
    };

    [System.Serializable]
    public class ShopItemResult {
        public int shopItemCode = 0;
        public int mileageReward = 0; /*s2c*/
        public System.DateTime recvTimeUTC;

        public ItemInfo item = null; /*s2c*/
        public int totalCount = 0; /*s2c*/

        /// <summary>
        /// Only exactly 1 counts, so a value of 2 or -1 reports no mileage reward.
        /// </summary>
        public bool hasMileageReward { get { return 1 == mileageReward; } }
        public System.DateTime recvTime
        {
            get { return recvTimeUTC.Ticks != 0 ? recvTimeUTC.ToLocalTime() : recvTimeUTC; }
            set { recvTimeUTC = value.ToUniversalTime(); }
        }
    };

    [System.Serializable]
    public class Shop10CardResult {
        public int shopItemCode = 0;		
        public int mileageReward = 0; /*s2c*/
        public List<ItemInfo> cards = null; /*s2c*/
        public bool hasMileageReward { get { return 1 == mileageReward; } }
    };

    [System.Serializable]
    public class ShopPackageResult {
        public int shopItemCode = 0;
        public List<ItemInfo> items = null; /*s2c*/
    };
    
    /// <summary>
    /// Streams 13 bytes in order: petId (8), slot (1), skillCode (4). Reads and writes must keep
    /// this order in step with the other side.
    /// </summary>
    [System.Serializable]
    public class PetPassiveSkill : IStreamable {
        public ulong petId = 0;
        public byte slot = 0;
        public DataCode.Value skillCode = DataCode.Value.Null;

        public virtual void serialize(ByteStream stream) {
            if (stream.isInput()) {
                var istream = stream as InputStream;
                petId = istream.readUInt64();
                slot = istream.readByte();
                // The code is read as an unsigned 32-bit value and passed through int into the
                // enum. Writing casts it back to uint, so the same bits round-trip.
                skillCode = (DataCode.Value)(int)istream.readUInt32();
            }
            else {
                var ostream = stream as OutputStream;
                ostream.write(petId);
                ostream.write(slot);
                ostream.write((uint)skillCode);
            }
        }
    };

    [System.Serializable]
    public class ShopPetResult {
        public PetInfo info = null;
        public List<PetPassiveSkill> skills = null;
    };

    /// <summary>
    /// All three times here use TimeManager.toServerLocalTime, unlike RouletteConnectTime, which
    /// uses ToLocalTime for the same kind of field.
    /// </summary>
    [System.Serializable]
    public class AccountRouletteInfo {
        public int useCount = 0;
        /// <summary>
        /// 룰렛 1회 사용한 시간
        /// </summary>
        public System.DateTime connectTimeUTC = new System.DateTime();
        public int connectMinute = 0;

        /// <summary>
        /// 주간 룰렛 이용 횟수
        /// </summary>
        public int weeklyUseCount = 0;
        public int weeklyRewardCount = 0;
        public System.DateTime weeklyUseTimeUTC = new System.DateTime();
        public System.DateTime endDayOfWeeklyRewardUTC = new System.DateTime();

        /// <summary>
        /// A zero-tick connect time is returned unchanged, so callers see MinValue when no roulette
        /// use is recorded.
        /// </summary>
        public System.DateTime connectTime {
            get { return connectTimeUTC.Ticks != 0 ? TimeManager.toServerLocalTime(connectTimeUTC) : connectTimeUTC; }
            set { connectTimeUTC = value.ToUniversalTime(); }
        }

        public System.DateTime weeklyUseTime
        {
            get { return weeklyUseTimeUTC.Ticks != 0 ? TimeManager.toServerLocalTime(weeklyUseTimeUTC) : weeklyUseTimeUTC; }
            set { weeklyUseTimeUTC = value.ToUniversalTime(); }
        }

        public System.DateTime endDayOfWeeklyReward
        {
            get { return endDayOfWeeklyRewardUTC.Ticks != 0 ? TimeManager.toServerLocalTime(endDayOfWeeklyRewardUTC) : endDayOfWeeklyRewardUTC; }
            set { endDayOfWeeklyRewardUTC = value.ToUniversalTime(); }
        }
    };

    [System.Serializable]
    public class RouletteRewardList
    {
        public List<ItemInfo> items;
    };

    [System.Serializable]
    public class RouletteWeeklyRewardItem
    {
        public ItemInfo item;
        public int count;
    }

    [System.Serializable]
    public class RouletteWeeklyRewardItemList
    {
        /// <summary>
        /// 주간 보상 리스트
        /// </summary>
        public List<RouletteWeeklyRewardItem> list;
        /// <summary>
        /// Until the server sends it, this is zero ticks and endDayOfWeek reports MinValue.
        /// </summary>
        public System.DateTime endDayOfWeekUTC = new System.DateTime();

        public System.DateTime endDayOfWeek
        {
            get { return endDayOfWeekUTC.Ticks != 0 ? endDayOfWeekUTC.ToLocalTime() : endDayOfWeekUTC; }
            set { endDayOfWeekUTC = value.ToUniversalTime(); }
        }
    };

    [System.Serializable]
    public class RouletteConnectTime
    {
        public System.DateTime connectTimeUTC = new System.DateTime();        
        public int connectMinute = 0;/*룰렛 받았어도 접속시간 체크 보낸대*/

        public System.DateTime connectTime
        {
            get { return connectTimeUTC.Ticks != 0 ? connectTimeUTC.ToLocalTime() : connectTimeUTC; }
            set { connectTimeUTC = value.ToUniversalTime(); }
        }
    };

    /// <summary>
    /// The server fills this as the result of one roulette use. It carries the won item and its
    /// cost together with the updated weekly count and weekly reward.
    /// </summary>
    [System.Serializable]
    public class RouletteReward
    {
        public ItemInfo item;
        public int cashCost;
        public int leftCount;

        public int weeklyUseCount;
        public ItemInfo weeklyRewardItem;
    }

    /// <summary>
    /// Streams 4 bytes in order: category (1), slotIndex (2), level (1). usePoint is not part of
    /// the stream, so it keeps its local value on both sides.
    /// </summary>
    [System.Serializable]
    public class SkillInfo : IStreamable {
        public SkillCategory.Value category = SkillCategory.Value.Invalid;
        public short slotIndex = 0;
        public byte level = 0;
        public byte usePoint = 0;

        public SkillInfo() {
        }

        /// <summary>
        /// usePoint is left at 0 by this constructor.
        /// </summary>
        public SkillInfo(SkillCategory.Value category, short slotIndex, byte level) {
            this.category = category;
            this.slotIndex = slotIndex;
            this.level = level;
        }

        public virtual void serialize(ByteStream stream) {
            if (stream.isInput()) {
                var inputStream = stream as InputStream; /*슬롯세팅*/
                // The category is narrowed to one byte on write and widened back on read, so it
                // round-trips only for values that fit in a byte.
                category = (SkillCategory.Value)inputStream.readByte();
                slotIndex = inputStream.readInt16();
                level = inputStream.readByte();
            }
            else {
                var outputStream = stream as OutputStream; /*슬롯세팅*/
                outputStream.write((byte)category);
                outputStream.write(slotIndex);
                outputStream.write(level);
            }
        }
    };
}
