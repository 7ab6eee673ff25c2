/*
 * Where a pet tooltip appears, from CharacterSlot 0 to Result 4.
 */
using UnityEngine;

namespace Rs2
{
	public enum PetToolTipType
	{
		CharacterSlot,
		PetInventory,
		Registeration,
		Release,
		Result
	}
}
