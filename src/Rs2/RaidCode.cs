/*
 * Writes a raid index into a code built on the raid code type's minimum value, and reads back the
 * low 24 bits, returning 0 for codes of any other type.
 */
namespace Rs2
{
	public static class RaidCode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int getIndex(DataCode.Value value) => (DataCode.getCodeType(value) != CodeType.Value.Raid) ? 0 : 0x00FF_FFFF & (int)value;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value makeRaidCode(int index)
		{
			// Only 1 through 0xFFFFFF pass, the width of the mask that getIndex applies; 0,
			// negatives and larger numbers give Invalid.
			if (index > 0x00FF_FFFF || index <= 0)
			{
				return DataCode.Value.Invalid;
			}

			DataCode.Value code = DataCode.getMinDataCode(CodeType.Value.Raid);
			code = code + index;

			return code;
		}
	}
}
