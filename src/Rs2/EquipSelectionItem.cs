/*
 * Shows one equipment choice in the UI: updateItem stores a template and fills the icon and
 * description, setItemInfoByLevel then sets the title, and a click passes the stored template to
 * subscribers.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class EquipSelectionItem : MonoBehaviour
	{
		[Serializable]
		public struct GUIEquipSelectionItem
		{
			public UILabel title;

			public UISprite itemIcon;

			public UILabel itemName;
		}

		[SerializeField]
		private GUIEquipSelectionItem guiLinker;

		private EquipSelectionTemplate _equipSelectionTemplate;

		public event Action<EquipSelectionTemplate> eventCallBack;

		public void updateItem(EquipSelectionTemplate template)
		{
			_equipSelectionTemplate = template;
			setItemSprite(template);
			setItemName();
		}

		public void setItemInfoByLevel(int level)
		{
			// Needs updateItem first; the localized name serves as a format string with level as
			// its first argument.
			guiLinker.title.text = string.Format(L10n.getDataCodeName(_equipSelectionTemplate.code), level);
		}

		public void setItemName()
		{
			guiLinker.itemName.text = L10n.getDataCodeDesc(_equipSelectionTemplate.code);
		}

		private void setItemSprite(EquipSelectionTemplate template)
		{
			guiLinker.itemIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(template.atlasName);
			guiLinker.itemIcon.spriteName = template.iconName;
		}

		public void gevClicked()
		{
			// Passes the template last given to updateItem.
			eventCallBack(_equipSelectionTemplate);
		}
	}
}
