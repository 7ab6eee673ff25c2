/// <summary>
/// Two product kinds; Consumable, at zero, is the default value.
/// </summary>
public enum UM_InAppType
{
	Consumable = 0,
	NonConsumable = 1
}
