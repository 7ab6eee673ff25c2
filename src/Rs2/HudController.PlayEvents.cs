/*
 * Drives the HUD through a stage's life: queued-ability highlights, the start fade and cutscene,
 * end-of-play cleanup, targeting and the completion screen chosen by stage type. Only one button
 * at a time carries the queueing effect, tracked in _queueingButton, so abilityQueuePushed always
 * clears the previous one first. playStarted hands the caller's callback to the startCutScene
 * coroutine, so it runs only after the cutscene and fade-in. The private helpers at the end apply
 * clear rewards: gold and items, avatar levels, and supporter levels per mode, with each
 * supporter's log label built from its 1-based party slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rs2.Protocol;

namespace Rs2 {
	public partial class HudController : MonoSingleton<HudController> {
		public void abilityQueuePushed(int skillNumber) {
			// Clearing first keeps the effect on a single button; an unmapped skill number leaves
			// _queueingButton null, so nothing is highlighted.
			abilityQueuePopped();

			if (skillNumber == 20) {
				_queueingButton = transformButton;
			} else if (1 <= skillNumber && skillNumber <= 6) {
				// Skill numbers 1 to 6 map to indices 0 to 5, so skill 3 lights skillButtons[2].
				_queueingButton = skillButtons[skillNumber - 1];
			} else if (skillNumber == 10) {
				_queueingButton = grabButton;
			}

			if (_queueingButton != null) {
				_queueingButton.showQueueingEffect(true);
			}
		}

		public void abilityQueuePopped() {
			if (_queueingButton != null) {
				_queueingButton.showQueueingEffect(false);
				_queueingButton = null;
			}
		}

		public void grabbed() {
			grabButton.enableGauge(true);
		}

        public void playPrepared()
        {
            SceneManager sceneManager = SceneManager.instance;
            if (sceneManager.isDuals) {
                blackOut(false);
            }
            else if (sceneManager.isTotalWar) {
                blackOut(false);
            }
            else if (sceneManager.isMultiPlayRaid || sceneManager.isGuildTotalWar) {
                showGUI(true);
                blackOut(false);
            }
        }

		public void playStarted(System.Action callback) {
			// The black-out is lifted early only when the camera already has a target.
			if (null != MainPlayCamera.instance.targetTS) {
				blackOut(false);
			}

			// The GUI stays visible for tutorial and multiplayer raid; other stages hide it during
			// the start cutscene.
			if (StageType.Value.Tutorial != currentStageType && StageType.Value.MultiPlayRaid != currentStageType) {
				showGUI(false);
			}

			// The fade-in runs when startCutScene finishes, and the caller's callback only runs
			// after that; the coroutine handle is kept in _doFireStartCoroutine.
			_doFireStartCoroutine = base.StartCoroutine(startCutScene(()=> {
				blackOut(false);

				if (null != callback) {
					callback();
				}
			}));
		}

		public void playFinished(PlayResult result) {
			if (_localPlayer != null) {
				hideEvadeMarker();
				hidePauseMenu();

				// A dead local player has the death popup closed, and is revived only when the
				// round was won.
				if (_localPlayer.isDead()) {
					deathPopup.show(false);

					if (PlayResult.win == result) {
						revivePlayer(false);
					}
				}
			}

			if (MonoSingleton<SceneManager>.instance.isTotalWar) {
				HudTotalWarController.instance.roundFinished(result);
			}
		}

		public void setTarget(BaseEntity target) {
			// A null target always reaches the portrait so it can be cleared, even when
			// shouldUpdateTarget() refuses a new target.
			if (shouldUpdateTarget() || target == null) {
				targetPortrait.setTarget(target, this);
			}
		}

		/// <summary>
		/// Plays the stage-start animation that brings the play controls into place; called once
		/// the other entities have spawned.
		/// </summary>
		public void startControllerPositionAnimation() {
			if (startAnimation != null) {
				startAnimation.Play();
			}
		}

		/// <summary>
		/// Shows a failed request the same way every other request error is shown; there is
		/// nothing to retry.
		/// </summary>
		public void showApiErr(ApiErr apiErr) {
			MonoSingleton<SessionManager>.instance.requestErrorAction(apiErr.result, null);
		}

		public void showTopCenterMessage(string text, Color color, float duration) {
		}

		public void hideTopMessage() {
		}

		public void hidePauseMenu() {
			pauseMenu.SetActive(false);
		}

		public void setObserverMode() {
			deathPopup.show(false);
			updatePauseState(false);
			HudRaidController.instance.setObserverMode();
		}

		public void showCompletion(StageType.Value stageType) {
			// Each stage type gets its own result screen; tutorial shows none.
			if (StageType.Value.Mission == stageType || StageType.Value.EventDungeon == stageType) {
				_clearResultMenu.showDialogEvent();
			} else if (StageType.Value.Tower == stageType || StageType.Value.ExpeditionBattle == stageType
				|| StageType.Value.Raid == stageType || StageType.Value.DailyDungeon == stageType
				|| StageType.Value.MultiPlayRaid == stageType) {
				if (null != _clearResultMenu) {
					_clearResultMenu.play();
				}
			} else if (StageType.Value.Tutorial == stageType) {
			} else if (StageType.isDuals(stageType)) {
				HudPvPController.instance.startResultUI();
			} else if (StageType.isTotalWar (stageType)) {
				_clearResultMenu.gameObject.SetActive (true);
			} else if (StageType.isGuildTotalWar(stageType)) {
				_clearResultMenu.gameObject.SetActive (true);
			}

			// Pooled objects are collected for every stage type, including tutorial and any type
			// not listed.
			ObjectPoolManager.instance.collect();
        }

		private void increaseItems(uint gold, ItemInfo item) {
			// Gold is added whatever the item is; the item is then routed by the kind of its data
			// code.
			Singleton<Account>.instance.increaseGold(gold);

			if (DataCode.getCodeType(item.itemDataCode) == CodeType.Value.Npc) {
				Singleton<Account>.instance.addSupporter(item.itemDataCode);
			} else {
				Singleton<Account>.instance.inventory.createItem(item);
			}
		}

		private void levelUpAvatar(Account account, ulong totalExp) {
			Avatar avatar = account.activeAvatar;
			// Example: prevLevel 5 and currentLevel 7 give 2 skill points; with no level change, 0
			// are added.
			int levelUpCount = avatar.currentLevel - avatar.prevLevel;
			
			avatar.addSkillPoints(levelUpCount);

			avatar.updateStats(null);

			// Stats are refreshed before the experience total is stored.
			avatar.setExp(totalExp);

			account.platformGameService.updateAchievement(PlatformAchievementType.LevelCount);
		}

		private void levelUpMissionSupporters(StageClearResultEx clearResultEx) {
			SupporterManager supporterManager = Singleton<SupporterManager>.instance;

			var mainSupporter = supporterManager.mainSupporter;

			// Main and sub supporters are levelled independently; a missing sub returns only after
			// the main has been handled.
			if (mainSupporter != null) {
				string mainLogInfo = "현재 클라이언트 서포터 " + supporterManager.mainSupporter.supporterId + " 미션 클리어 메인 서포터";

				levelUpSupporter(mainSupporter, clearResultEx, mainLogInfo);
			}

			var subSupporter = supporterManager.subSupporter;

			if (subSupporter == null) {
				return;
			}

			string subLogInfo = "현재 클라이언트 서포터 " + supporterManager.subSupporter.supporterId + " 미션 클리어 서브 서포터";

			levelUpSupporter(subSupporter, clearResultEx, subLogInfo);
		}

		private void levelUpHiddenRaidSupporters(StageClearResultEx clearResultEx) {
			RaidParty currentRaidParty = Singleton<SupporterManager>.instance.getCurrentRaidParty();

			Supporter[] supporters = currentRaidParty.getMembers();

			string supporterIds = string.Empty;

			int j, jMax = supporters.Length;

			// Lists every filled slot by 1-based position; slots [A, null, C] give "1 : A,3 : C,".
			for (j = 0; j < jMax; ++j) {
				if (supporters[j] == null) {
					continue;
				}

				string supporterIds2 = supporterIds;

				supporterIds = supporterIds2 + (j + 1) + " : " + supporters[j].supporterId + ",";
			}

			int supporterIdsLength = supporters.Length;

			// Each filled slot is levelled with the full party list and its own slot number in the
			// log text, so empty slots keep their numbering.
			for (int i = 0; i < supporterIdsLength; ++i) {
				if (supporters[i] == null) {
					continue;
				}

				string logInfo = "현재 클라이언트 서포터 " + supporterIds + "히든 강적 클리어 서포터 " + (i + 1) + "번쨰";

				levelUpSupporter(supporters[i], clearResultEx, logInfo);
			}
		}

		private void levelUpExpeditionRaidSupporters(StageClearResultEx clearResultEx) {
			RaidParty currentRaidParty = Singleton<SupporterManager>.instance.getCurrentRaidParty();

			Supporter[] supporters = currentRaidParty.getMembers();

			string supporterIds = string.Empty;

			int j, jMax = supporters.Length;

			for (j = 0; j < jMax; ++j) {
				if (supporters[j] == null) {
					continue;
				}

				// Same slot list as the hidden raid version, e.g. [A, null, C] gives "1 : A,3 :
				// C,".
				supporterIds += (j + 1) + " : " + supporters[j].supporterId + ",";
			}

			string logInfo = string.Empty;

			int supporterLength = supporters.Length;

			for (int i = 0; i < supporterLength; ++i) {
				if (supporters[i] == null) {
					continue;
				}

				// The label differs from the hidden raid one; the slot number is 1-based, skipping
				// empty slots without renumbering.
				logInfo = "현재 클라이언트 서포터 " + supporterIds + "원정 강적 클리어 서포터 " + (i + 1) + "번쨰";

				levelUpSupporter(supporters[i], clearResultEx, logInfo);
			}
		}

		private void levelUpTotalWarSupporters(Account account, EndTotalwarResult totalWarResult) {

			// A malformed total war result is reported to the server and no supporter is levelled;
			// the reply to the report is ignored.
			if (totalWarResult == null) {
				SessionManager session = MonoSingleton<SessionManager>.instance;

				string logInfo = " 받은 EndTotalwarResult가 null";

				session.sendError(account.id, logInfo, "총력전", ignoreRequestResult1);

				return;
			}

			List<SupporterExpInfo> supporters = totalWarResult.supporters;

			// A result without a supporter list is reported the same way, each check with its own
			// ignore callback.
			if (supporters == null) {
				SessionManager session = MonoSingleton<SessionManager>.instance;

				string logInfo = " EndTotalwarResult 의 supporters가 null";

				session.sendError(account.id, logInfo, "총력전", ignoreRequestResult2);

				return;
			}

			// Exactly 15 entries are required; any other count is reported with the count received
			// and nothing is levelled.
			if (supporters.Count != 15) {
				SessionManager session = MonoSingleton<SessionManager>.instance;

				var logInfo = " totalWarResult.supporters 개수가 맞지 않는다. 받은 개수 : " + supporters.Count;

				session.sendError(account.id, logInfo, "총력전", ignoreRequestResult3);

				return;
			}

			int i = 0, max = supporters.Count;

			while (i < max) {
				// Each entry's supporterId is treated as a group code, mapped to an NPC code, and
				// the account's supporter is looked up by that code.
				DataCode.Value supporterCode = account.findNpcCodeByGroupCode(supporters[i].supporterId);

				var supporter = account.getSupporter(supporterCode);

				levelUpTotalWarSupporter(account, supporter, totalWarResult, "총력전 클리어 서포터 " + (i + 1) + "번쨰");

				i++;
			}
		}
	}
}
