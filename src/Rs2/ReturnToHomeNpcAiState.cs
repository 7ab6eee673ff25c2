/*
 * Walks a non-summoned npc back near its home position with its threats cleared, then lets it
 * rest. Summonees rest at once. onUpdate checks, in this order, a five-second timeout, a stopped
 * agent and a new target, and a new target sends the npc to threatened.
 */
using UnityEngine;

namespace Rs2
{
    public class ReturnToHomeNpcAiState : NpcAiState
    {
        float _expiredAt = 0f;

        public override Code getCode()
        {
            return Code.returnToHome;
        }

        public override void onEnter()
        {
            Vector3 destination;
            float radius;

            if (owner.npc.isSummonee)
            {
                owner.trigger(NpcAiTriggerId.rest);
                return;
            }

            owner.npc.stopAction();
            owner.clearThreats();

            radius = npc.getRadius();
            destination = owner.homePosition;

            // Each axis gets its own offset in [-radius, radius], which makes a square around
            // home: with radius 2 the point lands within 2 units on x and on z.
            destination.x += Random.Range(-radius, radius);
            destination.z += Random.Range(-radius, radius);

            npcMovement.moveAgentTo(destination);

            _expiredAt = Time.timeSinceLevelLoad + 5f;
        }

        public override void onUpdate()
        {
            if (Time.timeSinceLevelLoad >= _expiredAt)
            {
                owner.trigger(NpcAiTriggerId.rest);
                return;
            }

            if (!npcMovement.isAgentMoving())
            {
                owner.trigger(NpcAiTriggerId.rest);
                return;
            }

            if (owner.checkTarget())
            {
                owner.trigger(NpcAiTriggerId.threatened);
            }
        }
    }
}
