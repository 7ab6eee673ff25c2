/*
 * Loads selection rows keyed by selection_code and also sorts them into lists by group index, so
 * all entries of a group can be fetched together.
 */
using System.Collections.Generic;
using UnityEngine;
using Schemas;
using Rs2;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
    public class SelectionTable : DataTableByDataCode<SelectionTable, SelectionTemplate>
    {
        #region Data

        /// <summary>
        /// Each list holds a group's templates in row order.
        /// </summary>
        private Dictionary<int, List<SelectionTemplate>> _groups;
        #endregion

        public SelectionTable(Schemas.selection_table table)
            : base(table.selection_template?.Length ?? 0)
        {
            this._groups = new Dictionary<int, List<SelectionTemplate>>();

            if (table.selection_template == null)
                return;

            foreach (var entry in table.selection_template)
            {
                var template = new SelectionTemplate(entry);
                add(entry.selection_code, template);
                this.addToGroup(template);
            }
        }

        #region 그룹군 세팅
        /// <summary>
        /// Returns null, not an empty list, for a group index with no rows.
        /// </summary>
        public List<SelectionTemplate> getGroup(int groupIndex)
        {
            if (!this._groups.ContainsKey(groupIndex))
            {
                return null;
            }
            return this._groups[groupIndex];
        }
        #endregion
        /// <summary>
        /// Appends to the group's list, creating that list on the group's first template.
        /// </summary>
        private void addToGroup(SelectionTemplate entry)
        {
            List<SelectionTemplate> list = null;
            if (this._groups.TryGetValue(entry.groupIndex, out list))
            {
                list.Add(entry);
                return;
            }
            list = new List<SelectionTemplate>();
            list.Add(entry);
            this._groups.Add(entry.groupIndex, list);
        }
    }
}
