/*
 * Turns a zero-based supporter index into a TotalwarBotSupporter data code by adding it to that
 * type's minimum code. For example, index 3 gives the minimum code plus 3.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Rs2;

namespace Rs2
{
    public static class TotalWarBotSupporterCode
    {
        #region Public Methods
        /// <summary>
        /// return data code of total war bot supporter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value getTotalWarBotSupporterCode(int index)
        {
            return (DataCode.Value)((int) DataCode.getMinDataCode(CodeType.Value.TotalwarBotSupporter) + index);
        }
        #endregion
    };
}
