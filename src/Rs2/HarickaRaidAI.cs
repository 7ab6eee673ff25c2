/*
 * Raid NPC AI that builds a HarickaCombatNpcAiState for combat and raises its phase from HP rate
 * in a coroutine started on enable. Phase 0 becomes 1 at 75% HP or below, and phase 1 becomes 2 at
 * 50% or below.
 */
using UnityEngine;
using System.Collections;

namespace Rs2{
	public class HarickaRaidAI : NpcAI {
		public int phase { get; private set; }

		protected override void OnEnable() {
			base.OnEnable();
			StartCoroutine(updatePhase());
		}

		protected override NpcAiState createCombatNpcAiState() {
			return new HarickaCombatNpcAiState();
		}

		public override void sevPhaseChanged(int phase) {
			NpcAiState.Code stateCode = currentState.getCode();

			// An NPC not yet fighting is angered on a phase change. Combat or dead states are left
			// alone.
			if (stateCode != NpcAiState.Code.combat && stateCode != NpcAiState.Code.dead) {
				trigger(NpcAiTriggerId.angried);
			}
			base.sevPhaseChanged(phase);
		}

		private IEnumerator updatePhase() {
			while (true) {
				// Checked once per frame, and each frame advances at most one phase. For example,
				// a drop from 80% to 40% reaches phase 1, then phase 2 the next frame.
				yield return null;

				float hpRate = npc.getHpRate();
				if (phase == 0) {
					if (hpRate <= 0.75f) {
						phase++;
						sevPhaseChanged(phase);
					}
				}
				else if (phase == 1) {
					if (hpRate <= 0.50f) {
						phase++;
						sevPhaseChanged(phase);
					}
				} else if (phase == 2) {
					// Phase 2 is final, so the coroutine stops checking.
					yield break;
				}
			}
		}
	}
}
