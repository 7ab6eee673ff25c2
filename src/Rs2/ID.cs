namespace Rs2
{
	/// <summary>
	/// L10n keys used by the campfire head message; each constant holds its key.
	/// </summary>
	public static class ID
	{
		public const string TXT_MSG_CAMPFIRE_INFO_2	= "txt_msg_campfire_info_2";
		public const string TXT_UI_CAMPFIRE_BIG		= "txt_ui_campfire_big";
	}
}
