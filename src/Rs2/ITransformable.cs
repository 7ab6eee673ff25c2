/*
 * Hooks for activating, deactivating and querying a transform, and for being transformed by a
 * BaseCharacter.
 */
using UnityEngine;

namespace Rs2
{
	public interface ITransformable
	{
		void transformActivated();

		void transformDeactivated();

		bool isTransformActivated();

		void transformedBy(BaseCharacter from);
	}
}
