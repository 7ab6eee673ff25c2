namespace Rs2.Protocol
{
	/// <summary>
	/// The kind of equipment a myth option fits (myth option equipCategory).
	/// </summary>
	public enum MythCategory : uint
	{
		weapon = 1,
		gear = 2,
		accessory = 3,
	}
}
