namespace Rs2
{
	/// <summary>
	/// Blessing of a prefix scroll as the server sends it; 0 is a scroll without blessing.
	/// </summary>
	public static class BlessedType
	{
		public const byte None = 0;
	}
}
