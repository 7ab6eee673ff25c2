/*
 * Hooks the inherited player-enter event in Start and calls turnOff when the entering character is
 * the local player. Entries by other players return without doing anything.
 */
using UnityEngine;

namespace Rs2
{
    public class WeatherTriggerByPlayerEnter : AreaTrigger
    {
        public WeatherType weather;
        
        protected override void Start()
        {
            base.Start();
            
            eventPlayerEnter += onWeatherLaunch;
        }

        void onWeatherLaunch( BaseCharacter character, AreaTrigger trigger ){
            Player player = character as Player;
            if ( !player.isLocalPlayer() ) {
                return;
            }
            
            turnOff();
        }
    }
}
