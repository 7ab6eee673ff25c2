namespace Rs2.Protocol
{
	// GameEventBuff.GainEffect : bundle asset offset
	public enum GameEventType : byte
	{
		/// <summary>
		/// Invalide is 0; Boundary is 2.
		/// </summary>
		Invalide = 0,
		Buff = 1,
		Boundary
	}
}
