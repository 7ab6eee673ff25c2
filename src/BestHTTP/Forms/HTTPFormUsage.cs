/*
 * Four form encodings numbered 0 to 3; Automatic, at zero, is the default.
 */
namespace BestHTTP.Forms
{
	public enum HTTPFormUsage
	{
		Automatic = 0,
		UrlEncoded = 1,
		Multipart = 2,
		Unity = 3
	}
}
