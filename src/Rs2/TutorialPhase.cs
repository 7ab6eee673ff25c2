using Rs2.Protocol;

namespace Rs2
{
	/// <summary>
	/// Decisions that depend on the phase of the tutorial (TutorialManager.phase).
	/// </summary>
	public static class TutorialPhase
	{
		/// <summary>
		/// A player leaving the tutorial stage while a tutorial phase runs stays in the chapter
		/// and goes to the lobby, as skipping the basic tutorial does; with no phase the player
		/// goes back to the title.
		/// </summary>
		public static bool shouldStayChapter(TutorialCategory phase)
		{
			return phase != TutorialCategory.None;
		}
	}
}
