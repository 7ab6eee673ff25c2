/*
 * Drives the raid HUD, which is a prefab loaded under the main HUD's UIRoot and holds serialized
 * panels for play, for the ready cut scene and for observer mode. The play panel owns a fixed
 * array of remote player portrait slots. getPlayerPortrait hands out a slot, and updatePortrait
 * then records that slot's avatar id and shows it. Observer selection only works after
 * setObserverMode: each selection marks one slot and tells PlayManager to watch that slot's
 * player.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public class RemotePlayerPortrait : PlayerPortrait
	{
		/// <summary>
		/// 전체 루트.
		/// </summary>
		public GameObject root;

		/// <summary>
		/// 사망 표시.
		/// </summary>
		public GameObject deathMark;

		/// <summary>
		/// 관전 표시.
		/// </summary>
		[SerializeField]
		private GameObject selectMark;

		/// <summary>
		/// 기본 프레임 이미지.
		/// </summary>
		public UISprite baseSprtie;

		/// <summary>
		/// 역할 타입 표시.
		/// </summary>
		public UISprite roleTypeSprite;

		/// <summary>
		/// 스킬 말풍선 이미지.
		/// </summary>
		public UISprite skillBalloonSprite;

		/// <summary>
		/// 스킬 말풍선 라벨.
		/// </summary>
		public UILabel skillBalloonLabel;

		/// <summary>
		/// Stays zero until updatePortrait runs; GUIRaidPlay treats zero as an empty slot, both
		/// when toggling visibility and when handing out a free slot.
		/// </summary>
		private ulong _avatarId;

		public ulong avatarId
		{
			get { return _avatarId; }
		}

		public override void updatePortrait(Player player)
		{
			base.updatePortrait(player);
			
			_avatarId = player.avatar.avatarId;
			levelLabel.text = string.Format("Lv{0}", player.currentLevel);
			roleTypeSprite.spriteName = ContentHelper.Supporter.getMarkByTypeAvatarCard(player.playerTemplate.roleType);
			baseSprtie.spriteName = ContentHelper.Supporter.getFrameByType(player.playerTemplate.roleType, false);

			// The root is activated only while play is unfinished, so a portrait updated after the
			// end keeps its current active state.
			if (!MonoSingleton<PlayManager>.instance.isFinished)
				root.SetActive(true);
		}

		/// <summary>
		/// Tints whichever of the icon sprite or texture is assigned and shows the death mark;
		/// revived reverses both.
		/// </summary>
		public override void died()
		{
			if (null != iconSprite)
				iconSprite.color = Colors.deathSpriteTintColor;
			if (null != iconTexture)
				iconTexture.color = Colors.deathSpriteTintColor;

			deathMark.SetActive(true);
		}

		public override void revived()
		{
			if (null != iconSprite)
				iconSprite.color = Color.white;
			if (null != iconTexture)
				iconTexture.color = Color.white;

			deathMark.SetActive(false);
		}

		public override void showSkillName(DataCode.Value skillGroupCode)
		{
			// The coroutine runs on PlayManager because this serializable class is not a
			// MonoBehaviour. If two calls come within two seconds, each starts its own coroutine,
			// and the earlier one hides the balloon two seconds after it started.
			MonoSingleton<PlayManager>.instance.StartCoroutine(doShowSkillName(L10n.getDataCodeName(skillGroupCode)));
		}

		public void observerSelectd(bool on)
		{
			selectMark.SetActive(on);
		}

		private IEnumerator doShowSkillName(string name)
		{
			skillBalloonSprite.gameObject.SetActive(true);
			// Keeps the balloon's padding around the label: for example, with a sprite width of
			// 120, an old label width of 100 and a new label width of 150, the sprite becomes 150
			// + (120 - 100) = 170.
			int labelOrigin = skillBalloonLabel.width;
			skillBalloonLabel.text = name;
			skillBalloonSprite.width = skillBalloonLabel.width + (skillBalloonSprite.width - labelOrigin);

			yield return new WaitForSeconds(2f);

			skillBalloonSprite.gameObject.SetActive(false);
		}
	}

	[Serializable]
	public class GUIRaidPlay
	{
		#region Variables

		[SerializeField]
		private RemotePlayerPortrait[] playerPortraits;

		[SerializeField]
		private GameObject bossWarning;

		[SerializeField]
		private UILabel bossWarningLabel;

		#endregion

		public void showGUI(bool on)
		{
			if (null == playerPortraits)
				return;

			for (int ix = 0, count = playerPortraits.Length; ix < count; ++ix)
			{
				RemotePlayerPortrait portrait = playerPortraits[ix];
				if (null == portrait)
					continue;

				if (null == portrait.root)
					continue;

				// Empty slots are never switched on, but they are still switched off when on is
				// false.
				if (portrait.avatarId == 0)
				{
					if (on)
						continue;
				}

				portrait.root.SetActive(on);
			}
		}

		/// <summary>
		/// 레이드 보스 스폰 경고.
		/// </summary>
		public void showRaidBossWarning(Npc npc)
		{
			bossWarning.SetActive(true);
			bossWarningLabel.text = System.String.Format(L10n.getText("txt_msg_raid_emergence"), L10n.getDataCodeName(npc.npcTemplate.npcCode));
		}

		/// <summary>
		/// Sets every slot's select mark, turning on only the one at playerIndex, and returns that
		/// slot's player, or null when the index matches no slot.
		/// </summary>
		public Player observerSelected(int playerIndex)
		{
			Player player = null;

			for (int ix = 0, count = playerPortraits.Length; ix < count; ++ix)
			{
				var portrait = playerPortraits[ix];

				bool selected = ix == playerIndex;
				portrait.observerSelectd(selected);
				if (!selected)
					continue;

				player = portrait.player;
			}

			return player;
		}

		public PlayerPortrait getPlayerPortrait(Player player)
		{
			for (int ix = 0, count = playerPortraits.Length; ix < count; ++ix)
			{
				var portrait = playerPortraits[ix];
				// Slots are matched here on player.avatar.id, which returns the avatarId that
				// updatePortrait stores.
				if (portrait.avatarId == player.avatar.id)
					return portrait;
			}

			// This pass runs only when no slot matched. It returns the first slot whose avatar id
			// is zero, or null when all are taken. Until updatePortrait fills that slot, repeated
			// calls return the same slot.
			for (int ix = 0, count = playerPortraits.Length; ix < count; ++ix)
			{
				var portrait = playerPortraits[ix];
				if (portrait.avatarId == 0)
					return portrait;
			}

			return null;
		}
	}

	[Serializable]
	public class GUIRaidReady
	{
		/// <summary>
		/// 준비상태.
		/// </summary>
		[SerializeField]
		private GameObject readyText;

		/// <summary>
		/// Only the gold widget is hidden here, and ready(false) does not show it again.
		/// </summary>
		public void hideGameObjects()
		{
			var hudWidgets = MonoSingleton<HudController>.instance.hudWidgets;
			hudWidgets.gold.SetActive(false);
		}

		public void ready(bool on)
		{
			readyText.SetActive(on);

			// ready(true) hides the player info and both bottom panels; ready(false) shows them
			// again.
			var hudWidgets = MonoSingleton<HudController>.instance.hudWidgets;
			hudWidgets.playerInfo.SetActive(!on);
			hudWidgets.bottomLeft.SetActive(!on);
			hudWidgets.bottomRight.SetActive(!on);
		}
	}

	[Serializable]
	public class GUIRaidObserver
	{
		/// <summary>
		/// 전체 루트.
		/// </summary>
		[SerializeField]
		private GameObject root;

		public void show(bool on)
		{
			if (root != null)
				root.SetActive(on);

			// Turning observer mode off leaves the bottom widgets hidden.
			if (on)
			{
				var hudWidgets = MonoSingleton<HudController>.instance.hudWidgets;
				hudWidgets.bottomLeft.SetActive(false);
				hudWidgets.bottomRight.SetActive(false);
			}
		}
	}

	public class HudRaidController : MonoBehaviour 
	{
		#region Variables

		/// <summary>
		/// 플레이 GUI.
		/// </summary>
		[SerializeField]
		private GUIRaidPlay guiPlay;

		/// <summary>
		/// 준비 GUI.
		/// </summary>
		[SerializeField]
		private GUIRaidReady guiReady;

		[SerializeField]
		private GUIRaidObserver guiObserver;

		private bool _isObserverMode;

		/// <summary>
		/// Set only by load; a later load replaces the reference.
		/// </summary>
		static HudRaidController _instance;

		#endregion

		#region Properties
		public bool isObserverMode
		{
			get { return _isObserverMode; }
		}

		#endregion

		#region Getter & Setter

		public static HudRaidController instance
		{
			get
			{
				return HudRaidController._instance;
			}

			private set
			{
				HudRaidController._instance = value;
			}
		}
		#endregion

		public static HudRaidController load()
		{
			// When the prefab is missing, null is returned and the instance is left unchanged.
			var prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("hud_raid");
			if (prefab == null)
				return null;

			UIRoot uiRoot = MonoSingleton<HudController>.instance.GetComponentInChildren<UIRoot>();

			var goHudRaid = NGUITools.AddChild(uiRoot.gameObject, prefab);
			HudRaidController.instance = goHudRaid.GetComponent<HudRaidController>();

			return HudRaidController.instance;
		}

		public void showGUI(bool on)
		{
			guiPlay.showGUI(on);
		}

		public void playStartCutScene()
		{
			guiReady.hideGameObjects();
			guiReady.ready(true);
		}

		public void stopStartCutScene()
		{
			guiReady.ready(false);
		}

		public void showRaidBossWarning(Npc npc)
		{
			guiPlay.showRaidBossWarning(npc);
		}

		public void setObserverMode()
		{
			_isObserverMode = true;
			guiObserver.show(true);

			// Runs after the flag is set because observerSelected returns early outside observer
			// mode; it starts by watching slot 0's player.
			observerSelected(0);
		}

		public void unsetObserverMode()
		{
			guiObserver.show(false);
			_isObserverMode = false;
		}

		public PlayerPortrait getPlayerPortrait(Player player)
		{
			return guiPlay.getPlayerPortrait(player);
		}

		private void observerSelected(int playerIndex)
		{
			if (!this._isObserverMode)
				return;

			Player player = guiPlay.observerSelected(playerIndex);
			MonoSingleton<PlayManager>.instance.observePlay(player);
		}

		/// <summary>
		/// gevObserve1 to gevObserve4 select slots 0 to 3.
		/// </summary>
		public void gevObserve1()
		{
			observerSelected(0);
		}

		public void gevObserve2()
		{
			observerSelected(1);
		}

		public void gevObserve3()
		{
			observerSelected(2);
		}

		public void gevObserve4()
		{
			observerSelected(3);
		}
	}
}
