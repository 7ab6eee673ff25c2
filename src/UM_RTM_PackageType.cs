/// <summary>
/// Two delivery kinds; Reliable, at zero, is the default value.
/// </summary>
public enum UM_RTM_PackageType
{
	Reliable = 0,
	Unreliable = 1
}
