namespace Rs2
{
	/// <summary>
	/// Unknown is 0, so a default-initialized value means no scene; the names are used as they
	/// stand.
	/// </summary>
	public enum SceneType
	{
		Unknown,
		Start,
		Logo,
		Title,
		Loading,
		CharacterSelect,
		CharacterCreate,
		Lobby,
		GuildHall,
		gymnasium_1,
		Tutorial,
		ScenarioStage,
	}
}
