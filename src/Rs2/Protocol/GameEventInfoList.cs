namespace Rs2.Protocol
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Wrapper holding the event list, since a serializer needs an object root rather than a bare
    /// list.
    /// </summary>
    [Serializable]
    public class GameEventInfoList
    {
        public List<GameEventInfo> list;
    }
}
