using UnityEngine;
using System.Runtime.CompilerServices;

using Schemas;

namespace Rs2
{
	/// <summary>
	/// Card combining cost for one item grade; the table is keyed by ItemGrade rather than by a
	/// data code.
	/// </summary>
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

		/// <summary>
		/// Read from price_for_one_card, so this is the gold cost for each card, not a total.
		/// </summary>
		public int needGold
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.price_for_one_card; }
		}
	}

	[Beebyte.Obfuscator.Skip]
	public class SupporterComposeTable : BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, ItemGrade.Value> {}
}
