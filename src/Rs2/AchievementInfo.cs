using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Nothing here ties the two flags together; a maintainer must keep isRewarded from being set
	/// without isCompleted.
	/// </summary>
	public class AchievementInfo : AchievementTemplate
	{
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
