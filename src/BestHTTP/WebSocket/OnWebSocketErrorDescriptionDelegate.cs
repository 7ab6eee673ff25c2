/*
 * Callback type given the WebSocket and a reason string.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);
}
