/*
 * Detects a character that has stopped making progress. At most once per interval, it compares the
 * horizontal distance moved since the previous check against a threshold. init must run first to
 * set the starting position and time.
 */
using UnityEngine;

namespace Rs2
{
    public partial class CheckObstruction
    {
        private BaseCharacter _owner;

        private Vector3 _prevPosition;

        private float _lastPositionCheckTime;

        public CheckObstruction(BaseCharacter owner)
        {
            _owner = owner;
        }

        public void init()
        {
            _prevPosition = _owner.cachedTransform.position;
            _lastPositionCheckTime = Time.timeSinceLevelLoad;
        }

        public bool checkObstruction(float minDistanceSq, float checkInterval)
        {
            // While a cinema plays, the timer keeps moving forward, so no check fires until a full
            // interval after the cinema ends.
            if (MonoSingleton<GameManager>.instance.isCinemaPlaying)
            {
                _lastPositionCheckTime = Time.timeSinceLevelLoad;
                return false;
            }
            float elapsed = Time.timeSinceLevelLoad - _lastPositionCheckTime;
            if (elapsed < checkInterval)
            {
                return false;
            }
            _lastPositionCheckTime = Time.timeSinceLevelLoad;
            float sqrDistanceXZ = Vector.getSqrDistanceXZ(_owner.cachedTransform.position, _prevPosition);
            _prevPosition = _owner.cachedTransform.position;
            // Height is ignored. With minDistanceSq 0.25, moving 0.4 units (0.16 squared) since
            // the last check counts as obstructed.
            if (sqrDistanceXZ >= minDistanceSq)
            {
                return false;
            }
            return true;
        }
    }
}
