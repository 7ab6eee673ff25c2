/// <summary>
/// Values 0, 1 and 0x100: AddToCloudMusicLibrary is 256, a bit separate from
/// MusicCatalogPlayback's.
/// </summary>
public enum SK_CloudServiceCapability
{
	None = 0,
	MusicCatalogPlayback = 1,
	AddToCloudMusicLibrary = 0x100
}
