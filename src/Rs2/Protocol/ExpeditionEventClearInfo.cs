/*
 * Serializable reward for a cleared expedition event: gold plus an item or a prefix scroll, whose
 * code itemDataCode resolves.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ExpeditionEventClearInfo
    {
        public int expeditionCode;
        public int expeditionKey;
        public sbyte eventNumber;
        public ExpeditionEventType eventType;

        public UInt32 gold;

        public ItemBase item;
        public PrefixScroll prefix;

        public DataCode.Value expeditionDataCode
        {
            get { return (DataCode.Value)expeditionCode; }
        }

        public DataCode.Value itemDataCode
        {
            get
            {
                // The item wins whenever DataCode.isValid accepts its code. Otherwise the prefix
                // scroll's code is returned, even if that code is not valid either.
                if (DataCode.isValid(item.itemDataCode))
                    return item.itemDataCode;

                return prefix.itemDataCode;
            }
        }
    }
}
