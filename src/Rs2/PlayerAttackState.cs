/*
 * Extends the base attack exit: for the local player only, the camera distance is reset to its
 * default.
 */
using UnityEngine;

namespace Rs2
{
    public class PlayerAttackState : CharacterAttackState
    {
        public override void onExit()
        {
            base.onExit();

            if (owner.isLocalPlayer())
            {
                var player = (Player)owner;
                player.setCameraDistanceToDefault();
            }
        }
    }
}
