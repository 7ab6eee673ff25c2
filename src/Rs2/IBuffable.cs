/*
 * Takes buffAdded, buffRemoved and buffOverapped calls for a Buff on the implementer.
 */
using UnityEngine;

namespace Rs2
{
	public interface IBuffable
	{
		void buffAdded(Buff buff);

		void buffRemoved(Buff buff);

		void buffOverapped(Buff buff);
	}
}
