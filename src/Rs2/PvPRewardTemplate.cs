/*
 * Wraps one PvP reward schema row and exposes its fields as typed properties: rank bounds, reward
 * kind, the row's own code and four item code and count pairs.
 */
using UnityEngine;

namespace Rs2
{
    public class PvPRewardTemplate : BaseDataTemplate<Schemas.pvp_reward_t>
    {
        /// <summary>
        /// Numbered from 1. The type property casts the raw value directly, so a value outside 1 to
        /// 3 gives an unnamed RewardType instead of an error.
        /// </summary>
        public enum RewardType
        {
            totalRank = 1,
            leagueRank = 2,
            oldLeagueRank = 3
        }

        // Constructors

        public PvPRewardTemplate(Schemas.pvp_reward_t entry) : base(entry) { }

        // Inspectors

        public int grade { get { return (int)entry.league; } }
        public int index { get { return (int)entry.index; } }
        public RewardType type { get { return (RewardType)entry.type; } }
        public uint start_rank { get { return entry.start_rank; } }
        public uint end_rank { get { return entry.end_rank; } }
        public DataCode.Value pvpRewardCode { get { return (DataCode.Value)entry.pvp_reward_code; } }
        /// <summary>
        /// Each item slot pairs a code with its count, and slots 1 to 4 read separate columns of
        /// the row.
        /// </summary>
        public DataCode.Value itemCode_1 { get { return (DataCode.Value)entry.item_code_1; } }
        public uint itemCount_1 { get { return entry.item_count_1; } }
        public DataCode.Value itemCode_2 { get { return (DataCode.Value)entry.item_code_2; } }
        public uint itemCount_2 { get { return entry.item_count_2; } }
        public DataCode.Value itemCode_3 { get { return (DataCode.Value)entry.item_code_3; } }
        public uint itemCount_3 { get { return entry.item_count_3; } }
        public DataCode.Value itemCode_4 { get { return (DataCode.Value)entry.item_code_4; } }
        public uint itemCount_4 { get { return entry.item_count_4; } }
    }
}
