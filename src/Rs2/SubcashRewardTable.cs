/*
 * Wraps each subcash reward row in a template that exposes its code and its target and reward
 * amounts as unsigned 16-bit values. SubcashRewardTable keys the templates by reward code. A null
 * row array leaves the table empty.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

using Schemas;

namespace Rs2
{
	public class SubcashRewardTemplate : BaseDataTemplate<subcash_reward_t>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SubcashRewardTemplate(subcash_reward_t entry) : base(entry) {}

		public DataCode.Value subcashRewardCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (DataCode.Value)entry.subcash_reward_code; }
		}

		public ushort targetAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.target_amount; }
		}

		public ushort rewardAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.reward_amount; }
		}
	}

	[Beebyte.Obfuscator.Skip]
	public class SubcashRewardTable : DataTableByDataCode<SubcashRewardTable, SubcashRewardTemplate>
	{
		/// <summary>
		/// The capacity is the row count, or 0 when the array is null.
		/// </summary>
		public SubcashRewardTable(Schemas.subcash_reward_table table)
			: base(table.subcash_reward_template?.Length ?? 0)
		{
			if (table.subcash_reward_template == null)
				return;

			foreach (var entry in table.subcash_reward_template)
			{
				add(entry.subcash_reward_code, new SubcashRewardTemplate(entry));
			}
		}
	}
}
