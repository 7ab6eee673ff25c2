/*
 * Holds the world reward rows keyed by reward code. A row can be found by computing its code from
 * reward type, nation and count, or by scanning all rows for one type and nation pair.
 * getRewardedIndex gives the position of a code within that scanned list, or -1 when it is absent.
 */
using System;
using UnityEngine;
using Rs2;
using System.Collections.Generic;

namespace Rs2
{
	[Beebyte.Obfuscator.Skip]
	public class WorldRewardTable : DataTableByDataCode<WorldRewardTable, WorldRewardTemplate> 
	{
		public WorldRewardTable(Schemas.world_reward_table table)
			: base(table.world_reward_template?.Length ?? 0)
		{
			if (table.world_reward_template == null)
				return;

			foreach (var entry in table.world_reward_template)
			{
				add(entry.world_reward_code, new WorldRewardTemplate(entry));
			}
		}

		public enum RewardType
		{
			tripleStar	= 1,
			tripleSGrade	= 2,
			clearStar	= 3,
		}

		/// <summary>
		/// The code adds three parts to the WorldMapReward minimum: type times 65536, nation times
		/// 256, and count. For example, clearStar (3), nation 2 and count 5 give the minimum plus
		/// 197125. The parts stay separate only while nation and count are below 256.
		/// </summary>
		public DataCode.Value getWorldRewardCode(RewardType rewardType, StageNation nation, int count)
		{
			return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.WorldMapReward) +
				(int)rewardType * 256 * 256 +
				(byte)nation * 256 +
				count);
		}

		public WorldRewardTemplate getTemplate(RewardType rewardType, StageNation nation, int count)
		{
			DataCode.Value code = getWorldRewardCode(rewardType, nation, count);

			return getTemplate(code);
		}

		public List<WorldRewardTemplate> getTemplates(RewardType rewardType, StageNation nation)
		{
			List<WorldRewardTemplate> templates = new List<WorldRewardTemplate>();

			var enu = _map.GetEnumerator();
			while (enu.MoveNext())
			{
				var template = enu.Current.Value;
				if (template.rewardType != rewardType) continue;
				if (template.nation != nation) continue;

				templates.Add(template);
			}

			return templates;
		}

		public int getRewardedIndex(RewardType rewardType, StageNation nation, DataCode.Value targetCode)
		{
			List<WorldRewardTemplate> rewardTemplates = getTemplates(rewardType, nation);

			if (rewardTemplates == null || 0 >= rewardTemplates.Count)
				return -1;


			for (int i = 0; i < rewardTemplates.Count; i++)
			{
				if (rewardTemplates[i].worldRewardCode != targetCode) continue;

				return i;
			}

			return -1;
		}
	}
}
