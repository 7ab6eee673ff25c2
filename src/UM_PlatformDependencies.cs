/// <summary>
/// Two platform choices; Android, at zero, is the default value.
/// </summary>
public enum UM_PlatformDependencies
{
	Android = 0,
	Amazon = 1
}
