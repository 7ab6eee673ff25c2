/*
 * Groups the labels of a shop tooltip: a title, then a name label and an amount label for each of
 * weapon, armor and accessory mana shards.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUIShopTooltipManashard
	{
		public UILabel menuTitle;

		public UILabel weaponManaShardLabel;

		public UILabel weaponManaShardAmount;

		public UILabel armorManaShardLabel;

		public UILabel armorManaShardAmount;

		public UILabel accessoryManaShardLabel;

		public UILabel accessoryManaShardAmount;
	}
}
