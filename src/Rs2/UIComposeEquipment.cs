/*
 * Drives the equipment compose panel. Awake writes each grade title once and attaches
 * updateContents as the popup's close callback, but only when no callback is already set.
 * updateContents refreshes every shard count from the inventory. The gev handlers pass a fixed
 * grade to the shared popup.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class UIComposeEquipment : MonoBehaviour
	{
		[Serializable]
		private struct UIComposableItem
		{
			public ItemGrade.Value grade;

			public UILabel title;

			public void updateContents()
			{
				// Builds the title from the grade name, tinted with that grade's colour, followed
				// by the localized compose text.
				title.text = string.Format("{0} {1}", Colors.makeColorNGUIText(ItemGrade.getText(grade), Colors.getGradeColor(grade)), L10n.getText("txt_ui_compose_equipment"));
			}
		}

		[Serializable]
		public struct UIMaterialItem
		{
			public ConsumableItemType.ManaShardType shardType;

			public UILabel amount;

			public void updateAmount()
			{
				// This defaults to the weapon shard code, so any shard type not matched below
				// shows the weapon shard amount.
				DataCode.Value item = PropertyTable.weaponShardCode;
				switch (shardType)
				{
				case ConsumableItemType.ManaShardType.WeaponManaShard:
					item = PropertyTable.weaponShardCode;
					break;
				case ConsumableItemType.ManaShardType.ArmorManaShard:
					item = PropertyTable.armorShardCode;
					break;
				default:
					if (shardType == ConsumableItemType.ManaShardType.AccessoryManaShard)
					{
						item = PropertyTable.accessoryShardCode;
					}
					break;
				}
				int consumeItemAmount = Account.instance.inventory.getConsumeItemAmount(item);
				amount.text = Rs2.L10n.toIntString(consumeItemAmount);
			}
		}

		[Serializable]
		private struct UIEquipment
		{
			public UIComposableItem[] composableItems;

			public UIMaterialItem[] materialItems;

			public UIComposeEquipmentPopup composeEquipPopup;
		}

		[SerializeField]
		private UIEquipment guiLink;

		private void Awake()
		{
			for (int i = 0; i < guiLink.composableItems.Length; i++)
			{
				guiLink.composableItems[i].updateContents();
			}
			// An existing callback is kept, and in that case shard counts are not refreshed when
			// the popup closes.
			if (guiLink.composeEquipPopup.onCloseTimeCallback == null)
			{
				guiLink.composeEquipPopup.onCloseTimeCallback = updateContents;
			}
		}

		public void updateContents()
		{
			for (int i = 0; i < guiLink.materialItems.Length; i++)
			{
				guiLink.materialItems[i].updateAmount();
			}
        }

		/// <summary>
		/// Only forwards the grade. Composing itself is handled by the popup.
		/// </summary>
		private void tryCompose(ItemGrade.Value itemGrade)
		{
			guiLink.composeEquipPopup.setComposeGrade(itemGrade);
		}

		public void gevComposeLegend()
		{
			tryCompose(ItemGrade.Value.Legend);
		}

		public void gevComposeArtifact()
		{
			tryCompose(ItemGrade.Value.Artifact);
		}

		public void gevComposeMasterpiece()
		{
			tryCompose(ItemGrade.Value.Masterpiece);
		}
    }
}
