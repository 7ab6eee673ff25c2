/*
 * Keeps a per-job table of starting attack, defence and complexity levels with localized
 * descriptions, and resolves job descriptions and portrait sprite names. The static constructor
 * creates the empty table, preSet fills it once for eight jobs, and getInitializeStateInfo reads
 * from it, so a lookup made before preSet returns a default value. Those eight jobs get
 * descriptions from fixed text keys. Any other job uses the description of the player data code
 * that getPlayerDataCodeByJob builds.
 */
using System.Collections.Generic;

namespace Rs2 {
	public static class AvatarJob {
		/// <summary>
		/// Filled only by preSet and read only by getInitializeStateInfo.
		/// </summary>
		static Dictionary<JobType.Value, JobInitializeState> jobSummary;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void preSet()
		{
			// Setting fields on default(...) only works for a value type, since a null reference
			// would throw. So each Add stores its own copy, and reusing this one variable for
			// every job does not make the entries share state.
			JobInitializeState jobInitializeState = default(JobInitializeState);
			// Makes repeat calls do nothing. Without it, the second call's Add for Swordsman would
			// throw, because Dictionary.Add rejects duplicate keys.
			if (jobSummary.Count > 0)
			{
				return;
			}

			jobInitializeState.attackLevel = 3;
			jobInitializeState.defenceLevel = 4;
			jobInitializeState.complexityLevel = 1;
			jobInitializeState.description = getDescription(JobType.Value.Swordsman);
			jobSummary.Add(JobType.Value.Swordsman, jobInitializeState);

			jobInitializeState.attackLevel = 3;
			jobInitializeState.defenceLevel = 4;
			jobInitializeState.complexityLevel = 2;
			jobInitializeState.description = getDescription(JobType.Value.Mercenary);
			jobSummary.Add(JobType.Value.Mercenary, jobInitializeState);

			jobInitializeState.attackLevel = 2;
			jobInitializeState.defenceLevel = 5;
			jobInitializeState.complexityLevel = 4;
			jobInitializeState.description = getDescription(JobType.Value.Priest);
			jobSummary.Add(JobType.Value.Priest, jobInitializeState);

			jobInitializeState.attackLevel = 5;
			jobInitializeState.defenceLevel = 2;
			jobInitializeState.complexityLevel = 2;
			jobInitializeState.description = getDescription(JobType.Value.Magician);
			jobSummary.Add(JobType.Value.Magician, jobInitializeState);

			jobInitializeState.attackLevel = 4;
			jobInitializeState.defenceLevel = 2;
			jobInitializeState.complexityLevel = 2;
			jobInitializeState.description = getDescription(JobType.Value.Archer);
			jobSummary.Add(JobType.Value.Archer, jobInitializeState);

			jobInitializeState.attackLevel = 4;
			jobInitializeState.defenceLevel = 3;
			jobInitializeState.complexityLevel = 3;
			jobInitializeState.description = getDescription(JobType.Value.Fighter);
			jobSummary.Add(JobType.Value.Fighter, jobInitializeState);

			jobInitializeState.attackLevel = 3;
			jobInitializeState.defenceLevel = 4;
			jobInitializeState.complexityLevel = 3;
			jobInitializeState.description = getDescription(JobType.Value.Bard);
			jobSummary.Add(JobType.Value.Bard, jobInitializeState);

			jobInitializeState.attackLevel = 4;
			jobInitializeState.defenceLevel = 3;
			jobInitializeState.complexityLevel = 3;
			jobInitializeState.description = getDescription(JobType.Value.Secretary);
			jobSummary.Add(JobType.Value.Secretary, jobInitializeState);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getDescription(JobType.Value job)
		{
			switch (job)
			{
			case JobType.Value.Swordsman:
				return L10n.getText("txt_job_desc_SM");
			case JobType.Value.Mercenary:
				return L10n.getText("txt_job_desc_MC");
			case JobType.Value.Archer:
				return L10n.getText("txt_job_desc_AC");
			case JobType.Value.Fighter:
				return L10n.getText("txt_job_desc_FT");
			case JobType.Value.Magician:
				return L10n.getText("txt_job_desc_MN");
			case JobType.Value.Priest:
				return L10n.getText("txt_job_desc_PT");
			case JobType.Value.Bard:
				return L10n.getText("txt_job_desc_BD");
			case JobType.Value.Secretary:
				return L10n.getText("txt_job_desc_SC");
			default:
				// A job without a fixed text key falls back to the description of its player data
				// code, built with step None.
				return L10n.getDataCodeDesc(getPlayerDataCodeByJob(job));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value getPlayerDataCodeByJob(JobType.Value job)
		{
			return PlayerCode.make(job, JobStepType.Value.None);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static JobInitializeState getInitializeStateInfo(JobType.Value job)
		{
			JobInitializeState value;
			// The bool result is ignored. An unknown job, or any job looked up before preSet runs,
			// yields a default JobInitializeState with zero levels and a null description.
			jobSummary.TryGetValue(job, out value);
			return value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getSpriteName(JobType.Value job, JobStepType.Value step = JobStepType.Value.None)
		{
			// The job and step together select the player template. With the default step None,
			// this matches the code getPlayerDataCodeByJob builds.
			DataCode.Value playerCode = PlayerCode.make(job, step);
			PlayerTemplate template = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(playerCode);
			return template.portraitName;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static AvatarJob()
		{
			// Created here so preSet and the lookups never see a null table. Keys are compared
			// through JobTypeComparer rather than the dictionary's default comparer.
			jobSummary = new Dictionary<JobType.Value, JobInitializeState>(new JobTypeComparer());
		}
	}
}
