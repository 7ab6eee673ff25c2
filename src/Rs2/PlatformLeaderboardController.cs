/*
 * Submits scores to platform leaderboards and reads the player's current score. A LeaderboardType
 * is resolved to a platform leaderboard code through PlatformLeaderboardTable. Scores go to Google
 * Play on Android or Game Center on iOS, and reads go through UM_GameServiceManager.
 */
using UnityEngine;

namespace Rs2
{
    public class PlatformLeaderboardController 
    {
        /// <summary>
        /// 리더보드 점수 제출
        /// </summary>
        public void leaderboardSubmitScore(LeaderboardType type, int score)
        {
            string id = getLeaderboardID(type);
            // An empty id means no template has this type, so no score is submitted.
            if (id != string.Empty)
                leaderboardSubmitScore(id, score);
        }
        public UM_Score getCurrentScore(LeaderboardType type)
        {
            return getCurrentScore(getLeaderboardID(type));
        }

        private UM_Score getCurrentScore(string leaderboardid)
        {
            // Asks for the player's all-time score in the global collection.
            return UM_GameServiceManager.Instance.GetCurrentPlayerScore(leaderboardid, UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
        }

        private void leaderboardSubmitScore(string leadboardid, int score)
        {
            var platform = Application.platform;
            // Only Android and iPhone submit; other platforms ignore the score.
            switch (platform)
            {
                case RuntimePlatform.Android:
                    GooglePlayManager.Instance.SubmitScoreById(leadboardid, score);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    GameCenterManager.ReportScore(score, leadboardid);
                    break;
            }
        }

        private string getLeaderboardID(LeaderboardType type)
        {
            var enumerator = PlatformLeaderboardTable.instance.templates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var template = enumerator.Current;
                // The first template with a matching type wins, and any later templates with the
                // same type are never reached.
                if(template.targetType == type)
                    return template.platformLeaderboardCode;
            }
            return string.Empty;
        }
        
        private void createUMLeaderboard()
        {
            var enumerator = PlatformLeaderboardTable.instance.templates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var template = enumerator.Current;
                // Each template becomes one UM_Leaderboard that uses the same code as its generic,
                // iOS and Android id.
                var leaderboard = new UM_Leaderboard();
                leaderboard.id = template.platformLeaderboardCode;
                leaderboard.IOSId = template.platformLeaderboardCode;
                leaderboard.AndroidId = template.platformLeaderboardCode;
                UltimateMobileSettings.Instance.AddLeaderboard(leaderboard);
            }   
        }
    }
}
