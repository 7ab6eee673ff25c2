using UnityEngine;

namespace Rs2 {

	/// <summary>
	/// Head message over a guild hall item: its name and level, and while a campfire burns, who lit
	/// it. Tapping it walks the player to the item.
	/// </summary>
	public class GuildHallItemHeadMessageHelper : MonoBehaviour {

		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel hostNameLabel;

		private GuildHallItem _guildHallItem;

		public void setGuildHallItem(GuildHallItem guildHallItem)
		{
			_guildHallItem = guildHallItem;
		}

		/// <summary>
		/// Places the message relative to the followed target, in the HUD's pixels.
		/// </summary>
		public void setOffsetPosition(Vector2 offset)
		{
			transform.localPosition = new Vector3(offset.x, offset.y, 0f);
		}

		/// <summary>
		/// The name is the one of the item at its current level, e.g. "Lv3 Campfire".
		/// </summary>
		public void setHeadMessageInfo(Protocol.GuildObjectInfo info)
		{
			DataCode.Value code = GuildHallCode.makeCode(info.itemType, info.lv);
			string level = string.Format(Colors.characterLevelColor, "Lv" + info.lv.ToString());
			nameLabel.text = string.Format("{0} {1}", level, L10n.getDataCodeName(code));
		}

		public void setTarget(Transform target)
		{
			UIFollowTarget followTarget = GetComponent<UIFollowTarget>();
			if(MonoSingleton<MainPlayCamera>.hasInstance())
				followTarget.gameCamera = MonoSingleton<MainPlayCamera>.instance.mainCamera;
			followTarget.target = target;
		}

		/// <summary>
		/// The host name is coloured and placed in the campfire info text with the fire's level
		/// taken from the last two digits of its buff index, as the guild chat notice does.
		/// </summary>
		public void showHostName(Protocol.GuildCampfireInfo fireInfo)
		{
			int buffIndex = BuffCode.getBuffIndex((DataCode.Value)fireInfo.buffCode) % 100;
			string hostName = string.Format(Colors.bonfireHost, fireInfo.nickname);
			string buffLevel = string.Format(Colors.characterLevelColor, "Lv" + buffIndex.ToString());
			bool isBig = fireInfo.isBig == 1;

			hostNameLabel.text = string.Format(L10n.getText("txt_alert_guild_make_campfire_3"), hostName, buffLevel, isBig ? L10n.getText("txt_ui_campfire_big") : string.Empty);
			hostNameLabel.gameObject.SetActive(true);
		}

		public void hideHostName()
		{
			hostNameLabel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Tap handler; needs setGuildHallItem called first. When the player already stands at the
		/// item nothing moves.
		/// </summary>
		public void gevGotoItemPosition()
		{
			if(_guildHallItem.isStayIn)
				return;

			_guildHallItem.enableTriggerCollider(true);

			if(MonoSingleton<SquareManager>.hasInstance())
			{
				MonoSingleton<SquareManager>.instance.tryToGoToTargetTransform(_guildHallItem);
			}
		}
	}
}
