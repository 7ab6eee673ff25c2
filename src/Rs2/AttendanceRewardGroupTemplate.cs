/*
 * Exposes attendance reward group rows (group index, day type, total days, background image) and
 * stores them by group code. The table fills once in its constructor and is read by code
 * afterwards.
 */
using UnityEngine;

namespace Rs2
{
    public class AttendanceRewardGroupTemplate : BaseDataTemplate<Schemas.attendance_reward_group_t>
    {
        public DataCode.Value attendanceRewardGroupCode
        {
            get
            {
                return (DataCode.Value)entry.attendance_reward_group_code;
            }
        }
        /// <summary>
        /// The group index read here is also the key AttendanceRewardTable uses for its groups, so
        /// the two tables link through it.
        /// </summary>
        public uint groupIndex
        {
            get
            {
                return entry.group_index;
            }
        }
        /// <summary>
        /// The raw column is cast without a range check, so unknown numbers become unnamed enum
        /// values.
        /// </summary>
        public AttendanceDaysType daysType
        {
            get
            {
                return (AttendanceDaysType)entry.attendance_days_type;
            }
        }
        public ushort totalDays
        {
            get
            {
                return entry.total_days;
            }
        }
        /// <summary>
        /// This is the name column exactly as stored; no asset loading happens here.
        /// </summary>
        public string bgImageName
        {
            get
            {
                return entry.bg_image_name;
            }
        }

        public AttendanceRewardGroupTemplate(Schemas.attendance_reward_group_t entry)
            : base(entry)
        {
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class AttendanceRewardGroupTable : DataTableByDataCode<AttendanceRewardGroupTable, AttendanceRewardGroupTemplate>
    {
        /// <summary>
        /// A null template array yields an empty table and skips the loop.
        /// </summary>
        public AttendanceRewardGroupTable(Schemas.attendance_reward_group_table table)
            : base(table.attendance_reward_group_template?.Length ?? 0)
        {
            if (table.attendance_reward_group_template == null)
                return;

            foreach (var entry in table.attendance_reward_group_template)
            {
                add(entry.attendance_reward_group_code, new AttendanceRewardGroupTemplate(entry));
            }
        }
    }
}
