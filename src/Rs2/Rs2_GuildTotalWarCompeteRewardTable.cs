/*
 * Builds the guild total war compete reward table from schema rows keyed by reward code. Each
 * template holds a rank range and up to three rewards. Its amount getters read the account's guild
 * hall weapon holder on every call, so the text they return follows that building's current level.
 * getRewardTemplate scans the rows for the one whose range holds a given rank.
 */
namespace Rs2
{
	public class GuildTotalWarCompeteRewardTemplate : BaseDataTemplate<Schemas.guild_totalwar_compete_reward_t>
	{
		public GuildTotalWarCompeteRewardTemplate(Schemas.guild_totalwar_compete_reward_t entry)
			: base(entry)
		{
		}

		public DataCode.Value rewardCode { get { return (DataCode.Value)entry.reward_code; } }
		public uint rankMin { get { return entry.rank_min; } }
		/// <summary>
		/// A stored maximum of zero means the range has no upper bound, so it becomes
		/// uint.MaxValue.
		/// </summary>
		public uint rankMax { get { return entry.rank_max == 0 ? uint.MaxValue : entry.rank_max; } }
		public DataCode.Value rewrd1Type { get { return (DataCode.Value)entry.reward1_type; } }
		public string reward1Amount { get { return buffAmount(entry.reward1_amount); } }
		public DataCode.Value rewrd2Type { get { return (DataCode.Value)entry.reward2_type; } }
		public string reward2Amount { get { return buffAmount(entry.reward2_amount); } }
		public DataCode.Value rewrd3Type { get { return (DataCode.Value)entry.reward3_type; } }
		public string reward3Amount { get { return buffAmount(entry.reward3_amount); } }

		/// <summary>
		/// Reads buff1Value as a percent bonus on the base amount. With base 200 and buff1Value 15,
		/// the bonus is about 30 and the text is 230 followed by the colored arrow bonus in
		/// parentheses. A zero bonus gives only the total.
		/// </summary>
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
	public class GuildTotalWarCompeteRewardTable : DataTableByDataCode<GuildTotalWarCompeteRewardTable, GuildTotalWarCompeteRewardTemplate>
	{
		public GuildTotalWarCompeteRewardTable(Schemas.guild_totalwar_compete_reward_table table)
			: base(table.guild_totalwar_compete_reward_template?.Length ?? 0)
		{
			if (table.guild_totalwar_compete_reward_template == null)
				return;

			foreach (var entry in table.guild_totalwar_compete_reward_template)
			{
				add(entry.reward_code, new GuildTotalWarCompeteRewardTemplate(entry));
			}
		}

		/// <summary>
		/// Returns the first row in map enumeration order whose range holds rank, or null if none
		/// does. The int rank is widened for the uint comparisons, so a negative rank matches
		/// nothing.
		/// </summary>
		public GuildTotalWarCompeteRewardTemplate getRewardTemplate(int rank)
		{
			using(var iter = _map.GetEnumerator())
			{
				while(iter.MoveNext()){
					if(rank < iter.Current.Value.rankMin)
						continue;

					if(rank > iter.Current.Value.rankMax)
						continue;

					return iter.Current.Value;
				}
			}

			return null;
		}
	}
}
