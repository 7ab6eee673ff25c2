/*
 * Request data for moving a player: avatar id plus target coordinates. avatarId exposes aid, and
 * getPosition rebuilds the coordinates as a Vector3.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2.Protocol
{
    /// <summary>
    /// Request Move Player
    /// </summary>
    [Serializable]
    public class MoveTo
    {
        public UInt64 aid;
        public float x;
        public float y;
        public float z;

        public UInt64 avatarId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return aid;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3 getPosition()
        {
            return new Vector3(x, y, z);
        }
    }
}
