/*
 * Puts the NPC into its dead AI state, dropping all its threats on entry.
 */
namespace Rs2
{
	public class DeadNpcAiState : NpcAiState
	{
		public DeadNpcAiState()
		{
		}

		public override NpcAiState.Code getCode()
		{
			return NpcAiState.Code.dead;
		}

		public override void onEnter()
		{
			this.owner.clearThreats();
		}
	}
}
