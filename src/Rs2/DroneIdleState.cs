/*
 * Drone idle that leaves movement and nav mesh untouched.
 */
using UnityEngine;

namespace Rs2 {
    public class DroneIdleState : CharacterIdleState {
        public DroneIdleState() {
        }
        
        /// <summary>
        /// Skipping base.onEnter leaves the drone's motion and nav mesh agent as they were.
        /// </summary>
        public override void onEnter() {
        }
    }
}
