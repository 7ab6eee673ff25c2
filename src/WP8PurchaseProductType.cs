/// <summary>
/// Two product kinds; Consumable, at zero, is the default value.
/// </summary>
public enum WP8PurchaseProductType
{
	Consumable = 0,
	Durable = 1
}
