/*
 * The implementer is called through buffStopped with the Buff that stopped.
 */
using UnityEngine;

namespace Rs2
{
	public interface IBuffCallback
	{
		void buffStopped(Buff buff);
	}
}
