/*
 * Sets up a level at startup: it loads all data tables, waits for a play manager to exist, then
 * finds or loads the object tagged as the level config and records whether it is present. After
 * that it initializes the waypoint and wave managers. The static config root found here is what
 * getConfigRoot later searches.
 */
namespace Rs2
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class LevelConfigManager : MonoSingleton<LevelConfigManager>
    {
        public List<GameObject> useWaypointPrefabList;

        private static GameObject _configRoot;

        public bool isLevelConfigLoaded { get; private set; }

        public override void Init()
        {
            StartCoroutine(initialize());
        }

        public IEnumerator initialize()
        {
            Singleton<DataTableLoader>.instance.loadAll();

            // Waits only while the application is playing; outside play mode the loop exits at
            // once.
            while (Application.isPlaying && !PlayManager.hasInstance())
            {
                yield return null;
            }

            if (!this.checkLevelConfigLoaded())
            {
                this.loadLevelConfig();
                // Checks again after loading, so the flag stays false if the tagged object is not
                // present right away.
                this.isLevelConfigLoaded = this.checkLevelConfigLoaded();
            }
            else
            {
                this.isLevelConfigLoaded = true;
            }

            // Runs even when the config root could not be found.
            MonoSingleton<WayPointManager>.instance.initialize();
            MonoSingleton<WaveManager>.instance.initialize();
        }

        public Transform getConfigRoot(ConfigList configType)
        {
            // Needs _configRoot to have been set by checkLevelConfigLoaded; the child is looked up
            // by the enum value's name.
            return _configRoot.transform.FindChild(configType.ToString());
        }

        private bool checkLevelConfigLoaded()
        {
            // Stores the search result in the static field, replacing any earlier value.
            _configRoot = GameObject.FindWithTag("Level_Config");

            return _configRoot != null;
        }

        private void loadLevelConfig()
        {
            MonoSingleton<ResourceManager>.instance.loadLevelConfig(MonoSingleton<SceneManager>.instance.currentSceneTemplate.entry.level_config);
        }
    }
}
