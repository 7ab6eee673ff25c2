/*
 * Loads quest rows into a table keyed by quest code. It answers lookups by scanning every loaded
 * template: the first quest of a given type, the type of a given quest code, and all quests whose
 * type value is 10.
 */
using System.Collections.Generic;

namespace Rs2
{
    [Beebyte.Obfuscator.Skip]
    public class QuestTable : DataTableByDataCode<QuestTable, QuestTemplate>
    {
        public QuestTable(Schemas.quest_table table)
            : base(table.quest_template?.Length ?? 0)
        {
            if (table.quest_template == null)
                return;

            foreach (var entry in table.quest_template)
            {
                add(entry.quest_code, new QuestTemplate(entry));
            }
        }


        /// <summary>
        /// Returns the first template whose quest_type equals the given value, or null if none
        /// does. Dictionary enumeration order is not specified, so when several rows share that
        /// type, which one is returned is not fixed.
        /// </summary>
        public QuestTemplate getJobChangeQuest(QuestType jobChangeQuestType)

        {
            using (var enumerator = _map.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var pair = enumerator.Current;

                    var template = pair.Value;

                    if ((byte) jobChangeQuestType == template.entry.quest_type)
                    {
                        return template;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the whole table instead of a keyed lookup, and a code not in the table gives
        /// QuestType.None.
        /// </summary>
        public QuestType getQuestType(DataCode.Value questCode)

        {
            using (var enumerator = _map.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var pair = enumerator.Current;

                    var template = pair.Value;
                    if (questCode == template.questCode)
                        return (QuestType) template.entry.quest_type;
                }
            }
            return QuestType.None;
        }

        // 이벤트 퀘스트
        public List<QuestTemplate> getEventQuest()
        {
            // Count / 3 is only a starting capacity, and the list grows past it as needed. An
            // empty table gives capacity 0.
            List<QuestTemplate> eventQuestTemplateList = new List<QuestTemplate>(_map.Count / 3);

            int iAttendanceEvent = 10;

            using (Dictionary<DataCode.Value, QuestTemplate>.Enumerator enumerator = _map.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    QuestTemplate template = enumerator.Current.Value;
                    if (iAttendanceEvent == (int)template.entry.quest_type)
                    {
                        eventQuestTemplateList.Add(template);
                    }
                }
            }

            return eventQuestTemplateList;
        }
    }
}
