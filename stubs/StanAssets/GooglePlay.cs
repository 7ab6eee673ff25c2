// Stand-in for Stan's Android Native Google Play services (GooglePlayConnection, GooglePlayManager,
// GooglePlusAPI, GoogleCloudMessageService, AN_GMSGeneralProxy): there is no Google Play on this
// device, so no one is signed in: a connect attempt reports CANCELED, no player or auth code ever
// arrives, and no push registration id is given.
using System;

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static event Action ActionPlayerConnected;
	public static event Action ActionPlayerDisconnected;
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	/// <summary>
	/// Whether a player is connected; never, here.
	/// </summary>
	public static bool CheckState()
	{
		return false;
	}

	public void Connect()
	{
		var result = new GooglePlayConnectionResult();
		result.code = GP_ConnectionResultCode.CANCELED;
		if (ActionConnectionResultReceived != null)
		{
			ActionConnectionResultReceived(result);
		}
	}

	public void Disconnect()
	{
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static event Action<GooglePlayResult, string> ActionServerAuthCodeLoaded;

	/// <summary>
	/// The signed-in player; null, since no one signs in.
	/// </summary>
	public GooglePlayerTemplate player
	{
		get { return null; }
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
	}

	public void UnlockAchievementById(string achievementId)
	{
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
	}
}

public class GooglePlusAPI : SA_Singleton<GooglePlusAPI>
{
	public void ClearDefaultAccount()
	{
	}
}

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
	/// <summary>
	/// The push registration id; null, since there is no push service to register with.
	/// </summary>
	public string registrationId
	{
		get { return null; }
	}

	public void Init()
	{
	}

	public void RgisterDevice()
	{
	}
}

public static class AN_GMSGeneralProxy
{
	public static void signOut()
	{
	}

	public static void GetGamesServerAuthCode(string serverClientId)
	{
	}
}
