/*
 * Holds a single tick method that some outside caller invokes.
 */
using UnityEngine;

namespace Rs2
{
	public interface ITickable
	{
		void tick();
	}
}
