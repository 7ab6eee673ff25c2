/*
 * Callback type given the WebSocket and a byte array payload.
 */
namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
}
