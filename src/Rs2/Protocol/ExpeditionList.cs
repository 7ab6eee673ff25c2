/*
 * Serializable wrapper that carries the list of expedition records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ExpeditionList
    {
        public List<ExpeditionInfo> expeditions;
    }
}
