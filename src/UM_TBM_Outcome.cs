/// <summary>
/// Five outcomes numbered 0 to 4; None, at zero, is the default.
/// </summary>
public enum UM_TBM_Outcome
{
	None = 0,
	Won = 1,
	Lost = 2,
	Tied = 3,
	Disconnected = 4
}
