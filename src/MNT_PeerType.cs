/// <summary>
/// Three peer roles; NotDefined, at zero, is the unset default.
/// </summary>
public enum MNT_PeerType
{
	NotDefined = 0,
	Client = 1,
	Server = 2
}
