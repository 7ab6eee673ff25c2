/*
 * Contract that exposes one CollectionChanged event of this namespace's handler type.
 */
namespace PlatformSupport.Collections.Specialized
{
	public interface INotifyCollectionChanged
	{
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
}
