/// <summary>
/// Four purchase states 0 to 3; Purchased, at zero, is the default value.
/// </summary>
public enum InAppPurchaseState
{
	Purchased = 0,
	Failed = 1,
	Deferred = 2,
	Restored = 3
}
