/*
 * Moves the npc in a short burst toward a point worked out from its own and its target's
 * positions, then fires the angried trigger. onEnter turns the heading by a random integer angle
 * from -60 to 59 degrees, scales it by the retreat distance, passes the point through
 * navigatablePosition and speeds the agent up. onUpdate keeps steering there for at most 1.5 game
 * seconds.
 */
using UnityEngine;

namespace Rs2
{
    public class RetreatNpcAiState : NpcAiState
    {
        Vector3 _destination;
        float _startMoveTime;

        public override Code getCode()
        {
            return Code.retreat;
        }

        public override void onEnter()
        {
            int randAngle = UnityEngine.Random.Range(-60, 60);

            Vector3 destinationPosition = currentTarget.cachedTransform.position;
            Vector3 rVector = Rotation.rotatePointAroundPivot(npc.cachedTransform.position, destinationPosition, new Vector3(0, randAngle, 0));

            // 보스 머리는 살짝 위이기 때문에, 보스한테 가까워지지 않도록 x, z만 본다.
            Vector3 targetSightVector = Vector.getHeadingXZ(rVector, destinationPosition);

            Vector3 retreatVector = targetSightVector.normalized;
            // Normalizing first makes the distance exact: with retreatDistance 4 the raw point
            // lies 4 units from the npc on the XZ plane.
            _destination = npc.cachedTransform.position + retreatVector * owner.retreatInfo.retreatDistance;

            _destination = npc.navigatablePosition(_destination, owner.retreatInfo.retreatDistance);
            npc.cachedNpcMovement.lookAtNow(_destination);

            npc.cachedNpcMovement.accelerateSpeed(owner.retreatInfo.retreatSpeedRate);

            _startMoveTime = TimeManager.gameTime;
        }

        public override void onUpdate()
        {
            if (transitToIdleStateIfNoTarget()) return;

            // The trigger fires once 1.5 seconds have passed or moveAgentTo returns false,
            // whichever comes first.
            if (TimeManager.gameTime - _startMoveTime < 1.5f && npc.cachedNpcMovement.moveAgentTo(_destination))
            {
                return;
            }

            owner.trigger(NpcAiTriggerId.angried);
        }

        bool transitToIdleStateIfNoTarget()
        {
            // A missing or dead target sends the npc to rest, but only while it can move.
            if ((null == currentTarget || currentTarget.isDead()) && owner.npc.canMove() == true)
            {
                return owner.trigger(NpcAiTriggerId.rest);
            }

            return false;
        }
    }
}
