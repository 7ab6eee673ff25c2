using System;

namespace Rs2.Protocol
{
	/// <summary>
	/// version 22에서 변경됨
	/// OneDay = 0, // no use
	/// ThreeDay = 1, // no use
	/// SevenDay = 2,		OneWeek
	/// ThirtyDay = 3,		OneMonth
	/// NinetyDay = 4,		ThreeMonth
	/// </summary>
	[Serializable]
	public enum FariyBuyType : byte
	{
		/// <summary>
		/// Stored as a byte with explicit values; Boundary 4 is one past ThreeMonth.
		/// </summary>
		Invalid = 0,
		OneWeek = 1,
		OneMonth = 2,
		ThreeMonth = 3,
		Boundary = 4,
	}
}
