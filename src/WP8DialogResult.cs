/// <summary>
/// Five results numbered 0 to 4, matching MNDialogResult's first five names and values.
/// </summary>
public enum WP8DialogResult
{
	YES = 0,
	NO = 1,
	RATED = 2,
	REMIND = 3,
	DECLINED = 4
}
