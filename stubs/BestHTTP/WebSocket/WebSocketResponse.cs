// Stand-in for BestHTTP's WebSocketResponse: the server's answer to the upgrade request, kept in the
// WebSocket's InternalRequest.Response when the server refused the upgrade.
namespace BestHTTP.WebSocket
{
	public sealed class WebSocketResponse : HTTPResponse
	{
		public WebSocket WebSocket { get; private set; }

		internal WebSocketResponse(WebSocket webSocket, HTTPRequest request, int statusCode, string message)
			: base(request, statusCode, message, false)
		{
			WebSocket = webSocket;
		}
	}
}
