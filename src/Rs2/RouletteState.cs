namespace Rs2
{
	/// <summary>
	/// The states are declared in the order of one spin: Ready, Spinning, Waiting.
	/// </summary>
	public enum RouletteState
	{
		Ready,	// 대기하다가 누를 수 있는 상태
		Spinning,	// 돌아가는 애니메이션 보여주고 있는 상태
		Waiting,	// 돌아가는 애니메이션을 다 보여주고 결과를 보여주고 있는 상태
	}
}
