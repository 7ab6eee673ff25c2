/*
 * Switches super armor on or off through superArmorSet.
 */
using UnityEngine;

namespace Rs2
{
	public interface ISuperAmorable
	{
		void superArmorSet(bool on);
	}
}
