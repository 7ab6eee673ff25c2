/*
 * The implementer is called through dotStopped with the SkillDot that stopped.
 */
using UnityEngine;

namespace Rs2
{
	public interface IDotCallback
	{
		void dotStopped(SkillDot dot);
	}
}
