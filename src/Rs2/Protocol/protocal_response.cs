/*
 * Plain data classes that carry server responses for experience potions, season bundles, fishing,
 * guilds with their campfires and upgrades, total war, myth amplification, equipment composition
 * and guild total war rewards. Most hold only public fields. A few add properties that convert a
 * stored UTC time to local time and back, cast a stored integer to an enum, or map an int flag to
 * a bool. In each such case the field is the only storage, so both views stay in step.
 * ExpPotionResult alone has a method, which folds one result into a running total.
 */
using System;
using System.Collections.Generic;
using Rs2;
using Newtonsoft.Json;

namespace Rs2.Protocol
{
    /// <summary>
    /// Serves as an accumulator: one instance gathers several single-use results through addResult,
    /// keeping a list of the uses and the summed experience.
    /// </summary>
    [Serializable]
    public class ExpPotionResult
    {
        public long avatarId;
        public int supporterId;
        /// <summary>
        /// Starts as an empty list rather than null, so addResult can append to it on the first
        /// merge.
        /// </summary>
        public List<ItemUseResult> useList = new List<ItemUseResult>();
        public int level;
        public long addExp;
        public long resultExp;

        /// <summary>
        /// Merges another result into this one: avatarId and supporterId are overwritten with the
        /// incoming values, one use entry is appended and addExp is summed. level and resultExp are
        /// left as they were. For example, merging results with addExp 100 and then 50 into a fresh
        /// instance leaves addExp at 150 and useList with two entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addResult(ExpPotionResult result)
        {
            avatarId = result.avatarId;
            supporterId = result.supporterId;
            // Takes only the first entry of the incoming useList; it throws if that list is null
            // or empty.
            useList.Add(result.useList[0]);
            addExp += result.addExp;
        }

    }
    [Serializable]
    public class TutorialEndCategoryResult
    {
        public int result;
        public ItemInfo rewards;
    }


	public class SeasonBundleInfo
    {
        public int bundleType;
        public int bundleId;
        public int itemCode;
        public int itemCount;
        public short receivecount;
        public DateTime startTime;
        public DateTime endTime;
        public DateTime receiptTime;

        /// <summary>
        /// Views bundleId as a DataCode.Value through plain casts in both directions, so setting
        /// either one changes the same stored int.
        /// </summary>
        public DataCode.Value bundleCode
        {
            get { return (DataCode.Value)bundleId; }
            set { bundleId = (int)value; }
        }

        public bool isCleared
        {
            get
            {
                // Compares only the day-of-year numbers of the server clock and receiptTime, with
                // no part for the year or the time of day. A receipt on day 45 reads as cleared
                // whenever the server clock is on day 45.
                if (TimeManager.serverTime.DayOfYear == receiptTime.DayOfYear)
                    return true;
                else 
                    return false;
             }
        }
    }

    [Serializable]
    public class SeasonBundleListResult
    {
        public List<SeasonBundleInfo> display_list;
        public List<SeasonBundleInfo> personal_list;
    }

    [Serializable]
    public class WorldClearRewardInfo
    {
        public int worldRewardCode;
    }

    [Serializable]
    public class GetWorldClearReward
    {
        public List<WorldClearRewardInfo> list;
    }

    [Serializable]
    public class PostRewardResult
    {
        public int 	itemCode;
        public int  itemCount;
    }
	
[Serializable]
public class Fish
{
    public int type;
    public int value;
}

[Serializable]
public class FishBowl
{
    public List<Fish> list;
}

[Serializable]
public class FishInfo
{
    public int fishId;
    public bool bobberEvent;
    public DateTime endTimeUTC;

