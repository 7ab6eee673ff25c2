/*
 * Protocols numbered 0 to 2; Unknown, at zero, is the default.
 */
namespace BestHTTP
{
	public enum SupportedProtocols
	{
		Unknown = 0,
		HTTP = 1,
		WebSocket = 2
	}
}
