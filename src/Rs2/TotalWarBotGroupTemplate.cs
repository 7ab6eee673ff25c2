/*
 * Wraps one schema row for a total war bot group and exposes its columns as typed values. Code
 * columns are cast to data codes and the other columns are returned as is. Up to five supporter
 * codes can also be walked by a zero-based index.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Rs2;

namespace Rs2
{
    public class TotalWarBotGroupTemplate : BaseDataTemplate<Schemas.totalwar_bot_group_t>
    {
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TotalWarBotGroupTemplate(Schemas.totalwar_bot_group_t entry)
            : base(entry)
        {
        }

        #endregion
        #region Public Properties
        public DataCode.Value totalWarBotGroupCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (DataCode.Value) entry.totalwar_bot_group_code;    
               }
        }
        
        /// <summary>
        /// TotalWarBotGroupTable records groupIndex under this value, so a difficulty lookup
        /// returns the groupIndex of the last row read with that difficulty.
        /// </summary>
        public byte groupDiffculty {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.bot_group_difficulty;    
               }
        }
        
        public uint groupIndex {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.bot_group_index;    
               }
        }

        /// <summary>
        /// This is the raw team byte. TotalWarBotGroupCode keeps a team in only three bits, so only
        /// values 0 to 7 round-trip through a code.
        /// </summary>
        public byte teamIndex {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.bot_team;
            }
        }

        /// <summary>
        /// Each supporter property casts its column straight to a data code with no check, so it
        /// can hold Invalid or any other value the row stores.
        /// </summary>
        public DataCode.Value supporter1 {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.team_supporter_1;
            }
        }
        
        public DataCode.Value supporter2 {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.team_supporter_2;
            }
        }

        public DataCode.Value supporter3 {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.team_supporter_3;
            }
        }
        
        public DataCode.Value supporter4 {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.team_supporter_4;
            }
        }

        public DataCode.Value supporter5 {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DataCode.Value)entry.team_supporter_5;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataCode.Value getBotSupporterDataCode(int index)
        {
            // Index 0 maps to supporter1, up to index 4 for supporter5. Any other index, negatives
            // included, returns Invalid, so callers can loop from 0 to 4.
            switch (index) { 
                case 0:
                    return supporter1;
                case 1:
                    return supporter2;
                case 2:
                    return supporter3;
                case 3:
                    return supporter4;
                case 4:
                    return supporter5;
                default:
                    return DataCode.Value.Invalid;
            };
        }
        #endregion
    }
}
