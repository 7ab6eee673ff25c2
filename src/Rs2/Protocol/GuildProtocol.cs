/*
 * Holds the guild data exchanged with the server. That covers the short and full guild record,
 * members, and history entries with their action types. Times are stored in UTC fields, with
 * properties converting them to and from local time. GuildInfo tracks a single in-progress hall
 * upgrade through objectId, where 0 means none, and upgradeEndTimeUTC. setUpgradeObjectInfo starts
 * an upgrade, cancelUpgradeObjecInfo and upgradeCompleteGuildObject clear it, and getUpgradeState
 * reports it. Guild points are kept between 0 and PropertyTable.countMaxGuildPoint. The object
 * dictionary must be filled by setGuildObjectInfo before its lookups are used.
 */
namespace Rs2.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    [Serializable]
    public class GuildSimpleInfo
    {
        public int guildId;
        public string guildName;
        public string guildEmblem;
        public string masterName;
        public byte applyType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isValid()
        {
            // A guildId of 0, the field's default, or any negative id counts as no guild.
            return (this.guildId > 0);
        }
    }

    [Serializable]
    public class GuildInfo : GuildSimpleInfo
    {
        public string introduction;
        public short guildLv;
        public ulong master;
        public ulong subMaster;
        public byte maxMember;
        public long guildPoint;
        /// <summary>
        /// Id of the hall object now being upgraded; 0 means no upgrade is running.
        /// </summary>
        public byte objectId;
        public DateTime upgradeEndTimeUTC;
        public string notice;
        public DateTime reg_dateUTC;
        /// <summary>
        /// Seconds the guild has played in guild total war, as counted by the server.
        /// </summary>
        public int totalPlayTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private GuildCampfireInfo _campfireInfo;
        /// <summary>
        /// Keyed by hall item type; null until setGuildObjectInfo runs and again after
        /// resetGuildInfo.
        /// </summary>
        public Dictionary<GuildHallItemType, GuildObjectInfo> guildObjectInfo;

        /// <summary>
        /// The setter is private, so outside code changes this only through setCampfireInfo.
        /// </summary>
        public GuildCampfireInfo campfireInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._campfireInfo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this._campfireInfo = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetGuildInfo()
        {
            if (this.guildObjectInfo != null)
            {
                // Clearing before dropping the reference also empties the dictionary for any other
                // holder of it.
                this.guildObjectInfo.Clear();
            }
            this.guildObjectInfo = null;
            this.campfireInfo = null;
        }

        public System.DateTime reg_date
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.reg_dateUTC.ToLocalTime();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.reg_dateUTC = value.ToUniversalTime();
            }
        }

        public System.DateTime upgradeEndTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.upgradeEndTimeUTC.ToLocalTime();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.upgradeEndTimeUTC = value.ToUniversalTime();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setUpgradeObjectInfo(byte levelUpObject, DateTime endTimeUTC, long totalPoint)
        {
            this.objectId = levelUpObject;
            // The time is stored as given with no conversion, so callers must pass a UTC value.
            this.upgradeEndTimeUTC = endTimeUTC;
            this.guildPoint = totalPoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCampfireInfo(GuildCampfireInfo fireInfo)
        {
            this.campfireInfo = fireInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancelUpgradeObjecInfo(long point)
        {
            // setGuildPoint clamps the refunded total to the table maximum.
            this.setGuildPoint((uint) point);
            this.objectId = 0;
            // MinValue is the marker for "no upgrade end".
            this.upgradeEndTimeUTC = DateTime.MinValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void upgradeCompleteGuildObject(GuildHallItemType type, int level)
        {
            // An unknown type is ignored; a null dictionary throws here instead.
            if (!this.guildObjectInfo.ContainsKey(type))
            {
                return;
            }
            GuildObjectInfo info = this.guildObjectInfo[type];
            info.objectId = (int) type;
            info.lv = (byte) level;
            // Finishing an upgrade clears the in-progress marker, just as cancelling does.
            this.objectId = 0;
            this.upgradeEndTimeUTC = DateTime.MinValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isMaster(ulong id)
        {
            return (this.master == id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GuildHallIconState getUpgradeState(GuildObjectInfo info)
        {
            if (this.objectId == 0)
            {
                // Any object counts as ready when nothing is upgrading or when a different object
                // holds the single upgrade slot.
                return GuildHallIconState.Ready;
            }
            if (this.objectId != ((byte) info.objectId))
            {
                return GuildHallIconState.Ready;
            }
            // The end time is measured against server UTC. With 30 seconds remaining the state is
            // LevelUp; at zero or past the end it is Complete.
            TimeSpan span = this.upgradeEndTimeUTC.Subtract(TimeManager.serverTimeUTC);
            if (span.TotalSeconds > 0.0)
            {
                return GuildHallIconState.LevelUp;
            }
            return GuildHallIconState.Complete;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setGuildObjectInfo(List<GuildObjectInfo> list)
        {
            // Each call replaces the previous dictionary. If the list repeats an item type, the
            // first entry wins, and a null list throws.
            this.guildObjectInfo = new Dictionary<GuildHallItemType, GuildObjectInfo>(new GuildHallItemTypeComparer());
            int index = 0;
            int count = list.Count;
            while (index < count)
            {
                GuildObjectInfo item = list[index];
                if (!this.guildObjectInfo.ContainsKey(item.itemType))
                {
                    this.guildObjectInfo.Add(item.itemType, item);
                }
                index++;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getGuildObjectLevel(GuildHallItemType type)
        {
            // Throws if the type is missing or if setGuildObjectInfo has not run.
            return this.guildObjectInfo[type].lv;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setGuildPoint(uint n)
        {
            this.guildPoint = n;
            // The value is capped at the maximum; if the maximum were 1000, setting 1500 stores
            // 1000.
            if (this.guildPoint > PropertyTable.countMaxGuildPoint)
            {
                this.guildPoint = PropertyTable.countMaxGuildPoint;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void increaseGuildPoint(uint n)
        {
            // The sum is computed as long, so a uint input cannot overflow. With a maximum of
            // 1000, 900 plus 200 becomes 1000.
            if ((this.guildPoint + n) < PropertyTable.countMaxGuildPoint)
            {
                this.guildPoint += n;
            }
            else
            {
                this.guildPoint = PropertyTable.countMaxGuildPoint;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void decreaseGuildPoint(uint n)
        {
            // Points floor at zero; taking 80 from 50 leaves 0 instead of a negative total.
            if (!this.hasEnoughGuildPoint(n))
            {
                this.guildPoint = 0L;
            }
            else
            {
                this.guildPoint -= n;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasEnoughGuildPoint(uint n)
        {
            return (this.guildPoint >= n);
        }
    }

    [Serializable]
    public class GuildMemberInfo
    {
        public ulong accountId;
        public ulong avatarId;
        public string nickname;
        public string name;
        public int level;
        public string user_id;
        public byte visible;
        public DataCode.Value playerCode;
        public DateTime reg_dateUTC;
        public DateTime updateTimeUTC;

        /// <summary>
        /// Local-time view of reg_dateUTC; updateTime below works the same way for updateTimeUTC.
        /// </summary>
        public System.DateTime reg_date
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.reg_dateUTC.ToLocalTime();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.reg_dateUTC = value.ToUniversalTime();
            }
        }

        public System.DateTime updateTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.updateTimeUTC.ToLocalTime();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.updateTimeUTC = value.ToUniversalTime();
            }
        }
    }

    [Serializable]
    public class GuildHistory
    {
        public long idx;
        public HistoryType historyType;
        public string nickname;
        public DataCode.Value playerCode;
        public string user_id;
        public byte visible;
        public int value;
        public DateTime regtimeUTC;

        public DateTime regtime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.regtimeUTC.ToLocalTime();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.regtimeUTC = value.ToUniversalTime();
            }
        }

        /// <summary>
        /// Members are numbered from 0 in declaration order, so inserting one shifts every later
        /// value.
        /// </summary>
        public enum HistoryType
        {
            None,
            Join,
            Leave,
            Deport,
            AppointManager,
            AppointSubManager,
            ReleaseSubManager,
            ChangeNotice,
            ChangeIntroduction,
            ChangeEmblem,
            changeApplyType,
            changePoint,
            upgradeGuildHallComplete,
            upgradeCampfireComplete,
            upgradeFirewoodComplete,
            upgradeOrbComplete,
            upgradeFlagComplete,
            upgradeWeaponHolderComplete,
            upgradeShopComplete,
            Dissolution
        }

        /// <summary>
        /// Numbering also starts at 0, so its values overlap those of HistoryType and a bare number
        /// does not say which enum it belongs to.
        /// </summary>
        public enum NonHistoryType
        {
            None,
            upgradeGuildHallStart,
            upgradeCampfireStart,
            upgradeFirewoodStart,
            upgradeOrbStart,
            upgradeFlagStart,
            upgradeWeaponHolderStart,
            upgradeShopStart,
            upgradeGuildHallCancel,
            upgradeCampfireCancel,
            upgradeFirewoodCancel,
            upgradeOrbCancel,
            upgradeFlagCancel,
            upgradeWeaponHolderCancel,
            upgradeShopCancel,
            makeGuildCampfire,
            showGuildCampfireMsg
        }
    }
}
