/*
 * Wraps each guild total war schema row in a template keyed by its guild total war code. A
 * template exposes a scene code, a day type and two rewards whose amounts are returned as stored,
 * with no guild hall buff.
 */
namespace Rs2
{
	public static class GuildTotalWarCode
	{
		/// <summary>
		/// The code is the type's minimum code plus the day of week, so a lookup with it finds a
		/// row only if rows are coded that way.
		/// </summary>
		public static DataCode.Value makeCode(int dayOfWeek)
		{
			return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.GuildTotalWar) + dayOfWeek);
		}
	}

    public class GuildTotalWarTemplate : BaseDataTemplate<Schemas.guild_totalwar_t>
    {
		public GuildTotalWarTemplate(Schemas.guild_totalwar_t entry)
			: base(entry)
		{
		}

		public DataCode.Value guildTotalWarCode { get { return (DataCode.Value)entry.guild_totalwar_code; } }
		public DataCode.Value sceneCode { get { return (DataCode.Value)entry.scene_code; } }
		public ushort dayType { get { return entry.day_type; } }
		public DataCode.Value rewrd1Type { get { return (DataCode.Value)entry.reward1_type; } }
		public uint reward1Amount { get { return entry.reward1_amount; } }
		public DataCode.Value rewrd2Type { get { return (DataCode.Value)entry.reward2_type; } }
		public uint reward2Amount { get { return entry.reward2_amount; } }
    }

	[Beebyte.Obfuscator.Skip]
	public class GuildTotalWarTable : DataTableByDataCode<GuildTotalWarTable, GuildTotalWarTemplate>
	{
		public GuildTotalWarTable(Schemas.guild_totalwar_table table)
			: base(table.guild_totalwar_template?.Length ?? 0)
		{
			if (table.guild_totalwar_template == null)
				return;

			foreach (var entry in table.guild_totalwar_template)
			{
				add(entry.guild_totalwar_code, new GuildTotalWarTemplate(entry));
			}
		}
	}
}
