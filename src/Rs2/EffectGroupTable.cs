/*
 * Builds effect groups keyed by effect group code, each holding up to three buffs resolved at load
 * time. The constructor resolves the row's buff codes through DataTableUtil.initEffect, so the
 * buff table must be loaded first whenever a code starts with "buff_". selectBuff later picks one
 * of those buffs at random.
 */
using System;
using System.Collections.Generic;
using Beebyte.Obfuscator;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class EffectGroupTemplate : BaseDataTemplate<Schemas.effect_group_t>
	{
		[MethodImpl( MethodImplOptions.NoInlining )]
		public EffectGroupTemplate( Schemas.effect_group_t entry )
		: base( entry )
		{
			// Must exist before initialize runs, since initEffect appends into it.
			_buffs = new List<BuffTemplate>();
			initialize();
		}

		public DataCode.Value effectGroupCode
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				return ( DataCode.Value )entry.effect_group_code;
			}
		}

		public List<BuffTemplate> buffs
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				return _buffs;
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public BuffTemplate selectBuff()
		{
			// Skips the random call when there is only one buff. An empty list reaches
			// Random.Range(0, 0), which returns 0, so the indexing below throws
			// ArgumentOutOfRangeException.
			if (_buffs.Count == 1)
			{
				return _buffs[ 0 ];
			}

			// The int overload of Random.Range excludes its upper bound, so each index from 0 to
			// Count - 1 is equally likely.
			return _buffs[ UnityEngine.Random.Range( 0, _buffs.Count ) ];
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		private void initialize()
		{
			// The null script list makes codes without the "buff_" prefix do nothing, and codes
			// whose lookup returns null are skipped, so _buffs ends up with zero to three entries.
			DataTableUtil.initEffect( entry.buff_code_1, _buffs, null );
			DataTableUtil.initEffect( entry.buff_code_2, _buffs, null );
			DataTableUtil.initEffect( entry.buff_code_3, _buffs, null );
		}

		private List<BuffTemplate> _buffs;
	}

	[SkipAttribute()]
	public class EffectGroupTable : DataTableByDataCode<EffectGroupTable, EffectGroupTemplate>
	{
		public EffectGroupTable(Schemas.effect_group_table table)
			: base(table.effect_group_template?.Length ?? 0)
		{
			if (table.effect_group_template == null)
				return;

			foreach (var entry in table.effect_group_template)
			{
				add(entry.effect_group_code, new EffectGroupTemplate(entry));
			}
		}
	}
}
