using UnityEngine;

namespace Rs2 {
    /// <summary>
    /// NPC idle state. Besides the shared stop, a summoned supporter that is not fighting turns to
    /// match its summoner's facing.
    /// </summary>
    public class NpcIdleState : CharacterIdleState {
        public NpcIdleState() {
        }

        public override void onEnter() {
            base.onEnter();
            if (owner.isSupporter) {
                if (owner.summoner != null) {
                    // A summoner that is a dummy player makes the supporter skip the turn.
                    if (owner.summoner.isPlayer && (owner.summoner as Player).isDummy) {
                        return;
                    }
                    // Treats any supporter that has a summoner as an Npc so that it can read its
                    // AI state.
                    var npc = owner as Npc;
                    if (npc.cachedNpcAI.currentState.isCombating() == false) {
                        var ownerMovement = owner.cachedCharacterMovement;
                        // Uses the summoner's forward direction, so the supporter faces the same
                        // way rather than toward the summoner.
                        ownerMovement.lookTowardNow(owner.summoner.cachedTransform.forward, false);
                    }
                }
            }
        }
    }
}
