namespace Rs2
{
	/// <summary>
	/// Lock state of an item as the server sends it: 0 unlocked, 1 locked.
	/// </summary>
	public static class LockState
	{
		public const byte None = 0;
		public const byte Lock = 1;
	}
}
