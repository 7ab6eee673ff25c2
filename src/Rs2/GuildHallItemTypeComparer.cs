/*
 * Equality comparer for GuildHallItemType that compares values directly and hashes with the enum's
 * own hash.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Rs2 {
    public class GuildHallItemTypeComparer : IEqualityComparer<GuildHallItemType> {
        [DebuggerHidden]
        public GuildHallItemTypeComparer() {}

        [DebuggerHidden]
        public virtual bool Equals(GuildHallItemType x, GuildHallItemType y) {
            return x == y;
        }

        [DebuggerHidden]
        public virtual int GetHashCode(GuildHallItemType obj) {
            return obj.GetHashCode();
        }
    }
}
