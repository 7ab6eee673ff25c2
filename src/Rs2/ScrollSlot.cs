/*
 * Bundles a scene GameObject with its PrefixData and PrefixItemSlot; holds no logic.
 */
namespace Rs2
{
	using UnityEngine;
	using UnityEngine.UI;

	public class ScrollSlot
	{
		public GameObject rootObject;
		public PrefixData prefixData;
		public PrefixItemSlot prefixItemSlot;
	}
}
