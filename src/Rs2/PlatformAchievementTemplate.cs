/*
 * Wraps one platform achievement row, giving its achievement code, the kind of target it tracks,
 * the value to check against, and the store achievement identifier for the platform the game is
 * running on.
 */
#region

using UnityEngine;

#endregion

namespace Rs2
{
    public class PlatformAchievementTemplate : BaseDataTemplate<Schemas.platform_achievement_t>
    {
        #region Methods

        public PlatformAchievementTemplate(Schemas.platform_achievement_t entry) : base(entry)
        {
        }

        #endregion

        #region Properties

        public DataCode.Value achievementCode
        {
            get { return (DataCode.Value) entry.achievement_code; }
        }

        /// <summary>
        /// The raw target type is cast without a range check, so an unknown number gives an unnamed
        /// enum value.
        /// </summary>
        public PlatformAchievementType targetType
        {
            get { return (PlatformAchievementType) entry.target_type; }
        }

        public uint checkValue
        {
            get { return entry.check_value; }
        }

        /// <summary>
        /// Returns ios_code_433 only when running as an iPhone player; every other platform, the
        /// editor included, gets aos_code_433.
        /// </summary>
        public string platformAchievementCode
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
