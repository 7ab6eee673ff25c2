// Stand-in for Stan's iOS Native and Mobile Native Pop Ups parts (IOSNativeSettings,
// GameCenterManager, MNP_PlatformSettings, MNAndroidNative): there is no Game Center and no native
// pop-up here; achievement progress reported is held, and the settings keep their defaults.
using System.Collections.Generic;

public class IOSNativeSettings
{
	private static IOSNativeSettings _instance;

	public bool UsePPForAchievements = false;
	public bool DisablePluginLogs = false;

	public static IOSNativeSettings Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new IOSNativeSettings();
			}
			return _instance;
		}
	}
}

public static class GameCenterManager
{
	private static readonly Dictionary<string, float> _achievementProgress = new Dictionary<string, float>();

	public static float GetAchievementProgress(string id)
	{
		float progress;
		return _achievementProgress.TryGetValue(id, out progress) ? progress : 0f;
	}

	public static void SubmitAchievement(float percent, string achievementId)
	{
		_achievementProgress[achievementId] = percent;
	}

	public static void ReportScore(long score, string leaderboardId)
	{
	}
}

public class MNP_PlatformSettings
{
	private static MNP_PlatformSettings _instance;

	public MNAndroidDialogTheme AndroidDialogTheme = MNAndroidDialogTheme.ThemeDeviceDefaultDark;

	public static MNP_PlatformSettings Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new MNP_PlatformSettings();
			}
			return _instance;
		}
	}
}

public static class MNAndroidNative
{
	public static void ShowPreloader(string title, string message, MNAndroidDialogTheme theme)
	{
	}

	public static void HidePreloader()
	{
	}
}
