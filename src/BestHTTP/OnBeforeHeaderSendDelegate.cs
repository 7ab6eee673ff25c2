/*
 * Callback type that receives the HTTPRequest and returns nothing.
 */
namespace BestHTTP
{
	public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);
}
