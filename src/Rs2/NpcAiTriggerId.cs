namespace Rs2
{
	/// <summary>
	/// NPC AI trigger ids; unknown is 0, the default of an unset field.
	/// </summary>
	public enum NpcAiTriggerId
	{
		unknown,
		threatened,
		angried,
		returnTo,
		rest,
		die,
		revive,
		retreat
	}
}
