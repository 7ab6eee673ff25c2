/// <summary>
/// Five dialog themes numbered 0 to 4; device default dark is the zero default.
/// </summary>
public enum MNAndroidDialogTheme
{
	ThemeDeviceDefaultDark = 0,
	ThemeDeviceDefaultLight = 1,
	ThemeHoloDark = 2,
	ThemeHoloLight = 3,
	ThemeTraditional = 4
}
