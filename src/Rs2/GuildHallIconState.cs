/*
 * Guild hall icon states; None is 0, the default value of an unset field.
 */
using UnityEngine;

namespace Rs2
{
	public enum GuildHallIconState
	{
		None,
		Ready,
		LevelUp,
		Complete
	}
}
