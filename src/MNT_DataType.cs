/// <summary>
/// Two delivery kinds; Reliable, at zero, is the default value.
/// </summary>
public enum MNT_DataType
{
	Reliable = 0,
	Unreliable = 1
}
