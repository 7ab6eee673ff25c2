/*
 * Plain data for a job: attack, defence and complexity levels, and a description.
 */
using System;

namespace Rs2
{
	[Serializable]
	public struct JobInitializeState
	{
		public int attackLevel;

		public int defenceLevel;

		public int complexityLevel;

		public string description;
	}
}
