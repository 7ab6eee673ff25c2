/*
 * Widgets of one competition ranking row: root object, guild emblem, rank sprite and label, guild
 * level and name, damage.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GuildTotalWarCompeteRankInfo
	{
		public GameObject baseObject;

		public UISprite emblemSprite;

		public UISprite rankSprite;

		public UILabel rankLabel;

		public UILabel guildLevelName;

		public UILabel damageLabel;
	}
}
