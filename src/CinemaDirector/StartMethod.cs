/*
 * Four start choices 0 to 3; OnStart, not None, is the zero default.
 */
namespace CinemaDirector
{
	public enum StartMethod
	{
		OnStart = 0,
		OnTrigger = 1,
		OnTriggerStayAndButtonDown = 2,
		None = 3
	}
}
