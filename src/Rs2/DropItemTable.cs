/*
 * Wraps drop item rows keyed by drop item code. The drop item type is never stored: each read of
 * dropItemType derives it from the code through DropItemCode.getDropItemType, and isCoin and
 * isInstantItem classify that derived type, so all three recompute on every call.
 */
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DropItemTemplate : BaseDataTemplate<Schemas.drop_item_t>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DropItemTemplate(Schemas.drop_item_t entry) : base(entry)
		{
		}

		public DataCode.Value dropItemCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ( DataCode.Value )entry.drop_item_code;
			}
		}

		public DropItemType.Value dropItemType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				DropItemType.Value type = DropItemCode.getDropItemType(dropItemCode);
				return type;
			}
		}

		public bool isCoin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DropItemType.isCoin(dropItemType);
			}
		}

		public bool isInstantItem
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DropItemType.isInstantItem(dropItemType);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataCode.Value getRewardItemCode()
		{
			// Returns the item the drop grants as a data code; the number is cast without checking
			// that such an item exists.
			return (DataCode.Value)entry.reward_item_code;
		}
	}

	[SkipAttribute()]
	public class DropItemTable : DataTableByDataCode<DropItemTable, DropItemTemplate>
	{
		public DropItemTable(Schemas.drop_item_table table)
			: base(table.drop_item_template?.Length ?? 0)
		{
			if (table.drop_item_template == null)
				return;

			foreach (var entry in table.drop_item_template)
			{
				// A duplicate drop item code makes add throw, which ends construction of the
				// table.
				add(entry.drop_item_code, new DropItemTemplate(entry));
			}
		}
	}
}
