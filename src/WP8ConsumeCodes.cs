/// <summary>
/// Five result codes numbered 0 to 4; Succeeded, at zero, is the default.
/// </summary>
public enum WP8ConsumeCodes
{
	Succeeded = 0,
	NothingToFulfill = 1,
	PurchasePending = 2,
	PurchaseReverted = 3,
	ServerError = 4
}
