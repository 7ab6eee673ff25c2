/*
 * Spawns, tracks and removes the drones a single owner summons from a DroneTemplate, pairing each
 * drone with a pooled DroneStand that gives its spawn position. initialize must run first, since
 * spawnDrones and the coroutine read the stored owner and template. When the owner controls
 * itself, spawnDrones starts a coroutine that summons drones on a fixed delay, either once up to
 * maxCount or as a refill loop. Each summon is either sent as a sync request or spawned locally
 * and registered through addDrone. Drones reported from a remote summoner are registered through
 * remoteDroneSpawned, and aiReplaced later resumes the sequence from the last index and direction
 * seen.
 */
namespace Rs2 {
    // control drone
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class DroneController : MonoBehaviour {
        private System.Collections.Generic.List<Drone> _drones = new System.Collections.Generic.List<Drone>();
        /// <summary>
        /// Grows alongside _drones, because addDrone adds one stand per drone.
        /// </summary>
        private System.Collections.Generic.List<DroneStand> _droneStands = new System.Collections.Generic.List<DroneStand>();       // for receiving spawn position instead of summoner
        private BaseEntity                  _owner;
        private DroneTemplate               _droneTemplate;
        private float                       _summonTimeOffset;
        private float                       _summonDroneDelay;
        private Coroutine                   _summonDronesCoroutine;
        /// <summary>
        /// Starts at -1, so aiReplaced without any remote spawn resumes at index 0.
        /// </summary>
        private int                         _lastRemoteDroneIndex;                  // controller summons drone for remote summoner, it need to recover last drone's index for navigation
        private bool                        _lastDroneDirectionOrderCross;          // controller summons drone for remote summoner, it need to recover last drone's direction order for navigation
        /// <summary>
        /// Scratch buffer reused by useScroll and despawnDrone and cleared at the start of each
        /// call.
        /// </summary>
        private System.Collections.Generic.List<Drone>    _removeList = new System.Collections.Generic.List<Drone>();

        public DroneType droneType {
            get;
            private set;
        }

        public void initialize(BaseEntity owner, DroneTemplate droneTemplate) {
            _owner = owner;
            _droneTemplate = droneTemplate;
            droneType = _droneTemplate.droneType;
            _lastRemoteDroneIndex = -1;
            _lastDroneDirectionOrderCross = false;
        }

        public void spawnDrones(SummonDroneInfo info) {
            _summonTimeOffset = info.summonTimeOffset;
            // Wait between summons, shortened by the offset; for example, spawnDelay 2 and offset
            // 0.5 give a 1.5 second interval.
            _summonDroneDelay = _droneTemplate.spawnDelay - _summonTimeOffset;

            // Only the controlling side runs the summon sequence; other instances get drones
            // through remoteDroneSpawned.
            if (_owner.shouldControl()) {
                _summonDronesCoroutine = StartCoroutine(summonDronesSequence(_droneTemplate, 0, false));
            }
        }

        public void despawnDrones(Drone drone) {
            // The drone's stand is despawned and dropped only while the list is non-empty; the
            // drone itself is removed either way.
            if (0 < _drones.Count) {
                drone.targetDroneStand.despawn();
                _droneStands.Remove(drone.targetDroneStand);
            }

            _drones.Remove(drone);
        }

        public int useScroll(int amount) {
            // Only scroll-type controllers spend drones; other types report zero used.
            if (droneType != DroneType.scroll)
                return 0;

            _removeList.Clear();
            // Clamps the request to the drones present, so 3 drones and amount 5 use and return 3.
            amount = Mathf.Min(_drones.Count, amount);

            // Takes the oldest drones first, since drones are appended in spawn order.
            for (int i = 0; i < amount; ++i) {
                _removeList.Add(_drones[i]);
            }

            int removeListCount = _removeList.Count;

            // Stops the collected drones in a separate pass over the snapshot instead of walking
            // _drones directly.
            for (int i = 0; i < removeListCount; ++i) {
                _removeList[i].stopLifeTimeCoroutine();
            }

            return amount;
        }

        public void despawnDrone(DataCode.Value droneCode) {
            _removeList.Clear();

            // Collects every drone with the matching code, not just the first, scanning from
            // newest to oldest.
            for (int i = _drones.Count - 1; 0 <= i; --i) {
                var drone = _drones[i];

                if (drone.droneCode == droneCode) {
                    _removeList.Add(drone);
                }
            }

            int index = 0;
            int removeListCount = _removeList.Count;

            while (index < removeListCount) {
                _removeList[index].stopLifeTimeCoroutine();
                index++;
            }
        }

        /// <summary>
        /// Stops the pending summon sequence before ending each drone, so no new drone is added
        /// during teardown.
        /// </summary>
        public void release() {
            if (_summonDronesCoroutine != null) {
                StopCoroutine(_summonDronesCoroutine);

                _summonDronesCoroutine = null;
            }

            for (int i = _drones.Count - 1; 0 <= i; --i) {
                _drones[i].stopLifeTimeCoroutine();
            }

            _drones.Clear();
            _droneStands.Clear();
            // Resets the resume state to its initialized values so a later aiReplaced starts from
            // index 0.
            _lastRemoteDroneIndex = -1;
            _lastDroneDirectionOrderCross = false;
        }

        public void stoodBy(bool on) {
            int droneStandCount = _droneStands.Count;

            for (int i = 0, len = _drones.Count; i < len; ++i) {
                _drones[i].stoodBy(on);
            }

            for (int i = 0; i < droneStandCount; ++i) {
                _droneStands[i].stoodBy(on);
            }
        }

        /// <summary>
        /// Registers a drone spawned for a remote summoner and remembers its index and direction so
        /// the sequence can continue from there.
        /// </summary>
        public void remoteDroneSpawned(Drone drone, DroneTemplate droneTemplate, int droneIndex, bool isDroneDirectionOrderCross, BaseEntity summoner) {
            addDrone(drone, droneTemplate, droneIndex, isDroneDirectionOrderCross, summoner);

            _lastRemoteDroneIndex = droneIndex;
            _lastDroneDirectionOrderCross = isDroneDirectionOrderCross;
        }

        public void aiReplaced() {
            if (_summonDronesCoroutine != null) {            // summon has been already occured at client by packet received
                return;
            }

            // Resumes one past the last remote index, with the last direction flag, which the loop
            // toggles again before the next summon under cross order.
            _summonDronesCoroutine = StartCoroutine(summonDronesSequence(_droneTemplate, _lastRemoteDroneIndex + 1, _lastDroneDirectionOrderCross));
        }

        private DroneStand createDroneStand(BaseEntity summoner, DroneTemplate droneTemplate, int index, bool dirOrder) {
            // Stands come from a shared pool, and a pooled object may lack the component, so it is
            // added on demand.
            var pool = ObjectPoolManager.getEmptyObjectPool("DroneStand");
            var standTransform = pool.acquire<Transform>();
            DroneStand droneStand = standTransform.gameObject.GetComponent<DroneStand>();

            if (null == droneStand) {
                droneStand = standTransform.gameObject.AddComponent<DroneStand>();
            }

            droneStand.cachedTransform.position = summoner.getDroneSpawnPoint(summoner, droneTemplate);

            droneStand.init(summoner, droneTemplate, index, dirOrder);

            return droneStand;
        }

        private void addDrone(Drone drone, DroneTemplate droneTemplate, int droneIndex, bool isDroneDirectionOrderCross, BaseEntity summoner) {
            var droneStand = createDroneStand(summoner, droneTemplate, droneIndex, isDroneDirectionOrderCross);
           
            _droneStands.Add(droneStand);
            drone.attachTo(this, droneStand);
            _drones.Add(drone);

            // Pacifism is switched on the drone only when the summoner is pacifist; non-pacifist
            // summoners leave the drone as spawned.
            if (summoner.isPacifist) {
                PacifismSwitchAgent.switchPacifism(drone, summoner.isPacifist);
            }

            summoner.droneSpawned(drone);
        }

        private IEnumerator summonDronesSequence(DroneTemplate droneTemplate, int droneIndex, bool isDroneDirectionOrderCross) {
            // Summoning is held back until play has started, checked once per frame.
            while (!MonoSingleton<Rs2.PlayManager>.instance.isPlaying) {
                yield return null;
            }

            // Built once from the current delay, so later changes to _summonDroneDelay do not
            // affect a running sequence.
            WaitForSeconds waitSpawnDelay = new WaitForSeconds(_summonDroneDelay);

            switch (_droneTemplate.droneLoopType) {
                case DroneLoopType.once: {
                    // Summons indices from droneIndex to maxCount - 1 and then ends, quitting
                    // early if play finishes or the owner dies.
                    for (int count = droneIndex; count < droneTemplate.maxCount; count++) {
                        if (MonoSingleton<PlayManager>.instance.isFinished) {
                            yield break;
                        }

                        if (_owner.isDead()) {
                            yield break;
                        }

                        // With cross order and a starting flag of false, indices 0, 1 and 2 get
                        // true, false and true.
                        if (droneTemplate.rotationDirOrder == DroneDirectionOrder.cross) {
                            isDroneDirectionOrderCross = !isDroneDirectionOrderCross;
                        }

                        summonDrone(droneTemplate, count, isDroneDirectionOrderCross);

                        yield return waitSpawnDelay;
                    }

                    break;
                }

                default:
                    // A resumed sequence waits one interval first so it does not summon right
                    // after the last remote drone.
                    if (0 != droneIndex) {
                        yield return waitSpawnDelay;
                    }

                    while (!MonoSingleton<PlayManager>.instance.isFinished) {
                        if (_owner.isDead()) {
                            break;
                        }

                        // Refill mode summons only while fewer than maxCount drones are alive,
                        // wrapping the index, so with maxCount 3 it runs 0, 1, 2, then 0 again.
                        if (_drones.Count < droneTemplate.maxCount) {
                            if (droneTemplate.maxCount <= droneIndex) {
                                droneIndex = 0;
                            }

                            if (droneTemplate.rotationDirOrder == DroneDirectionOrder.cross) {
                                isDroneDirectionOrderCross = !isDroneDirectionOrderCross;
                            }

                            summonDrone(droneTemplate, droneIndex, isDroneDirectionOrderCross);
                            droneIndex++;
                        }

                        yield return waitSpawnDelay;
                    }

                    break;
            }
        }

        private void summonDrone(DroneTemplate droneTemplate, int droneIndex, bool isDroneDirectionOrderCross) {
            // A synchronizing owner only sends a request carrying the index, direction and time
            // offset, and no drone is added here.
            if (_owner.shouldSynchronize()) {
                BaseCharacter ownerCharacter = _owner as BaseCharacter;

                ownerCharacter.cachedCharacterNetwork.reqSyncSummonDrone(droneTemplate.droneCode, droneIndex, isDroneDirectionOrderCross, _summonTimeOffset);
                return;
            }

            Drone drone = MonoSingleton<PlayManager>.instance.summonDrone(droneTemplate.droneCode, _owner);

            // Locally spawned drones use the owner as summoner for both the stand position and the
            // spawn callback.
            addDrone(drone, droneTemplate, droneIndex, isDroneDirectionOrderCross, _owner);
        }
    }
}
