/*
 * DefaultTab shares value 1 with BagTab, and SupporterTab is 4, past Boundary at 3.
 */
namespace Rs2
{
	public enum InfoTabType
	{
		InfoTab,
		BagTab,
		PrefixTab,
		Boundary,
		SupporterTab,
		DefaultTab = 1
	}
}
