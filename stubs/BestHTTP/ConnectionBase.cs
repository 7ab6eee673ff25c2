// Stand-in for BestHTTP's ConnectionBase: named by HTTPConnectionRecycledDelegate only; connections here are
// HttpClient's, so nothing derives from it.
namespace BestHTTP
{
	internal abstract class ConnectionBase
	{
	}
}
