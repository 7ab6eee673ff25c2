/*
 * Wraps one schema row for a total war target and exposes its code, difficulty and win reward,
 * plus the icon name and label for its difficulty. Each value is read straight from the row, and
 * code columns are only cast to data codes.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Rs2;

namespace Rs2
{
    public class TotalWarTargetTemplate : BaseDataTemplate<Schemas.totalwar_target_t>
    {
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TotalWarTargetTemplate(Schemas.totalwar_target_t entry)
            : base(entry)
        {
        }

        #endregion
        #region Public Properties
        public DataCode.Value totalWarTargetCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (DataCode.Value) entry.totalwar_target_code;    
               }
        }

        public byte targetDifficulty {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.target_difficulty;    
               }
        }
        
        /// <summary>
        /// Read from the row's win_reward_type column and cast to a data code. winRewardAmount
        /// holds the matching quantity.
        /// </summary>
        public DataCode.Value winRewardItem {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (DataCode.Value) entry.win_reward_type;    
               }
        }
        
        public uint winRewardAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.win_reward_amount;    
               }
        }

        public string targetDifficultyIcon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.target_difficulty_icon_name;    
               }
        }

        /// <summary>
        /// Comes from the icon label column, not the icon name column that targetDifficultyIcon
        /// reads.
        /// </summary>
        public string targetDifficultyLabel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return entry.target_difficulty_icon_label;
            }
        }
        #endregion
    }
}
