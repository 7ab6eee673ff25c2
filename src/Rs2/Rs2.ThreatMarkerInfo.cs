using System;
using System.Runtime.CompilerServices;

namespace Rs2
{
	/// <summary>
	/// Parsed from a slash-separated text of five fields: effect name, scale, X offset, Z offset,
	/// duration.
	/// </summary>
	public struct ThreatMarkerInfo
	{
		public string effectName;

		public float scale;

		public float offsetX;

		public float offsetZ;

		public float duration;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ThreatMarkerInfo(string args)
		{
			// Fewer than five fields throws IndexOutOfRangeException; Convert.ToSingle parses with
			// the current culture.
			string[] array = args.Split(new char[]
			{
				'/'
			});
			this.effectName = array[0];
			this.scale = Convert.ToSingle(array[1]);
			this.offsetX = Convert.ToSingle(array[2]);
			this.offsetZ = Convert.ToSingle(array[3]);
			this.duration = Convert.ToSingle(array[4]);
		}
	}
}
