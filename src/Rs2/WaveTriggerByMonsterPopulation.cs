/*
 * Watches one wave and launches another once the watched wave's spawned count falls to a
 * threshold. Each launch of the observed wave starts a per-frame poll, and the launch runs only if
 * play has not finished. With no observed wave, the launch starts right away.
 */
using System.Collections;
using UnityEngine;

namespace Rs2 {
    public class WaveTriggerByMonsterPopulation : MonoBehaviour {
        [Header("Trigger")]
        public Wave waveToObserve;
        public int monsterCount;

        public Wave waveToLaunch;
        public float launchDelay;
        public bool isOneTime;

        protected virtual void Start() {
            if (waveToObserve != null) {
                waveToObserve.eventWaveLaunched += doWaveLaunched;
            } else {
                StartCoroutine(launchWave());
            }
        }

        protected virtual void observedWaveFinished() {
            if (!PlayManager.instance.isFinished) {
                StartCoroutine(launchWave());
            }
        }

        protected virtual IEnumerator launchWave() {
            // A zero or negative delay still waits one frame.
            if (launchDelay > 0f) {
                yield return new WaitForSeconds(launchDelay);
            } else {
                yield return null;
            }

            if (waveToLaunch != null) {
                waveToLaunch.launch(false);
            }

            if (isOneTime) {
                gameObject.SetActive(false);
            }
        }

        private void doWaveLaunched() {
            StartCoroutine(doObserveWave());
        }

        private IEnumerator doObserveWave() {
            // The first count check happens one frame after launch. For example, with monsterCount
            // 2, polling continues while 3 remain.
            do {
                yield return null;
            } while (waveToObserve.spawnedEntityCount > monsterCount);

            observedWaveFinished();
        }
    }
}
