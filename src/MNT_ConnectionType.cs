/// <summary>
/// Two connection kinds; Bluetooth, at zero, is the default value.
/// </summary>
public enum MNT_ConnectionType
{
	Bluetooth = 0,
	WiFi = 1
}
