/*
 * Drives a summoned NPC that blows itself up on a timer. Each enable clears shouldExplode and
 * starts a coroutine. After ten seconds the coroutine sets the flag, which the combat state reads
 * to stop choosing combos. It then keeps trying to cast active skill 1, waits for that cast to
 * end, and finally hides and despawns the NPC.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class BeholderSummoneeGuildTotalWarAI : NpcAI
	{
		public bool shouldExplode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BeholderSummoneeGuildTotalWarAI()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEnable()
		{
			base.OnEnable();
			// Cleared on every enable, so an object that is enabled again starts its countdown
			// without the flag already set.
			shouldExplode = false;
			npc.StartCoroutine(doWaitAndExplode(10f));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override NpcAiState createCombatNpcAiState()
		{
			return new BeholderSummoneeCombatNpcAiState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator doWaitAndExplode(float waitTime)
		{
			yield return new WaitForSeconds(waitTime);
			shouldExplode = true;
			CharacterSkill characterSkill = npc.cachedCharacterSkill;
			// Tries once per frame, because castActiveSkill returns false while the cast cannot
			// start; the loop also ends if the NPC dies first.
			while (!npc.isDead() && !characterSkill.castActiveSkill(1, false, false))
			{
				yield return null;
			}
			// Exits without despawning when the loop ended by death, or when the cast call
			// succeeded but the NPC is not in a casting state.
			if (!npc.currentState.isCastingSkill())
			{
				yield break;
			}
			while (npc.currentState.isCastingSkill())
			{
				yield return null;
			}
			// If the NPC died during the cast, it is not hidden or despawned here.
			if (npc.isDead())
			{
				yield break;
			}
			npc.gameObject.SetActive(false);
			MonoSingleton<PlayManager>.instance.despawn(npc);
		}
	}
}
