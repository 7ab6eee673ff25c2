/*
 * Stores dialog group rows by event group code, plus a second index that gathers rows under the
 * group id DialogEventCode.getGroupId extracts from that code. The second index answers three
 * queries: the rows of one group, the list of all group ids, and whether a group id exists.
 */
using System.Collections.Generic;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DialogGroupTemplate : BaseDataTemplate<Schemas.dialog_group_t>
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DialogGroupTemplate(Schemas.dialog_group_t entry) : base(entry)
		{
		}

		public DataCode.Value eventGroupCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The same number used as the table key, read as a DataCode.Value.
				return (DataCode.Value)entry.event_group_code;
			}
		}
	}

	[SkipAttribute()]
	public class DialogGroupTable : DataTableByDataCode<DialogGroupTable, DialogGroupTemplate>
	{
		public DialogGroupTable(Schemas.dialog_group_table table)
			: base(table.dialog_group_template?.Length ?? 0)
		{
			// Created before the null check, so the group queries still have an index to read on
			// an empty table.
			_dialogGroup = new MultiSortedDictionary<int, DialogGroupTemplate>(Comparer<int>.Default);

			if (table.dialog_group_template == null)
				return;

			foreach (var entry in table.dialog_group_template)
			{
				var template = new DialogGroupTemplate(entry);
				add(entry.event_group_code, template);
				// The group id comes from the event group code, so rows with different codes but
				// the same group id share one list.
				_dialogGroup.Add((int)DialogEventCode.getGroupId(template.eventGroupCode), template);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<DialogGroupTemplate> getTemplateListByGroupId(int groupId)
		{
			return _dialogGroup[groupId];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<int> getGroupIdList()
		{
			// Copies the keys into a fresh list, so the caller can change it without touching the
			// index; the order is whatever _dialogGroup.keys yields.
			List<int> groupIdList = new List<int>();
			IEnumerator<int> i = _dialogGroup.keys.GetEnumerator();
			while (i.MoveNext())
			{
				groupIdList.Add(i.Current);
			}
			return groupIdList;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isInTable(int groupId)
		{
			return _dialogGroup.ContainsKey(groupId);
		}

		private MultiSortedDictionary<int, DialogGroupTemplate> _dialogGroup;

	}
}
