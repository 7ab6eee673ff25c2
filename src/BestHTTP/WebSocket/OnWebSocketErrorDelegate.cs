/*
 * Callback type given the WebSocket and the Exception being reported.
 */
using System;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
}
