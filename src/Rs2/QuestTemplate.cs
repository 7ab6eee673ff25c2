/*
 * Wraps one quest row and exposes its code, target, follow-up quest, two reward item and amount
 * pairs, and shortcut as typed values.
 */
using UnityEngine;

namespace Rs2
{
    public class QuestTemplate : BaseDataTemplate<Schemas.quest_t>
    {
        // Constructors

        public QuestTemplate(Schemas.quest_t entry) : base(entry) { }

        // Inspectors

        public DataCode.Value questCode { get { return (DataCode.Value)entry.quest_code; } }
        public short targetType { get { return entry.target_type; } }
        public uint target_value { get { return entry.target_value; } }
        public DataCode.Value nextQuest { get { return (DataCode.Value)entry.next_quest; } }
        public DataCode.Value rewardItem_1 { get { return (DataCode.Value)entry.reward_item_1; } }
        public uint rewardAmount_1 { get { return entry.reward_amount_1; } }
		public DataCode.Value rewardItem_2 { get { return (DataCode.Value)entry.reward_item_2; } }
		public uint rewardAmount_2 { get { return entry.reward_amount_2; } }

		/// <summary>
		/// The raw shortcut value is cast directly, so an unlisted number becomes an unnamed
		/// ShortCutType instead of throwing.
		/// </summary>
		public ShortCutType shortcutType { get { return (ShortCutType) entry.shortcut; } }
    }
}
