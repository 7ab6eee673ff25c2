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

        /// <summary>
        /// A runtime event made from each row, in the list's order; a reply without a list gives
        /// an empty one.
        /// </summary>
        public List<GameEvent> eventList
        {
            get
            {
                List<GameEvent> events = new List<GameEvent>();
                if (this.list != null)
                {
                    for (int i = 0; i < this.list.Count; ++i)
                    {
                        events.Add(new GameEvent(this.list[i]));
                    }
                }
                return events;
            }
        }
    }
}
