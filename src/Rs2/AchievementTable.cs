/*
 * Builds an achievement lookup keyed by achievement code from the schema table, then turns every
 * template into an AchievementInfo flagged as cleared or not. A null template array leaves the
 * table empty, so getList adds nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class AchievementTable : DataTableByDataCode<AchievementTable, AchievementTemplate>
    {
        public AchievementTable(Schemas.achievement_table table)
            : base(table.achievement_template?.Length ?? 0)
        {
            if (table.achievement_template == null)
                return;

            foreach (var entry in table.achievement_template)
            {
                add(entry.achievement_code, new AchievementTemplate(entry));
            }
        }

        /// <summary>
        /// Each entry is added with Dictionary.Add, so outList must not already hold any of these
        /// codes, or an ArgumentException is thrown. clearList must be non-null even when nothing
        /// is cleared.
        /// </summary>
        public void getList(HashSet<DataCode.Value> clearList, Dictionary<DataCode.Value, AchievementInfo> outList)
        {
            var em = _map.GetEnumerator();
            while (em.MoveNext())
            {
                KeyValuePair<DataCode.Value, AchievementTemplate> item = em.Current;
                // A code counts as cleared only when it appears in clearList.
                bool isClear = clearList.Contains(item.Key);
                AchievementInfo templateInfo = new AchievementInfo(item.Value.entry, isClear);

                outList.Add(item.Key, templateInfo);
            }
        }
    }
}
