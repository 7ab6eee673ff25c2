/*
 * Wraps each supporter compose row in a template that exposes the card, stone, essence and gold
 * counts it needs. SupporterComposeTable keys the rows by item grade, taken from each row's
 * position.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

using Schemas;

namespace Rs2
{
	public class SupporterComposeTemplate : BaseDataTemplate<supporter_compose_t>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SupporterComposeTemplate(supporter_compose_t entry) : base(entry) {}

		public int needCard
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.need_supporter_card; }
		}

		public int needStone
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.need_summons_stone; }
		}

		public int needEssence
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.need_attribute; }
		}

		public int needGold
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.price_for_one_card; }
		}
	}

	[Beebyte.Obfuscator.Skip]
	public class SupporterComposeTable : BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value>
	{
		public SupporterComposeTable(Schemas.supporter_compose_table table)
			: base(table.supporter_compose_template?.Length ?? 0)
		{
			// Rows have no grade column: they run from the Normal grade up.
			var entries = table.supporter_compose_template ?? new supporter_compose_t[0];
			for(int i = 0; i < entries.Length; i++)
			{
				// The first row gets (ItemGrade.Value)1 and the third gets 3, so reordering or
				// inserting rows shifts every grade after it. Position-based keys cannot repeat,
				// so Add never sees a duplicate.
				_map.Add((ItemGrade.Value)(i + 1), new SupporterComposeTemplate(entries[i]));
			}
		}
	}
}
