/*
 * Groups the widgets of a tower screen: floor texture, name, time limit, entry count, monster
 * textures, supporter slots and reward display. It also holds the auto and fatigue cost labels,
 * the floor list's table and scroll view, cleared state, free and charged key labels, enter key
 * and button, and a consumable items popup prefab.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUITower
	{
		public UITexture floorTexture;

		public UILabel floorName;

		public UILabel limitTime;

		public UILabel enterCount;

		public UITexture[] monsters;

		public DialogMainSupporter[] supporters;

		public UISprite rewardSprite;

		public UISprite rewardGrade;

		public UILabel rewardAmount;

		public UILabel autoCost;

		public UILabel tryButton;

        public UILabel fatigueCost;

        public UIToggle toggleAutoSkill;

		public TableController table;

		public UIScrollView scrollView;

		public GameObject selectMark;

		public GameObject clearedInfo;

		public UILabel clearedLabel;

		public UILabel freeKeyLabel;

		public UILabel chargedKeyLabel;

		public GameObject prefabConsumableItemsPopup;

		public UISprite enterKey;

		public UIButton enterButton;

		public GameObject petCautionAP;
	}
}
