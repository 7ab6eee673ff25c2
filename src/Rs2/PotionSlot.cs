/*
 * Plain data holder pairing a GameObject with an ExpPotionItem; no behavior.
 */
using UnityEngine;

namespace Rs2
{
	public class PotionSlot
	{
		public GameObject potionObject;

		public ExpPotionItem potionItem;
	}
}
