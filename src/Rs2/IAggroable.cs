/*
 * Takes aggroGotFrom and aggroLost calls, each naming the BaseEntity involved.
 */
using UnityEngine;

namespace Rs2
{
	public interface IAggroable
	{
		void aggroGotFrom(BaseEntity entity);

		void aggroLost(BaseEntity entity);
	}
}
