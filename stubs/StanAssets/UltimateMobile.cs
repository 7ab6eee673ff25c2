// Stand-in for Stan's Ultimate Mobile services (UM_GameServiceManager, UM_NotificationController,
// UltimateMobileSettings): no game service is signed in, so no score is known and no UI opens;
// local notifications are held as scheduled until cancelled.
using System.Collections.Generic;

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	public void ShowAchievementsUI()
	{
	}

	public void ShowLeaderBoardsUI()
	{
	}

	/// <summary>
	/// The player's score on a leaderboard; null, since no scores were loaded from a service.
	/// </summary>
	public UM_Score GetCurrentPlayerScore(string leaderboardId, UM_TimeSpan span = UM_TimeSpan.ALL_TIME, UM_CollectionType collection = UM_CollectionType.GLOBAL)
	{
		return null;
	}
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
	private readonly Dictionary<int, string> _scheduled = new Dictionary<int, string>();
	private int _lastId;

	/// <summary>
	/// Holds the notification as scheduled and gives its id.
	/// </summary>
	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		_lastId++;
		_scheduled[_lastId] = title + "\n" + message;
		return _lastId;
	}

	public void CancelLocalNotification(int id)
	{
		_scheduled.Remove(id);
	}
}

public class UltimateMobileSettings
{
	private static UltimateMobileSettings _instance;

	private readonly List<UM_Leaderboard> _leaderboards = new List<UM_Leaderboard>();

	public static UltimateMobileSettings Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UltimateMobileSettings();
			}
			return _instance;
		}
	}

	public void AddLeaderboard(UM_Leaderboard leaderboard)
	{
		_leaderboards.Add(leaderboard);
	}
}
