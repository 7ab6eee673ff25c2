/*
 * Wraps each row of an l10n table in an L10nTemplate and registers it under its data code. desc
 * and subDesc write through to the row and raise a flag that stays set once written.
 */
namespace Rs2 {
	using Schemas;
	using Rs2;

	public class L10nTemplate : BaseDataTemplate<l10n_t> {
		public L10nTemplate( l10n_t entry )
			: base( entry ) {
		}

		public DataCode.Value dataCode
		{
			get { return ( DataCode.Value )entry.data_code; }
		}

		public string name { get { return entry.name; } }
		public string desc { 
			get { return entry.desc; }
			// The flag is only raised and never cleared in this class, so it marks any write, even
			// one of an equal value.
			set { entry.desc = value; isDescDirty = true; }
		}

		public string subDesc { 
			get { return entry.sub_desc; }
			set { entry.sub_desc = value; isSubDescDirty = true; }
		}

		public bool isDescDirty { get; private set; }
		public bool isSubDescDirty { get; private set; }
	} // end of class L10nTemplate

	[Beebyte.Obfuscator.Skip]
	public class L10nTable : DataTableByDataCode<L10nTable, L10nTemplate> {
		public L10nTable(Schemas.l10n_table table)
			: base(table.l10n_template?.Length ?? 0) {
			if (table.l10n_template == null)
				return;

			foreach (var entry in table.l10n_template) {
				add(entry.data_code, new L10nTemplate(entry));
			}
		}

	} // end of class L10nTable
}
