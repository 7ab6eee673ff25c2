/// <summary>
/// Four statuses numbered 0 to 3; Unknown, at zero, is the default.
/// </summary>
public enum UM_TBM_MatchStatus
{
	Unknown = 0,
	Active = 1,
	Ended = 2,
	Matching = 3
}
