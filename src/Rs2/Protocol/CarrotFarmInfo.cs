/*
 * Serializable snapshot of a carrot farm: its purchase state plus one info entry per field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class CarrotFarmInfo
    {
        public CarrotFarmPurchase purchases;
        public List<CarrotFieldInfo> fields;
    }
}
