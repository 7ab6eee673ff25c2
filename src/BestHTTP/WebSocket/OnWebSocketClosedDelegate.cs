/*
 * Callback type given the WebSocket, a ushort code and a message.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
}
