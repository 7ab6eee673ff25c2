/*
 * Wraps each stall row in a StallTemplate that exposes its code and asset, texture, atlas and icon
 * names. It also parses the row's position offset into a vector. StallTable builds the templates
 * and keys them by stall code; a null row array gives an empty table.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Globalization;

using Schemas;

namespace Rs2
{
	public class StallTemplate : BaseDataTemplate<stall_t>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StallTemplate(stall_t entry)
			: base(entry)
		{
			initialize();
		}

		public DataCode.Value stallCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (DataCode.Value)entry.stall_code; }
		}

		public Vector3 offsetPosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The offset is parsed again on every read. A null or empty string gives zero.
				if(string.IsNullOrEmpty(entry.position_offset))
					return Vector.zero3;

				var values = entry.position_offset.Split('/');
				// The string must split on '/' into exactly three parts; for example "0.5/1/-2"
				// gives (0.5, 1, -2), while "1/2" or "1/2/3/4" give zero.
				if(values.Length != 3)
					return Vector.zero3;

				// Parts are parsed with the invariant culture; a non-numeric part falls back to zero.
				float x, y, z;
				if(!float.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					|| !float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
					|| !float.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
					return Vector.zero3;
				return new Vector3(x, y, z);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void initialize()
		{
		}

		public string assetName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entry.asset_name;
			}
		}

		public string textureName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.texture_name; }
		}

		public string atlasName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.atlas_name; }
		}

		public string iconName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return entry.icon_name; }
		}
	}

	[Beebyte.Obfuscator.Skip]
	public class StallTable : DataTableByDataCode<StallTable, StallTemplate>
	{
		/// <summary>
		/// The capacity is the row count, or 0 when the array is null.
		/// </summary>
		public StallTable(Schemas.stall_table table)
			: base(table.stall_template?.Length ?? 0)
		{
			if (table.stall_template == null)
				return;

			foreach (var entry in table.stall_template)
			{
				add(entry.stall_code, new StallTemplate(entry));
			}
		}
	}
}
