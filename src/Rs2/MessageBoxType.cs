namespace Rs2
{
	/// <summary>
	/// Ids a caller gives a common message box it opens, so that hide(int) later closes only that
	/// box. Every other show of the box resets the id to 0.
	/// </summary>
	public static class MessageBoxType
	{
		/// <summary>
		/// The small invitation box of the invitation mark.
		/// </summary>
		public const int Small = 2;
	}
}
