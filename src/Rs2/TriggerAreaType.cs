namespace Rs2
{
	/// <summary>
	/// The trailing comments give each type's spawnPointGroup count.
	/// </summary>
	public enum TriggerAreaType
	{
		Spawn,		// spawnPointGroup 1개
		Weahter,	// spawnPointGroup이 0
		StageEvent,	// spawnPointGroup이 0
		
		/// <summary>
		/// Boundary is 3.
		/// </summary>
		Boundary
	}
}
