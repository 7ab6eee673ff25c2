/*
 * Fills one streak-reward icon from its reward template and the player's current attendance
 * counts: it sets the reward picture and name, the day label, the highlight effect and the checked
 * state. Each call overwrites these, so it can be called again on refresh.
 */
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 연속 출석 보상 아이콘 클래스
    /// </summary>
    public class ContinuousAttendanceIcon : MonoBehaviour
    {
        [SerializeField]
        private UISprite    presentIcon;                // 선물상자 아이콘 by 20150823
        [SerializeField]
        private UILabel     continuousDaysLabel;        // 연속 출석일 수 by 20150823

        [SerializeField]
        private UISprite    rewardItemIcon;             // 아이템 이미지 by 20150823
        [SerializeField]
        private UILabel     rewardItemLabel;            // 아이템 이름 라벨 by 20150823

        [SerializeField]
        private GameObject  activateIcon;               // 활성화 시에 출력될 효과 by 20150823
        [SerializeField]
        private UILabel     checkedLabel;               // 체크시 출력될 라벨 by 20150823


        public void setInfo(AttendanceRewardTemplate template, int continuousDays, int recvDays, bool hasContinuousReward)
        {
            // The day this reward belongs to, derived from the reward code; it drives the day
            // label, the highlight effect and the checked test below.
            int index = AttendanceRewardCode.getIndex(template.attendanceRewardCode);
            DataCode.Value itemCode = template.itemCode;

            // 아이템 이미지 지정 by 20150825
            if (ConsumableItemCode.getType(itemCode) != ConsumableItemType.Value.Gold)
            {
                // Only non-gold rewards load an icon from the consumable table; gold leaves the
                // icon as it was.
                ConsumableItemTemplate consumableItemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemCode);
                rewardItemIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(consumableItemTemplate.entry.atlas_name);
                rewardItemIcon.spriteName = consumableItemTemplate.entry.icon_name;
                rewardItemLabel.text = string.Format("{0} x {1}", ContentHelper.Item.getItemName(itemCode), template.itemCount);
            }
            else
            {
                // Gold shows only its code name, with no count.
                rewardItemLabel.text = L10n.getDataCodeName(itemCode);
            }
                    

            // 연속 출석일 수 지정 by 20150825
            continuousDaysLabel.text = string.Format(L10n.getText("txt_ui_attendance_accumulate_days"), index.ToString());

            // 연속출석시 펼처질 이펙트 지정 by 20150825
            activateIcon.SetActive(recvDays == index && hasContinuousReward);

            // For example, with continuousDays 5, an icon for day 3 is checked, while an icon for
            // day 7 is unchecked and gets the gift sprite.
            if (index <= continuousDays)
            {
                checkedLabel.enabled = true;
            }
            else
            {
                checkedLabel.enabled = false;
                // The sprite is set only in this branch, so a checked icon keeps the sprite it
                // already had.
                presentIcon.spriteName = "A_Reward_N";
            }
        }
    }
}
