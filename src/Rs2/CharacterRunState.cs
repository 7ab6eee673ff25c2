/*
 * Run state shared by the player and NPC subclasses, with create choosing one from the owner's
 * entity type. On entry it clears the stop flag and, when owner.shouldControl() holds, resets an
 * obstruction checker to the current position. On exit it sets the stop flag and hides the
 * destination marker for the local player.
 */
using UnityEngine;

namespace Rs2
{
    public class CharacterRunState : CharacterState
    {
        protected bool _shouldStop;

        protected CheckObstruction _checkObstruction;

        public CharacterRunState()
        {
        }

        public static CharacterRunState create(BaseCharacter owner)
        {
            if (EntityType.isPlayer(owner.entityType))
            {
                return new PlayerRunState();
            }
            return new NpcRunState();
        }

        public override CharacterState.Code getCode()
        {
            return CharacterState.Code.run;
        }

        public override void onEnter()
        {
            _shouldStop = false;
            if (owner.shouldControl())
            {
                // The checker is built once and reused on later entries, and init resets its
                // baseline each time.
                if (_checkObstruction == null)
                {
                    _checkObstruction = new CheckObstruction(owner);
                }
                _checkObstruction.init();
            }
        }

        public override void onExit()
        {
            _shouldStop = true;
            if (owner.isLocalPlayer())
            {
                MonoSingleton<DestinationMarker>.instance.hideMark();
            }
        }
    }
}
