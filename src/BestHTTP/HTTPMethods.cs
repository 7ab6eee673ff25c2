/*
 * Request methods stored as a byte, numbered 0 to 6, with Get at zero.
 */
namespace BestHTTP
{
	public enum HTTPMethods : byte
	{
		Get = 0,
		Head = 1,
		Post = 2,
		Put = 3,
		Delete = 4,
		Patch = 5,
		Merge = 6
	}
}
