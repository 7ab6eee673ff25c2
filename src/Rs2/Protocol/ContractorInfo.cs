/*
 * Serializable state of one contractor: its data code, grade, level, experience, expedition value
 * and card count.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ContractorInfo
    {
        public DataCode.Value contractorId;
        public byte grade;
        public ushort level;
        public uint exp;
        public short expedition;
        public ushort cardCount;
    }
}
