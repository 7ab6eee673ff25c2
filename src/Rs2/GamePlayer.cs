/*
 * Holds one player's match record, with identity and team fixed at construction, plus kill, death
 * and gold tallies that outside code updates.
 */
using UnityEngine;

namespace Rs2
{
    [System.Serializable]
    public class GamePlayer
    {
        
        public string name { get; private set; }
        
        public Player player { get; private set; }
        
        public TeamType teamType { get; private set; }

        /// <summary>
        /// Registered under the player's object name, which the match keys its players by.
        /// </summary>
        public GamePlayer(Player player, TeamType teamType)
        {
            this.name = player.name;
            this.player = player;
            this.teamType = teamType;
        }

        
        public int killCount { get; set; }
        
        public int deathCount { get; set; }
        
        public int gainedGold { get; set; }

        /// <summary>
        /// Adds n to the gold total, which can drop for a negative n, and pushes the new total to
        /// the HUD only when this is the local player.
        /// </summary>
        public void increaseGold(int n)
        {
            this.gainedGold += n;
            if (this.player.isLocalPlayer())
            {
                MonoSingleton<HudController>.instance.updateGold(this.gainedGold);
            }
        }
    }
}
