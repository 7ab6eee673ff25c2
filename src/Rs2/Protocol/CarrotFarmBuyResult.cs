/*
 * Serializable result of buying a carrot field: the field number and its cost.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class CarrotFarmBuyResult
    {
        public byte fieldNumber;
        public int cost;
    }
}
