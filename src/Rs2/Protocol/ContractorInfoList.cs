/*
 * Serializable wrapper that carries a list of contractor records.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ContractorInfoList
    {
        public List<ContractorInfo> list;
    }
}
