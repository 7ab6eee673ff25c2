/*
 * Wraps one world_reward_t row and exposes its columns as typed values: the code, reward type and
 * nation that WorldRewardTable filters on, plus the target count, reward code and amount.
 */
using UnityEngine;
using Schemas;

namespace Rs2
{
	public class WorldRewardTemplate : BaseDataTemplate<world_reward_t>
	{
		public WorldRewardTemplate (world_reward_t entry)
			:base(entry)
		{
		}

		public DataCode.Value worldRewardCode { get { return (DataCode.Value)entry.world_reward_code; } }

		public WorldRewardTable.RewardType rewardType { get { return (WorldRewardTable.RewardType)entry.rewardType; } }

		public StageNation nation { get { return (StageNation)entry.nation; } }

		public uint targetCount { get { return entry.target_count; } }

		public DataCode.Value reward { get { return (DataCode.Value)entry.reward; } }

		public uint amount { get { return entry.amount; } }
	}
}
