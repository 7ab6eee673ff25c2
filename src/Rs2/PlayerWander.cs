/*
 * Makes a player wander. At intervals drawn from wanderWaitTime, it sends the movement agent to a
 * random point within wanderRadius around the player. Between picks, it stops the player once the
 * agent is no longer moving.
 */
using UnityEngine;

namespace Rs2
{
    public class PlayerWander : MonoBehaviour
    {
        public float wanderRadius;

        public MinMax wanderWaitTime;

        private Player _player;

        private float _nextPatrolTime;

        private void Start()
        {
            _player = GetComponent<Player>();
            updateNextPatrolTime();
        }

        private void Update()
        {
            if (shouldWander())
            {
                wander();
            }
        }

        private void wander()
        {
            // Times are measured with timeSinceLevelLoad, so the schedule restarts with each
            // level.
            if (Time.timeSinceLevelLoad >= _nextPatrolTime)
            {
                Vector3 position = Position.getRandomPosition(_player.cachedTransform.position, wanderRadius);
                _player.cachedPlayerMovement.moveAgentTo(position);
                updateNextPatrolTime();
            }
            else if (!_player.cachedPlayerMovement.isAgentMoving())
            {
                _player.cachedPlayerMovement.stop();
            }
        }

        private void updateNextPatrolTime()
        {
            _nextPatrolTime = Time.timeSinceLevelLoad + wanderWaitTime.range();
        }

        private bool shouldWander()
        {
            // A zero wait range turns wandering off completely.
            return !wanderWaitTime.isZero();
        }
    }
}
