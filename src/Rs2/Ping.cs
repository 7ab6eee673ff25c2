/*
 * Chooses one of three ping sprite names from a ping value: lower values get Ping3.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
    public static class Ping
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getPingSpriteName(uint pingTime)
        {
            // Limits are exclusive: 80 gives "Ping2", and 200 gives "Ping1".
            if(pingTime < 80 )
            {
                return "Ping3";
            }

            if(pingTime < 200)
            {
                return "Ping2";
            }

            return "Ping1";
        }
	}
}
