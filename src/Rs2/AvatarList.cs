namespace Rs2
{
	/// <summary>
	/// The lists of avatars that AvatarManager hands out.
	/// </summary>
	public enum AvatarList
	{
		/// <summary>
		/// The avatars playing together: the active avatar and the party's supporters.
		/// </summary>
		Party = 0,
	}
}
