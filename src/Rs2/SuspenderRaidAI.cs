/*
 * Tracks a raid boss phase that rises as HP falls and supplies SuspenderCombatNpcAiState, which
 * reads that phase to pick skills. A per-frame coroutine started on enable advances the phase and
 * reports each change.
 */
using System.Collections;
using UnityEngine;

namespace Rs2{
    public class SuspenderRaidAI : NpcAI{
        public int phase {get; private set;}
        protected override void OnEnable(){
            base.OnEnable();
            // The coroutine restarts on every enable. The phase value is not reset here.
            StartCoroutine(updatePhase());
        }

        protected override NpcAiState createCombatNpcAiState(){
            return new SuspenderCombatNpcAiState();
        }
       
        /// <summary>
        /// Triggers angried unless the NPC is already in combat or dead, then passes the phase on
        /// to the base handler.
        /// </summary>
        public override void sevPhaseChanged(int phase){
            switch(currentState.getCode()){
            case NpcAiState.Code.combat:
            case NpcAiState.Code.dead:
                break;
            default:
                trigger(NpcAiTriggerId.angried);
                break;
            }
            base.sevPhaseChanged(phase);
        }

        private IEnumerator updatePhase(){
            while(true){
                // Waits one frame between HP checks.
                yield return null;

                var npcHpRate = npc.getHpRate();
                switch(phase){
                    case 0:
                        // Phase 0 moves to 1 at 75% HP or less, and phase 1 moves to 2 at 50% or
                        // less. A drop from 80% to 40% takes two frames to reach phase 2.
                        if (npcHpRate <= 0.75f){
                            phase += 1;
                            sevPhaseChanged(phase);
                        }
                        break;
                    case 1:
                        if (npcHpRate <= 0.5f){
                            phase += 1;
                            sevPhaseChanged(phase);
                        }
                        break;
                    case 2:
                        // Phase 2 is final, so the coroutine ends.
                        yield break;                       
                }
            }
        }

    }
}
