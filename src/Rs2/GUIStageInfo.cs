/*
 * Gathers the widgets of a stage info panel: stage name, recommended level, difficulty and
 * attribute, gainable grade, level and gold, entry count, spawned monsters, boss and difficulty
 * choices. It also holds the auto-skill cost and toggle, party info, daily gainable rewards,
 * caution, help page and pet caution. Some fields are plain values rather than scene objects:
 * isDailyDungeon, elementalHelpName and tooltipOffset.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUIStageInfo
	{
		public bool isDailyDungeon;

		public UILabel name;

		public UILabel recommendLevelTitle;

		public UILabel recommendLevel;

		public UILabel difficultyTitle;

		public UILabel difficulty;

		public UILabel recommendAttributionTitle;

		public UISprite recommendAttributionIcon;

		public UILabel recommendAttribution;

		public UILabel gainableGradeTitle;

		public UILabel gainableGrade;

		public UILabel gainableLevelTitle;

		public UILabel gainableLevel;

		public UILabel gainableGoldTitle;

		public UILabel gainableGold;

		public UILabel entranceCount;

		public GUIMonsterInfo[] spawnMonsters;

		public GameObject bossSprite;

		public GUIDifficultyInfo[] difficulties;

		public UILabel autoSkillCost;

		public UIToggle autoSkillToggle;

		public UISprite checkSpriteAutoSkill;

		public GameObject infoTooltipPrefab;

		/// <summary>
		/// The offset is a Vector3 value stored with the struct, so copying the struct copies it.
		/// </summary>
		public Vector3 tooltipOffset;

		public GUIPartyInfo partyInfo;

		public UILabel dailyGainablePrefix;

		public UILabel dailyGainableManaShard;

		public UILabel dailyGainableGold;

		public UILabel caution;

		public GameObject helpPageRoot;

		public string elementalHelpName;

		public UIToggle dialogEventToggle;

		public UICamera stageInfoUICamera;

		public GameObject petCautionAP;

		public GameObject[] enablePetContent;
	}
}
