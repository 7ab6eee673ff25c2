/*
 * Serializable result of a finished expedition: the avatar, NPC, experience, gold and item reward.
 * The properties expose the raw int codes as DataCode.Value.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ExpeditionClearInfo
    {
        /// <summary>
        /// Only the value 1 counts as success in isSuccess; 0 or any other value counts as failure.
        /// </summary>
        public int success;
        public int expeditionCode;
        public int expeditionKey;
        public UInt64 avatarId;
        public int npcCode;
        public UInt64 exp;
        public UInt32 gold;
        public ItemInfo item;

        public DataCode.Value expeditionDataCode
        {
            get { return (DataCode.Value)expeditionCode; }
        }

        public DataCode.Value itemDataCode
        {
            get { return item.itemDataCode; }
        }

        public DataCode.Value npcDataCode
        {
            get { return (DataCode.Value)npcCode; }
        }

        public bool isSuccess()
        {
            return success == 1;
        }
    }
}
