/*
 * Loads purchasable product rows keyed by their product ID string. Each row pairs two further ID
 * strings with an item code and a count.
 */
namespace Rs2
{
	public class IapTemplate : BaseDataTemplate<Schemas.iap_t>
	{
		public IapTemplate(Schemas.iap_t entry)
			: base(entry)
		{
		}

		public string productId { get { return entry.product_id; } }
		public string IOS_Id { get { return entry.IOS_id; } }
		public string AOS_Id { get { return entry.AOS_id; } }

		public DataCode.Value itemCode { get { return (DataCode.Value)entry.item_code; } }
		public uint itemCount { get { return entry.item_count; } }
		
	}

	[Beebyte.Obfuscator.Skip]
	public class IapTable : DataTableByString<IapTable, IapTemplate>
	{
		/// <summary>
		/// The capacity is the row count, or zero when the schema array is null, in which case the
		/// table stays empty.
		/// </summary>
		public IapTable(Schemas.iap_table table)
			: base(table.iap_template?.Length ?? 0)
		{
			if (table.iap_template == null)
				return;

			foreach (var entry in table.iap_template)
			{
				add(entry.product_id, new IapTemplate(entry));
			}
		}
	}
}
