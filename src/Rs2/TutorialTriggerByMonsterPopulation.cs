/*
 * Advances a tutorial step once an observed wave's spawned count falls to a threshold. After the
 * wave launches, a coroutine polls the count every half second. Unless play has finished, it then
 * raises eventMonsterEliminated and deactivates the object. With no wave assigned, the step
 * advances at once in Start.
 */
using UnityEngine;

namespace Rs2
{
    public class TutorialTriggerByMonsterPopulation : MonoBehaviour
    {
        public Wave waveToObserve;
        /// <summary>
        /// This is the threshold, met at or below. With 2, a count of 3 keeps polling and a count
        /// of 2 ends the loop.
        /// </summary>
        public int monsterCount;

        public event System.Action eventMonsterEliminated;
        void Start()
        {
            if (this.waveToObserve == null)
            {
                this.nextTutorialStep();
            }
            else
            {
                this.waveToObserve.eventWaveLaunched += this.doWaveLaunched;
            }
        }
        void doWaveLaunched()
        {
            StartCoroutine(this.doObserveWave());
        }
        System.Collections.IEnumerator doObserveWave()
        {
            // One wait object is reused for every poll.
            WaitForSeconds wait = new WaitForSeconds(0.5f);

            while (true)
            {
                yield return wait;

                if (this.waveToObserve.spawnedEntityCount <= this.monsterCount)
                {
                    break;
                }
            }

            // If play has finished, the coroutine ends without raising the event or deactivating
            // the object.
            if (MonoSingleton<PlayManager>.instance.isFinished)
            {
                yield break;
            }

            this.nextTutorialStep();
        }

        protected virtual void nextTutorialStep()
        {
            if (this.eventMonsterEliminated != null)
            {
                this.eventMonsterEliminated();
            }

            this.gameObject.SetActive(false);
        }
    }

}
