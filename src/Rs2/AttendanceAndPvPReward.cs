/*
 * A popup that shows a reward list for several occasions: daily or continuous attendance, PvP
 * results, guild attendance, and the raid rank reward. Each public update variant sets the title
 * and description labels, then appends one slot per reward to the grid. Each slot is an
 * AttendanceAndPvPRewardItem and fills itself. OnEnable replays the open effects and shows the
 * "sent to mailbox" label each time the popup is activated. Closing, whether from GUIDepthObject's
 * close event or a direct gevClose call, hides the popup first and then runs the doWhenPopupClose
 * callback, if one is set.
 */
using UnityEngine;

namespace Rs2
{
	/// <summary>
	///	출석 정보를 갱신시켜 화면에 띄운다.
	/// </summary>
	public class AttendanceAndPvPReward : MonoBehaviour
	{
		[SerializeField]
		GUIAttendanceAndPvPReward	guiLinker;
		
		/// <summary>
		/// Optional callback run after the popup has been hidden. When it is null, closing only
		/// deactivates the object.
		/// </summary>
		public dActionWhenPopupClose	doWhenPopupClose;	

		void Awake()
		{
			// Expects a GUIDepthObject on the same GameObject. Its close request is routed to
			// gevClose through HandleCloseEvent, so both close paths behave the same.
			var basicInfo = gameObject.GetComponent<GUIDepthObject>();
			basicInfo.closeEvent = HandleCloseEvent;
		}

		void OnEnable()
		{
			//스케일 조절
			guiLinker.scaleFX.ResetToBeginning();
			// Resetting before playing restarts the tween from its start pose on every activation,
			// even if an earlier opening left it finished or half-way.
			guiLinker.scaleFX.PlayForward();

			//브라이트 조절
			guiLinker.brightFX.ResetToBeginning();
			guiLinker.brightFX.PlayForward();
			
			guiLinker.rewardSend.text = L10n.getText("txt_msg_attendance_reward_sendpost");
			// Shown again on every enable because the raid rank variant hides it. Otherwise a
			// popup reused after a raid reward would keep the label hidden.
			guiLinker.rewardSend.gameObject.SetActive(true);

			//사운드 추가
			MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Level up_Battle_001");
			// The effect is stopped before it is played again, so each opening starts the sound
			// fresh.
			MonoSingleton<AudioManager>.instance.playEffectSound( "UI_Level up_Battle_001" );
		}

		//출석 보상 UI
		public void update(int date, AttendanceRewardTemplate template)
		{
			guiLinker.mainTitle.text = L10n.getText("txt_ui_attendance_reward");
			guiLinker.rewardDesc.text = string.Format(L10n.getText("txt_ui_attendance_reward_day"), date.ToString());

			// addItem only appends and nothing here clears the grid. Calling several update
			// variants on one instance adds their slots side by side.
			GameObject	itemObject = guiLinker.girdCtrl.addItem(true);
			var item = itemObject.GetComponent<AttendanceAndPvPRewardItem>();
			item.updateContents(template);
		}

		//연속 출석 보상 UI
		public void updateContinuousAttendance(int date, AttendanceRewardTemplate template)
		{
			guiLinker.mainTitle.text			= L10n.getText("txt_ui_continuous_attendance");
			guiLinker.rewardDesc.text	= string.Format(L10n.getText("txt_ui_attendance_reward_day"), date.ToString());

			GameObject	itemObject = guiLinker.girdCtrl.addItem(true);
			var			item = itemObject.GetComponent<AttendanceAndPvPRewardItem>();
			item.updateContents(template);
		}

		/// <summary>
		/// Uses the continuous-attendance texts and takes the reward as a bare data code. The code
		/// is resolved to its AttendanceRewardTemplate here, and the slot then fills from that
		/// template.
		/// </summary>
		public void update(byte continuousAttendanceDays, DataCode.Value contAttendanceReward)
		{
			guiLinker.mainTitle.text = L10n.getText("txt_ui_cont_attendance_reward");
			guiLinker.rewardDesc.text = string.Format(L10n.getText("txt_ui_cont_attendance_reward_day"), continuousAttendanceDays.ToString());

			GameObject itemObject = guiLinker.girdCtrl.addItem(true);
			var item = itemObject.GetComponent<AttendanceAndPvPRewardItem>();
			item.updateContents(BaseDataTable<AttendanceRewardTable, AttendanceRewardTemplate, DataCode.Value>.instance.getTemplate(contAttendanceReward));
		}


