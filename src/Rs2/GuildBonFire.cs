/*
 * Shows a guild campfire that burns until an end time set by the server, and lets a local player
 * who is sitting beside it start charging. makeFire works out the seconds left against server
 * time. If none are left, it puts the fire out at once; otherwise it starts a coroutine that puts
 * the fire out later, turns on the big or small flame and subscribes to the area trigger's enter,
 * stay and leave events. While the fire burns, those handlers mark players as in front of it and
 * pass a callback that extinguishes it. extinguishFire turns everything off, stops the local
 * player's charging and unsubscribes. enableTriggerCollider relies on the collider that makeFire
 * caches.
 */
using System.Collections;

using UnityEngine;

using Rs2.Protocol;

namespace Rs2
{
    public class GuildBonFire : MonoBehaviour
    {
        public bool isOnFire { get; private set; }
        
        [SerializeField] private GameObject bonfireOn;
        [SerializeField] private GameObject fxFireSmall;
        [SerializeField] private GameObject fxFireBig;
        [SerializeField] private AreaTrigger _areaTrigger = default;

        private Coroutine _extinguishLifeTimeisOverCoroutine = null;
        private Collider _triggerCollider = null;
        private GuildHallItem _guildHallItem = null;
        
        private void OnDisable()
        {
            // Disabling the behaviour stops its coroutines, so the handle is dropped rather than
            // kept for a coroutine that no longer runs.
            _extinguishLifeTimeisOverCoroutine = null;
        }

        public void makeFire(GuildCampfireInfo fireInfo, GuildHallItem item)
        {
            _guildHallItem = item;
            
            System.DateTime serverNow = TimeManager.serverTimeUTC;
            // For example, an end time 90 seconds after server now gives a lifeTime of 90; an end
            // time already passed gives zero or less, and the fire goes out at once.
            System.TimeSpan timeSpan = fireInfo.endTimeUTC.Subtract(serverNow);
            float lifeTime = (float)timeSpan.TotalSeconds;
            
            if (lifeTime <= 0f)
            {
                extinguishFire();
                return;
            }

            // Stops any earlier timer so that only the newest lifetime counts down.
            if (_extinguishLifeTimeisOverCoroutine != null)
            {
                StopCoroutine(_extinguishLifeTimeisOverCoroutine);
                _extinguishLifeTimeisOverCoroutine = null;
            }

            _extinguishLifeTimeisOverCoroutine = StartCoroutine(extinguishLifeTimeisOver(lifeTime));

            bonfireOn.SetActive(true);

            // Only the value 1 selects the big flame; any other value shows the small one.
            bool bigFire = fireInfo.isBig == 1 ? true : false;
            
            fxFireBig.SetActive(bigFire);
            fxFireSmall.SetActive(!bigFire);

            isOnFire = true;
            _guildHallItem.headMessage.showHostName(fireInfo);

            // These handlers are removed again in extinguishFire.
            _areaTrigger.eventPlayerEnter += onEventEnter;
            _areaTrigger.eventPlayerStay += onEventStay;
            _areaTrigger.eventPlayerLeave += onEventLeave;

            _triggerCollider = _areaTrigger.GetComponent<Collider>();
        }

        public void enableTriggerCollider(bool value)
        {
            _triggerCollider.enabled = value;
            _areaTrigger.enabled = value;
        }

        private void extinguishFire()
        {
            if (_extinguishLifeTimeisOverCoroutine != null)
            {
                StopCoroutine(_extinguishLifeTimeisOverCoroutine);
                _extinguishLifeTimeisOverCoroutine = null;
            }

            bonfireOn.SetActive(false);
            fxFireBig.SetActive(false);
            fxFireSmall.SetActive(false);

            isOnFire = false;
            _guildHallItem.headMessage.hideHostName();
            
            // Both the square manager and its local player are checked before charging is stopped.
            if (MonoSingleton<SquareManager>.hasInstance() == true)
            {
                if (MonoSingleton<SquareManager>.instance.localPlayer != null)
                {
                    MonoSingleton<SquareManager>.instance.localPlayer.stopChargeGuildBonfire();
                }
            }

            _areaTrigger.eventPlayerEnter -= onEventEnter;
            _areaTrigger.eventPlayerStay -= onEventStay;
            _areaTrigger.eventPlayerLeave -= onEventLeave;
        }

        private void onFireEvent(BaseCharacter character)
        {
            if (character is Player)
            {
                Player player = (Player)character;
                
                // Stay events repeat this call for as long as the player remains, each time
                // passing the callback that extinguishes this fire.
                player.setFrontOfGuildBonfire(true, onEventCompleExtinguishFire);
            }
        }

        private void offFireEvent(BaseCharacter character)
        {
            if (character.isLocalPlayer() == true)
            {
                character.cachedCharacterMovement.stop();
                enableTriggerCollider(false);
            }
        }

        private void isPlayerReady(BaseCharacter character)
        {
            if (character.isLocalPlayer() == true)
            {
                Player player = (Player)character;
                
                // Charging starts only if the player is already sitting when they enter the area.
                if (player.currentState.isSitting() == true )
                {
                    player.startChargeGuildBonfire();
                }
            }
        }

        private IEnumerator extinguishLifeTimeisOver(float lifeTime)
        {
            yield return new WaitForSeconds(lifeTime);

            extinguishFire();
            _extinguishLifeTimeisOverCoroutine = null;
        }

        private void onEventEnter(BaseCharacter character, AreaTrigger trigger)
        {
            if (isOnFire == true)
            {
                onFireEvent(character);
                isPlayerReady(character);
            }
        }

        private void onEventStay(BaseCharacter character, AreaTrigger trigger)
        {
            if (isOnFire == true)
            {
                onFireEvent(character);
            }
        }

        private void onEventLeave(BaseCharacter character, AreaTrigger trigger)
        {
            // Leaving is handled even after the fire is out, so a player who walks away is always
            // cleared from the bonfire.
            if (character is Player)
            {
                Player player = (Player)character;
                player.setFrontOfGuildBonfire(false, null);
            }
        }

        private void onEventCompleExtinguishFire()
        {
            extinguishFire();
        }
    }
}
