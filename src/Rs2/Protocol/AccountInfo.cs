/*
 * Serializable account-level record holding nickname, several currencies, fatigue, slot and
 * expansion counters, lists of costumes, characters and achievements, and timers for tickets and
 * shop refreshes. Timestamps are stored as UTC fields, and paired properties convert them to local
 * time on read and back to UTC on write. Other properties rename or combine raw fields, such as
 * the two cash amounts or the two supporter codes. The class has no methods and no validation, so
 * any consistency between the fields is up to whoever fills it.
 */
using System;
using System.Collections.Generic;

namespace Rs2.Protocol
{
    [Serializable]
    public class AccountInfo
    {
        /// <summary>
        /// Raw currency fields; cash_real and cash_free are read together through the cash
        /// property, and subcash1 through subCash.
        /// </summary>
        public string nickname;
        public uint cash_real;
        public uint cash_free;
        public uint subcash1;
        public uint subcash2;

        /** 모험코인 */
        public uint adventureCoin;
        /** 길드 코인 */
        public uint guildCoin;
        /** 레이드 코인 */
        public uint raidCoin;

        /** 반영의 파편 */
        public uint reflectingShard;

        /** 확장된 피로도 */
        public uint extraFatigue;
        public uint gold;
        public byte slot;
        public byte petSlot;
        public UInt64 currentAvatar;
        /// <summary>
        /// The two supporter codes are also exposed as mainSupporterCode and subSupporterCode.
        /// </summary>
        public DataCode.Value supporterCode1;
        public DataCode.Value supporterCode2;
        public Int32 clearedRegion;
        public UInt16 fatigue;
        /// <summary>
        /// Each field ending in UTC has a matching property without the suffix that converts it to
        /// or from local time.
        /// </summary>
        public DateTime fatigueUpdateTimeUTC;
        public byte expeditionSlot;
        public Int16 raidTicket;

        public byte inventoryExpand;
        public byte prefixBagExpand;
        public byte petExpand;

        public List<ItemInfo> costumeList;
        public List<AvatarInfo> charList;
        public List<DataCode.Value> achievements;
        public AccountAchievementRecord achievementRecord;
        public AttendanceReward lastAttendanceRecord;
        public AttendanceEventReward lastAttendanceEventRecord;
        public Int64 tutorial;
        public PushOptionInfo pushOption;
        public byte bait;
        public byte cash_point;
        public byte cash_point_used;
        public DateTime cash_point_timeUTC;

        public PartyInfoAll partyInfoList;
        public byte currentPartyNumber;

        public byte currentRaidPartyNumber;

        public UInt32 totalwarTicket;
        public DateTime totalwarTicketUseTimeUTC;
        public Int16 totalwarTicketChargeCount;
        public Int16 totalwarRefreshCount;
        public DateTime totalwarRefreshTimeUTC;
        public Int16 totalwarShopRefreshCount;
        public DateTime totalwarShopRefreshTimeUTC;
        public Int16 guildShopRefreshCount;
        public DateTime guildShopRefreshTimeUTC;

        public DateTime guildTotalWarCompetRewardDate;

        public Int32 blueKey;
        public byte redKey;
        public byte maxRedKey;
        public DateTime redKeyUpdateTimeUTC;

        public List<DataCode.Value> attainmentList;

        /// <summary>
        /// Read-only alias for currentAvatar.
        /// </summary>
        public UInt64 asAvatarId { get { return currentAvatar; } }
        /// <summary>
        /// The getter sums both cash fields, but the setter writes only cash_free. With cash_real
        /// 100 and cash_free 20 it reads 120, and after setting 50 it reads 150.
        /// </summary>
        public UInt32 cash { get { return cash_real + cash_free; } set { cash_free = value; } }
        public UInt32 subCash { get { return subcash1; } set { subcash1 = value; } }
        public DataCode.Value mainSupporterCode { get { return supporterCode1; } set { supporterCode1 = value; } }
        public DataCode.Value subSupporterCode { get { return supporterCode2; } set { supporterCode2 = value; } }
        /// <summary>
        /// ToLocalTime and ToUniversalTime act on DateTime.Kind. A value already in the target kind
        /// is returned unchanged, and an Unspecified value is treated as the opposite kind, so
        /// assigning through these properties and through the raw fields can give different stored
        /// times.
        /// </summary>
        public DateTime fatigueUpdateTime { get { return fatigueUpdateTimeUTC.ToLocalTime(); } set { fatigueUpdateTimeUTC = value.ToUniversalTime(); } }
        public DateTime cash_point_time { get { return cash_point_timeUTC.ToLocalTime(); } set { cash_point_timeUTC = value.ToUniversalTime(); } }
        public DateTime totalwarTicketUseTime { get { return totalwarTicketUseTimeUTC.ToLocalTime(); } set { totalwarTicketUseTimeUTC = value.ToUniversalTime(); } }
        public DateTime totalwarRefreshTime { get { return totalwarRefreshTimeUTC.ToLocalTime(); } set { totalwarRefreshTimeUTC = value.ToUniversalTime(); } }
        public DateTime totalwarShopRefreshTime { get { return totalwarShopRefreshTimeUTC.ToLocalTime(); } set { totalwarShopRefreshTimeUTC = value.ToUniversalTime(); } }
        public DateTime guildShopRefreshTime { get { return guildShopRefreshTimeUTC.ToLocalTime(); } set { guildShopRefreshTimeUTC = value.ToUniversalTime(); } }
        /// <summary>
        /// Reversed pairing: here the field holds local time, and this property converts it to UTC
        /// on read and back to local on write.
        /// </summary>
        public DateTime guildTotalWarCompetRewardDateUTC { get { return guildTotalWarCompetRewardDate.ToUniversalTime(); } set { guildTotalWarCompetRewardDate = value.ToLocalTime(); } }
        public DateTime redKeyUpdateTime { get { return redKeyUpdateTimeUTC.ToLocalTime(); } set { redKeyUpdateTimeUTC = value.ToUniversalTime(); } }
    }
}
