/*
 * Stores dialog event reward rows by code and picks the rewards an avatar receives for one group.
 * getRewardList first collects the group's rows with getGroupList. It then fills up to
 * PropertyTable.maxDialogEventRewardCount slots, taking for each slot the first row whose order
 * still covers that slot and whose job and job step columns fit the avatar's code.
 */
using System;
using System.Collections.Generic;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DialogEventRewardTemplate : BaseDataTemplate<Schemas.dialog_event_reward_t>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DialogEventRewardTemplate(Schemas.dialog_event_reward_t entry) : base(entry)
		{
		}
	}

	[SkipAttribute()]
	public class DialogEventRewardTable : DataTableByDataCode<DialogEventRewardTable, DialogEventRewardTemplate>
	{
		public DialogEventRewardTable(Schemas.dialog_event_reward_table table)
			: base(table.dialog_event_reward_template?.Length ?? 0)
		{
			if (table.dialog_event_reward_template == null)
				return;

			foreach (var entry in table.dialog_event_reward_template)
			{
				add(entry.dialog_event_reward_code, new DialogEventRewardTemplate(entry));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<DialogEventRewardTemplate> getGroupList(int targetGroup)
		{
			List<DialogEventRewardTemplate> eventRewardList = new List<DialogEventRewardTemplate>();
			// Walks the dictionary in its enumeration order. The early break assumes rows of lower
			// groups come first, so a row of targetGroup met after any row of a higher group is
			// not collected.
			Dictionary<DataCode.Value, DialogEventRewardTemplate>.Enumerator i = _map.GetEnumerator();
			while (i.MoveNext())
			{
				if(targetGroup == i.Current.Value.entry.group)
				{
					eventRewardList.Add(i.Current.Value);
				}
				else if(targetGroup < i.Current.Value.entry.group)
				{
					break;
				}
			}

			return eventRewardList;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<DialogEventRewardTemplate> getRewardList(int group, DataCode.Value avatarDataCode)
		{
			List<DialogEventRewardTemplate> eventRewardlist = new List<DialogEventRewardTemplate>();
			// A zero avatar code yields an empty list before any job lookup.
			if ((int)avatarDataCode == 0)
			{
				return eventRewardlist;
			}
			List<DialogEventRewardTemplate> rewardList = getGroupList(group);
			
			if (0 >= rewardList.Count)
			{
				return eventRewardlist;
			}
			
			JobType.Value jobType = PlayerCode.getJobType(avatarDataCode);
			JobStepType.Value jobStepType = PlayerCode.getJobStepType(avatarDataCode);
			
			// Collapses the job step onto the job_sub scale of the reward rows: A, B, or None when
			// the step is neither.
			int selectedStepType = JobStepType.isA(jobStepType) ? (int)SelectJobType.A : (JobStepType.isB(jobStepType) ? (int)SelectJobType.B : (int)SelectJobType.None);
			
			for (int i = 0; i < PropertyTable.maxDialogEventRewardCount; ++i)
			{
				for (int j = 0; j < rewardList.Count; ++j)
				{
					// A row serves slot i only while its order is at least i + 1. Example: rows R1
					// (order 1) and R2 (order 2), both job_type 0 and job_sub None: slot 0 takes
					// R1, slot 1 skips R1 and takes R2, slot 2 takes nothing, giving [R1, R2].
					if (i + 1 > rewardList[j].entry.order)
					{
						continue;
					}
					
					// A job_type of 0 matches every job. Among matching rows, one whose job_sub
					// equals the avatar's step is taken, and so is one with job_sub None;
					// whichever comes first in list order wins, and the break ends this slot.
					if ((rewardList[j].entry.job_type == 0 || (byte)jobType == rewardList[j].entry.job_type))
					{
						if (selectedStepType != (int)SelectJobType.None && selectedStepType == rewardList[j].entry.job_sub)
						{
							eventRewardlist.Add(rewardList[j]);
							break;
						}
						else if (rewardList[j].entry.job_sub == (int)SelectJobType.None)
						{
							eventRewardlist.Add(rewardList[j]);
							break;
						}
					}
				}
			}
			return eventRewardlist;
		}
	}
}
