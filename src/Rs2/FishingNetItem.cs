/*
 * Renders one row of the fishing net list from a fish template and the amount held. It fills the
 * item icon, a grade-coloured "grade + fish" label, the small fish sprite and "name x amount". A
 * null template returns at once and leaves the row's previous content.
 */
using System;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{

	public class FishingNetItem : MonoBehaviour
	{
		[Serializable]
		public struct GUIFishingNetItem
		{
			public ItemIconManager	itemIcon;
			public UILabel			itemGrade;
			public UILabel			itemNameAndAmount;

			public UISprite			itemIconSmall;
		}

		[SerializeField]
		private GUIFishingNetItem	guiLinker;

		private DataCode.Value		_dataCode;

		public void setItem(FishTemplate fishTemp, int amount)
		{
			if (fishTemp == null) return;

			this._dataCode	= fishTemp.fishCode;

			this.guiLinker.itemIcon.setItemInfo(this._dataCode);

			// Casting through int maps the fish grade onto ItemGrade for its text and colour.
			ItemGrade.Value grade	= (ItemGrade.Value)(int)fishTemp.grade;

			this.guiLinker.itemGrade.text				= Colors.makeColorNGUIText(
				string.Format("{0} {1}",
				              ItemGrade.getText(grade),
				              L10n.getText("txt_ui_fish")),
				Colors.getGradeColor(grade));

			// The atlas is swapped only when the template names a different one.
			if (fishTemp.atlasNameSmall.CompareTo(guiLinker.itemIconSmall.atlas.name) != 0)
			{
				guiLinker.itemIconSmall.atlas	= MonoSingleton<ResourceManager>.instance.loadAtlas(fishTemp.atlasNameSmall);
			}

			this.guiLinker.itemIconSmall.spriteName		= fishTemp.iconNameSmall;

			// N0 adds the current culture's group separators, so under en-US 12345 shows as
			// "12,345".
			this.guiLinker.itemNameAndAmount.text		= $"{L10n.getDataCodeName(this._dataCode)} x {amount:N0}";
		}
	}
}
