namespace Rs2
{
	/// <summary>
	/// None is 0; Time and Input set how long a step is shown.
	/// </summary>
	public enum TutorialWaitType
	{
		None = 0,
		Time,	// 일정 시간 동안 보여줌
		Input,	// 입력받을 때까지 계속 보여줌
	}
}
