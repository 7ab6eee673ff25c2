using System;
using UnityEngine;

namespace Rs2
{
	// Token: 0x020003F5 RID: 1013
	public class ContinuousBattleOption
	{
		public bool activated;

		public int difficulty;

		public bool useAutoSkill;
	}

	// Token: 0x020003F6 RID: 1014
	public class ContinuousBattleManager : MonoSingleton<ContinuousBattleManager>
	{
		// Token: 0x170002B3 RID: 691
		// (get) Token: 0x060015D6 RID: 5590 RVA: 0x00091210 File Offset: 0x0008F410
		// (set) Token: 0x060015D7 RID: 5591 RVA: 0x00091218 File Offset: 0x0008F418
		public ContinuousBattleManager.StopResonType stopReson { get; private set; }

		// Token: 0x060015D8 RID: 5592 RVA: 0x00091221 File Offset: 0x0008F421
		public override void Init()
		{
			// The manager persists across scene loads so the stop reason and options survive stage
			// changes.
			UnityEngine.Object.DontDestroyOnLoad(this);
		}

		// Token: 0x060015D9 RID: 5593 RVA: 0x0009122C File Offset: 0x0008F42C
		public void setContinuousBattleOption(ContinuousBattleOption option)
		{
			// Fields are copied into the manager's own instance, so later edits to the caller's
			// option object have no effect here.
			this.continuousBattleOption.activated = option.activated;
			this.continuousBattleOption.difficulty = option.difficulty;
			this.continuousBattleOption.useAutoSkill = option.useAutoSkill;
		}

		// Token: 0x060015DA RID: 5594 RVA: 0x0009125D File Offset: 0x0008F45D
		public void increaseContinuousBattleCount(int increaseAmount = 1)
		{
			Singleton<Account>.instance.activeAvatar.addContinuousBattleCount(increaseAmount);
		}

		// Token: 0x060015DB RID: 5595 RVA: 0x00091270 File Offset: 0x0008F470
		public void resetContinuousBattleCount()
		{
			// The daily start time is cleared on every call, even when the count is already zero
			// and the avatar reset is skipped.
			MonoSingleton<GameManager>.instance.dailyBattleStart = DateTime.MinValue;
			if (Singleton<Account>.instance.activeAvatar.continuousBattleCount == 0L)
			{
				return;
			}
			Singleton<Account>.instance.activeAvatar.resetContinuousBattleCount();
		}

		// Token: 0x060015DC RID: 5596 RVA: 0x000912A0 File Offset: 0x0008F4A0
		public bool canConinueByFatigue(SceneTemplate sceneTemplate)
		{
			// A null scene counts as unable to continue. Fatigue equal to the entry cost is
			// enough, e.g. 10 fatigue with cost 10 passes.
			return !(sceneTemplate == null) && Singleton<Account>.instance.activeAvatar.fatigue >= sceneTemplate.enterFatigueCost;
		}

		// Token: 0x060015DD RID: 5597 RVA: 0x000912BE File Offset: 0x0008F4BE
		public bool canContinueByMaxCount()
		{
			// The limit is read as uint32 and widened to long so it compares with the long
			// counter; a limit of 0 stops every run.
			return Singleton<Account>.instance.activeAvatar.continuousBattleCount < (long)((ulong)PropertyTable.getUint32("count.max.ContinuousBattle.Count"));
		}

		// Token: 0x060015DE RID: 5598 RVA: 0x000912D9 File Offset: 0x0008F4D9
		public bool canContinueByGold()
		{
			return Singleton<Account>.instance.hasEnoughGold(PropertyTable.autoSkillCost);
		}

		// Token: 0x060015DF RID: 5599 RVA: 0x000912EA File Offset: 0x0008F4EA
		public void setStopReson(ContinuousBattleManager.StopResonType type)
		{
			this.stopReson = type;
		}

		// Token: 0x060015E0 RID: 5600 RVA: 0x000912F3 File Offset: 0x0008F4F3
		public void resetStopReson()
		{
			this.stopReson = ContinuousBattleManager.StopResonType.None;
		}

		// Token: 0x060015E1 RID: 5601 RVA: 0x000912FC File Offset: 0x0008F4FC
		public ContinuousBattleManager.StopResonType getStopReson(SceneTemplate sceneTemplate, bool appearHiddenStage)
		{
			// A reason already set (for example PlayerDied via setStopReson) is sticky and wins
			// over every check below until resetStopReson clears it.
			if (this.stopReson != ContinuousBattleManager.StopResonType.None)
			{
				return this.stopReson;
			}
			Account instance = Singleton<Account>.instance;
			// Check order sets priority: full inventory, then fatigue, count limit, gold and
			// hidden stage. Only the first failing condition is recorded.
			if (instance.isFullEquip())
			{
				this.stopReson = ContinuousBattleManager.StopResonType.FullEquipment;
			}
			else if (instance.isFullPrefix())
			{
				this.stopReson = ContinuousBattleManager.StopResonType.FullPrefix;
			}
			else if (sceneTemplate != null && !this.canConinueByFatigue(sceneTemplate))
			{
				this.stopReson = ContinuousBattleManager.StopResonType.NotEnoughFatigue;
			}
			else if (!this.canContinueByMaxCount())
			{
				this.stopReson = ContinuousBattleManager.StopResonType.MaxPlayCount;
			}
			else if (this.isUseAutoSkill() && !this.canContinueByGold())
			{
				this.stopReson = ContinuousBattleManager.StopResonType.NotEnoughGold;
			}
			else if (Settings.isBattleStopByHiddenStageOn() && appearHiddenStage)
			{
				this.stopReson = ContinuousBattleManager.StopResonType.AppearHiddenStage;
			}
			return this.stopReson;
		}

