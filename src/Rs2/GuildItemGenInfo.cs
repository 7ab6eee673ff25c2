/*
 * Serialized spawn settings for one guild hall item; itemObject holds the runtime instance and is
 * not serialized.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
	public class GuildItemGenInfo
	{
		public GuildHallItemType itemType;
		public Transform generatePos;
		public AreaTrigger areaTrigger;
		public GuildHallItem guildHallItem;
		public Vector2 offset;
		[NonSerialized]
		public GameObject itemObject;
	}
}
