/*
 * Wraps attainment schema rows as typed templates keyed by package code, and lets callers pull
 * every template of one package type. Package, reward and target values are read straight from the
 * row on each access. The table builds its lookup once in the constructor. After that it is only
 * read: the list properties scan it again on every access.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Rs2
{
    public class AttainmentTemplate : BaseDataTemplate<Schemas.attainment_t>
    {
        public DataCode.Value packageCode
        {
            get
            {
                return (DataCode.Value)entry.package_code;
            }
        }
        public AttainmentPackage packageType
        {
            get
            {
                return (AttainmentPackage)entry.package_type;
            }
        }
        public DataCode.Value rewardCode
        {
            get
            {
                return (DataCode.Value)entry.reward_code;
            }
        }
        public uint rewardAmount
        {
            get
            {
                return entry.reward_value;
            }
        }
        public uint targetValue
        {
            get
            {
                return entry.target_value;
            }
        }
        public string itemAtlas
        {
            get
            {
                return entry.atlas_name;
            }
        }
        public string itemIcon
        {
            get
            {
                return entry.icon_name;
            }
        }

        public AttainmentTemplate(Schemas.attainment_t entry)
            : base(entry)
        {
        }

    }

    [Beebyte.Obfuscator.Skip]
    public class AttainmentTable : DataTableByDataCode<AttainmentTable, AttainmentTemplate>
    {
        /// <summary>
        /// Each read runs a full scan and returns a new list, so keep the result instead of reading
        /// it inside a loop.
        /// </summary>
        public List<AttainmentTemplate> levelupList
        {
            get
            {
                return getPackageType(AttainmentPackage.LevelUp);
            }
        }
        public List<AttainmentTemplate> adventureList
        {
            get
            {
                return getPackageType(AttainmentPackage.Adventure);
            }
        }

        /// <summary>
        /// When the template array is null the table stays empty, and both list properties then
        /// return empty lists.
        /// </summary>
        public AttainmentTable(Schemas.attainment_table table)
            : base(table.attainment_template?.Length ?? 0)
        {
            if (table.attainment_template == null)
                return;

            foreach (var entry in table.attainment_template)
            {
                add(entry.package_code, new AttainmentTemplate(entry));
            }
        }

        /// <summary>
        /// Walks every stored template and keeps those whose cast package_type equals type. Each
        /// match is wrapped in a new AttainmentTemplate over the same row, so changing the returned
        /// list never changes the table. The order follows the enumeration order of the map's
        /// values.
        /// </summary>
        public List<AttainmentTemplate> getPackageType(AttainmentPackage type)
        {
            var list = new List<AttainmentTemplate>();

            foreach (var data in _map.Values)
            {
                if (data.packageType == type)
                {
                    var template = new AttainmentTemplate(data.entry);
                    list.Add(template);
                }
            }

            return list;
        }
    }
}
