// Stand-in for BestHTTP's HTTPRequestStates: the life cycle of a request; every value from Finished on is final.
namespace BestHTTP
{
	public enum HTTPRequestStates
	{
		Initial,
		Queued,
		Processing,
		Finished,
		Error,
		Aborted,
		ConnectionTimedOut,
		TimedOut
	}
}
