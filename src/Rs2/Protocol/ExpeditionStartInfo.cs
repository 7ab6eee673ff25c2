/*
 * Serializable wrapper that holds a single expedition record.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ExpeditionStartInfo
    {
        public ExpeditionInfo expedition;
    }
}
