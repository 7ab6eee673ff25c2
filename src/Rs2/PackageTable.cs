/*
 * Loads package templates keyed by package code and hands callers a fresh list of all of them, so
 * adding to or removing from that list leaves the table's own collection untouched.
 */
using Beebyte.Obfuscator;
using Schemas;
using System.Collections.Generic;

namespace Rs2
{
    /// <summary>
    /// 패키지 테이블 :
    /// </summary>
    [Skip]
    public class PackageTable : DataTableByDataCode<PackageTable, PackageTemplate>
    {
        public PackageTable(Schemas.package_table table)
            : base(table.package_template?.Length ?? 0)
        {
            // A null array yields an empty table.
            if (table.package_template == null)
                return;

            foreach (var entry in table.package_template)
            {
                add(entry.package_code, new PackageTemplate(entry));
            }
        }

        public List<PackageTemplate> getAll()
        {
            var list = new List<PackageTemplate>();
            list.AddRange(templates);
            return list;
        }
    }
}
