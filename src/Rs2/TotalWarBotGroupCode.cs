/*
 * Packs a bot group number and a team number into one TotalwarBotGroup data code, and reads them
 * back out. The team is kept in the lowest three bits, the group sits in the bits above them, and
 * both are offset from that type's minimum code. A code of any other type reads back as 0.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Rs2;

namespace Rs2
{
    public static class TotalWarBotGroupCode
    {
        #region Public Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getBotGroupIndex(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.TotalwarBotGroup){
                return 0;
            }
            return ((int)value & 0xffffff) >> 3;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getBotTeamIndex(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.TotalwarBotGroup) {
                return 0;
            }
            return (int)value & 7;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value getTotalWarBotGroupCode(uint group, int team)
        {
            // For example, group 5 with team 2 gives the minimum code plus 40 plus 2. A team above
            // 7 would carry into the group bits and read back differently.
            return (DataCode.Value)((int)((uint)DataCode.getMinDataCode(CodeType.Value.TotalwarBotGroup) + (group<<3)) + team);
        }
        #endregion
    };
}
