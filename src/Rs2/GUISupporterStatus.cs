/*
 * References for a supporter status panel: root object, avatar card, type and attribute icons and
 * labels, and weapon labels.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUISupporterStatus
	{
		public GameObject baseObject;

		public AvatarCard avatarCard;

		public UISprite typeIcon;

		public UILabel typeLabel;

		public UISprite attributeIcon;

		public UILabel attributeLabel;

		public UILabel weaponLabel;

		public UILabel subWeaponLabel;
	}
}
