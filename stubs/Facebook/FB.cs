// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, AccessToken, ILoginResult): there is
// no Facebook on this device. Init completes, no one is ever logged in, and a login attempt ends
// as cancelled, so the game stays on its title screen.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }

		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public class AccessToken
	{
		/// <summary>
		/// The signed-in user's token; always null, since no one signs in.
		/// </summary>
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }
	}

	internal class LoginResult : ILoginResult
	{
		public string Error { get; set; }

		public bool Cancelled { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// Reports the login as cancelled by the user: nothing signs in here.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null)
			{
				callback(new LoginResult { Cancelled = true });
			}
		}

		public static void LogOut()
		{
		}

		public static void ActivateApp()
		{
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
		}
	}
}
