/*
 * Tells the implementer that its material has changed.
 */
using UnityEngine;

namespace Rs2
{
	public interface IRenderable
	{
		void materialChanged();
	}
}
