/*
 * Three authentication kinds numbered 0 to 2; Unknown, at zero, is the default.
 */
namespace BestHTTP.Authentication
{
	public enum AuthenticationTypes
	{
		Unknown = 0,
		Basic = 1,
		Digest = 2
	}
}
