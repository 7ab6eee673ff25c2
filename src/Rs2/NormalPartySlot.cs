namespace Rs2
{
	/// <summary>
	/// Byte-backed party slots: Main 0, Sub 1, Friend 2; Boundary is 3.
	/// </summary>
	public enum NormalPartySlot : byte
	{
		Main,
		Sub,
		Friend,
		Boundary
	}
}
