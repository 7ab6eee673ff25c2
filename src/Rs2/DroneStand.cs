/*
 * Keeps a summoned drone next to its summoner on every frame, either snapping it to a spawn point
 * the summoner supplies or orbiting it at a template-defined radius, height and tilt. init starts
 * a coroutine that runs until the summoner is null or dead. While the drone is stood by, the
 * coroutine skips its work. Otherwise it repositions the drone, then either copies the summoner's
 * rotation or turns the drone along the XZ heading computed between the two. despawn hands the
 * object back to the pool registered under its own name.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class DroneStand : MonoBehaviour
    {
        private float _angle;
        private bool _isStandBy;
        private int _droneIndex;
        private bool _isDroneDirectionOrderCross;
        private Transform _transform;

        public Transform cachedTransform
        {
            get
            {
                return _transform;
            }
        }

        void Awake()
        {
            _transform = transform;
        }

        /// <summary>
        /// The coroutine is started before the index is stored, but its first step yields a frame,
        /// so _droneIndex is already set when getZAngle first reads it.
        /// </summary>
        public void init(BaseEntity summoner, DroneTemplate template, int index, bool dirOrder)
        {
            _isDroneDirectionOrderCross = dirOrder;
            StartCoroutine(followSummoner(summoner, template));
            _droneIndex = index;
        }

        public void despawn()
        {
            var pool = ObjectPoolManager.getEmptyObjectPool(name);
            pool.release(gameObject);
        }

        public void stoodBy(bool on)
        {
            _isStandBy = on;
        }

        /// <summary>
        /// Breaking out of the loop ends the coroutine for good. Only a new init call restarts
        /// following; standby merely pauses positioning and rotation.
        /// </summary>
        IEnumerator followSummoner(BaseEntity summoner, DroneTemplate template, bool shouldFollowRotation = true)
        {
            while (true)
            {
                yield return null;

                if (summoner == null || summoner.isDead())
                {
                    break;
                }

                if (_isStandBy)
                {
                    continue;
                }

                setDronePosition(summoner, template);

                if (!shouldFollowRotation)
                {
                    continue;
                }

                if (template.droneDirection == DroneDirection.syncSummonerForward)
                {
                    _transform.rotation = summoner.cachedTransform.rotation;
                    continue;
                }

                var direction = Vector.getHeadingXZ(_transform, summoner.cachedTransform);
                _transform.rotation = Quaternion.LookRotation(direction.normalized);
            }
        }

        private void setDronePosition(BaseEntity summoner, DroneTemplate template)
        {
            Vector2 rotationXZ = Vector2.zero;
            Quaternion rotation = summoner.cachedTransform.rotation;

            switch (template.waitingType)
            {
                case DroneWaitingType.floating:
                    _transform.position = summoner.getDroneSpawnPoint(summoner, template);
                    break;

                default:
                    // Advances the orbit by a full turn every rotationSpeed seconds. For example,
                    // with rotationSpeed 4 and deltaTime 0.5, the angle grows by π/2 in that
                    // frame.
                    _angle += 2 * Mathf.PI * Time.deltaTime / template.rotationSpeed;
                    if (_angle >= 2 * Mathf.PI)
                    {
                        _angle = 0;
                    }
                    float radius = template.spawnDistance(summoner.isTransformActivated());
                    rotationXZ = new Vector2(Mathf.Cos(_angle), Mathf.Sin(_angle));
                    // Swapping sin and cos gives (cos(π/2−θ), sin(π/2−θ)), so as _angle grows the
                    // drone circles the opposite way.
                    if (_isDroneDirectionOrderCross)
                    {
                        rotationXZ = new Vector2(Mathf.Sin(_angle), Mathf.Cos(_angle));
                    }

                    // (x−y, y+x) rotates the unit vector by 45° and scales it by √2, and
                    // normalizing removes the scale. For example, angle 0 gives (1,0), then (1,1),
                    // then about (0.707,0.707) before it is multiplied by radius.
                    var dir = new Vector2(rotationXZ.x - rotationXZ.y, rotationXZ.y + rotationXZ.x);
                    var forward = dir.normalized * radius;

                    float zAngle = getZAngle(summoner, template);
                    float yAngle = rotation.eulerAngles.y;
                    // The flat offset is turned by the summoner's yaw and the tilt from getZAngle,
                    // then placed around the summoner's position and lifted by the spawn height.
                    var pos = Quaternion.Euler(new Vector3(0, yAngle, zAngle)) * new Vector3(forward.x, 0, forward.y);
                    pos += summoner.cachedTransform.position;

                    float height = template.spawnHeight(summoner.isTransformActivated());
                    pos.y += height;
                    _transform.position = pos;
                    break;
            }
        }

        /// <summary>
        /// Spreads the tilt of several drones by their index. A lone drone gets the full angle.
        /// </summary>
        private float getZAngle(BaseEntity summoner, DroneTemplate template)
        {
            float angle = template.rotationZAngle(summoner.isTransformActivated());
            if (template.maxCount <= 1)
            {
                return angle;
            }

            if (template.rotationZAngleOrder == DroneDirectionOrder.cross)
            {
                // With maxCount 5 and angle 40, newMaxCount is 2, and indices 0 to 4 map to 20,
                // −20, 10, −10 and 0, alternating sides and narrowing toward the middle.
                int newMaxCount = Mathf.CeilToInt((template.maxCount - 1) * 0.5f);
                int newIndex = newMaxCount - Mathf.FloorToInt(_droneIndex * 0.5f);
                int direction = _droneIndex % 2 == 0 ? 1 : -1;

                return angle * 0.5f * newIndex / newMaxCount * direction;
            }

            // Spreads the drones evenly from +angle/2 down to −angle/2. For example, with maxCount
            // 3 and angle 40, indices 0, 1 and 2 get 20, 0 and −20.
            return angle * 0.5f - (float)_droneIndex / (template.maxCount - 1) * angle;
        }
    }
}
