/*
 * Raid NPC AI that builds a BlodoozCombatNpcAiState for combat and raises its phase from HP rate
 * in a coroutine started on enable. Phase 0 becomes 1 at 50% HP or below, and phase 1 becomes 2 at
 * 25% or below.
 */
using UnityEngine;
using System.Collections;

namespace Rs2 {
	public class BlodoozRaidAI : NpcAI {
		public int phase { get; private set; }

		protected override void OnEnable() {
			base.OnEnable();
			StartCoroutine(updatePhase());
		}

		protected override NpcAiState createCombatNpcAiState() {
			return new BlodoozCombatNpcAiState();
		}

		public override void sevPhaseChanged(int phase) {
			var stateCode = currentState.getCode();

			// An NPC not yet fighting is angered on a phase change. Combat or dead states are left
			// alone.
			if (stateCode != NpcAiState.Code.combat && stateCode != NpcAiState.Code.dead) {
				trigger(NpcAiTriggerId.angried);
			}
			base.sevPhaseChanged(phase);
		}

		private IEnumerator updatePhase() {
			while (true) {
				// The yield comes first, so each frame advances at most one phase. A drop from 60%
				// to 20% reaches phase 2 on the following frame.
				yield return null;

				float hpRate = npc.getHpRate();
				if (phase == 0) {
					if (hpRate <= 0.50f) {
						phase++;
						sevPhaseChanged(phase);
					}
				}
				else if (phase == 1) {
					if (hpRate <= 0.25f) {
						phase++;
						sevPhaseChanged(phase);
					}
				} else if (phase == 2) {
					yield break;
				}
			}
		}
	}
}
