/*
 * Wraps one achievement schema row and exposes its raw columns under typed game names, with no
 * validation or stored state of its own.
 */
using UnityEngine;

namespace Rs2
{
    public class AchievementTemplate : BaseDataTemplate<Schemas.achievement_t>
    {
        public DataCode.Value achievementCode
        {
            get
            {
                return (DataCode.Value)entry.achievement_code;
            }
        }

        public byte targetType
        {
            get
            {
                return entry.target_type;
            }
        }

        /// <summary>
        /// The target value comes from check_value1; the target count comes from check_value2.
        /// </summary>
        public uint target_value
        {
            get
            {
                return entry.check_value1;
            }
        }

        public uint target_count
        {
            get
            {
                return entry.check_value2;
            }
        }

        /// <summary>
        /// stat_type is cast straight to the enum, so a number the enum does not define passes
        /// through unchecked.
        /// </summary>
        public AchievementBonusType bonusType
        {
            get
            {
                return (AchievementBonusType)entry.stat_type;
            }
        }

        public int bonusValue
        {
            get
            {
                return (int)entry.stat_value;
            }
        }

        public AchievementTemplate(Schemas.achievement_t entry)
            : base(entry)
        {
        }
    }
}
