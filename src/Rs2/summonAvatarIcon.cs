/*
 * Serializable root object and texture for one summoned avatar icon.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct summonAvatarIcon
	{
		public GameObject baseObject;
		public UITexture avatarIcon;
	}
}
