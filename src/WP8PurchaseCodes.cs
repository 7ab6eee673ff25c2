/// <summary>
/// Four codes numbered 0 to 3; Succeeded, at zero, is the default.
/// </summary>
public enum WP8PurchaseCodes
{
	Succeeded = 0,
	AlreadyPurchased = 1,
	NotFulfilled = 2,
	NotPurchased = 3
}
