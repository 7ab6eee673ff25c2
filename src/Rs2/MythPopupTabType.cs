/*
 * Myth popup tabs for changing options, enhancing options and option info, valued 0 to 2.
 */
namespace Rs2
{
	public enum MythPopupTabType
	{
		ChangeOption,
		EnhanceOption,
		OptionInfo
	}
}
