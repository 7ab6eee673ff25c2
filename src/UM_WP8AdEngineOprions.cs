/// <summary>
/// One choice, GoogleMobileAd, which is also the zero default.
/// </summary>
public enum UM_WP8AdEngineOprions
{
	GoogleMobileAd = 0
}
