/*
 * Five change kinds numbered 0 to 4; Add, at zero, is the default.
 */
namespace PlatformSupport.Collections.Specialized
{
	public enum NotifyCollectionChangedAction
	{
		Add = 0,
		Remove = 1,
		Replace = 2,
		Move = 3,
		Reset = 4
	}
}
