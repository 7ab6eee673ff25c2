/*
 * Reward box states from Idle 0 to Ready 3; Idle is the default value of an unset field.
 */
using UnityEngine;

namespace Rs2
{
	public enum GuildTotalWarRewardBoxState
	{
		Idle,
		Received,
		Activated,
		Ready
	}
}
