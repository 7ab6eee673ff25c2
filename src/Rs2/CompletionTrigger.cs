/*
 * Starts a coroutine when the assigned wave launches. If no wave is assigned, Start removes the
 * whole game object instead.
 */
using UnityEngine;

namespace Rs2
{

    public class CompletionTrigger : MonoBehaviour
    {
        /// <summary>
        /// Must be set before Start runs, or the object is destroyed.
        /// </summary>
        public Wave waveToObserve;
        void Start()
        {
            if (this.waveToObserve != null)
            {
                this.waveToObserve.eventWaveLaunched += this.doWaveLaunched;
            }
            else
            {
                GameObject.Destroy(this.gameObject);
            }
        }

        void doWaveLaunched()
        {
            StartCoroutine(this.doObserveWave());
        }
        System.Collections.IEnumerator doObserveWave()
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
}
