/*
 * Tracks a phase that advances with health loss and supplies the Snorter combat state. On enable
 * it resets the phase to 0, takes the last wave's first spawn point as center, and starts a
 * coroutine that raises the phase at 75% and 50% health.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
	public class SnorterRaidAI : NpcAI
	{
		public float hatchingSkillCooldownTime;

		public float poisionSkillCooldownTime;

		public int phase { get; private set; }

		public Vector3 center { get; private set; }

		protected override void OnEnable()
		{
			base.OnEnable();
			phase = 0;
			initPosition();
			StartCoroutine(updatePhase());
		}

		protected override NpcAiState createCombatNpcAiState()
		{
			return new SnorterCombatNpcAiState();
		}

		public override void sevPhaseChanged(int phase)
		{
			NpcAiState.Code code = base.currentState.getCode();
			// A phase change angers the AI unless it is already in combat or dead.
			if (code != NpcAiState.Code.combat && code != NpcAiState.Code.dead)
			{
				trigger(NpcAiTriggerId.angried);
			}
			base.sevPhaseChanged(phase);
		}

		private void initPosition()
		{
			Wave lastWave = MonoSingleton<WaveManager>.instance.getLastWave();
			// The last wave needs at least one spawn point, or this index throws.
			SpawnPoint spawnPoint = lastWave.spawnPoints[0];
			center = spawnPoint.getSpawnPosition();
		}

		private IEnumerator updatePhase()
		{
			while (true)
			{
				// The phase advances at most one step per frame. A drop from 100% to 40% health
				// gives phase 1 on one frame and phase 2 on the next.
				yield return null;
				float hpRate = npc.getHpRate();
				if (phase == 0)
				{
					if (hpRate <= 0.75f)
					{
						phase = phase + 1;
						sevPhaseChanged(phase);
					}
				}
				else if (phase == 1)
				{
					if (hpRate <= 0.5f)
					{
						phase = phase + 1;
						sevPhaseChanged(phase);
					}
				}
				else if (phase == 2)
				{
					// Phase 2 is final, so the coroutine ends here.
					yield break;
				}
			}
		}
	}
}
