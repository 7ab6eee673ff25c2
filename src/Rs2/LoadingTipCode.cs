/*
 * Packs a stage type into bits 16–23 and a tip index into bits 0–15 of a LoadingTip data code, and
 * unpacks them again; codes of other types read as Boundary and -1.
 */
namespace Rs2 {
	public static class LoadingTipCode {
		public static StageType.Value getStageType(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.LoadingTip)
			{
				return StageType.Value.Boundary;
			}
			return (StageType.Value)((((int)value & 0xFF0000) >> 16) & 0xFF);
		}

		public static int getIndex(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.LoadingTip)
			{
				return -1;
			}
			return (int)value & 0xFFFF;
		}

		/// <summary>
		/// Stage type 2 with index 7 adds 0x20007; an index above 0xFFFF would carry into the
		/// stage-type bits that getStageType reads.
		/// </summary>
		public static DataCode.Value make(StageType.Value stageType, int index)
		{
			return DataCode.getMinDataCode(CodeType.Value.LoadingTip) + ((byte)stageType << 16) + index;
		}
	}
}
