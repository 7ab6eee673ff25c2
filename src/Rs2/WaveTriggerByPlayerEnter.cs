/*
 * Launches a single wave and an array of waves when a player enters the area, through the
 * inherited player-enter event hooked in Start.
 */
using UnityEngine;

namespace Rs2
{
    public class WaveTriggerByPlayerEnter : AreaTrigger
    {
        public Wave  wave;
        public Wave[] waves;
        
        protected override void Start()
        {
            base.Start();
            
            eventPlayerEnter += doPlayerEntered;
        }
        
        void doPlayerEntered( BaseCharacter target, AreaTrigger trigger ){
            Player player = target as Player;
            // Returns early only for a remote player, seen on the host, that is not AI controlled.
            // Every other entering player launches the waves.
            if ( !player.isLocalPlayer() && MonoSingleton<PlayManager>.instance.isHost && !player.isAiControlling() ) {
                return;
            }
            
            if ( null != wave ) {
                wave.launch( false );
            }
            
            if ( null != waves ) {
                int i, iCount = waves.Length;
                for ( i = 0; i < iCount; ++i ) {
                    waves[i].launch( false );
                }
            }
            
            // Only the local player's entry calls turnOff. Other accepted entries launch the waves
            // without it.
            if ( player.isLocalPlayer() ) {
                turnOff();
            }
        }

        void drawWaveSpawnPoint( Wave wave ){
            if ( null == wave || 0 == wave.spawnPoints.Count ) {
                return;
            }
            
            Vector3 dir = wave.spawnPoints[0].transform.position - transform.position;
            if ( 0f == dir.magnitude ) {
                return;
            }
            
            DrawArrow.ForGizmo( transform.position, dir, Color.magenta, 1.5f, 20f );
        }
    }
}
