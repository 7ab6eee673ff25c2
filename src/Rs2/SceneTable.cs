/*
 * Builds a lookup of scene templates keyed by scene code, recording the latest scenario mission
 * while rows load. Queries scan every template and filter by the nation and difficulty decoded
 * from each scene code. The highest region index per nation is cached on first request.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Schemas;
using Rs2;
using Beebyte.Obfuscator;


namespace Rs2
{
    [Skip]
    public class SceneTable : DataTableByDataCode<SceneTable, SceneTemplate>
    {
        #region Data
        /// <summary>
        /// Starts as Invalid and is replaced only by scenario mission codes, so it stays Invalid
        /// when the table has none.
        /// </summary>
        DataCode.Value _lastMissionScenecode = DataCode.Value.Invalid;
        /// <summary>
        /// Filled lazily by getAllRegionCount, one entry per nation on its first query.
        /// </summary>
        Dictionary<StageNation, short> _regionCounts;

        public SceneTable(Schemas.scene_table table)
            : base(table.scene_template?.Length ?? 0)
        {
            // Created before the null check so region queries still work on an empty table.
            _regionCounts = new Dictionary<StageNation, short>(new RegionComparer());

            if (table.scene_template == null)
                return;

            foreach (var entry in table.scene_template)
            {
                var template = new SceneTemplate(entry);
                add(entry.scene_code, template);
                // setLastMissionScene decides whether this row's code replaces the one kept so
                // far.
                setLastMissionScene(template.sceneCode);
            }
        }

        public DataCode.Value lastMissionScenecode
        {
            get { return _lastMissionScenecode; }
            private set { _lastMissionScenecode = value; }
        }
        #endregion

        /// <summary>
        /// Linear scan that returns the first template whose asset_name equals name, or null when
        /// none does.
        /// </summary>
        public SceneTemplate getTemplateByAssetName(string name)
        {
            foreach (var kv in _map)
            {
                var table = kv.Value;
                if (table.entry.asset_name == name)
                {
                    return table;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps templates whose scene code decodes to Normal difficulty and the given nation.
        /// </summary>
        public List<SceneTemplate> getNormalRegionList(StageNation nation)
        {
            List<SceneTemplate> list = new List<SceneTemplate>();

            foreach (var kv in _map)
            {
                var table = kv.Value;
                var scene_code = table.sceneCode;
                if (SceneCode.getDifficulty(scene_code) != StageDifficulty.Normal)
                    continue;

                if (nation != SceneCode.getNation(scene_code))
                    continue;

                list.Add(table);
            }

            return list;
        }

        public List<SceneTemplate> getAllRegionList(StageNation nation)
        {
            List<SceneTemplate> list = new List<SceneTemplate>();

            foreach (var kv in _map)
            {
                var table = kv.Value;
                var scene_code = table.sceneCode;

                if (nation != SceneCode.getNation(scene_code))
                    continue;

                list.Add(table);
            }

            return list;
        }

        /// <summary>
        /// Gives the highest region index, not a count: regions 1, 2 and 4 yield 4, and no scenes
        /// yield 0.
        /// </summary>
        public short getAllRegionCount(StageNation nation)
        {
            if (!_regionCounts.ContainsKey(nation))
            {
                int max = 0;
                foreach (var kv in _map)
                {
                    var table = kv.Value;
                    var scene_code = table.sceneCode;

                    if (nation != SceneCode.getNation(scene_code))
                        continue;

                    byte index = SceneCode.getRegion(scene_code);
                    max = Mathf.Max(index, max);
                }
                _regionCounts[nation] = (short)max;
            }
            return _regionCounts[nation];
        }

        #region Do
        /// <summary>
        /// Skips non-scenario codes and codes that isPrevScenario places before the current one, so
        /// the kept code only moves forward.
        /// </summary>
        void setLastMissionScene(DataCode.Value scenecode)
        {
            if (!SceneCode.isScenarioMission(scenecode))
                return;

            if (SceneCode.isPrevScenario(scenecode, lastMissionScenecode))
                return;

            lastMissionScenecode = scenecode;
        }
        #endregion

        #region Make Name
		/// <summary>
		/// Suffix "hd" with scene "Town" gives "scenes_hd/Town"; a null or empty suffix gives
		/// "scenes/Town".
		/// </summary>
		public static string makeBundleName(SceneType sceneType, string sceneName, string bundleSuffix = null)
		{
			if (!String.IsNullOrEmpty(bundleSuffix))
			{
				return String.Format("{0}_{1}/{2}", "scenes", bundleSuffix, sceneName);
			}
			return String.Format("{0}/{1}", "scenes", sceneName);
		}
		#endregion


		/// <summary>
		/// Matches nations by enum value with ==.
		/// </summary>
		public class RegionComparer : IEqualityComparer<StageNation>
		{
			public RegionComparer() {}
			
			public virtual bool Equals(StageNation x, StageNation y)
			{
				return x == y ;
			}

			public virtual int GetHashCode(StageNation obj)
			{
				return obj.GetHashCode();
			}
		}
    }
}
