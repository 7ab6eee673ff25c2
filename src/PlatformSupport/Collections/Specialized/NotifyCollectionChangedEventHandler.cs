/*
 * Handler type that takes a sender object and NotifyCollectionChangedEventArgs and returns
 * nothing.
 */
using System.Collections.Specialized;

namespace PlatformSupport.Collections.Specialized
{
	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
