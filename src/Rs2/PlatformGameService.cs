/*
 * Gates achievement and leaderboard actions on the GoogleService sign-in state. The UI,
 * achievement and score methods return silently unless isAuthenticated is true.
 * retryConnectPlatform is the only method that tries to link a platform when not signed in.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class PlatformGameService
	{
		private PlatformAchievementController _achievementController;

		private PlatformLeaderboardController _laderboardController;

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void retryConnectPlatform(Action callback)
		{
			if (isAuthenticated()) {
				// Already signed in, so the callback runs at once and no linking is attempted.
				callback();
				return;
			}
			PlatFormService.linkDefaultPlatform(callback);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void showAchievementUI()
		{
			if (isAuthenticated()) {
				SA_Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void showLeaderboardUI()
		{
			if (isAuthenticated()) {
				SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void updateAchievement(params PlatformAchievementType[] args)
		{
			if (!isAuthenticated()) {
				return;
			}
			for (int i = 0; i < args.Length; i++) {
				_achievementController.updateAchievement(args[i]);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public void leaderboardSubmitScore(LeaderboardType type, int score)
		{
			if (!isAuthenticated()) {
				return;
			}
			UM_Score uM_Score = _laderboardController.getCurrentScore(type);
			if (uM_Score == null) {
				return;
			}
			// Adds to the stored total rather than replacing it: a stored 1200 plus a score of 50
			// submits 1250. When no current score is known, nothing is sent.
			_laderboardController.leaderboardSubmitScore(type, (int)uM_Score.LongScore + score);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool isAuthenticated()
		{
			return MonoSingleton<GoogleService>.instance.isAuthenticated;
		}
	}
}
