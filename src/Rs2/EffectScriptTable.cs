/*
 * Holds effect script rows keyed by their script code string, each with up to four numeric values
 * and one string parameter. The effect type decides the isExpedition, isServerOnly and isMezEffect
 * flags through EffectType helpers. DataTableUtil.initEffect consults this table with the part of
 * an effect code before any slash, and it keeps a script name only when that name is a key here.
 */
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class EffectScriptTemplate : BaseDataTemplate<Schemas.effect_script_t>
	{
		[MethodImpl( MethodImplOptions.NoInlining )]
		public EffectScriptTemplate( Schemas.effect_script_t entry )
		: base( entry )
		{
		}

		public string effectScriptCode
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				return entry.effect_script_code;
			}
		}

		public EffectType.Value effectType
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				return ( EffectType.Value )entry.effect_type;
			}
		}

		public bool isExpedition
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				return EffectType.isExpeditionEffect(effectType);
			}
		}

		public bool isServerOnly
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				return EffectType.isServerOnly(effectType);
			}
		}

		public bool isMezEffect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return EffectType.isMezEffect(effectType);
			}
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public float getEffectValue( int index )
		{
			// Indexes 0 to 3 map to effect_value_1 through effect_value_4; any other index returns
			// 0, which looks the same as a stored zero.
			switch ( index )
			{
			case 0:
				return entry.effect_value_1;
			case 1:
				return entry.effect_value_2;
			case 2:
				return entry.effect_value_3;
			case 3:
				return entry.effect_value_4;
			default:
				return 0;
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public string getEffectString( int index )
		{
			// Only index 0 has a string column; every other index returns null.
			switch ( index )
			{
			case 0:
				return entry.effect_string_1;
			}
			return null;
		}
	}

	[SkipAttribute()]
	public class EffectScriptTable : DataTableByString<EffectScriptTable, EffectScriptTemplate>
	{
		public EffectScriptTable(Schemas.effect_script_table table)
			: base(table.effect_script_template?.Length ?? 0)
		{
			if (table.effect_script_template == null)
				return;

			foreach (var entry in table.effect_script_template)
			{
				// The key is compared case-sensitively, so an effect code must match the stored
				// spelling exactly for hasTemplate to find it.
				add(entry.effect_script_code, new EffectScriptTemplate(entry));
			}
		}
	}
}
