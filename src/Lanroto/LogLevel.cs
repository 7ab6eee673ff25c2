/*
 * Bit flags 1 to 0x20 that combine with OR, so DEBUG | ERROR is 9; ALL is 0xFF.
 */
using System;

namespace Lanroto
{
	[Flags]
	public enum LogLevel
	{
		NONE = 0,
		DEBUG = 1,
		INFO = 2,
		WARNING = 4,
		ERROR = 8,
		EXCEPT = 0x10,
		CRITICAL = 0x20,
		ALL = 0xFF
	}
}
