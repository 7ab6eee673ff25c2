/*
 * Builds Expedition data codes by adding an offset to the minimum Expedition code, and reads their
 * low 24 bits back as an index.
 */
namespace Rs2 {
	public static class ExpeditionCode {
		public static int getIndex(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.Expedition)
			{
				return 0;
			}
			return (int)value & 0x00FFFFFF;
		}

		public static DataCode.Value makeExpeditionCode(int clearedRegion)
		{
			DataCode.Value result;
			if (clearedRegion <= 0)
			{
				return DataCode.Value.Invalid;
			}
			result = DataCode.getMinDataCode(CodeType.Value.Expedition);
			return result + clearedRegion;
		}

		/// <summary>
		/// Packs the nation into the second byte and the region into the first: a nation value of 2
		/// with region 3 adds 0x203, which is 515.
		/// </summary>
		public static DataCode.Value makeExpeditionCode(StageNation nation, byte region)
		{
			DataCode.Value result;
			result = DataCode.getMinDataCode(CodeType.Value.Expedition);
			result += (byte)nation * 0x100;
			result += region;
			return result;
		}
	}
}
