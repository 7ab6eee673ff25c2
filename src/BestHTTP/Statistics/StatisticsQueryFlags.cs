/*
 * Combinable byte flags, so Connections | Cookies is 5; All is 0xFF, every bit.
 */
using System;

namespace BestHTTP.Statistics
{
	[Flags]
	public enum StatisticsQueryFlags : byte
	{
		Connections = 1,
		Cache = 2,
		Cookies = 4,
		All = 0xFF
	}
}
