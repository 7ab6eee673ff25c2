/*
 * Wraps one schema row for a single tower floor. The tower id and floor number are both decoded
 * from the row's tower code through TowerCode, so the code alone identifies the floor. The other
 * values are read from the row as they are stored.
 */
using System.Collections.Generic;
using Schemas;
using System.Runtime.CompilerServices;

namespace Rs2
{
    /// <summary>
    /// A plain holder filled by getMonsterInfos, carrying one monster code with its level and
    /// amount for a floor.
    /// </summary>
    public class TowerMonsterInfo
    {
        public DataCode.Value monsterCode;
        public ushort monsterLevel;
        public ushort monsterAmount;
    }

    public class TowerTemplate : BaseDataTemplate<tower_t>
    {
        #region Constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TowerTemplate(tower_t entry)
            : base(entry)
        {

        }
        #endregion

        #region Properties
        /// <summary>
        /// tower code
        /// </summary>
        public DataCode.Value towerCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.tower_code;
            }
        }

        /// <summary>
        /// This is not stored in the row. It is recomputed from tower_code on every read, and
        /// TowerTable uses it as its grouping key.
        /// </summary>
        public int towerID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return TowerCode.getTowerId((DataCode.Value)entry.tower_code);
            }
        }

        public int floor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return TowerCode.getFloor((DataCode.Value)entry.tower_code);
            }
        }

        /// <summary>
        /// TowerTable.hasEnableTower counts a floor as open when this limit is less than or equal
        /// to the level it is given.
        /// </summary>
        public ushort levelLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return entry.level_limit;
            }
        }

        public DataCode.Value sceneCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.scene_code;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Always returns exactly three entries in slot order 1, 2, 3, even for slots whose code or
        /// amount is empty, so callers must skip unused slots themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TowerMonsterInfo> getMonsterInfos()
        {
            List<TowerMonsterInfo> infos = new List<TowerMonsterInfo>();
            infos.Add(new TowerMonsterInfo { monsterCode = (DataCode.Value)entry.monster_1, monsterLevel = entry.monster_level_1, monsterAmount = entry.monster_amount_1 });
            infos.Add(new TowerMonsterInfo { monsterCode = (DataCode.Value)entry.monster_2, monsterLevel = entry.monster_level_2, monsterAmount = entry.monster_amount_2 });
            infos.Add(new TowerMonsterInfo { monsterCode = (DataCode.Value)entry.monster_3, monsterLevel = entry.monster_level_3, monsterAmount = entry.monster_amount_3 });
            return infos;
        }

        public DataCode.Value reward_code
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.reward_code;
            }
        }

        /// <summary>
        /// The lower and upper bounds of the reward amount for reward_code, read as stored. Nothing
        /// here checks that min is not above max.
        /// </summary>
        public uint reward_amount_min
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return entry.reward_value_min;
            }
        }

        public uint reward_amount_max
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return entry.reward_value_max;
            }
        }

        public DataCode.Value post_reward_code
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.post_reward_code;
            }
        }

        public uint post_reward_mag_power
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return entry.post_reward_mag_power;
            }
        }

        /// <summary>
        /// The time limit in seconds as stored in the row. A value of 0 is passed through
        /// unchanged.
        /// </summary>
        public uint timeLimitSec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return entry.time_limit_sec;
            }
        }
        #endregion
    }
}
