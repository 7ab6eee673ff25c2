/*
 * Request data for an evade: avatar id, angle and a backward flag, with avatarId exposing aid
 * under a longer name.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    /// <summary>
    /// Request Evade
    /// </summary>
    [Serializable]
    public class Evade
    {
        public UInt64 aid;
        public int angle;
        public bool backward;

        public UInt64 avatarId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return aid;
            }
        }
    }
}
