/*
 * Whether an entry is a tutorial or a help page; None is 0.
 */
namespace Rs2
{
	public enum TutorialOrderType
	{
		None = 0,
		Tutorial,
		HelpPage,
	}
}
