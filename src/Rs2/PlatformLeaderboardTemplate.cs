/*
 * Wraps one platform leaderboard row, giving its leaderboard code, its leaderboard type, and the
 * store leaderboard identifier for the platform the game is running on.
 */
#region

using UnityEngine;
using Schemas;

#endregion

namespace Rs2
{
    public class PlatformLeaderboardTemplate : BaseDataTemplate<platform_leaderboard_t>
    {
        #region Methods

        public PlatformLeaderboardTemplate(platform_leaderboard_t entry) : base(entry)
        {
        }

        #endregion

        #region Properties

        public DataCode.Value leaderboardCode
        {
            get { return (DataCode.Value)entry.leaderboard_code; }
        }

        /// <summary>
        /// The raw leaderboard type is cast without a range check, so an unknown number gives an
        /// unnamed enum value.
        /// </summary>
        public LeaderboardType targetType
        {
            get { return (LeaderboardType)entry.leaderboard_type; }
        }

        /// <summary>
        /// Returns ios_code_433 only when running as an iPhone player; every other platform, the
        /// editor included, gets aos_code_433.
        /// </summary>
        public string platformLeaderboardCode
        {
            get
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return entry.ios_code_433;
                }

                return entry.aos_code_433;
            }
        }

        #endregion
    }
}
