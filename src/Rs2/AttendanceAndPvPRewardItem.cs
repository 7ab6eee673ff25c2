/*
 * Fills one reward slot: the icon atlas and sprite come from the consumable item's schema entry,
 * the grade frame sprite from the item code, plus a name and an amount. The attendance overload
 * reads both the item code and the count from the attendance template. The other two take a
 * consumable template and an already formatted amount. The raid variant puts that text into the
 * message label and blanks the count label.
 */
using UnityEngine;

namespace Rs2
{
	/// <summary>
	///	출석 정보를 갱신시켜 화면에 띄운다.
	/// </summary>
	public class AttendanceAndPvPRewardItem : MonoBehaviour
	{
		[SerializeField]
		private GUIAttandanceAndPvPRewardItem	guiLinker;
		
		public void updateContents(AttendanceRewardTemplate template)
		{
			// The count is formatted from the template's itemCount, unlike the other overloads,
			// which receive ready text.
			guiLinker.count.text = L10n.toIntString(template.itemCount);
			
			guiLinker.message.text = L10n.getDataCodeName(template.itemCode);
			ConsumableItemTemplate consumableItem = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(template.itemCode);
			Schemas.consumable_item_t consumableItemEntry = consumableItem.entry;
			guiLinker.icon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(consumableItemEntry.atlas_name);
			guiLinker.icon.spriteName = consumableItemEntry.icon_name;
			guiLinker.grade.spriteName = ContentHelper.Item.getGradeSpriteName(template.itemCode);
		}

		public void updateContents(ConsumableItemTemplate itemTemp, string amount)
		{
			guiLinker.icon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(itemTemp.entry.atlas_name);
			guiLinker.icon.spriteName = itemTemp.entry.icon_name;
			guiLinker.grade.spriteName = ContentHelper.Item.getGradeSpriteName(itemTemp.consumableItemCode);
			guiLinker.message.text = L10n.getDataCodeName(itemTemp.consumableItemCode);
			guiLinker.count.text = amount;
		}

		/// <summary>
		/// Unlike updateContents, the item name is not shown. The message label carries the
		/// caller's text and the count label is emptied.
		/// </summary>
		public void updateContentsRaidRankReward(ConsumableItemTemplate itemTemp, string amount)
		{
			guiLinker.icon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(itemTemp.entry.atlas_name);
			guiLinker.icon.spriteName = itemTemp.entry.icon_name;
			guiLinker.grade.spriteName = ContentHelper.Item.getGradeSpriteName(itemTemp.consumableItemCode);
			guiLinker.message.text = amount;
			guiLinker.count.text = string.Empty;
		}
	}
}
