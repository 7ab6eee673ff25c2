/*
 * Wraps breakable entity rows and derives their entity type from the entity code rather than from
 * a stored column. The breakable and openable checks both rely on that derived type. The table
 * indexes rows by entity code. It also offers a linear search by asset name for callers that know
 * only the spawned asset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class BreakableEntityTemplate : BaseDataTemplate<Schemas.breakable_entity_t>
    {
        public DataCode.Value breakableEntityCode
        {
            get
            {
                return (DataCode.Value)entry.breakable_entity_code;
            }
        }

        /// <summary>
        /// The type is worked out again from the code on every read and is never cached, so reads
        /// in a hot loop repeat the decoding.
        /// </summary>
        public BreakableEntityType.Value breakableEntityType
        {
            get
            {
                BreakableEntityType.Value type = BreakableEntityCode.getBreakableEntityType(breakableEntityCode);

                return type;
            }
        }

        /// <summary>
        /// isBreakable and isOpenable are separate checks on the same derived type; this code does
        /// not make them mutually exclusive.
        /// </summary>
        public bool isBreakable
        {
            get
            {
                return BreakableEntityType.isBreakable(breakableEntityType);
            }
        }

        public bool isOpenable
        {
            get
            {
                return BreakableEntityType.isOpenable(breakableEntityType);
            }
        }

        public BreakableEntityTemplate(Schemas.breakable_entity_t entry)
            : base(entry)
        {
        }
    }

    public class BreakableEntityTable : DataTableByDataCode<BreakableEntityTable, BreakableEntityTemplate>
    {
        /// <summary>
        /// A null template array leaves the table empty, and getTemplateByAssetName then returns
        /// null for every name.
        /// </summary>
        public BreakableEntityTable(Schemas.breakable_entity_table table)
            : base(table.breakable_entity_template?.Length ?? 0)
        {
            if (table.breakable_entity_template == null)
                return;

            foreach (var entry in table.breakable_entity_template)
            {
                add(entry.breakable_entity_code, new BreakableEntityTemplate(entry));
            }
        }

        /// <summary>
        /// 에셋이름으로 테이블 찾음
        /// </summary>
        public BreakableEntityTemplate getTemplateByAssetName(string assetName)
        {
            // Scans all templates in enumeration order and returns the first whose asset_name
            // equals assetName with ordinal, case-sensitive string equality. When names repeat,
            // which entry wins depends on that order. Null is returned when nothing matches. The
            // cost grows linearly with table size.
            IEnumerator<BreakableEntityTemplate> em = this.templates.GetEnumerator();

            while (em.MoveNext())
            {
                BreakableEntityTemplate data = em.Current;

                if (data.entry.asset_name == assetName)
                {
                    return data;
                }
            }

            return null;
        }
    }
}
