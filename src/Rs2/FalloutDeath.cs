/*
 * Trigger volume for falling out of the level. An NPC with a BaseEntity that enters it is killed
 * through suicide(false). A player is teleported to its current waypoint and keeps its rotation.
 * Colliders without a BaseEntity, and players with no waypoint, are left unchanged.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class FalloutDeath : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTriggerEnter(Collider other)
        {
            BaseEntity character;
            Player player;
            Transform destination;
            Vector3 position;

            character = other.GetComponent<BaseEntity>();
            if (character == null) return;

            if (character.isNpc)
            {
                (character as Npc).suicide(false);
                return;
            }

            if (character.isPlayer)
            {
                player = character as Player;
                destination = player.cachedPlayerMovement.currentWaypoint;
                if (destination != null)
                {
                    position = destination.position;
                    // Placed 1.0 above the waypoint; a waypoint at y = 3 yields y = 4.
                    position.y += 1.0f;
                    player.cachedPlayerMovement.teleportTo(position, player.cachedTransform.rotation);
                    return;
                }
                else
                {
                    return;
                }
            }
        }
    }
}
