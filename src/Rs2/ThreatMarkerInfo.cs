/*
 * Parses a slash-separated spec such as "mark/1.5/0/2/3" into an effect name, a scale, X and Z
 * offsets and a duration, in that field order.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Rs2
{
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
			// the invariant culture.
			string[] array = args.Split(new char[]
			{
				'/'
			});
			// Any segments after the fifth are ignored.
			this.effectName = array[0];
			this.scale = Convert.ToSingle(array[1], CultureInfo.InvariantCulture);
			this.offsetX = Convert.ToSingle(array[2], CultureInfo.InvariantCulture);
			this.offsetZ = Convert.ToSingle(array[3], CultureInfo.InvariantCulture);
			this.duration = Convert.ToSingle(array[4], CultureInfo.InvariantCulture);
		}
	}
}
