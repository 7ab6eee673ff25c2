/*
 * Launches a wave like its base class, after the same delay, and then raises an event so listeners
 * learn that the launch happened.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Rs2 {
    public class TutorialWaveTrigger : WaveTriggerByMonsterPopulation {
        public event Action eventWaveLaunched;

        protected override IEnumerator launchWave() {
            if (launchDelay > 0f) {
                yield return new WaitForSeconds(launchDelay);
            } else {
                yield return null;
            }

            if (waveToLaunch != null) {
                waveToLaunch.launch(false);
            }

            // The event fires even when waveToLaunch is null, and it fires before a one-time
            // trigger deactivates itself.
            if (eventWaveLaunched != null) {
                eventWaveLaunched();
            }

            if (isOneTime) {
                gameObject.SetActive(false);
            }
        }
    }
}
