/// <summary>
/// Six dialog results 0 to 5; YES, at zero, is the default.
/// </summary>
public enum MNDialogResult
{
	YES = 0,
	NO = 1,
	RATED = 2,
	REMIND = 3,
	DECLINED = 4,
	CLOSED = 5
}
