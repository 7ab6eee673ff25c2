/*
 * Spawns the NPCs listed in spawnInfos at configured spawn points, tracks them, and raises events
 * when spawning ends, when its own spawned entities are gone, and when its whole group in
 * WaveManager is wiped out. initialize writes monster levels and may start an auto-launch that
 * waits for play to begin. launch runs the multiplayer checks, then launched starts
 * doWaitAndSpawn, which starts doSpawnAll, which runs doSpawn for each SpawnInfo in turn. Each
 * spawn goes either through a network request or straight to spawnNpc, which subscribes
 * entityDied. When the tracked list empties, entityDied starts the group check and fires the
 * completed event once, and that force-completes the dependant waves. The shared
 * _isCompletedEventFired flag also stops any spawn loop that is still running.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using Rs2.Multi;
using UnityEngine;

namespace Rs2
{
    public class Wave : MonoBehaviour
    {
        /// <summary>
        /// Single listener set through setCallback. doSpawnAll calls it after its loop, even when
        /// that loop ended early on completion, but not when play had already finished.
        /// </summary>
        public interface ICallback
        {
            void waveLaunched(Wave wave);
        }

        public delegate void WaveLaunchedDelegate();

        public event WaveLaunchedDelegate eventWaveLaunched;        //	全てのスポーンを終えたら通知する。
        /// <summary>
        /// Raised by doCheckAllKilled, which entityDied starts each time this wave's list becomes
        /// empty.
        /// </summary>
        public event WaveLaunchedDelegate eventAllKilled;			//	グループ内のウェーブが全滅したら通知する。
        /// <summary>
        /// Guarded by _isCompletedEventFired, so it fires at most once between launches; launch
        /// resets the flag.
        /// </summary>
        public event WaveLaunchedDelegate eventCompleted;           //  このウェーブのモンスターが全て死んだら通知する。

        /// <summary>
        /// Random picks every spawn independently; RandomSequence picks a random start and then
        /// steps through the points in order; any other value steps in order from index 0.
        /// </summary>
        public SpawnPointSelectType spawnPointSelectType;           //  スポーン位置の選定方式。
        public List<SpawnPoint> spawnPoints;                        //  スポーン位置情報。
        public List<SpawnInfo> spawnInfos;                          //  出現させるモンスターの情報。
        public bool launchAtStart = false;                          //  スタート時に自動で起動させるかどうか。
        public bool isLastWave = false;                             //  最後のウェーブか。
        public bool isBossEncounter = false;                        //  ボス出現時のイベントを行うか。
        public Vector3 bossEncounterCameraOffset = Vector3.up;      //  ボス出現時のカメラのオフセット。
        /// <summary>
        /// The wait comes before every spawn, including the first, so a SpawnInfo with entityCount
        /// 3 and interval 3 takes 9 seconds.
        /// </summary>
        public float spawnInterval = 3f;                            //  モンスターのスポーン間隔。
        public float launchDelay = 0f;                              //  ウェーブを開始してから出現までにかかる秒数。
        /// <summary>
        /// Once a launch has happened, later launch and launched calls return early. The flag is
        /// forced on for the last wave and by forceComplete(true).
        /// </summary>
        public bool isOneTime = true;                               //  1回限りのもの。
        /// <summary>
        /// fireCompletedEvent reads Length with no null check, so this is expected to be an array,
        /// possibly empty.
        /// </summary>
        public Wave[] dependantWaves;                               //  このウェーブに依存するウェーブリスト。
        public int navMeshLayer = NavMeshLayers.defaultLayer;               //  スポーンさせる NavMeshAgent の移動レイヤー。
        public bool isImmortal = false;                             //  不死身かどうか。
        /// <summary>
        /// Passed to WaveManager.isAllKilled to decide when the group's eventAllKilled fires.
        /// </summary>
        [NonSerialized]
        public int groupIndex;                                      //  複数のウェーブを管理するグループのインデックス。削除も起きるので、ウェーブの順番を表しているわけではない。複数ウェーブの連動を管理するのに使用する。
        //-----------------------.
        private bool _isLaunching = false;                          //  起動中か。
        /// <summary>
        /// Set only on the multiplayer path before the name is relayed, and cleared in launched, so
        /// a second launch is ignored in between.
        /// </summary>
        private bool _isLaunched = false;                           //  起動済みか。
        private bool _isCompletedEventFired = false;                //  完了イベントが発送済みか。
        /// <summary>
        /// Incremented for each network spawn request and never reset, so ids keep growing across
        /// relaunches.
        /// </summary>
        private int _spawnId = 0;                                   //  スポーン ID。
        private List<BaseEntity> _spawnedEntities = new List<BaseEntity>(); //  出現済みエンティティ。
        private ICallback _callback;                                //  コールバック。

        // properties.

        public int spawnedEntityCount { get { return this._spawnedEntities.Count; } }                   //  スポーンしたエンティティの数。
        /// <summary>
        /// Also true right after launch, before anything has spawned (for example during
        /// launchDelay), because the list is still empty then.
        /// </summary>
        public bool isCompleted { get { return this._isLaunched && this._spawnedEntities.Count == 0; } }  //  完了したか。

        //=============================================================================
        //  接続関数
        //=============================================================================
        /// <summary>
        /// エディタ上で配置された情報を初期化する。
        /// LaunchAtStart の場合には開始する。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize()
        {
            // An inactive wave skips everything, including last-wave registration and auto-launch.
            if (!base.gameObject.activeInHierarchy) {
                return;
            }

            // Levels are written into the SpawnInfo objects here, before any launch can read them.
            this.applyMonsterLevel();

            //  最終ウェーブは1回限りとし、PlayManager に登録する.
            if (this.isLastWave) {
                this.isOneTime = true;
                MonoSingleton<PlayManager>.instance.setLastWave(this);
            }

            if (this.launchAtStart) {
                // The coroutine polls until play starts and then calls launch(true).
                base.StartCoroutine(this.doLaunchAfterPlayStart());
            }
        }

        /// <summary>
        /// Callback を設定する。
        /// </summary>
        /// <param name="callback">Callback.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCallback(ICallback callback)
        {
            this._callback = callback;
        }

        /// <summary>
        /// 起動する。
        /// </summary>
        /// <param name="isLaunchedAtStart">開始時に自動で起動されたか。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void launch(bool isLaunchedAtStart = false)
        {
            if (isActiveAndEnabled == false) {
                return;
            }
            if (_isLaunched && isOneTime) {
                return;
            }
            if (_isLaunching) {
                return;
            }
            //	完了イベントフラグをリセット.
            this._isCompletedEventFired = false;

            // A non-host returns here for auto-started or repeatable waves. A host, or a client
            // manually launching a one-time wave, relays the wave name and then also starts
            // spawning locally.
            if (MonoSingleton<PlayManager>.instance.isMultiPlaying) {
                //  マルチプレイ時はホストまたは手動起動の1回限りのウェーブのみ通知する.
                if (!MonoSingleton<MultiPlayManager>.instance.isHost) {
                    if (isLaunchedAtStart || !isOneTime) {
                        return;
                    }
                }
                this._isLaunching = true;
                MonoSingleton<MultiPlayManager>.instance.launchWave(base.name);
            }
            this.launched();
        }

        //	起動した時.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void launched()
        {
            // launched is public and skips the multiplayer checks in launch; a repeatable wave
            // restarts spawning on every call.
            if (_isLaunched && isOneTime) {
                return;
            }

            _isLaunching = false;
            _isLaunched = true;

            base.StartCoroutine(doWaitAndSpawn());
        }

        /// <summary>
        /// エンティティがスポーンした.
        /// </summary>
        /// <param name="spawnInfo">Spawn information.</param>
        /// <param name="spawnPosition">Spawn position.</param>
        /// <param name="spawnRotation">Spawn rotation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseEntity entitySpawned(SpawnInfo spawnInfo, Vector3 spawnPosition, Quaternion spawnRotation)
        {
            // Public entry into spawnNpc; non-NPC types spawn nothing and return null.
            if (EntityType.isNpc(spawnInfo.entityType)) {
                var spawnedNpc = this.spawnNpc(spawnInfo, spawnPosition, spawnRotation);
                return spawnedNpc;
            }
            return null;
        }

        //  ウェーブを強制完了する.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void forceComplete(bool shouldDisableLaunch = false)
        {
            // These flags are applied even when the completed event already fired, so the wave can
            // be locked out without killing anything again.
            if (shouldDisableLaunch) {
                // 次回以降起動しない.
                this._isLaunched = true;
                this.isOneTime = true;
            }

            if (this._isCompletedEventFired) {
                return;
            }

            Player localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;

            // Iterates backwards because kill can run entityDied, which removes entries from this
            // same list.
            for (int i = this._spawnedEntities.Count - 1; i >= 0; i--) {
                // killしたらListから削除されるので、後ろから.
                BaseEntity spawnedEntity = this._spawnedEntities[i];
                // 既に破棄されていた時
                if (spawnedEntity == null) {
                    continue;
                }
                // 既に死んでいた時
                if (spawnedEntity.isDead()) {
                    continue;
                }
                //  ギルド総力戦のボスは殺さずに消す.
                if (MonoSingleton<SceneManager>.instance.isGuildTotalWar && spawnedEntity.isNpc) {
                    var spawnedNpc = spawnedEntity as Npc;
                    if (spawnedNpc.isBoss) {
                        MonoSingleton<PlayManager>.instance.despawn(spawnedNpc);
                        continue;
                    }
                }
                localPlayer.kill(spawnedEntity, true);
            }

            // Drops entries skipped above (null, dead or despawned) so the list is empty
            // afterwards; this method does not call fireCompletedEvent itself.
            this._spawnedEntities.Clear();
        }

        //	モンスターのレベルをこのウェーブの設定に書き換え.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void applyMonsterLevel()
        {
            // シーンが無い場合、デバッグと判断する
            if (!MonoSingleton<SceneManager>.hasInstance()) {
                // With no SceneManager the authored levels in spawnInfos are kept.
                return;
            }

            // Jobプレビュー
            if (MonoSingleton<SceneManager>.instance.isJobPreview) {
                // 指定なし、マスターに従う.
                return;
            }
            // Guild total war, job preview and tower all keep the master-defined levels.
            if (MonoSingleton<SceneManager>.instance.isGuildTotalWar) {
                // 指定なし、マスターに従う.
                return;
            }

            // 塔.
            if (MonoSingleton<SceneManager>.instance.isTower) {
                // 指定なし、マスターに従う.
                return;
            }

            var sceneTemplate = MonoSingleton<SceneManager>.instance.currentSceneTemplate;

            int count = spawnInfos.Count;
            for (int i = 0; i < count; i++)
            {
                var spawnInfo = spawnInfos[i];

                // 最終ウェーブのボス出現時にはボス用レベルを適用する
                if (isLastWave && isBossEncounter)
                {
                    // When both flags are set, every SpawnInfo in this wave gets the boss level,
                    // not just the boss entries.
                    spawnInfo.entityLevel = (int)sceneTemplate.levelBossMonster;
                }
                else
                {
                    // 雑魚モンスターのレベル
                    spawnInfo.entityLevel = (int)sceneTemplate.levelNormalMonster;
                }
            }
        }


        //=============================================================================
        //  コルーチン
        //=============================================================================
        //	再生が始まったら起動するコルーチン.
        /// <returns>The launch after play start.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator doLaunchAfterPlayStart()
        {
            while (!MonoSingleton<PlayManager>.instance.isPlaying) {
                yield return null;
            }
            // Passing true makes non-host clients return early in multiplayer.
            this.launch(true);
        }

        //	時間をおいてスポーンさせるコルーチン.
        /// <returns>The wait and spawn.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator doWaitAndSpawn()
        {
            if (this.launchDelay > 0f) {
                yield return new WaitForSeconds(this.launchDelay);
            }

            //	ローカルプレイヤーが用意されるまで待つ.
            Player localPlayer = null;
            // The loop body yields first, so at least one frame passes even if the player already
            // exists.
            while (localPlayer == null) {
                yield return null;
                localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;
            }

            // doSpawnAll is started, not awaited, so the wave is registered with WaveManager in
            // the same frame, before any spawn happens.
            base.StartCoroutine(doSpawnAll(localPlayer));

            //	Waveを登録.
            MonoSingleton<WaveManager>.instance.addWaveGroup(this);
        }

        //	指定した順番でスポーンさせるコルーチン.
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator doSpawnAll(Player localPlayer)
        {
            int count = this.spawnInfos.Count;
            for (int i = 0; i < count; i++) {
                SpawnInfo spawnInfo = this.spawnInfos[i];
                // Completion skips the remaining SpawnInfos but still notifies below; a finished
                // play exits without notifying.
                if (this._isCompletedEventFired) {
                    break;
                }
                if (MonoSingleton<PlayManager>.instance.isFinished) {
                    yield break;
                }
                // Waits for each SpawnInfo to finish, so entries spawn strictly one after another.
                yield return base.StartCoroutine(doSpawn(spawnInfo, localPlayer));
            }

            if (this._callback != null) {
                this._callback.waveLaunched(this);
            }
            if (this.eventWaveLaunched != null) {
                this.eventWaveLaunched();
            }
        }

        //	指定した同じ種類のモンスターをスポーンさせるコルーチン.
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator doSpawn(SpawnInfo spawnInfo, Player localPlayer)
        {
            if (!EntityType.isNpc(spawnInfo.entityType)) {
                yield break;
            }

            int spawnPointIndex = 0;
            // spawnPointIndex is local, so each SpawnInfo starts again at 0, or at a fresh random
            // index for RandomSequence.
            if (this.spawnPointSelectType == SpawnPointSelectType.RandomSequence) {
                spawnPointIndex = UnityEngine.Random.Range(0, this.spawnPoints.Count);
            }

            PlayManager playMgr = MonoSingleton<PlayManager>.instance;
            // One WaitForSeconds instance is reused for every interval of this SpawnInfo.
            var wait = new WaitForSeconds(this.spawnInterval);

            // Both stop checks run after the wait, so a wave completed or a play finished during
            // the interval spawns nothing more.
            for (int i = 0; i < spawnInfo.entityCount; i++) {
                //	Spawn 間隔を開ける.
                yield return wait;

                //  完了後に Wave をキャンセルされると、次が起動して厄介なので.
                if (_isCompletedEventFired) {
                    break;
                }
                if (playMgr.isFinished) {
                    break;
                }

                SpawnPoint spawnPoint = this.getSpawnPoint(ref spawnPointIndex);

                var spawnPosition = spawnPoint.getSpawnPosition();
                var spawnRotation = spawnPoint.getSpawnRotation();

                //  ネットワーク通信で出現通知.
                if (localPlayer.shouldSynchronize()) {
                    // The NPC is not created or tracked here; only the request with the wave name
                    // and id is sent.
                    this._spawnId++;
                    localPlayer.cachedCharacterNetwork.reqSyncSpawnWaveEntity(spawnInfo, spawnPosition, spawnRotation, this.name, this._spawnId);
                } else {
                    // Without synchronization the NPC is created locally and tracked at once.
                    this.spawnNpc(spawnInfo, spawnPosition, spawnRotation);
                }
            }
        }

        //	NPC を出現させる.
        /// <returns>The spawned npc.</returns>
        /// <param name="spawnInfo">Spawn info.</param>
        /// <param name="spawnPosition">Spawn position.</param>
        /// <param name="spawnRotation">Spawn rotation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Npc spawnNpc(SpawnInfo spawnInfo, Vector3 spawnPosition, Quaternion spawnRotation)
        {
            PlayManager playMgr = MonoSingleton<PlayManager>.instance;
            Npc npc = playMgr.spawnNpc(spawnInfo.asDataCode, spawnInfo.entityType, spawnInfo.entityLevel, spawnPosition, spawnRotation, null, this.navMeshLayer);
            // Subscribing before adding to the list means a death is always matched against a
            // tracked entry.
            npc.sevDied += entityDied;
            this._spawnedEntities.Add(npc);
            npc.setImmortal(this.isImmortal);

            //  ボスの場合.
            if (npc.isBoss) {
                playMgr.bossSpawned(npc);
            }

            // These run for every NPC spawned by the last wave, not only the first one.
            if (this.isLastWave)
            {
                if (isBossEncounter) {
                    //  ボスの出現イベントを行う.
                    this.playBossEncounter();
                }
                if (StageType.isMultiPlayRaid(MonoSingleton<SceneManager>.instance.currentStageType)) {
                    MonoSingleton<HudController>.instance.showRaidBossWarning( npc );
                }
            }

            return npc;
        }


        /// <summary>
        /// Entityが死んだ時の処理.
        /// </summary>
        /// <param name="target">Target.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void entityDied(BaseEntity target)
        {
            //  スポーン時にリストに登録してある、NPC が死んだ時に内部リストから削除する。
            int index = this._spawnedEntities.FindIndex(e => e == target);

            // Only a tracked entity is removed and unsubscribed; an unknown target still reaches
            // the empty-list check below.
            if (index >= 0) {
                BaseEntity entity = this._spawnedEntities[index];
                this._spawnedEntities.RemoveAt(index);
                if (entity.isNpc) {
                    (entity as Npc).sevDied -= entityDied;
                }
            }

            if (this._spawnedEntities.Count > 0) {
                //  出現中。
                return;
            }

            // A new watcher starts each time the list becomes empty, while fireCompletedEvent acts
            // only once per launch.
            base.StartCoroutine(doCheckAllKilled());
            this.fireCompletedEvent();
        }


        //  完了イベントを発送する。
        [MethodImpl(MethodImplOptions.NoInlining)]
        void fireCompletedEvent()
        {
            if (this._isCompletedEventFired) {
                return;
            }
            // Set before the event and the dependant waves run, so any re-entrant call returns at
            // the check above.
            this._isCompletedEventFired = true;

            //  一度だけ通知.
            if (this.eventCompleted != null) {
                this.eventCompleted();
            }

            //  依存するウェーブを強制完了。
            int arrayLength = this.dependantWaves.Length;
            for (int i = 0; i < arrayLength; i++) {
                Wave wave = this.dependantWaves[i];
                // Each dependant wave is killed off and locked against any later launch.
                wave.forceComplete(true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        SpawnPoint getSpawnPoint(ref int currentIndex)
        {
            int nextIndex = 0;
            // Random mode ignores currentIndex. Sequential mode wraps: with 3 points and
            // currentIndex 3, it resets to 0, returns point 0, and leaves currentIndex at 1.
            if (this.spawnPointSelectType == SpawnPointSelectType.Random) {
                //  ランダム.
                nextIndex = UnityEngine.Random.Range(0, this.spawnPoints.Count);
            } else {
                //  順番.
                if (currentIndex >= this.spawnPoints.Count) {
                    //  終端に到達したら先頭から選ぶ。
                    currentIndex = 0;
                }
                nextIndex = currentIndex;
                currentIndex++;
            }

            // spawnPoints needs at least one entry; with none, this indexer throws.
            SpawnPoint spawnPoint = this.spawnPoints[nextIndex];
            return spawnPoint;
        }

        //  全滅するまで監視し続ける。
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator doCheckAllKilled()
        {
            // Polls once per frame until WaveManager reports the group wiped out, then fires
            // eventAllKilled once and ends.
            while(true) {
                //  グループ内のウェーブが全滅しているかどうか。
                if (MonoSingleton<WaveManager>.instance.isAllKilled(this.groupIndex)) {
                    //  グループ単位でウェーブが完了している場合に実施。
                    if (this.eventAllKilled != null) {
                        this.eventAllKilled();
                    }
                    yield break;
                }

                yield return null;
            }
        }

        // ボスの登場イベントを再生する。
        [MethodImpl(MethodImplOptions.NoInlining)]
        void playBossEncounter()
        {
            var sceneTemplate = MonoSingleton<SceneManager>.instance.currentSceneTemplate;
            // The scene template is read first, but the encounter starts only for stage types that
            // allow it, using this wave's camera offset.
            if (!StageType.canPlayBossEncounter(MonoSingleton<SceneManager>.instance.currentStageType)) {
                return;
            }
            MonoSingleton<HudController>.instance.startBossEncounter(sceneTemplate, this.bossEncounterCameraOffset);
        }
    }
}
