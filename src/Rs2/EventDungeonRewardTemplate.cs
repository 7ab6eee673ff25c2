/*
 * Wraps one event dungeon reward row, exposing the dungeon it belongs to and its event payment
 * code, both cast to DataCode.Value.
 */
using Beebyte.Obfuscator;
using Rs2;
using Schemas;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class EventDungeonRewardTemplate : BaseDataTemplate<Schemas.event_dungeon_reward_group_t>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventDungeonRewardTemplate(Schemas.event_dungeon_reward_group_t entry) : base(entry) { }
        public DataCode.Value dungeonCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)entry.event_dungeon_code; }
        }
        public DataCode.Value rewardCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)entry.event_payment_code; }
        }
    }
}
