/// <summary>
/// Two ad engine choices; iAdAppNetwork, at zero, is the default.
/// </summary>
public enum UM_IOSAdEngineOprions
{
	iAdAppNetwork = 0,
	GoogleMobileAd = 1
}
