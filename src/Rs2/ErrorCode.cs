/*
 * Converts between Error data codes and their index in the low 24 bits; codes of any other type
 * read as index 0.
 */
namespace Rs2 {
	public static class ErrorCode {
		public static int getIndex(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.Error)
			{
				return 0;
			}
			return (int)value & 0x00FFFFFF;
		}

		public static DataCode.Value makeErrorCode(int index)
		{
			return DataCode.getMinDataCode(CodeType.Value.Error) + index;
		}
	}
}
