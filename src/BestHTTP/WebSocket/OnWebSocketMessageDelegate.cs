/*
 * Callback type given the WebSocket and a string message.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
}
