/*
 * Two prefix menu tabs, Manager and Catalog; Manager is the 0 default.
 */
namespace Rs2
{
	public enum PrefixMenu
	{
		Manager,
		Catalog
	}
}
