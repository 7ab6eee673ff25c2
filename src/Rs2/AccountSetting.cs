/*
 * Serializable per-account preferences that AccountSettingManager stores through SessionManager as
 * JSON; a missing or empty stored value yields all defaults.
 */
using System;
using System.Collections.Generic;

namespace Rs2
{
	[Serializable]
	public class AccountSetting
	{
		public ulong lastGuildId;

		public string lastGuildName;

		public bool showDialogEvent;

		public bool showEventDungeonScenario;

		public DataCode.Value largestClearedMissionSceneCode;

		public bool scenarioAutoPlay;

		public List<string> whisperTargets;

		public bool useFriendSupporter;
	}
}
