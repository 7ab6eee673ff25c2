/*
 * Waits delayTime seconds after a chosen breakable entity breaks, then launches a wave and
 * deactivates this object.
 */
using System.Collections;
using UnityEngine;

namespace Rs2 {
    public class WaveTriggerByBreakableEntity : MonoBehaviour {
        public BreakableEntity breakableEntity;

        public Wave waveToLaunch;
        public float delayTime;

        private void Start() {
            // Subscribing in Start means breakableEntity must already be assigned when Start runs.
            breakableEntity.eventBreak += doBreak;
        }

        private void doBreak(BreakableEntity entity, BaseEntity breaker) {
            StartCoroutine(doLaunchLater());
        }

        private IEnumerator doLaunchLater() {
            // The delay starts at the break, not at Start.
            yield return new WaitForSeconds(delayTime);
            waveToLaunch.launch(false);
            gameObject.SetActive(false);
        }
    }
}
