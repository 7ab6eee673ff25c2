/*
 * Serializable notice of a retired expedition: its key, avatar and NPC, with the NPC code cast to
 * DataCode.Value.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ExpeditionRetireInfo
    {
        public int expeditionKey;
        public UInt64 avatarId;
        public int npcCode;

        public DataCode.Value npcDataCode
        {
            get { return (DataCode.Value)npcCode; }
        }
    }
}
