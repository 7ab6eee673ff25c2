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
        /// <summary>
        /// Returns a copy, so callers can sort or change the list without touching the table.
        /// </summary>
        public List<PackageTemplate> getAll()
        {
            var list = new List<PackageTemplate>();
            list.AddRange(templates);
            return list;
        }
    }
}
