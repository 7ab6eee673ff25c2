using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Nothing here ties the two flags together; a maintainer must keep isRewarded from being set
	/// without isCompleted.
	/// </summary>
	public class AchievementInfo : AchievementTemplate
	{
		/// <summary>
		/// A cleared achievement has been completed and its reward received.
		/// </summary>
		public AchievementInfo(Schemas.achievement_t entry, bool isClear) : base(entry)
		{
			isCompleted = isClear;
			isRewarded = isClear;
		}

		public bool isCompleted
		{
			get;
			set;
		}

		public bool isRewarded
		{
			get;
			set;
		}
	}
}
