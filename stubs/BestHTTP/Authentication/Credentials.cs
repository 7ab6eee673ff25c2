// Stand-in for BestHTTP's Credentials: a user name and password (used here for proxy authentication).
namespace BestHTTP.Authentication
{
	public sealed class Credentials
	{
		public string UserName { get; private set; }

		public string Password { get; private set; }

		public Credentials(string userName, string password)
		{
			UserName = userName;
			Password = password;
		}
	}
}
