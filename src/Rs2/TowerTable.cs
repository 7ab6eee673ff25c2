/*
 * Loads tower floor templates into a lookup by tower code and also groups them by tower id. The
 * grouped map answers per-tower questions such as the floor list and floor count. The code lookup
 * gathers the floor-1 template of each tower from 1 to the configured maximum.
 */
using System.Collections.Generic;
using UnityEngine;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
    [Skip]
    public class TowerTable : DataTableByDataCode<TowerTable, TowerTemplate>
    {
        /// <summary>
        /// Groups templates under their tower id, with keys compared by the default int comparer.
        /// It is filled only in the constructor.
        /// </summary>
        private MultiSortedDictionary<int, TowerTemplate> towers;

        public TowerTable(Schemas.tower_table table)
            : base(table.tower_template?.Length ?? 0)
        {
            towers = new MultiSortedDictionary<int, TowerTemplate>(Comparer<int>.Default);

            if (table.tower_template == null)
                return;

            foreach (var entry in table.tower_template)
            {
                var template = new TowerTemplate(entry);
                add(entry.tower_code, template);
                towers.Add(template.towerID, template);
            }
        }

        #region public method

        /// <summary>
        /// get templates included in certain tower
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TowerTemplate> getTemplateListByTower(int towerId)
        {
            return towers[towerId];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getMaxFloor(int towerId)
        {
            var templates = getTemplateListByTower(towerId);
            // The floor count is the number of templates grouped under the tower, so it equals the
            // top floor only when floors run 1 to n without gaps. A null list gives 0.
            return templates == null ? 0 : templates.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasEnableTower(int currentLevel)
        {
            // Returns true as soon as any floor of any tower has a level limit at or below
            // currentLevel.
            foreach (KeyValuePair<DataCode.Value, TowerTemplate> pair in _map)
            {
                TowerTemplate tpl = pair.Value;
                if (tpl.levelLimit <= currentLevel)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<TowerTemplate> getTowersFirstFloors()
        {
            int towerCount = (int)PropertyTable.maxTowerCount;

            // setting tower count at construction
            //
            List<TowerTemplate> list = new List<TowerTemplate>(towerCount);
            for (int towerId=1;towerId<=towerCount;towerId++)
            {
                DataCode.Value towerCode = TowerCode.makeTowerCode((ushort)towerId, 1);

                TowerTemplate towerFirstTemplate = TowerTable.instance.getTemplate(towerCode);

                // Each pass inserts at index towerId-1, which equals the list's current length, so
                // this appends. list[i] ends up holding whatever getTemplate returned for tower
                // i+1, floor 1.
                list.Insert(towerId-1, towerFirstTemplate);
            }

            return list;
        }
        #endregion

    }
}
