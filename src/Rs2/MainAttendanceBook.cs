using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    /// <summary>
    /// 출석 보상 메인 출력 클래스
    /// </summary>
    public class MainAttendanceBook : AttendanceBook
    {
        [SerializeField]
        private UILabel titleLabel;                                         // 출석 보상 그룹의 제목
        [SerializeField]
        private UILabel continuousAttendanceLabel;                          // '연속 출석' 이라는 문구 출력용
        [SerializeField]
        private UILabel continuousAttendanceDaysLabel;                      // 연속 출석일 수에 대한 라벨

        [SerializeField]
        private ContinuousAttendanceIcon[] continuousAttendanceIcons;       // 연속 출석 아이콘

        [SerializeField]
        private AttendanceIcon[] attendanceIcons;                           // 선물 아이콘

        [SerializeField]
        private UILabel attendancePreservationLabel;                        // 출석일 초기화 문구



        /// <summary>
        /// Main monthly book. rewardTemplate and attendanceIcons must each hold at least totalDays
        /// entries, or the loop below throws.
        /// </summary>
        public override void setAttendanceBook(List<AttendanceRewardTemplate> rewardTemplate, DataCode.Value rewardGroupCode, int accruedDays, bool alreadyReceived, int continuousDays, int recvDays, bool hasContinuousReward)
        {
            titleLabel.text = L10n.getDataCodeName(rewardGroupCode);

            AttendanceRewardGroupTemplate attendanceRewardGroupTemplate = BaseDataTable<AttendanceRewardGroupTable, AttendanceRewardGroupTemplate, DataCode.Value>.instance.getTemplate(rewardGroupCode);

            // Labels and consecutive icons are set before the daily icons so the check animation
            // below plays on already-filled data.
            setLabels(attendanceRewardGroupTemplate, accruedDays, continuousDays, recvDays, hasContinuousReward);

            int totalDays = attendanceRewardGroupTemplate.totalDays;
            for (int i = 0; i < totalDays; i++)
            {
                // Before today's reward is received, today is not marked yet: with accruedDays 5,
                // days 1-4 show as received; once received, days 1-5 do.
                attendanceIcons[i].update(i + 1, rewardTemplate[i], !alreadyReceived ? (i + 1) < accruedDays : (i + 1) <= accruedDays);
            }

            // 받은 일 수 갱신 by 20150719
            if(accruedDays - 1 < attendanceIcons.Length && accruedDays - 1 >= 0)
                attendanceIcons[accruedDays - 1].playCheckAnimation();
        }

        /// <summary>
        /// Consecutive rewards always come from group 5000. That group must hold at least as many
        /// entries as there are consecutive icons.
        /// </summary>
        private void setLabels(AttendanceRewardGroupTemplate template, int accruedDays, int continuousDays, int recvDays, bool hasContinuousReward)
        {
            // 출석일 초기화 문구
            attendancePreservationLabel.text = L10n.getText("txt_msg_attendance_preservation");

            // 연속 출석 문구
            continuousAttendanceLabel.text = L10n.getText("txt_ui_continuous_attendance");

            // 연속 출석일 수
            continuousAttendanceDaysLabel.text = string.Format(L10n.getText("txt_ui_attendance_accumulate_days"), continuousDays.ToString());

            // 연속 출석 보상 조건 리스트
            List<AttendanceRewardTemplate> tempContinuousList = BaseDataTable<AttendanceRewardTable, AttendanceRewardTemplate, DataCode.Value>.instance.getGroup(5000);

            // 연속 출석 아이콘 수
            int tempContinuousCount = continuousAttendanceIcons.Length;

            // 연속 출석 아이콘 수만큼 루프 실행 by 20150616
            for (int i = 0; i < tempContinuousCount; i++)
            {
                // 연속 출석 보상 별 정보 지정
                continuousAttendanceIcons[i].setInfo(tempContinuousList[i], continuousDays, recvDays, hasContinuousReward);
            }

        }


    }
}
