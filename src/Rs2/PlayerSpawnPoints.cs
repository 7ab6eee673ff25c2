/*
 * Picks spawn points for players in three ways: at random among SpawnPoint components in this
 * object's hierarchy, by explicit index into a team's list, or in rotation through a team's list.
 * Each team keeps its own rotation counter, and a single fallback point serves a team whose list
 * is empty. When no default point is assigned, Init starts a coroutine that waits for PlayManager
 * and a loaded level config, then fills the default from this object's own SpawnPoint components.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class PlayerSpawnPoints : MonoSingleton<PlayerSpawnPoints>
    {


        public SpawnPoint defaultSpawnPoint;


        [SerializeField]
        private SpawnPoint blueTeamSpawnPoint;


        [SerializeField]
        private SpawnPoint redTeamSpawnPoint;


        [SerializeField]
        private SpawnPoint[] blueTeamSpawnPoints;


        [SerializeField]
        private SpawnPoint[] redTeamSpawnPoints;


        /// <summary>
        /// Last index handed out for blue; it starts at 0 and is advanced before each read.
        /// </summary>
        private int _blueTeamspawnPointIndex;


        private int _redTeamspawnPointIndex;

        public override void Init()
        {
            if (null == this.defaultSpawnPoint)
            {
                base.StartCoroutine(this.waitAndRun());
            }
        }


        public SpawnPoint getRandomSpawnPoint()
        {
            // Includes any SpawnPoint on this object itself as well as on its children, whatever
            // its entity type.
            SpawnPoint[] spawnPoints = base.GetComponentsInChildren<SpawnPoint>();
            return RandomUtil.selectRandomly<SpawnPoint>(spawnPoints);
        }



        public SpawnPoint getNextTeamSpawnPoint(TeamType teamType)
        {
            if (teamType == TeamType.blue)
            {
                if (this.blueTeamSpawnPoints.Length <= 0)
                {
                    return this.blueTeamSpawnPoint;
                }
                // Increments before reading, so with three points successive calls return indices
                // 1, 2, 0, 1, and the first call skips index 0.
                this._blueTeamspawnPointIndex++;
                if (this._blueTeamspawnPointIndex < this.blueTeamSpawnPoints.Length)
                {
                    return this.blueTeamSpawnPoints[this._blueTeamspawnPointIndex];
                }
                this._blueTeamspawnPointIndex = 0;
                return this.blueTeamSpawnPoints[this._blueTeamspawnPointIndex];
            }
            else
            {
                // Any team other than blue or red gets no spawn point.
                if (teamType != TeamType.red)
                {
                    return null;
                }
                if (this.redTeamSpawnPoints.Length <= 0)
                {
                    return this.redTeamSpawnPoint;
                }
                this._redTeamspawnPointIndex++;
                if (this._redTeamspawnPointIndex < this.redTeamSpawnPoints.Length)
                {
                    return this.redTeamSpawnPoints[this._redTeamspawnPointIndex];
                }
                this._redTeamspawnPointIndex = 0;
                return this.redTeamSpawnPoints[this._redTeamspawnPointIndex];
            }
        }



        public SpawnPoint getTeamSpawnPoint(TeamType teamType, int spawnIndex)
        {
            if (teamType == TeamType.blue)
            {
                // spawnIndex must lie within the team's array, or the array access throws.
                return this.blueTeamSpawnPoints[spawnIndex];
            }
            if (teamType != TeamType.red)
            {
                return null;
            }
            return this.redTeamSpawnPoints[spawnIndex];
        }


        private IEnumerator waitAndRun()
        {
            while (!MonoSingleton<PlayManager>.hasInstance())
            {
                yield return null;
            }
            while (!MonoSingleton<LevelConfigManager>.hasInstance() || !MonoSingleton<LevelConfigManager>.instance.isLevelConfigLoaded)
            {
                yield return null;
            }
            // Searches only this GameObject, not its children; if several Player-type points
            // exist, the last one found wins.
            SpawnPoint[] spawnPoints = base.GetComponents<SpawnPoint>();
            int i = 0;
            while (i < spawnPoints.Length)
            {
                SpawnPoint spawnPoint = spawnPoints[i];
                if (spawnPoint.entityType == EntityType.Value.Player)
                {
                    this.defaultSpawnPoint = spawnPoint;
                }
                i++;
            }
            yield break;
        }
    }
}
