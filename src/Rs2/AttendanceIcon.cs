/*
 * Draws one day cell of an attendance board: its accumulated-day label, the reward name with the
 * count when more than one, the item icon, and a checkmark.
 */
using UnityEngine;

namespace Rs2
{
	/// <summary>
	///	출석 정보를 갱신시켜 화면에 띄운다.
	/// </summary>
	public class AttendanceIcon : MonoBehaviour
	{
		[SerializeField]
		GUIAttendanceIconInfo iconInfo;

		public void update(int date, AttendanceRewardTemplate template, bool check)
		{
			iconInfo.dateLabel.text	= string.Format(L10n.getText("txt_ui_attendance_accumulate_days"), date.ToString());

			// Only ever turns the checkmark on. Reusing a checked cell for an unchecked day would
			// leave it visible.
			if(check == true)
			{
				iconInfo.checkedIcon.SetActive(true);
			}

			ConsumableItemTemplate itemTemp = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(template.itemCode);

			// A count of 1 shows just the name. Larger counts add the amount with group
			// separators, such as "name x1,500".
			if (template.itemCount == 1)
				iconInfo.rewardName.text = L10n.getDataCodeName(template.itemCode);
			else
				iconInfo.rewardName.text = string.Format("{0} x{1:N0}", L10n.getDataCodeName(template.itemCode), template.itemCount);

				iconInfo.iconSprite.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(itemTemp.entry.atlas_name);
				iconInfo.iconSprite.spriteName = itemTemp.entry.icon_name;
			}

		public void playCheckAnimation()
		{
			// Turning playAutomatically on just before activation lets the checkmark's animation
			// start as it appears. Turning it off again stops later activations from replaying it.
			iconInfo.checkedIcon.GetComponent<Animation>().playAutomatically = true;
			iconInfo.checkedIcon.SetActive(true);
			iconInfo.checkedIcon.GetComponent<Animation>().playAutomatically = false;
		}
	}
}
