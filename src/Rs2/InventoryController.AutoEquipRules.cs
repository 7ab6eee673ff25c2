/*
 * Declares a delegate that maps an inventory item to a game object, and an equality comparer for
 * auto-equip rule keys that compares them with == and hashes them with the key's own GetHashCode.
 */
using System.Collections.Generic;

using UnityEngine;

using Rs2.Protocol;

namespace Rs2
{
    public partial class InventoryController
    {
        public delegate GameObject InsertProc(InventoryItem item);

        private class AutoEquipRuleComparer : IEqualityComparer<AutoEquipRules>
        {
            public virtual bool Equals(AutoEquipRules x, AutoEquipRules y)
            {
                return x == y;
            }

            public virtual int GetHashCode(AutoEquipRules obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
