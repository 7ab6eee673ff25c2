/*
 * Combat state for the beholder summonee that offers no active skill by index and stops offering
 * combos once its AI has set shouldExplode, so the AI's own coroutine can cast the explosion.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class BeholderSummoneeCombatNpcAiState : CombatNpcAiState
	{
		private BeholderSummoneeGuildTotalWarAI _theAi;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BeholderSummoneeCombatNpcAiState()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onEnter()
		{
			base.onEnter();
			_theAi = owner as BeholderSummoneeGuildTotalWarAI;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int getAvailableActiveSkillIndex(float targetDistanceSq)
		{
			// Returns -1 whatever the distance, so this state never picks an active skill by
			// index.
			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override SkillTemplate getAvailableCombo(float targetDistanceSq)
		{
			if (_theAi.shouldExplode)
			{
				return null;
			}
			return base.getAvailableCombo(targetDistanceSq);
		}
	}
}
