/*
 * Serializable avatar view of a friend, tied to an account id, that lists its equipment and
 * passive skills.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class FriendAvatarInfo
    {
        public UInt64 accountId;
        public List<EquipInfo> equipments;
        public List<Skill> passives;
    }
}
