namespace Rs2 {
	/// <summary>
	/// L10n keys of the fishing messages; each constant holds its own name as the key.
	/// </summary>
	public static class msg {
		public const string txt_ui_fishing				= "txt_ui_fishing";
		public const string txt_msg_fishing_exit		= "txt_msg_fishing_exit";
		public const string txt_msg_fishing_lose		= "txt_msg_fishing_lose";
		public const string txt_msg_fishing_name		= "txt_msg_fishing_name";
		public const string txt_msg_fishing_overfish	= "txt_msg_fishing_overfish";
		public const string txt_msg_fishing_chance		= "txt_msg_fishing_chance";
	}
}
