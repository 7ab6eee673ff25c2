/*
 * Lists the account's achievements in a scrolling grid and lets the player claim a reward for one.
 * Activation sets the dialog title and builds the list from the Account singleton's achievement
 * manager. Each row's button sends a clear request. On success the code updates local achievement
 * state and avatar stats, rebuilds the list, shows a confirmation, and may re-request tower key
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class DialogAchievement : DialogBase
	{
		[SerializeField]
		private GUIDialogAchievement guiLinker;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DialogAchievement()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();
			base.init(L10n.getText("txt_ui_Achievement"), base.gameObject);
			this.updateContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateContents()
		{
			base.uiUpdate();
			// Emptying the grid first lets updateContents run again after a claim without stacking
			// duplicate rows.
			this.guiLinker.gridCtrl.removeAllItem();
			Dictionary<DataCode.Value, AchievementInfo> achievementList = Singleton<Account>.instance.achieveMgr.achievementList;
			List<AchievementInfo> achieves = new List<AchievementInfo>(achievementList.Count);
			foreach (KeyValuePair<DataCode.Value, AchievementInfo> keyValuePair in achievementList)
			{
				achieves.Add(keyValuePair.Value);
			}
			// Unrewarded entries come before rewarded ones, then completed before incomplete, then
			// ascending achievementCode. A completed but unrewarded entry sorts ahead of an
			// incomplete one, and rewarded entries fall to the end.
			achieves.Sort(delegate(AchievementInfo lhs, AchievementInfo rhs)
			{
				if (lhs.isRewarded && !rhs.isRewarded)
				{
					return 1;
				}
				if (!lhs.isRewarded && rhs.isRewarded)
				{
					return -1;
				}
				if (lhs.isCompleted && !rhs.isCompleted)
				{
					return -1;
				}
				if (!lhs.isCompleted && rhs.isCompleted)
				{
					return 1;
				}
				if (lhs.achievementCode > rhs.achievementCode)
				{
					return 1;
				}
				if (lhs.achievementCode < rhs.achievementCode)
				{
					return -1;
				}
				return 0;
			});
			int count = achieves.Count;
			for (int i = 0; i < count; i++)
			{
				AchievementInfo achievementInfo = achieves[i];
				GameObject itemObject = this.guiLinker.gridCtrl.addItem(false);
				AchievementItem achievementItem = itemObject.GetComponent<AchievementItem>();
				achievementItem.update(achievementInfo);
				// Each row passes its achievement code to achievementButtonPressed when pressed.
				achievementItem.buttonPressed += new Action<DataCode.Value>(this.achievementButtonPressed);
			}
			// The grid is laid out and the scroll view reset once, after every row has been added.
			this.guiLinker.gridCtrl.reposition();
			this.guiLinker.scrollView.ResetPosition();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void achievementButtonPressed(DataCode.Value achivementCode)
		{
			Account account = Singleton<Account>.instance;
			MonoSingleton<SessionManager>.instance.clearAchievement(account.id, achivementCode, delegate(RequestResultCode requestResultCode, AchievementClearResult result, Action retryCallback)
			{
				if (SessionManager.isOK(requestResultCode))
				{
					// The code returned in the server result is used from here on, not the code of
					// the pressed button.
					DataCode.Value achievementCode = result.achievementCode;
					account.achieveMgr.applyAchievementClear(achievementCode);
					account.activeAvatar.updateStats(null, false, false);
					this.updateContents();
					MonoSingleton<ChatManager>.instance.sendRespwanMessage();
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_complete_reward_achievement"), delegate(MessageBoxAction actionType)
					{
						if (actionType == MessageBoxAction.Ok)
						{
							// The detailed achievement alert appears only if the player confirms
							// with Ok.
							AlertMessage.showCompleteAchievementMessage(achievementCode);
						}
					});
					// This runs straight after the message box opens, without waiting for the
					// player to answer it.
					this.updateTowerFreeKeyMax(achievementCode);
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateTowerFreeKeyMax(DataCode.Value achievementCode)
		{
			AchievementInfo achievementInfo = Singleton<Account>.instance.achieveMgr.getAchievementInfo(achievementCode);
			// Only an achievement with target type 10 that is both completed and rewarded leads to
			// a tower key count request.
			if (achievementInfo.targetType != 10)
			{
				return;
			}
			if (!achievementInfo.isCompleted)
			{
				return;
			}
			if (!achievementInfo.isRewarded)
			{
				return;
			}
			MonoSingleton<TowerKeyManager>.instance.reqUpdateTowerKeyCounts(null, true);
		}
	}
}
