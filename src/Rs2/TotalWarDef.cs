namespace Rs2
{
	/// <summary>
	/// Result codes of the total war replies.
	/// </summary>
	public static class TotalWarDef
	{
		/// <summary>
		/// TotalwarInfoResult.result: 0 when the account's total war team was read.
		/// </summary>
		public enum TeamInfoGetResult
		{
			SUCCESS = 0
		}
	}
}
