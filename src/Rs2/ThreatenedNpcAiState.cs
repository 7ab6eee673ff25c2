/*
 * Halts the npc, shows the threatened mark and faces its target for 0.1 seconds of level time,
 * then fires the angried trigger.
 */
using UnityEngine;

namespace Rs2
{
    public class ThreatenedNpcAiState : NpcAiState
    {
        private float _timeToExpire;

        public override Code getCode()
        {
            return Code.threatened;
        }

        public override void onEnter()
        {
            npcMovement.stop();
            owner.showThreatenedMark();

            _timeToExpire = Time.timeSinceLevelLoad + 0.1f;
        }

        public override void onUpdate()
        {
            if (Time.timeSinceLevelLoad >= _timeToExpire)
            {
                owner.trigger(NpcAiTriggerId.angried);
                return;
            }

            // Turning is skipped when there is no target, but the timeout still fires.
            if (currentTarget != null)
            {
                npcMovement.lookAtNow(currentTarget.cachedTransform.position);
            }
        }
    }
}
