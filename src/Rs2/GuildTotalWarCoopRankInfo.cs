/*
 * Widgets of one cooperative ranking row: root object, avatar card transform, rank sprite and
 * label, account nickname, avatar level and name, damage.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GuildTotalWarCoopRankInfo
	{
		public GameObject baseObject;

		public Transform avatarCardTransform;

		public UISprite rankSprite;

		public UILabel rankLabel;

		public UILabel accountNickLabel;

		public UILabel avatarLevelNameLabel;

		public UILabel damageLabel;
	}
}
