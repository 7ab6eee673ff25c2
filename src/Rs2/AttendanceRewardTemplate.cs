/*
 * Stores attendance reward rows by reward code and also builds a second index that gathers them
 * into lists per group index. Both indexes fill together in the constructor, one row at a time, so
 * a group's list keeps the rows in source-array order. That order lets callers read a group's
 * rewards as consecutive days. The row also carries its group type and the reward item's code and
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class AttendanceRewardTemplate : BaseDataTemplate<Schemas.attendance_reward_t>
    {
        public DataCode.Value attendanceRewardCode
        {
            get
            {
                return (DataCode.Value)entry.attendance_reward_code;
            }
        }
        public uint groupIndex
        {
            get
            {
                return entry.group_index;
            }
        }
        public AttendanceGroupType groupType
        {
            get
            {
                return (AttendanceGroupType)entry.group_type;
            }
        }
        public uint itemCount
        {
            get
            {
                return entry.item_count;
            }
        }
        /// <summary>
        /// The item code is a reinterpreted column value; whether it is a valid item is not checked
        /// here.
        /// </summary>
        public DataCode.Value itemCode
        {
            get
            {
                return (DataCode.Value)entry.item_code;
            }
        }

        public AttendanceRewardTemplate(Schemas.attendance_reward_t entry)
            : base(entry)
        {
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class AttendanceRewardTable : DataTableByDataCode<AttendanceRewardTable, AttendanceRewardTemplate>
    {
        //Key가 groupIndex, Value는 해당 그룹의 상품정보
        Dictionary<int, List<AttendanceRewardTemplate>> groups;

        public AttendanceRewardTable(Schemas.attendance_reward_table table)
            : base(table.attendance_reward_template?.Length ?? 0)
        {
            // The groups dictionary is created before the null check, so an empty table still has
            // a dictionary and getGroup throws KeyNotFoundException instead of
            // NullReferenceException.
            groups = new Dictionary<int, List<AttendanceRewardTemplate>>();

            if (table.attendance_reward_template == null)
                return;

            foreach (var entry in table.attendance_reward_template)
            {
                var template = new AttendanceRewardTemplate(entry);
                // The same template object goes into both indexes, so a lookup by code and a
                // lookup by group return shared instances.
                add(entry.attendance_reward_code, template);
                addToGroup(template);
            }
        }

        /// <summary>
        /// 특정 그룹의 일일 상품정보들을 가져옵니다.
        /// </summary>
        public List<AttendanceRewardTemplate> getGroup(uint groupIndex)
        {
            // Uses the dictionary indexer, so an index with no rewards throws
            // KeyNotFoundException. The caller gets the stored list itself and can change the
            // table's data through it.
            return groups[(int)groupIndex];
        }

        /// <summary>
        /// Creates the group's list on first sight of an index and appends the row after it. Both
        /// here and in getGroup the uint index is cast to int the same way, so keys always match.
        /// </summary>
        void addToGroup(AttendanceRewardTemplate entry)
        {
            if (groups.ContainsKey((int)entry.groupIndex) == false)
            {
                groups.Add((int)entry.groupIndex, new List<AttendanceRewardTemplate>());
            }

            List<AttendanceRewardTemplate> targetGroup = groups[(int)entry.groupIndex];
            targetGroup.Add(entry);
        }
    }
}
