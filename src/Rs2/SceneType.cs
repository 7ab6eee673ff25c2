namespace Rs2
{
	/// <summary>
	/// Unknown is 0, so a default-initialized value means no scene; the names are used as they
	/// stand. First and Lobby2 enclose the initial screens, which are built into the app, and End
	/// closes the list; these three are markers, not scenes.
	/// </summary>
	public enum SceneType
	{
		Unknown,
		First,
		Start,
		Logo,
		Title,
		Loading,
		CharacterSelect,
		CharacterCreate,
		Lobby,
		Lobby2,
		GuildHall,
		gymnasium_1,
		Tutorial,
		ScenarioStage,
		End,
	}
}
