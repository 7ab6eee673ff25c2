/*
 * Describes one friend offered as a supporter: the server-sent info, the friend's nickname, an
 * optional guild name, and when a 24-hour cooldown after the friend's last use ends. The
 * constructors read name and release time from an account's friends map, updateUseTime moves both
 * forward, and sortSupporters orders ready supporters by level and battle power and cooling ones
 * by release time.
 */
using System;
using System.Runtime.CompilerServices;
using Rs2.Protocol;

namespace Rs2
{
    [Serializable]
    public class FriendSupporterData
    {
        public String accountName;
        public DateTime releaseTimeUTC;
        /// <summary>
        /// Its accountId keys the friends map; its experience and battle power drive the sort.
        /// </summary>
        public RepresentSupporterListInfo info;
        public String guildName;

        /// <summary>
        /// The friend must be in the friends map: the name and the 24-hour cooldown since the
        /// friend's last use are taken from there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FriendSupporterData(RepresentSupporterListInfo info)
        {
            this.info = info;
            FriendAccountInfo friendAccountInfo = Singleton<Account>.instance.friends[info.accountId];
            this.accountName = friendAccountInfo.nickname;
            // Example: a last use at 09:30 UTC gives a release time of 09:30 UTC the next day.
            this.releaseTimeUTC = friendAccountInfo.lastUseTimeUTC.Add(new TimeSpan(24, 0, 0));
        }

        /// <summary>
        /// Same as above, with the friends map of the given account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FriendSupporterData(Account account, RepresentSupporterListInfo info)
        {
            this.info = info;
            FriendAccountInfo friendAccountInfo = account.friends[info.accountId];
            this.accountName = friendAccountInfo.nickname;
            this.releaseTimeUTC = friendAccountInfo.lastUseTimeUTC.Add(new TimeSpan(24, 0, 0));
        }

        /// <summary>
        /// A supporter offered through a guild: the guild's name is kept with it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FriendSupporterData(Account account, RepresentSupporterListInfo info, String guildName)
            : this(account, info)
        {
            // Runs after the chained constructor, so the friend must also be in this account's
            // friends map.
            this.guildName = guildName;
        }

        /// <summary>
        /// True while the release time is ahead of the server clock; unlike the sort, fractions of
        /// a second count.
        /// </summary>
        public Boolean hasCoolTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0.0 < this.releaseTimeUTC.Subtract(TimeManager.serverTimeUTC).TotalSeconds; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateUseTime(DateTime lastUseTimeUTC)
        {
            // Always writes to the singleton account's friends map, even when this object was
            // built from another account.
            Account account = Singleton<Account>.instance;
            FriendAccountInfo friendAccountInfo = account.friends[this.info.accountId];
            friendAccountInfo.lastUseTimeUTC = lastUseTimeUTC;
            this.releaseTimeUTC = lastUseTimeUTC.Add(new TimeSpan(24, 0, 0));
        }

        /// <summary>
        /// Comparison result: negative puts lhs first. If either side is cooling down, the earlier
        /// release time wins, so ready entries precede cooling ones. Example: lhs released 10
        /// minutes ago and rhs releases in an hour, so rhs cooldown is 3600 and the result is
        /// -4200, putting lhs first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int sortSupporters(FriendSupporterData lhs, FriendSupporterData rhs)
        {
            // Truncation to int means under one second left counts as ready.
            int rhsCooldownSeconds = (int) rhs.releaseTimeUTC.Subtract(TimeManager.serverTimeUTC).TotalSeconds;
            int lhsCooldownSeconds = (int) lhs.releaseTimeUTC.Subtract(TimeManager.serverTimeUTC).TotalSeconds;
            if (rhsCooldownSeconds > 0)
                return -(int) rhs.releaseTimeUTC.Subtract(lhs.releaseTimeUTC).TotalSeconds;
            return lhsCooldownSeconds <= 0 ? FriendSupporterData.compareLevel(lhs, rhs) : -(int) rhs.releaseTimeUTC.Subtract(lhs.releaseTimeUTC).TotalSeconds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int compareLevel(object lhs, object rhs)
        {
            ExpTemplate lhsTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(((FriendSupporterData) lhs).info.representExperience);
            ExpTemplate rhsTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(((FriendSupporterData) rhs).info.representExperience);
            // rhs minus lhs sorts higher levels first; a tie falls through to battle power, also
            // descending.
            int levelDiff = rhsTemplate.level - lhsTemplate.level;
            return levelDiff != 0 ? levelDiff : FriendSupporterData.compareBattlePower(lhs, rhs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int compareBattlePower(object lhs, object rhs)
        {
            return ((FriendSupporterData) rhs).info.representBattlePower - ((FriendSupporterData) lhs).info.representBattlePower;
        }
    }
}
