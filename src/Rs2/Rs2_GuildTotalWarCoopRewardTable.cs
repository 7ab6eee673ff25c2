/*
 * Builds the guild total war coop reward table, where each row holds a total damage threshold,
 * three rewards and two icon names. Row codes are the type's minimum code plus a zero-based index.
 * The progress methods rely on those indexes running from 0 to Count minus 1, with thresholds
 * rising along them. Together they turn a guild's total damage into the last tier reached and into
 * a fraction from 0 to 1. Amount text is built as for compete rewards, from the weapon holder's
 * buff.
 */
namespace Rs2
{
	public static class GuildTotalWarCoopRewardCode
	{
		public static int getIndex(DataCode.Value value)
		{
			// Keeps the low 24 bits, which give the row index when the type's minimum code has
			// those bits clear.
			return (int)value & 0x0FFFFFF;
		}

		public static DataCode.Value makeCode(int index)
		{
			return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.GuildTotalWarCoopReward) + index);
		}
	}

    public class GuildTotalWarCoopRewardTemplate : BaseDataTemplate<Schemas.guild_totalwar_coop_reward_t>
    {
		public GuildTotalWarCoopRewardTemplate(Schemas.guild_totalwar_coop_reward_t entry)
			: base(entry)
		{
		}

		public DataCode.Value rewardCode { get { return (DataCode.Value)entry.reward_code; } }
		public ulong totalDamage { get { return entry.total_damage; } }
		public DataCode.Value rewrd1Type { get { return (DataCode.Value)entry.reward1_type; } }
		public string reward1Amount { get { return buffAmount(entry.reward1_amount); } }
		public DataCode.Value rewrd2Type { get { return (DataCode.Value)entry.reward2_type; } }
		public string reward2Amount { get { return buffAmount(entry.reward2_amount); } }
		public DataCode.Value rewrd3Type { get { return (DataCode.Value)entry.reward3_type; } }
		public string reward3Amount { get { return buffAmount(entry.reward3_amount); } }
		public string idleIconName { get { return entry.idle_icon_name; } }
		public string receivedIconName { get { return entry.received_icon_name; } }

		private string buffAmount(uint baseAmount)
		{
			var go = Singleton<Account>.instance.guild.guildInfo.guildObjectInfo[GuildHallItemType.WeaponHolder];

			var code = GuildHallCode.makeCode(go.itemType, go.lv, 0);

			var hallTemplate = GuildHallTable.instance.getTemplate(code);

			var buff1Multiple = (float)hallTemplate.buff1Value * 0.01f;
			var buffAmount = (uint)Stats.toInteger((float)baseAmount * buff1Multiple);

			var value = (baseAmount + buffAmount).toIntString();

			if(buffAmount != 0)
			{
				var buffValue = buffAmount.getUpperArrowNumber().makeColorNGUIText(Colors.itemUpper);
				value = string.Format("{0} ({1})", value, buffValue);
			}

			return value;
		}
    }

    [Beebyte.Obfuscator.Skip]
    public class GuildTotalWarCoopRewardTable : DataTableByDataCode<GuildTotalWarCoopRewardTable, GuildTotalWarCoopRewardTemplate>
    {
        public GuildTotalWarCoopRewardTable(Schemas.guild_totalwar_coop_reward_table table)
            : base(table.guild_totalwar_coop_reward_template?.Length ?? 0)
        {
            if (table.guild_totalwar_coop_reward_template == null)
                return;

            foreach (var entry in table.guild_totalwar_coop_reward_template)
            {
                add(entry.reward_code, new GuildTotalWarCoopRewardTemplate(entry));
            }
        }

		/// <summary>
		/// Finds the first row whose threshold is above totalDamage and returns the index just
		/// below it. A damage under every threshold gives -1, and a damage at or above all of them
		/// gives Count minus 1.
		/// </summary>
		public int getRewardMaxIndex(ulong totalDamage)
		{
			using (var iter = _map.GetEnumerator()) 
			{
				while(iter.MoveNext()) 
				{
					var template = iter.Current.Value;

					if (totalDamage >= template.totalDamage)
						continue;

					return GuildTotalWarCoopRewardCode.getIndex(template.rewardCode) - 1;
				}
			}

			return _map.Count - 1;
		}

		/// <summary>
		/// Gives each of the Count tiers an equal share of 1 and interpolates linearly between the
		/// thresholds around totalDamage. With thresholds 100, 200, 400 and 800 the share is 0.25.
		/// Damage 50 gives 0.125. Damage 300 lies between 200 and 400 and gives 0.5 plus 0.125, or
		/// 0.625. Damage of 800 or more gives 1.
		/// </summary>
		public float getRatio(ulong totalDamage)
		{
			var mapCount = _map.Count;
			var mapMax = 1f / mapCount;

			var firstMap = GuildTotalWarCoopRewardCode.makeCode(0);
			var lastMap = GuildTotalWarCoopRewardCode.makeCode(mapCount - 1);

			if(totalDamage < _map[firstMap].totalDamage)
				return (float)totalDamage / (float)_map[firstMap].totalDamage * mapMax;

			if(totalDamage >= _map[lastMap].totalDamage)
				return 1f;

			var result = 0f;

			using (var iter = _map.GetEnumerator()) 
			{
				while(iter.MoveNext()) 
				{
					var currentTemplate = iter.Current.Value;

					// Because of the early return above, the first row is always skipped here. The
					// matched row therefore has index at least 1 and a previous row to look up.
					if (totalDamage >= currentTemplate.totalDamage)
						continue;

					var rewardIndex = GuildTotalWarCoopRewardCode.getIndex(currentTemplate.rewardCode);
					var previousMap = GuildTotalWarCoopRewardCode.makeCode(rewardIndex - 1);
					var previousTemplate = _map[previousMap];

					result = (float)(totalDamage - previousTemplate.totalDamage) / (float)(currentTemplate.totalDamage - previousTemplate.totalDamage) * mapMax + mapMax * rewardIndex;
					break;
				}
			}

			return result;
		}
    }
}
