/*
 * Wraps one raid rank reward row and exposes its code, its end rank as an int and its coin count.
 */
using UnityEngine;

namespace Rs2
{
    public class RaidRankRewardTemplate : BaseDataTemplate<Schemas.raid_rank_reward_t>
    {
        public RaidRankRewardTemplate(Schemas.raid_rank_reward_t entry) : base(entry) { }

        public DataCode.Value raidRankRewardCode { get { return (DataCode.Value)entry.raid_rank_reward_code; } }
        public int raidEndRank { get { return (int)entry.end_rank; } }
        public uint raidRewardCoinCount { get { return entry.coin_count; } }
    }
}
