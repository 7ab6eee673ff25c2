/*
 * Serializable wrapper whose only field is a list of ItemInfo entries.
 */
namespace Rs2.Protocol
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class costumeFromServer
    {
        public List<ItemInfo> list;
    }
}