    /// <summary>
    /// endTimeUTC holds the value; this property converts it to local time on read and back to UTC
    /// on write. Under .NET rules, a value of Kind Unspecified is treated as UTC by ToLocalTime and
    /// as local by ToUniversalTime.
    /// </summary>
    public DateTime endTime
    {
        get { return endTimeUTC.ToLocalTime(); }
        set { endTimeUTC = value.ToUniversalTime(); }
    }
}

[Serializable]
public class FishInfoList
{
    public List<FishInfo> list;
}
	
//guild
[Serializable]
public class MyGuildInfoResult
{
    public int guildId;                                         //길드아이디
    public GuildInfo info;                                      //길드 정보
    public List<GuildMemberInfo> memberList;                    //회원리스트
    public List<GuildHistory> history;                          //히스토리 리스트
    public List<GuildAttendanceInfo> attendance;                //출석부
}

[Serializable]
public class GuildInfoResult
{
    public GuildInfo info;                                      //길드 정보    
    public List<GuildMemberInfo> memberList;                    //회원리스트
    public List<GuildHistory> history;                          //히스토리 리스트
    public List<GuildAttendanceInfo> attendance;                //출석부
    public int rank;                                            //길드 순위
}

[Serializable]
public class MakeGuildResult
{
    public uint gold;                                           //소모 골드
    public int guildId;                                         //생성된 길드 아이디 
}

[Serializable]
public class GuildMemberResult
{
    public List<GuildMemberInfo> memberList;                    //회원리스트
}

[Serializable]
public class GuildHistoryResult
{
    public List<GuildHistory> history;                          //히스토리 리스트
}

[Serializable]
public class ApplyResult
{
    public int guildId;                                         //길드 아이디
    public sbyte applyType;
}

[Serializable]
public class GuildSimpleList
{
    public List<GuildSimpleInfo> list;
}

[Serializable]
public class GuildObjectUpgradeResult
{
    public int cost;
    public long point;                                   
    public DateTime upgradeEndTimeUTC;

    /// <summary>
    /// Same pattern as FishInfo.endTime: upgradeEndTimeUTC is the stored value and this property
    /// only converts it.
    /// </summary>
    public DateTime upgradeEndTime
    {
        get { return upgradeEndTimeUTC.ToLocalTime(); }
        set { upgradeEndTimeUTC = value.ToUniversalTime(); }
    }
}

[Serializable]
public class AccountIdWrap
{
    public UInt64 accountId;
}

[Serializable]
public class GuildAttendanceInfo
{
    public UInt64 accountId;
    public DateTime rewardRecvDateUTC;
    /// <summary>
    /// Local-time view over rewardRecvDateUTC, which remains the only stored value.
    /// </summary>
    public DateTime rewardRecvDate
    {
        get { return rewardRecvDateUTC.ToLocalTime(); }
        set { rewardRecvDateUTC = value.ToUniversalTime(); }
    }
}

[Serializable]
public class GuildShopBuyResult
{
    public int guildCoin;
    public uint itemCode;
    public int itemCount;
    public uint buycount;
}

[Serializable]
public class GuildUpgradeCancelResult
{
    public int cost;
    public long point;
}

[Serializable]
public class GuildUpgradeCompleteResult
{
    public byte objectType;
    public byte lv;
    /// <summary>
    /// Read-only enum view of objectType; with no setter, the type changes only through the byte
    /// field.
    /// </summary>
    public GuildHallItemType itemType {get { return (GuildHallItemType)objectType; } }
}

[Serializable]
public class GuildObjectInfo
{
    public int objectId;
    public byte lv;
    /// <summary>
    /// Unlike GuildUpgradeCompleteResult, the hall item type here is cast from objectId, so
    /// objectId values must line up with GuildHallItemType values.
    /// </summary>
    public GuildHallItemType itemType {get { return (GuildHallItemType)objectId; } }
}

[Serializable]
public class GetObjectAllResult
{
    public List<GuildObjectInfo> list;
}

[Serializable]
public class GuildCampfireInfo
{
    public string nickname;
    public int buffCode;
    public byte isBig;
    public DateTime endTimeUTC;
    /// <summary>
    /// Local-time view of endTimeUTC; writes are converted back to UTC before storing.
    /// </summary>
    public DateTime endTime
    {
        get { return endTimeUTC.ToLocalTime(); }
        set { endTimeUTC = value.ToUniversalTime(); }
    }
}

[Serializable]
public class GuildCampfireBuffResult
{
    public int buffCode;
    public DateTime endTimeUTC;
    /// <summary>
    /// Same conversion as GuildCampfireInfo.endTime, over this class's own endTimeUTC.
    /// </summary>
    public DateTime endTime
    {
        get { return endTimeUTC.ToLocalTime(); }
        set { endTimeUTC = value.ToUniversalTime(); }
    }
}

[Serializable]
public class AccountIdList
{
    public List<AccountIdWrap> list;
}
[Serializable]
public class TotalwarAccountInfo
{
    public Int32 accountId;
    public string nickname;
}

[Serializable]
public class TotalwarSupporterInfo
{
    public Int32 supporterId;
    public Int32 grade;
    public Int32 lv;
    public Int16 skillLevel;
}

[Serializable]
public class TotalwarTeamInfo
{
    public List<TotalwarSupporterInfo> teamInfo;
}

[Serializable]
public class TotalwarInfoResult
{
    public int result;                              //결과값
    public TotalwarInfo info;                       //토탈워 정보
}

[Serializable]
public class TotalwarInfo
{
    public UInt64 accountId;                        //계정ID
    public List<TotalwarTeamInfo> supporters;       //용병정보
    public List<ItemInfoEx> equip;                  //장비정보
}
             
[Serializable]
public class TotalwarInfoList
{
    public List<TotalwarAccountInfo> totalwarList;  //토탈워 대상 리스트
}

[Serializable]
public class RefreshTotalwarListResult
{
    public int cost;
    public int remainCount;
    public List<TotalwarAccountInfo> list;
}

/// <summary>
/// Inherits totalwarList from TotalwarInfoList, so this payload carries that list alongside
/// next_list and the reward fields.
/// </summary>
[Serializable]
public class EndTotalwarResult : TotalwarInfoList
{
    public int coin;
    public int exp;
    public List<TotalwarAccountInfo> next_list;
    public List<SupporterExpInfo> supporters;
}

[Serializable]
public class TotalwarShopBuyResult
{
    public int adventureCoin;
    public uint itemCode;
    public int itemCount;
    public uint buycount;
}

[Serializable]
public class MythAmplificationResult
{
    public byte result;
    public int option;
    public byte point;
    public UInt64 gold;
    public int materialCode1;
    public int materialCount1;
    public int materialCode2;
    public int materialCount2;
    public int blessCode;
    public int blessCount;
}
        
[Serializable]
public class MythChangeOptionResult
{
    public Int32 option;
    public UInt64 cash;
    public Int32 materialCode1;
    public Int32 materialCount1;
    public Int32 materialCode2;
    public Int32 materialCount2;
}

[Serializable]
public class ComposeEquipmentResult
{
    public ItemInfo shard1;
    public ItemInfo shard2;
    public ItemInfo reward;
    public int cost;
}

[Serializable]
public class GuildTotalWarStartResult
{
    public DataCode.Value sceneCode;
    public Int32 leftTicket;
    public List<PetInfo> pet;
}

[Serializable]
public class GuildTotalWarClearResult
{
    public DataCode.Value guildTotalWarCode;
    public int newRecord;
    public List<ItemInfo> rewards;
    /// <summary>
    /// The guild's info after the clear was counted.
    /// </summary>
    public GuildInfo currentGuildInfo;

