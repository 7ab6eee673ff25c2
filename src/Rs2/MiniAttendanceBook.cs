using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    /// <summary>
    /// 출석 보상 기념일 클래스
    /// </summary>
    public class MiniAttendanceBook : AttendanceBook
    {
        [SerializeField]
        private UILabel titleLabel;                             // 제목 타이틀
        [SerializeField]
        private UILabel descLabel;                              // 설명 타이틀 by 위 아래로 2줄로 출력하기위해 각각 변수를 가지도록 하드코딩
        [SerializeField]
        private UILabel subDescLabel;                           // 서브 설명 타이틀 by 위 아래로 2줄로 출력하기위해 각각 변수를 가지도록 하드코딩

        [SerializeField]
        private UILabel leftAttendanceDaysFront;                // '현재까지 ' 에대한 라벨
        [SerializeField]
        private UILabel leftAttendanceDays;                     // 남은 출석일 수 라벨
        [SerializeField]
        private UILabel leftAttendanceDaysBack;                 // ' 일 남았습니다.' 에 대한 라벨

        [SerializeField]
        private AttendanceIcon[] attendanceIcons;               // 보상 받을 선물 아이템

        [SerializeField]
        private UITexture bgImage;                              // 배경

        [SerializeField]
        private UILabel sendRewardLabel;                        // '% 일간 발송' 출력용 라벨

        [SerializeField]
        private UILabel attendanceClearLabel;                   // swf에 '31일 출석시  모든 보상 전송' 문구 존재로 만듬

        [SerializeField]
        private UILabel attendancePreservationLabel;            // swf에 '~일이 지나면 초기화 됩니다.' 으로 만듬



        /// <summary>
        /// Short event book. It shares the received-day marking rule with the main book, and the
        /// same size preconditions apply.
        /// </summary>
        public override void setAttendanceBook(List<AttendanceRewardTemplate> rewardTemplate, DataCode.Value rewardGroupCode, int accruedDays, bool alreadyReceived, int continuousDays, int recvDays, bool hasContinuousReward)
        {
            titleLabel.text = L10n.getDataCodeName(rewardGroupCode);
            descLabel.text = L10n.getDataCodeDesc(rewardGroupCode);
            subDescLabel.text = L10n.getDataCodeSubDesc(rewardGroupCode);

            AttendanceRewardGroupTemplate attendanceRewardGroupTemplate = BaseDataTable<AttendanceRewardGroupTable, AttendanceRewardGroupTemplate, DataCode.Value>.instance.getTemplate(rewardGroupCode);

            setLabels(attendanceRewardGroupTemplate, accruedDays);

            int totalDays = attendanceRewardGroupTemplate.totalDays;
            for (int i = 0; i < totalDays; i++)
            {
                // A day counts as received only once accruedDays passes it, or reaches it when
                // today's reward is already taken.
                attendanceIcons[i].update(i + 1, rewardTemplate[i], !alreadyReceived ? (i + 1) < accruedDays : (i + 1) <= accruedDays);
            }

            // 받은 일 수 갱신
            if (accruedDays - 1 < attendanceIcons.Length && accruedDays - 1 >= 0)
                attendanceIcons[accruedDays - 1].playCheckAnimation();
        }

        /// <summary>
        /// Text and background setup for the event book. The day total used here is the icon count,
        /// not the group's totalDays.
        /// </summary>
        private void setLabels(AttendanceRewardGroupTemplate template, int accruedDays)
        {
            // 남은 출석일 수
            int leftAttendanceCount = attendanceIcons.Length - accruedDays;

            // 현재까지
            leftAttendanceDaysFront.text = L10n.getText("txt_ui_left_attendance_days_front");

            // 남은 출석일
            leftAttendanceDays.text = leftAttendanceCount.ToString();

            // 일 남았습니다.
            leftAttendanceDaysBack.text = L10n.getText("txt_ui_left_attendance_days_back");

            // n 일간 발송           // 받은 출석일 기준 20151211
            sendRewardLabel.text = string.Format(L10n.getText("txt_msg_attendance_reward_send"), accruedDays.ToString());

            // swf에 '31일 출석시  모든 보상 전송' 문구 출력
            if (null != attendanceClearLabel)
            {
                // The clear-day number is the icon count, so the prefab's icon array must match
                // the event length.
                attendanceClearLabel.text = string.Format(L10n.getText("txt_ui_msg_attendance_clear_days"), attendanceIcons.Length.ToString());
            }

            // swf에 일이 지나면 초기화 됩니다. 라는 문구출력
            attendancePreservationLabel.text = L10n.getText("txt_msg_attendance_preservation");

            // 이미지 배경 로드
            bgImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadDialogBgTexture(template.bgImageName);
        }
    }
}