		public void update(Protocol.PvPReward result)
		{
			guiLinker.mainTitle.text = L10n.getText("txt_ui_arean_reward_title");
			guiLinker.rewardDesc.text = L10n.getText("txt_msg_rewarded_immediately");

			ConsumableItemTemplate itemTemp;

			//유니티 조각
			if (result.cash > 0)
			{
				itemTemp = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(PropertyTable.cashCode);
				AttendanceAndPvPRewardItem unityPieceItem = addRewardItem();
				unityPieceItem.updateContents(itemTemp, L10n.toIntString(result.cash));
			}

			//기어(승리의 반지)
			if (result.subCash > 0)
			{
				itemTemp = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(PropertyTable.subCashCode);	
				AttendanceAndPvPRewardItem cashItem = addRewardItem();
				cashItem.updateContents(itemTemp, L10n.toIntString(result.subCash));
			}
		}

		public void updateGuildAttendanceReward()
		{
			guiLinker.mainTitle.text = L10n.getText("txt_ui_guild_attendance_reward_title");
			guiLinker.rewardDesc.text = L10n.getText("txt_ui_guild_attendance_reward_desc");

			//아이템 보상 2개
			{
				AttendanceAndPvPRewardItem itembox = addRewardItem();

				DataCode.Value itemCode = PropertyTable.getDataCode("code.guild.attendance.reward.item.1");
				ConsumableItemTemplate itemTemp = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemCode);
				var amount = (int)PropertyTable.getUint32("amount.guild.attendance.reward.1");

				itembox.updateContents(itemTemp, buffAmount(amount));
			}
			{
				AttendanceAndPvPRewardItem itembox = addRewardItem();

				DataCode.Value itemCode = PropertyTable.getDataCode("code.guild.attendance.reward.item.2");
				ConsumableItemTemplate itemTemp = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemCode);
				var amount = (int) PropertyTable.getUint32("amount.guild.attendance.reward.2");

				itembox.updateContents(itemTemp, buffAmount(amount));
			}
		}


		string buffAmount(int baseAmount)
		{
			// Reads the guild's Flag hall object. Its type and level pick the GuildHallTemplate
			// whose buff1Value is a percentage bonus.
			Protocol.GuildObjectInfo guildInfo = Singleton<Account>.instance.guild.guildInfo.guildObjectInfo[GuildHallItemType.Flag];
			DataCode.Value dataCode = GuildHallCode.makeCode(guildInfo.itemType, guildInfo.lv, 0);
			GuildHallTemplate template = BaseDataTable<GuildHallTable, GuildHallTemplate, DataCode.Value>.instance.getTemplate(dataCode);

			float buffRatio = (float)template.buff1Value * 0.01f;
			// Rounds up, so any non-zero bonus gives at least 1. For example, a base of 10 with
			// buff1Value 25 gives 10 × 0.25 = 2.5, rounded up to 3.
			int buffAmount = Mathf.CeilToInt(baseAmount * buffRatio);

			// With a bonus, the total is shown with group separators and the bonus follows in
			// brackets, coloured as an increase (10 and 3 give 13 plus the arrowed 3). With no
			// bonus, only the base amount is shown.
			if (buffAmount > 0)
			{
				return string.Format("{0:N0} ({1})", (baseAmount + buffAmount), Colors.makeColorNGUIText(L10n.getUpperArrowNumber(buffAmount), Colors.itemUpper));
			}
			else
			{
				return (L10n.toIntString(baseAmount + buffAmount));
			}
		}


		public void update(Protocol.RaidRankReward reward)
		{
			guiLinker.mainTitle.text = L10n.getText("txt_ui_raid_rank_reward");
			// The rank is format argument {0}, so it is available to the localized rank text. The
			// "last week" label comes first as {1}, and the rank ratio follows as a percentage
			// ({2}).
			guiLinker.rewardDesc.text = string.Format("{1}:" + L10n.getText("txt_ui_guild_totalwar_rank_1") + " ({2}%)", reward.rank, L10n.getText("txt_ui_raid_rank_lastweek"), reward.rankRatio);
			guiLinker.rewardSend.gameObject.SetActive(false);
			DataCode.Value itemCode = (DataCode.Value)151519433;
			ConsumableItemTemplate itemTemp = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemCode);
			AttendanceAndPvPRewardItem unitPieceItem = addRewardItem();
			// Uses the raid variant, which puts the coin count into the item's message text rather
			// than its count label.
			unitPieceItem.updateContentsRaidRankReward(itemTemp, string.Format("{0} X {1}", L10n.getText("txt_ui_raid_raidcoin"), L10n.toIntString(reward.coin)));
		}

		/// <summary>
		/// Appends one grid slot and returns its item component, which the caller fills.
		/// </summary>
		AttendanceAndPvPRewardItem addRewardItem()
		{
			GameObject itemObject = guiLinker.girdCtrl.addItem(true);
			return itemObject.GetComponent<AttendanceAndPvPRewardItem>();
		}

		public void gevClose()
		{
			// Deactivates before invoking the callback, so the callback already sees the popup
			// hidden.
			gameObject.SetActive(false);
			if (doWhenPopupClose != null)
			{
				doWhenPopupClose();
			}
		}

		void HandleCloseEvent()
		{
			gevClose();
		}
		public delegate void dActionWhenPopupClose();
	}
}
