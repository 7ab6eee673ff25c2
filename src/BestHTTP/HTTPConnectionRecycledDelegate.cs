/*
 * Internal callback type that takes one ConnectionBase and returns nothing.
 */
namespace BestHTTP
{
	internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
}
