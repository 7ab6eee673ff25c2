/*
 * Provides the shared storage for static data tables: each template wraps one schema row, and each
 * table keeps its templates in a dictionary and publishes itself through a static instance field
 * that other code reads. A concrete table builds itself from a deserialized schema table. The base
 * constructor registers the instance and sizes the dictionary, and the derived table then calls
 * add once per row. Lookups afterwards go through getTemplate or hasTemplate. DataTableUtil
 * resolves effect codes against the buff and effect script tables, so those tables must be loaded
 * before any template that resolves such codes.
 */
using System;
using System.Collections.Generic;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
	/// <summary>
	/// Holds one schema row in entry; derived templates read from it through typed properties.
	/// </summary>
	public class BaseDataTemplate<T> where T : class
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseDataTemplate(T entry)
		{
			this.entry = entry;
		}

		public T entry
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _entry;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				_entry = value;
			}
		}

		private T _entry;

		/// <summary>
		/// Fills entry from one XML row element; a template that overrides this calls it first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void loadCSV(System.Xml.XmlElement xe)
		{
			// The root attribute is set to the element's own name, so the serializer accepts
			// whatever tag the row uses instead of the type's default root name.
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T), new System.Xml.Serialization.XmlRootAttribute(xe.Name));
			entry = (T)serializer.Deserialize(new System.Xml.XmlNodeReader(xe));
		}
	}

	/// <summary>
	/// TableType is the concrete table class itself, so instance can be typed to it; DataType is
	/// the row template and KeyType the lookup key.
	/// </summary>
	public class BaseDataTable<TableType, DataType, KeyType>
	where TableType : class
	where DataType : class
	{
		[MethodImpl( MethodImplOptions.NoInlining )]
		public BaseDataTable(int capacity, IEqualityComparer<KeyType> comparer = null)
		{
			// Every construction overwrites instance, so the most recently built table is the one
			// the static accessors see. The as cast yields null when this object is not a
			// TableType, which leaves hasInstance false.
			BaseDataTable<TableType, DataType, KeyType>.instance = this as TableType;

			// The capacity is the row count of the source table, so adding every row never resizes
			// the dictionary.
			if (comparer != null)
				_map = new Dictionary<KeyType, DataType>( capacity, comparer );
			else
				_map = new Dictionary<KeyType, DataType>( capacity );
		}

		public IEnumerable<DataType> templates { [MethodImpl( MethodImplOptions.NoInlining )] get { return _map.Values; } }
		public int templateCount { [MethodImpl( MethodImplOptions.NoInlining )] get { return _map.Count; } }
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static void reset()
		{
			// After reset, hasInstance reports false until another table of this type is
			// constructed; the old table object is left as it was.
			instance = null;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public bool hasTemplate( KeyType key )
		{
			return _map.ContainsKey( key );
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public DataType getTemplate( KeyType key )
		{
			// A missing key returns null instead of throwing.
			DataType template = null;

			_map.TryGetValue( key, out template );

			return template;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static bool hasInstance()
		{
			return instance != null;
		}

		/// <summary>
		/// Each closed generic type has its own copy of this static field, so every TableType keeps
		/// a separate instance.
		/// </summary>
		public static TableType instance;

		/// <summary>
		/// Filled only through the add methods of the derived tables; a duplicate key makes
		/// Dictionary.Add throw ArgumentException.
		/// </summary>
		protected Dictionary<KeyType, DataType> _map;
	}

	public class DataTableByDataCode<TableType, DataType> : BaseDataTable<TableType, DataType, DataCode.Value>
	where TableType : class
	where DataType : class
	{
		/// <summary>
		/// Keys are compared with DataCodeComparer instead of the default equality comparer.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public DataTableByDataCode( int capacity )
		: base( capacity, new DataCodeComparer() )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void add( uint dataCode, DataType template )
		{
			// Table files store codes as uint; the cast reinterprets the number as a
			// DataCode.Value without validating it.
			DataCode.Value key = ( DataCode.Value )dataCode;
			_map.Add( key, template );
		}
	}

	public class DataTableByString<TableType, DataType> : BaseDataTable<TableType, DataType, string>
	where TableType : class
	where DataType : class
	{
		/// <summary>
		/// Uses the default string comparer, so keys match only with exact, case-sensitive
		/// spelling.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public DataTableByString( int capacity )
		: base( capacity )
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void add( string key, DataType template )
		{
			// A null key throws ArgumentNullException and a repeated key throws ArgumentException.
			_map.Add( key, template );
		}
	}

	public class DataTableUtil
	{
		/// <summary>
		/// Appends any buff the code resolves to, and when an element list is given also records
		/// the element type carried after the slash. That element type is appended for every
		/// non-empty code, whether it named a buff, a known script or neither. Example: "abc/2"
		/// appends (ElementType)2 and, when effectScripts is given and the script table has "abc",
		/// adds "abc"; "abc" alone appends neutral.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static void initEffect( string effectCode, List<BuffTemplate> buffs, List<string> effectScripts, List<ElementType> effectScriptElementTypes = null )
		{
			BuffTemplate template = initEffect( effectCode, effectScripts );
			if (template != null)
			{
				buffs.Add( template );
			}
			if (string.IsNullOrEmpty(effectCode) == false && effectScriptElementTypes != null)
			{
				ElementType type = ElementType.neutral;
				var values = effectCode.Split('/');

				// Convert.ToByte parses the second segment, so a non-numeric segment throws
				// FormatException and a value above 255 throws OverflowException; any segments
				// after the second are ignored.
				if (values.Length >= 2)
					type = (ElementType)Convert.ToByte( values[ 1 ] );
				
				effectScriptElementTypes.Add( type );
			}
		}

		/// <summary>
		/// Returns a template only for codes starting with "buff_"; every other code returns null
		/// and at most adds its script name to effectScripts. A null effectScripts turns non-buff
		/// codes into a no-op, which is how EffectGroupTemplate gathers buffs alone.
		/// </summary>
		[MethodImpl( MethodImplOptions.NoInlining )]
		public static BuffTemplate initEffect( string effectCode, List<string> effectScripts )
		{
			if (string.IsNullOrEmpty( effectCode ))
				return null;

			if (effectCode.StartsWith( "buff_" ))
			{
				var template = BuffTable.instance.getTemplateByLabel( effectCode );
				return template;
			}
			else if (effectScripts != null)
			{
				if (effectCode.Contains("/"))
				{
					// Only the text before the first slash names the script; the rest carries the
					// element type read by the overload above. For "abc/2/x" the script name is
					// "abc".
					effectCode = effectCode.Split('/')[0];
				}

				// Needs EffectScriptTable to have been constructed; while its instance is null
				// this line throws NullReferenceException. Unknown script names are dropped
				// without notice.
				if (EffectScriptTable.instance.hasTemplate( effectCode ))
				{
					effectScripts.Add( effectCode );
				}
			}

			return null;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static BuffTemplate getBuffTemplate( string effectCode )
		{
			// Same buff lookup as initEffect but without the empty check, so the caller must pass
			// a non-null code; codes without the prefix return null.
			if (effectCode.StartsWith( "buff_" ))
			{
				var template = BuffTable.instance.getTemplateByLabel( effectCode );
				return template;
			}
			return null;
		}
	}
}
