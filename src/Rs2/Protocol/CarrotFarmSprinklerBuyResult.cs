/*
 * Serializable result of a sprinkler purchase: its type, the cost and a total.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class CarrotFarmSprinklerBuyResult
    {
        public SprinklerBuyType type;
        public int cost;
        public int total;
    }
}
