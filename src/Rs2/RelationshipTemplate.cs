/*
 * Wraps one relationship row and exposes its code, an NPC count, five NPC group and index pairs,
 * and the bonus it grants as a type and value.
 */
using UnityEngine;

namespace Rs2
{
    public class RelationshipTemplate : BaseDataTemplate<Schemas.relationship_t>
    {
        // Constructors
        public RelationshipTemplate(Schemas.relationship_t entry) : base(entry) { }

        // Inspectors
        public DataCode.Value relationshipCode { get { return (DataCode.Value)entry.relationship_code; } }
        public uint npcCount { get { return entry.npc_count; } }
        /// <summary>
        /// Groups are cast to int, while indexes are returned as stored. Pair n reads npc_group_n
        /// and npc_index_n.
        /// </summary>
        public int npcGroup1 { get { return (int)entry.npc_group_1; } }
        public int npcIndex1 { get { return entry.npc_index_1; } }
        public int npcGroup2 { get { return (int)entry.npc_group_2; } }
        public int npcIndex2 { get { return entry.npc_index_2; } }
        public int npcGroup3 { get { return (int)entry.npc_group_3; } }
        public int npcIndex3 { get { return entry.npc_index_3; } }
        public int npcGroup4 { get { return (int)entry.npc_group_4; } }
        public int npcIndex4 { get { return entry.npc_index_4; } }
        public int npcGroup5 { get { return (int)entry.npc_group_5; } }
        public int npcIndex5 { get { return entry.npc_index_5; } }
        /// <summary>
        /// stat_type is cast directly, so a number with no AchievementBonusType member gives an
        /// unnamed enum value.
        /// </summary>
        public AchievementBonusType bonusType { get { return (AchievementBonusType)entry.stat_type; } }
        public int bonusValue { get { return (int)entry.stat_value; } }
    }
}
