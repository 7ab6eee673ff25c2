namespace Rs2
{
	/// <summary>
	/// Normal 1 to Legend 4, then DecreaseEffect 98, IndigenousOption 99 and Boundary 100.
	/// </summary>
	public enum OptionGrade
	{
		Invalid,
		Normal,
		Masterpiece,
		Artifact,
		Legend,
		DecreaseEffect = 98,
		IndigenousOption = 99,
		Boundary = 100
	}
}
