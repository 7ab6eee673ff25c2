/*
 * Equip eligibility states: Equipable 0, LowLevel 1, Unequipable 2.
 */
using UnityEngine;

namespace Rs2
{
	public enum ItemState
	{
		Equipable,
		LowLevel,
		Unequipable
	}
}
