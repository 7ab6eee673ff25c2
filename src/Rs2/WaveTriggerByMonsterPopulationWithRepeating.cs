/*
 * Extends the population-based wave trigger so that, once the observed wave launches, a second
 * wave is relaunched each time its spawned count falls to a threshold. Start forces one-time mode
 * and subscribes to the observed wave's launch event. That handler, and each later launch of the
 * repeated wave, starts one coroutine. The coroutine polls every frame, waits a delay, relaunches
 * the wave and subscribes again. When the base class reports the observed wave finished, the
 * subscription and any running coroutine are dropped, which ends the cycle.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class WaveTriggerByMonsterPopulationWithRepeating : WaveTriggerByMonsterPopulation
    {
        [Header( "Repeat" )]
        public Wave waveToRepeat;
        public int  monsterCountToRepeat;
        public float repeatInitialDelay;
        public float repeatDelay;

        Coroutine _coroutine;
        /// <summary>
        /// True until the first relaunch, so repeatInitialDelay is used once and repeatDelay for
        /// every later cycle.
        /// </summary>
        bool _isFirstRepeat = true;

        #region MonoBehaviour

        protected override void Start()
        {
            base.Start();
            
            // Kept on, so the base trigger acts once while this class drives the repetition.
            if ( !isOneTime ) {
                isOneTime = true;
            }
            if ( null == waveToObserve || null == waveToRepeat ) {
                return;
            }
            waveToObserve.eventWaveLaunched += observedWaveLaunched;
        }

        #endregion
        
        protected override void observedWaveFinished(){
            if ( null != waveToRepeat ) {
                waveToRepeat.eventWaveLaunched -= repeatedWaveLaunched;
            }
            if ( null != _coroutine ) {
                StopCoroutine( _coroutine );
                _coroutine = null;
            }
            base.observedWaveFinished();
        }
        
        #region Control

        void observedWaveLaunched(){
            waveToObserve.eventWaveLaunched -= observedWaveLaunched;
            
            launchReapeatedWave();
        }
        
        void repeatedWaveLaunched(){
            waveToRepeat.eventWaveLaunched -= repeatedWaveLaunched;
            
            launchReapeatedWave();
        }

        void launchReapeatedWave(){
            _coroutine = StartCoroutine( doLaunchReapeatedWave() );
        }

        IEnumerator doLaunchReapeatedWave(){
            do {
                // Yields at least one frame before the first check. It then keeps waiting while
                // more than monsterCountToRepeat are spawned. For example, with a threshold of 2
                // and 5 alive it waits until 2 or fewer remain.
                yield return null;
            } while ( waveToRepeat.spawnedEntityCount > monsterCountToRepeat );
            
            yield return new WaitForSeconds( _isFirstRepeat ? repeatInitialDelay : repeatDelay );
            
            _isFirstRepeat = false;
            // Subscribing before launch lets this wave's next launch event start another wait
            // cycle.
            waveToRepeat.eventWaveLaunched += repeatedWaveLaunched;
            waveToRepeat.launch( false );
            _coroutine = null;
        }
        #endregion
    }
}
