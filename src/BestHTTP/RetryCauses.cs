/*
 * Internal retry reasons numbered 0 to 3; None, at zero, is the default.
 */
namespace BestHTTP
{
	internal enum RetryCauses
	{
		None = 0,
		Reconnect = 1,
		Authenticate = 2,
		ProxyAuthenticate = 3
	}
}
