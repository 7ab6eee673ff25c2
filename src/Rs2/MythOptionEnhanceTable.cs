/*
 * Reads myth option enhance rows into MythOptionEnhanceTemplate objects keyed by info_id, exposing
 * each row's enhance level, added rate and enhance rate as read-only values.
 */
namespace Rs2 {
	using Schemas;
	using Rs2;

	public class MythOptionEnhanceTemplate : BaseDataTemplate<myth_option_enhance_t> {
		public MythOptionEnhanceTemplate( myth_option_enhance_t entry )
			: base( entry ) {
		}

		public uint enhanceLv { get { return entry.info_enhance_lv; } }
		public uint enhanceAddRate { get { return entry.info_added_rate; } }
		public uint enhanceRate { get { return entry.info_enhance_rate; } }
		
	} // end of class MythOptionEnhanceTemplate

	[Beebyte.Obfuscator.Skip]
	public class MythOptionEnhanceTable : DataTableByDataCode<MythOptionEnhanceTable, MythOptionEnhanceTemplate> {
		public MythOptionEnhanceTable(Schemas.myth_option_enhance_table table)
			: base(table.myth_option_enhance_template?.Length ?? 0) {
			// A missing row array yields an empty table rather than an exception.
			if (table.myth_option_enhance_template == null)
				return;

			foreach (var entry in table.myth_option_enhance_template) {
				add(entry.info_id, new MythOptionEnhanceTemplate(entry));
			}
		}

	} // end of class MythOptionEnhanceTable
}
