/// <summary>
/// Members are listed in descending order; TODAY is 0 and so the default.
/// </summary>
public enum UM_TimeSpan
{
	ALL_TIME = 2,
	WEEK = 1,
	TODAY = 0
}
