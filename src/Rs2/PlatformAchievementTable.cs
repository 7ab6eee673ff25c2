/*
 * Builds the platform achievement table, adding one template per row under its achievement code; a
 * missing row array yields an empty table.
 */
#region

using Beebyte.Obfuscator;
using UnityEngine;

#endregion

namespace Rs2
{
    [Skip]
    public class PlatformAchievementTable : DataTableByDataCode<PlatformAchievementTable, PlatformAchievementTemplate>
    {
        public PlatformAchievementTable(Schemas.platform_achievement_table table)
            : base(table.platform_achievement_template?.Length ?? 0)
        {
            // The base capacity is already 0 for a missing array, so returning early leaves a
            // consistent empty table.
            if (table.platform_achievement_template == null)
                return;

            foreach (var entry in table.platform_achievement_template)
            {
                add(entry.achievement_code, new PlatformAchievementTemplate(entry));
            }
        }
    }
}
