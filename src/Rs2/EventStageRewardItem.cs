/*
 * Reward entry that looks up a consumable item template by data code and shows the code's
 * localized name with the item's icon, loaded from the template's atlas.
 */
using System;
using UnityEngine;
namespace Rs2
{
	public class EventStageRewardItem : MonoBehaviour
	{
		[Serializable]
		public struct GUIEventStageRewardItem
		{
			public UILabel		iconName;
			public UISprite		sprite;
		}

		public GUIEventStageRewardItem	guiLinker;

		public void						set(DataCode.Value dataCode)
		{
			updateContent(dataCode);
		}

		public void						updateContent(DataCode.Value dataCode)
		{
			ConsumableItemTemplate		consumableItemTemp;

			// dataCode must have an entry in ConsumableItemTable, since the template's atlas and
			// icon fields are read below.
			consumableItemTemp = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(dataCode);
			guiLinker.iconName.text = L10n.getDataCodeName(dataCode);
			guiLinker.sprite.atlas = ResourceManager.instance.loadAtlas(consumableItemTemp.atlasName);
			guiLinker.sprite.spriteName = consumableItemTemp.entry.icon_name;
		}
	}
}
