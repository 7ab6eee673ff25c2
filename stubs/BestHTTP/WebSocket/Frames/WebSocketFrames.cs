// Stand-in for BestHTTP's WebSocket frame types, named by IExtension and OnWebSocketIncompleteFrameDelegate
// only: frames are read and written by ClientWebSocket here, so no frame object is made and no extension
// (none is given by the callers) encodes one.
namespace BestHTTP.WebSocket.Frames
{
	public sealed class WebSocketFrame
	{
	}

	public sealed class WebSocketFrameReader
	{
	}
}
