/*
 * References for one reward box: the button collider, active button and icon, reward icon, total
 * damage label, box button component, position tween and balloon border.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GuildTotalWarRewardBoxInfo
	{
		public BoxCollider buttonCollider;

		public GameObject activeRewardButton;

		public UISprite activeRewardIcon;

		public UISprite rewardIcon;

		public UILabel totalDamageLabel;

		public GuildTotalWarRewardBoxButton button;

		public TweenPosition tweenPosition;

		public UISprite balloonBorder;
	}
}
