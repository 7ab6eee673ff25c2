/*
 * While a controlled NPC is running, polls the inherited obstruction checker every two seconds and
 * makes the NPC escape when that check reports it stuck.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class NpcRunState : CharacterRunState
    {
        public override void onEnter()
        {
            base.onEnter();
            if (this.owner.shouldControl())
                this.owner.StartCoroutine(this.doCheckObstruction());
        }

        private IEnumerator doCheckObstruction()
        {
            float checkDelay = 2f;
            WaitForSeconds wait = new WaitForSeconds(checkDelay);
            while (!_shouldStop)
            {
                // hasInstance is tested first, so outside a play session only _shouldStop ends
                // this loop.
                if (MonoSingleton<PlayManager>.hasInstance() && MonoSingleton<PlayManager>.instance.isFinished)
                    break;
                if (_checkObstruction.checkObstruction(0.04f, checkDelay))
                    owner.escape();
                yield return wait;
            }
        }
    }
}
