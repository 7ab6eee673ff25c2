namespace Rs2
{
	/// <summary>
	/// Whether a drone keeps its place in orbit around its summoner (drone rows, fixed_in_orbit).
	/// </summary>
	public enum FixedInOrbit : sbyte
	{
		NONE = 0,
		ORBIT = 1
	}
}
