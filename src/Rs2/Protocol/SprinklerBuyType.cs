using System;

namespace Rs2.Protocol
{
	/// <summary>
	/// version 22에서 변경됨
	/// FourTimes = 0, // no use
	/// ThreeTimes = 1, // no use
	/// SevenTimes = 2,		7Times
	/// SixtyTimes = 3,		60Times
	/// OneHundredTimes = 4,	100Times
    /// </summary>
    [Serializable]
    public enum SprinklerBuyType : byte
    {
        /// <summary>
        /// Stored as a byte; Boundary 4 is one past OneHundredTimes.
        /// </summary>
        Invalid = 0,
		SevenTimes = 1,		//기본 7회
		SixtyTimes = 2,		// 기본 X2
		OneHundredTimes = 3,	//60회
		Boundary = 4,
	}
}