    /// <summary>
    /// Any nonzero newRecord reads as true, but the setter writes only 0 or 1. For example, a
    /// stored 2 reads true and becomes 1 after isNewRecord is set to true.
    /// </summary>
    public bool isNewRecord
    {
        get {return newRecord == 0 ? false : true; }
        set { newRecord = value == false ? 0 : 1; }
    }
}

[Serializable]
public class GuildTotalWarCoopReward
{
    public DateTime recvDate;
    public int rewardCount;
    public List<ItemInfo> rewards;

    /// <summary>
    /// Runs the opposite way from the UTC-suffixed fields elsewhere in this file: recvDate is the
    /// stored field, and this property derives a UTC view from it and converts writes back to local
    /// time.
    /// </summary>
    public DateTime recvDateUTC
    {
        get { return recvDate.ToUniversalTime(); }
        set { recvDate = value.ToLocalTime(); }
    }
}

[Serializable]
public class GuildTotalWarCompetReward
{
    public DateTime recvDate;
    public int rank;
    public List<ItemInfo> rewards;

    /// <summary>
    /// Same reversed arrangement as GuildTotalWarCoopReward: recvDate is stored and recvDateUTC is
    /// derived.
    /// </summary>
    public DateTime recvDateUTC
    {
        get { return recvDate.ToUniversalTime(); }
        set { recvDate = value.ToLocalTime(); }
    }
}

}
