/*
 * Callback type whose only argument is the WebSocket instance.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}
