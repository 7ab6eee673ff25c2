/*
 * Registers each child of the level's wave configuration root as a named Wave, hooks itself in as
 * each wave's callback and initializes the waves. The work runs as a coroutine. After the waves
 * are initialized, it waits for the play manager (when one exists) to finish initializing, applies
 * the game mode's wave table, then builds entity object pools one per frame. Launched waves are
 * kept in launch order with 1-based group indices so completion can be checked up to a given
 * group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class WaveManager : MonoSingleton<WaveManager>, Wave.ICallback
    {
        public Wave currentWave { get; private set; }

        /// <summary>
        /// Static, so the registry is shared by every instance and keeps its entries until
        /// doInitialize clears it.
        /// </summary>
        public static readonly Dictionary<string, Wave> waves = new Dictionary<string, Wave>();

        /// <summary>
        /// Waves in the order they were passed to addWaveGroup; a wave's groupIndex is its position
        /// here plus one.
        /// </summary>
        private List<Wave> _launchedWaves = new List<Wave>();

        public Dictionary<string, Wave> dicWave { get { return waves; } }


        /// <summary>
        /// Returns null and adds nothing if the name is already registered, so the first object
        /// with a given name wins, or if the object has no Wave component.
        /// </summary>
        public static Wave addWave(GameObject goWave)
        {
            Wave wave = null;
            if (true == waves.ContainsKey(goWave.name))
            {
                return null;
            }

            wave = goWave.GetComponent<Wave>();
            if(null == wave)
            {
                return null;
            }

            waves.Add(goWave.name, wave);

            return wave;
        }

        public void initialize()
        {
            StartCoroutine(doInitialize());
        }

        public void addWaveGroup(Wave wave)
        {
            _launchedWaves.Add(wave);
            // Count is read after the Add, so the first wave gets 1, the second 2, and so on.
            wave.groupIndex = _launchedWaves.Count;
        }

        public void waveLaunched(string waveName)
        {
            if (null != getWave(waveName))
            {
                getWave(waveName).launched();
            }
        }

        public BaseEntity entitySpawned(string waveName, SpawnInfo spawnInfo, Vector3 spawnPosition, Quaternion spawnRotation)
        {
            Wave wave = getWave(waveName);
            if (null != wave)
            {
                return wave.entitySpawned(spawnInfo, spawnPosition, spawnRotation);
            }

            return null;
        }

        /// <summary>
        /// Returns the first wave flagged as last in dictionary enumeration order, or null if none
        /// is flagged.
        /// </summary>
        public Wave getLastWave()
        {
            foreach (KeyValuePair<string, Wave> row in waves)
            {
                Wave wave = row.Value;
                if (true == wave.isLastWave)
                {
                    return wave;
                }
            }
            return null;
        }

		public Wave getWaveWithTag(string tag)
		{
			foreach (KeyValuePair<string, Wave> row in waves)
			{
				Wave wave = row.Value;
				if (true == wave.gameObject.CompareTag(tag))
				{
					return wave;
				}
			}
			return null;
		}

        /**
         * 지정된 index 그룹에 속한 waves 가 모두 삭제되었는가?
         **/
        public bool isAllKilled(int groupIndex)
        {
            // Relies on groupIndex rising along the list. For waves with groups 1, 2, 3 and
            // groupIndex 2, waves 1 and 2 are checked and the loop stops at 3. An empty list
            // returns true.
            int launchedWaveCount = _launchedWaves.Count;
            for (int index = 0; index < launchedWaveCount; index++)
            {
                Wave wave = _launchedWaves[index];
                if (wave.groupIndex > groupIndex)
                {
                    break;
                }

                if (false == wave.isCompleted)
                {
                    return false;
                }
            }

            return true;
        }

        private IEnumerator doInitialize()
        {
            Transform trConfig = MonoSingleton<LevelConfigManager>.instance.getConfigRoot(ConfigList.Waves);
            int child = trConfig.childCount;

            // Clearing first stops names left from an earlier initialization from blocking the new
            // level's waves in addWave.
            waves.Clear();
            for (int i = 0; i < child; i++)
            {
                Transform trt = trConfig.GetChild(i);
                Wave wave = addWave(trt.gameObject);
                if (null != wave)
                {
                    wave.setCallback(this);
                }
            }

            foreach (KeyValuePair<string, Wave> row in waves)
            {
                Wave wave = row.Value;
                wave.initialize();
            }

            if (MonoSingleton<PlayManager>.hasInstance())
            {
                // Checks once per frame until the play manager reports it is initialized.
                while (false == MonoSingleton<PlayManager>.instance.isInitialized)
                {
                    yield return null;
                }

                MonoSingleton<PlayManager>.instance.currentGameMode.setWaveWithTable();
            }

            // Pool creation runs as its own coroutine; this one does not wait for it to finish.
            StartCoroutine(initObjectPool());


            yield return null;
        }

        private IEnumerator initObjectPool()
        {
            List<SpawnInfo> spawns = new List<SpawnInfo>(waves.Count * 3);

            foreach (KeyValuePair<string, Wave> row in waves)
            {
                Wave wave = row.Value;
                // In a tutorial every wave is skipped, so no pools are created.
                if (true == MonoSingleton<SceneManager>.instance.isTutorial)
                {
                    continue;
                }

                for (int i = 0; i < wave.spawnInfos.Count; i++)
                {
                    SpawnInfo spawnInfo = wave.spawnInfos[i];

                    if (true == spawnInfo.isIgnoreUseCount)
                    {
                        continue;
                    }

                    // Entries match on type, code and level. The first match adds a new SpawnInfo
                    // built from it, and later matches add their counts to that entry.
                    SpawnInfo findInfo = spawns.Find(si => si.entityType == spawnInfo.entityType && si.entityCode == spawnInfo.entityCode && si.entityLevel == spawnInfo.entityLevel);
                    if (null != findInfo)
                    {
                        findInfo.entityCount += spawnInfo.entityCount;
                    }
                    else
                    {
                        spawns.Add(new SpawnInfo(spawnInfo));
                    }
                }
            }

            for (int i = 0; i < spawns.Count; i++)
            {
                SpawnInfo spawnInfo = spawns[i];

                MonoSingleton<ResourceManager>.instance.loadSfx(spawnInfo.asDataCode);

                int initCount = 1;
                // Pools start with one entity. A merged total of 3 grows by 1, while a total of 4
                // grows by 2.
                int incCount = spawnInfo.entityCount <= 3 ? 1 : 2;

                MonoSingleton<ObjectPoolManager>.instance.createEntityPool(spawnInfo.entityType, spawnInfo.asDataCode, initCount, incCount);

                // Yields after each pool so the loading is spread over frames.
                yield return null;
            }

            yield return null;
        }

        private Wave getWave(string waveName)
        {
            Wave wave = null;
            waves.TryGetValue(waveName, out wave);
            return wave;
        }

        /// <summary>
        /// Records the given wave as currentWave, unlike the string overload, which calls launched
        /// on the named wave.
        /// </summary>
        public virtual void waveLaunched(Wave wave)
        {
            currentWave = wave;
        }
    }
}
