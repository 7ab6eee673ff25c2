namespace Rs2
{
	/// <summary>
	/// The branch of a job step that a reward is for, as the reward rows keep it in job_sub: 0 for
	/// a reward of every branch, then the A and the B branch.
	/// </summary>
	public enum SelectJobType
	{
		None = 0,
		A,
		B
	}
}
