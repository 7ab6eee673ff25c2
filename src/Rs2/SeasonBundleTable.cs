/*
 * Loads season bundle rows into templates keyed by season_bundle_code; a missing template array
 * leaves the table empty.
 */
using UnityEngine;
using Schemas;
using Rs2;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
    public class SeasonbundleTable : DataTableByDataCode<SeasonbundleTable, SeasonBundleTemplate>
    {
        public SeasonbundleTable(Schemas.season_bundle_table table)
            : base(table.season_bundle_template?.Length ?? 0)
        {
            if (table.season_bundle_template == null)
                return;

            foreach (var entry in table.season_bundle_template)
            {
                add(entry.season_bundle_code, new SeasonBundleTemplate(entry));
            }
        }
    }
}