		// Token: 0x060015E2 RID: 5602 RVA: 0x000913C1 File Offset: 0x0008F5C1
		public void resetContinuousBattleOption()
		{
			this.continuousBattleOption.activated = false;
			this.continuousBattleOption.difficulty = 0;
			this.continuousBattleOption.useAutoSkill = false;
		}

		// Token: 0x060015E3 RID: 5603 RVA: 0x000913E2 File Offset: 0x0008F5E2
		public ContinuousBattleOption getContinuousBattleOption()
		{
			return this.continuousBattleOption;
		}

		// Token: 0x060015E4 RID: 5604 RVA: 0x000913EA File Offset: 0x0008F5EA
		public bool isContinuousBattle()
		{
			return this.continuousBattleOption.activated;
		}

		// Token: 0x060015E5 RID: 5605 RVA: 0x000913F7 File Offset: 0x0008F5F7
		public int getContinuousBattleDifficulty()
		{
			return this.continuousBattleOption.difficulty;
		}

		// Token: 0x060015E6 RID: 5606 RVA: 0x00091404 File Offset: 0x0008F604
		public void setContinuousBattleDifficulty(int difficulty)
		{
			this.continuousBattleOption.difficulty = difficulty;
		}

		// Token: 0x060015E7 RID: 5607 RVA: 0x00091412 File Offset: 0x0008F612
		public bool isUseAutoSkill()
		{
			// Auto skill counts only while the run is activated, even if useAutoSkill was left
			// true.
			return this.continuousBattleOption.activated && this.continuousBattleOption.useAutoSkill;
		}

		// Token: 0x060015E8 RID: 5608 RVA: 0x00091430 File Offset: 0x0008F630
		public void showStopReason()
		{
			Account account = Singleton<Account>.instance;
			SupporterManager supporterManager = Singleton<SupporterManager>.instance;
			// With a null scene and no hidden stage, fatigue and hidden-stage checks are skipped,
			// so only an already stored reason or the inventory, count and gold checks can show
			// here.
			ContinuousBattleManager.StopResonType stopResonType = this.getStopReson(null, false);
			if (stopResonType == ContinuousBattleManager.StopResonType.None)
			{
				return;
			}
			switch (stopResonType)
			{
			case ContinuousBattleManager.StopResonType.PlayerDied:
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("{0}\n{1}", L10n.getText("txt_msg_player_died"), L10n.getText("txt_msg_discontinued_continuous_battle")), null);
				break;
			}
			case ContinuousBattleManager.StopResonType.NotEnoughFatigue:
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("{0}\n{1}", L10n.getText("txt_msg_not_enough_fatigue"), L10n.getText("txt_msg_discontinued_continuous_battle")), null);
				break;
			}
			case ContinuousBattleManager.StopResonType.MaxPlayCount:
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("{0}\n{1}", L10n.getText("txt_msg_complete_continuous_count"), L10n.getText("txt_msg_discontinued_continuous_battle")), null);
				break;
			}
			case ContinuousBattleManager.StopResonType.NotEnoughGold:
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("{0}\n{1}", L10n.getText("txt_msg_not_enough_gold"), L10n.getText("txt_msg_discontinued_continuous_battle")), null);
				break;
			}
			// Full inventory cases offer a shortcut to the matching inventory tab instead of a
			// plain OK box.
			case ContinuousBattleManager.StopResonType.FullEquipment:
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_inven_equip_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, delegate(MessageBoxAction actionType)
				{
					if (actionType == MessageBoxAction.Yes)
					{
						MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporterManager.selectedNormalPartyType, InfoTabType.BagTab);
					}
				});
				break;
			}
			case ContinuousBattleManager.StopResonType.FullPrefix:
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, delegate(MessageBoxAction actionType)
				{
					if (actionType == MessageBoxAction.Yes)
					{
						MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporterManager.selectedNormalPartyType, InfoTabType.PrefixTab);
					}
				});
				break;
			}
			case ContinuousBattleManager.StopResonType.AppearHiddenStage:
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("{0}\n{1}", L10n.getText("txt_msg_appear_hidden_stage"), L10n.getText("txt_msg_discontinued_continuous_battle")), null);
				break;
			}
			}
			// Cleared right after the message is queued so the next run starts without a stale
			// reason.
			this.resetStopReson();
			// Hidden stage uses its own vibration setting and falls back to the general one. Any
			// other reason vibrates only if the general alarm is on.
			if (Settings.isHiddenStageAlarmOn() && stopResonType == ContinuousBattleManager.StopResonType.AppearHiddenStage)
			{
				Handheld.Vibrate();
			}
			else if (Settings.isContinuousBattleAlarmOn())
			{
				Handheld.Vibrate();
			}
			Mobile.setScreenDimmingBySettings();
		}

		// Token: 0x04001A10 RID: 6672
		private ContinuousBattleOption continuousBattleOption = new ContinuousBattleOption();

		// Token: 0x020003F7 RID: 1015
		public enum StopResonType
		{
			// Token: 0x04001A12 RID: 6674
			None,
			// Token: 0x04001A13 RID: 6675
			PlayerDied,
			// Token: 0x04001A14 RID: 6676
			FullEquipment,
			// Token: 0x04001A15 RID: 6677
			FullPrefix,
			// Token: 0x04001A16 RID: 6678
			NotEnoughFatigue,
			// Token: 0x04001A17 RID: 6679
			MaxPlayCount,
			// Token: 0x04001A18 RID: 6680
			NotEnoughGold,
			// Token: 0x04001A19 RID: 6681
			AppearHiddenStage
		}
	}
}
