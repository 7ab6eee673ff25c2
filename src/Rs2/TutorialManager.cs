/*
 * Coordinates tutorial flow from a persistent singleton. It records the current tutorial order and
 * category and decides, from the stage type, account progress and avatar state, which tutorial
 * should run. Step work goes to the TutorialController singleton, whose prefab is instantiated
 * under this object when none exists. Stage entry uses initializeForStage, the lobby uses
 * checkTutorial_InLobby, and play events are forwarded to the controller. Completion goes through
 * setFinished, which records progress locally or on the server, clears state and may chain into
 * the next lobby tutorial, while the basic tutorial swaps in preset supporters and parties and
 * later restores the saved copies.
 */
using System;
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class TutorialManager : MonoSingleton<TutorialManager>
	{
		/// <summary>
		/// Picks which property key supplies the preset supporter codes and which party
		/// setTemporaryPartyForBasicTutorial fills with them.
		/// </summary>
		public enum BasicTutorialSupporterType
		{
			None = 0,
			NormalParty = 1,
			RaidParty = 2,
		}

		/// <summary>
		/// Preset supporters built on each basic-tutorial start; the list is cleared and refilled,
		/// then handed to the account as its supporter set.
		/// </summary>
		private List<SupporterInfo> tutorialSceneSupporterInfos = new List<SupporterInfo>();
		/// <summary>
		/// Snapshots taken by a start call of setTemporaryPartyForBasicTutorial and copied back by
		/// its non-start call; the party snapshots are reused instances filled with copyFrom.
		/// </summary>
		private NormalParty originalNormalParty = new NormalParty();
		private RaidParty originalRaidParty = new RaidParty();
		/// <summary>
		/// Holds the account's supporter copy from the last start call and stays null until one
		/// happens.
		/// </summary>
		private Dictionary<DataCode.Value, Supporter> originalSupporters;

		/// <summary>
		/// Set together when a tutorial is chosen and reset together to None by clearInfo.
		/// </summary>
		public TutorialOrderType currOrder { get; private set; }
		public TutorialCategory currCategory { get; private set; }

		/// <summary>
		/// The phase the tutorial is in: the category being run, None when no tutorial runs.
		/// </summary>
		public TutorialCategory phase
		{
			get { return currCategory; }
		}
		
		public override void Init()
		{
			base.Init();
			// Keeps the manager alive across scene loads, so currOrder and currCategory survive
			// the move between lobby and stages.
			DontDestroyOnLoad(this);
		}

		/// <summary>
		/// True only when the order is Tutorial, a TutorialController exists and its static
		/// isPlaying flag is set; any failing check returns false.
		/// </summary>
		public bool isPlaying()
		{
			if (currOrder == TutorialOrderType.None && currCategory == TutorialCategory.None)
			{
				return false;
			}
			if (currOrder != TutorialOrderType.Tutorial)
			{
				return false;
			}
			if (!MonoSingleton<TutorialController>.hasInstance())
			{
				return false;
			}
			return TutorialController.isPlaying;
		}

		/// <summary>
		/// Compares against the controller's own category rather than currCategory, so it reports
		/// what the controller is actually running.
		/// </summary>
		public bool isPlaying(TutorialCategory category)
		{
			if (!isPlaying())
			{
				return false;
			}

			return MonoSingleton<TutorialController>.instance.currCategory == category;
		}
		
		/// <summary>
		/// Chooses at most one stage tutorial, in priority order: a tutorial-type stage always runs
		/// Basic; otherwise stageClear if unplayed and enabled; otherwise hiddenStageAndParty if
		/// unplayed and enabled. The Basic branch does not instantiate the controller prefab,
		/// unlike the other two.
		/// </summary>
		public void initializeForStage()
		{
			Account account = Singleton<Account>.instance;
			StageType.Value currentStageType = MonoSingleton<SceneManager>.instance.currentStageType;
			if (currentStageType == StageType.Value.Tutorial)
			{
				currOrder = TutorialOrderType.Tutorial;
				currCategory = TutorialCategory.Basic;
				MonoSingleton<TutorialController>.instance.initialize(currOrder, currCategory, false);
				return;
			}

			if (account.isPlayedTutorial(TutorialCategory.stageClear) == false &&
			    account.enableTutorial(TutorialCategory.stageClear))
			{
				if (MonoSingleton<TutorialController>.hasInstance() == false)
				{
					// The prefab is instantiated as a child of this persistent object before
					// initialize is called on the controller.
					GameObject tutorialPrefab = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab("TutorialController");
					Instantiate(tutorialPrefab, transform);
				}

				currOrder = TutorialOrderType.Tutorial;
				currCategory = TutorialCategory.stageClear;
				// A false result from initialize goes through stopTutorial(true), which clears
				// both fields and may open the attendance menu.
				if (MonoSingleton<TutorialController>.instance.initialize(currOrder, currCategory, false) == false)
				{
					// tutorial이 stop 되거나 잘못된 step이 존재할 때
					stopTutorial(true);
				}
				return;
			}

			// Reached only when stageClear is already played or not enabled.
			if (account.isPlayedTutorial(TutorialCategory.hiddenStageAndParty))
			{
				return;
			}
			if (account.enableTutorial(TutorialCategory.hiddenStageAndParty) == false)
			{
				return;
			}

			if (MonoSingleton<TutorialController>.hasInstance() == false)
			{
				GameObject tutorialPrefab = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab("TutorialController");
				Instantiate(tutorialPrefab, transform);
			}

			currOrder = TutorialOrderType.Tutorial;
			currCategory = TutorialCategory.hiddenStageAndParty;
			if (MonoSingleton<TutorialController>.instance.initialize(currOrder, currCategory, false) == false)
			{
				// tutorial이 stop 되거나 잘못된 step이 존재할 때
				stopTutorial(true);
			}
		}

		/// <summary>
		/// On the tutorial stage the first step always advances; elsewhere it advances only while
		/// stageClear is still unplayed and enabled. No controller-existence check is made here,
		/// unlike tryNextStep.
		/// </summary>
		public void playStarted()
		{
			Account account = Singleton<Account>.instance;
			StageType.Value currentStageType = MonoSingleton<SceneManager>.instance.currentStageType;
			if (currentStageType != StageType.Value.Tutorial)
			{
				if (account.isPlayedTutorial(TutorialCategory.stageClear))
				{
					return;
				}
				if (account.enableTutorial(TutorialCategory.stageClear) == false)
				{
					return;
				}
			}

			MonoSingleton<TutorialController>.instance.tryNextStep();
		}

		/// <summary>
		/// Guarded by isPlaying, so this does nothing when no tutorial runs or no controller
		/// exists.
		/// </summary>
		public void tryNextStep()
		{
			if (isPlaying() == false)
			{
				return;
			}
			MonoSingleton<TutorialController>.instance.tryNextStep();
		}
		
		/// <summary>
		/// Skipping is allowed when nothing is playing, and during a running tutorial only for
		/// jobChangeQuest and Basic; every other running category returns false.
		/// </summary>
		public bool enableSkip()
		{
			if (isPlaying() == false)
			{
				return true;
			}

			if (currOrder == TutorialOrderType.Tutorial)
			{
				if (currCategory == TutorialCategory.jobChangeQuest)
				{
					return true;
				}
				else if (currCategory == TutorialCategory.Basic)
				{
					return true;
				}
				return false;
			}
			return false;
		}
		
		/// <summary>
		/// Only the Basic category reacts. A replay of an already completed Basic asks once and
		/// quits without a server call; a first run pauses play, asks, and on Yes retires through
		/// the server when online or locally when offline.
		/// </summary>
		public void skipTutorial()
		{
			if (currOrder == TutorialOrderType.Tutorial)
			{
				if (currCategory == TutorialCategory.Basic)
				{
					if (Singleton<Account>.instance.isPlayedTutorial(currCategory))
					{
						MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_skip_played_basic_tutorial"), (actionType) =>
						{
							if (actionType != MessageBoxAction.Yes)
							{
								return;
							}
							
							// Order matters: play is resumed, the original supporters and parties
							// restored, state cleared, and only then the lobby world map menu is
							// loaded.
							MonoSingleton<PlayManager>.instance.continuePlay();
							setTemporaryPartyForBasicTutorial(false, BasicTutorialSupporterType.None);
							clearInfo();
							MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.WorldMapMenu);
						});
					}
					else
					{
						bool pausedPlayPrevious = false;
						// A timeScale of 0 is read as play already being paused, so a No answer
						// resumes play only if this call did the pausing.
						if (Time.timeScale == 0.0f)
						{
							pausedPlayPrevious = true;
						}
						MonoSingleton<PlayManager>.instance.pausePlay();

						MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_question_skip_basic_tutorial"), actionType =>
						{
							if (actionType != MessageBoxAction.Yes)
							{
								if (pausedPlayPrevious == false)
								{
									MonoSingleton<PlayManager>.instance.continuePlay();
								}
								return;
							}

							// Parties are restored before the server call, so they are back even
							// while the request is still pending or fails.
							setTemporaryPartyForBasicTutorial(false, BasicTutorialSupporterType.None);
							
							if (MonoSingleton<GameManager>.instance.isOnline)
							{
								reqRetireBasicTutorial();
							}
							else
							{
								// Offline, Basic is not marked complete: state is cleared and the
								// lobby loaded, whereas the online path marks it complete on
								// success.
								MonoSingleton<PlayManager>.instance.continuePlay();
								clearInfo();
								MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby);
							}
						});
					}
				}
			}
		}

		/// <summary>
		/// On the tutorial stage: online, a replayed Basic advances with no result and a first run
		/// asks the server for the result; offline, a replay advances with no result and a first
		/// run completes Basic locally with a built reward. Elsewhere only a running transformSkill
		/// advances.
		/// </summary>
		public void playFinished()
		{
			if (MonoSingleton<TutorialController>.hasInstance() == false)
			{
				return;
			}

			if (MonoSingleton<SceneManager>.instance.currentStageType == StageType.Value.Tutorial)
			{
				if (MonoSingleton<GameManager>.instance.isOnline)
				{
					if (Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.Basic))
					{
						MonoSingleton<TutorialController>.instance.tryNextStep((StageClearResult) null);
					}
					else
					{
						reqEndBasicTutorial();
					}
					// Parties are restored right away, without waiting for the server reply
					// started by reqEndBasicTutorial.
					setTemporaryPartyForBasicTutorial(false, BasicTutorialSupporterType.None);
				}
				else if (Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.Basic))
				{
					MonoSingleton<TutorialController>.instance.tryNextStep((StageClearResult) null);
					setTemporaryPartyForBasicTutorial(false, BasicTutorialSupporterType.None);
				}
				else
				{
					Account account = Singleton<Account>.instance;
					account.completeTutorial(TutorialCategory.Basic);

					// Offline reward: gold equals the tutorial scene's clear_gold_max, plus one
					// item with a fixed data code and a random id; Random.Range(int, int) excludes
					// its maximum, so the id falls in 20001 to 29998.
					SceneTemplate sceneTemplate = SceneTable.instance.getTemplate(PropertyTable.tutorialSceneCode);
					uint gold = sceneTemplate.entry.clear_gold_max;
					ItemInfo itemInfo = new ItemInfo((DataCode.Value) 33816577, 1);
					itemInfo.itemId = (ulong) UnityEngine.Random.Range(20001, 29999);
					
					StageClearResult stageClearResult = new StageClearResult();
					stageClearResult.gold = gold;
					stageClearResult.item = itemInfo;

					MonoSingleton<TutorialController>.instance.tryNextStep(stageClearResult);
					setTemporaryPartyForBasicTutorial(false, BasicTutorialSupporterType.None);
				}
			}
			else if (isPlaying(TutorialCategory.transformSkill))
			{
				MonoSingleton<TutorialController>.instance.tryNextStep();
			}
		}

		/// <summary>
		/// This and the two end-check methods below forward input events to the controller and do
		/// nothing when no controller exists.
		/// </summary>
		public void checkEvadeInputType(int dashCount, bool isBackStep)
		{
			if (MonoSingleton<TutorialController>.hasInstance() == false)
			{
				return;
			}
			MonoSingleton<TutorialController>.instance.checkEvadeInputType(dashCount, isBackStep);
		}
		
		public void endCheckEvadeInputType()
		{
			if (MonoSingleton<TutorialController>.hasInstance() == false)
			{
				return;
			}
			MonoSingleton<TutorialController>.instance.endCheckEvadeInputType();
		}
		
		public void endCheckGrabInputType()
		{
			if (MonoSingleton<TutorialController>.hasInstance() == false)
			{
				return;
			}
			MonoSingleton<TutorialController>.instance.endCheckGrabInputType();
		}

		/// <summary>
		/// State is cleared and the controller deinitialized first; the attendance menu then opens
		/// only when requested and ContentHelper reports it should display.
		/// </summary>
		public void stopTutorial(bool showAttendance)
		{
			clearInfo();

			if (showAttendance)
			{
				if (ContentHelper.Attendance.shouldDisplayAttendance())
				{
					MonoSingleton<DialogMenuManager>.instance.openAttendanceMenu();
				}
			}			
		}

		/// <summary>
		/// Basic returns straight to the lobby with no save. Other categories show their help page,
		/// then: a replay finishes without completing; offline completes locally; a pending
		/// skipTutorialSave completes locally once; otherwise the server save runs and finishing
		/// happens in its callback.
		/// </summary>
		public void setFinished()
		{
			if (currCategory == TutorialCategory.Basic)
			{
				clearInfo();
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby);
				return;
			}

			showHelpPage();

			Account account = Singleton<Account>.instance;
			
			if (account.isPlayedTutorial(currCategory))
			{
				finishProcess(false, currCategory);
			}
			else if (MonoSingleton<GameManager>.instance.isOnline == false)
			{
				finishProcess(true, currCategory);
			}
			else if (account.skipTutorialSave)
			{
				// The flag is consumed here, so only one completion bypasses the server save.
				account.skipTutorialSave = false;
				finishProcess(true, currCategory);
			}
			else
			{
				reqSaveTutorial(true);		
			}
		}

		/// <summary>
		/// Scans category values 2 through 39 in order and starts the first one that is unplayed
		/// and allowed by enablePlayInLobby. When a value below 13 is not allowed, i is set to 12
		/// so the loop resumes at 13: for example, failing at 4 skips 5 through 12 entirely, while
		/// failures at 13 or above move on to the next value.
		/// </summary>
		public void checkTutorial_InLobby()
		{
			Account account = Singleton<Account>.instance;
			for (int i = 2; i < 40; i++)
			{
				TutorialCategory category = (TutorialCategory) i;
				if (account.isPlayedTutorial(category))
				{
					continue;
				}

				if (enablePlayInLobby(category) == false)
				{
					if (i < 13)
					{
						i = 12;
					}
					continue;
				}

				// Templates are looked up with order 1 and the raw index; a null or empty list
				// ends the whole scan instead of trying later categories.
				List<TutorialTemplate> templates = TutorialTable.instance.getTutorialTemplates(1, i);
				if (templates == null)
				{
					return;
				}

				if (templates.Count <= 0)
				{
					return;
				}

				currOrder = TutorialOrderType.Tutorial;
				currCategory = category;
				initializeTutorialInLobby();
				return;
			}
		}

		/// <summary>
		/// Online this saves through reqSaveTutorial without finishProcess, so the running state is
		/// not cleared; offline it marks currCategory complete locally.
		/// </summary>
		public void saveTutorial()
		{
			if (MonoSingleton<GameManager>.instance.isOnline)
			{
				reqSaveTutorial(false);
			}
			else
			{
				Singleton<Account>.instance.completeTutorial(currCategory);
			}
		}

		public void saveHelpOnlyTutorial(TutorialCategory category)
		{
			// Only these eight categories are accepted and all others are ignored; currCategory is
			// overwritten first because saveTutorial and reqSaveTutorial both read it.
			if (category == TutorialCategory.normalSkill ||
			    category == TutorialCategory.transformSkill ||
			    category == TutorialCategory.tower ||
			    category == TutorialCategory.arena ||
			    category == TutorialCategory.expedition ||
			    category == TutorialCategory.raid ||
			    category == TutorialCategory.townQuest ||
			    category == TutorialCategory.challengeQuest)
			{
				currCategory = category;
				
				saveTutorial();
			}
		}
		
		/// <summary>
		/// A start call snapshots supporters and both parties, builds presets from a '/'-separated
		/// property value, empties the chosen party and assigns the codes to slots in list order. A
		/// non-start call restores all three snapshots. Example: if the property held "101/102",
		/// supporters 101 and 102 go to slots 0 and 1.
		/// </summary>
		public void setTemporaryPartyForBasicTutorial(bool isStartTime, BasicTutorialSupporterType supporterType = BasicTutorialSupporterType.None)
		{
			Account account = Singleton<Account>.instance;
            SupporterManager supporterManager = Singleton<SupporterManager>.instance;

			if (isStartTime)
			{
				originalSupporters = account.copySupporters();
				originalNormalParty.copyFrom(supporterManager.getCurrentNormalParty());
				originalRaidParty.copyFrom(supporterManager.getCurrentRaidParty());

				string charCodes = string.Empty;
				if (supporterType == BasicTutorialSupporterType.NormalParty)
				{
					charCodes = PropertyTable.getValue("codes.tutorial.normal.supporters");
				}
				else if (supporterType == BasicTutorialSupporterType.RaidParty)
				{
					charCodes = PropertyTable.getValue("codes.tutorial.raid.party");
				}

				// Each piece is parsed with Convert.ToInt32 and then cast to uint, so a piece that
				// is not a number throws FormatException.
				string[] charCodeTexts = charCodes.Split('/');
				List<uint> charCodeList = new List<uint>();
				for (int i = 0; i < charCodeTexts.Length; i++)
				{
					charCodeList.Add((uint) Convert.ToInt32(charCodeTexts[i]));
				}

				tutorialSceneSupporterInfos.Clear();
				for (int i = 0; i < charCodeList.Count; i++)
				{
					addToBasicTutorialSupporters(charCodeList[i], supporterType);
				}

				if (supporterType == BasicTutorialSupporterType.NormalParty)
				{
					NormalParty normalParty = supporterManager.getCurrentNormalParty();
					if (normalParty != null)
					{
						// Existing members are removed one by one by data code; null slots and
						// zero codes are skipped.
						Supporter[] mainMembers = normalParty.getMembers();
						for (int i = 0; i < mainMembers.Length; i++)
						{
							Supporter supporter = mainMembers[i];
							if (supporter == null)
							{
								continue;
							}
							
							if (supporter.dataCode == 0)
							{
								continue;
							}

							normalParty.removeMember(mainMembers[i].dataCode);
						}

						// The account's supporters are replaced by the presets before slot i
						// receives the i-th preset code.
						account.setSupporters(tutorialSceneSupporterInfos);
						for (int i = 0; i < charCodeList.Count; i++)
						{
							normalParty.setMember(i, (DataCode.Value)charCodeList[i]);						
						}
					}
				}
				else if (supporterType == BasicTutorialSupporterType.RaidParty)
				{
					// Same removal, replacement and slotting steps as the normal party, applied to
					// the raid party.
					RaidParty raidParty = supporterManager.getCurrentRaidParty();
					if (raidParty != null)
					{
						Supporter[] raidMembers = raidParty.getMembers();
						for (int i = 0; i < raidMembers.Length; i++)
						{
							Supporter supporter = raidMembers[i];
							if (supporter == null)
							{
								continue;
							}
							
							if (supporter.dataCode == 0)
							{
								continue;
							}

							raidParty.removeMember(raidMembers[i].dataCode);
						}

						account.setSupporters(tutorialSceneSupporterInfos);
						for (int i = 0; i < charCodeList.Count; i++)
						{
							raidParty.setMember(i, (DataCode.Value)charCodeList[i]);		
						}
					}
				}
			}
			else
			{
				// Snapshots are copied into the current party objects rather than replacing them,
				// so other holders of those party references see the restored members.
				account.revertSupporters(originalSupporters);
				supporterManager.getCurrentNormalParty().copyFrom(originalNormalParty);					
				supporterManager.getCurrentRaidParty().copyFrom(originalRaidParty);
			}
		}
		
		/// <summary>
		/// Forwards drag-card handling only when a controller exists.
		/// </summary>
		public void setClonedSupporterCardForDrag(Transform parent, bool attach, bool revert)
		{
			if (MonoSingleton<TutorialController>.hasInstance())
			{
				MonoSingleton<TutorialController>.instance.setClonedSupporterCardForDrag(parent, attach, revert);
			}
		}

		private void checkStartNextTutorial(TutorialCategory completedCategory)
		{
			// Only these five completions chain into a lobby scan for the next tutorial.
			if (completedCategory == TutorialCategory.registerSupperters ||
			    completedCategory == TutorialCategory.equipEquipment ||
			    completedCategory == TutorialCategory.equipEnchant ||
			    completedCategory == TutorialCategory.prefixComposite ||
			    completedCategory == TutorialCategory.normalSkill)
			{
				checkTutorial_InLobby();	
			}
		}

		private void initializeTutorialInLobby()
		{
			// Basic does not get the prefab instantiated, so it relies on a controller already
			// present; other categories get one when none exists. The true third argument to
			// initialize differs from the false passed for stage tutorials.
			if (currCategory != TutorialCategory.Basic && MonoSingleton<TutorialController>.hasInstance() == false)
			{
				GameObject tutorialPrefab = MonoSingleton<ResourceManager>.instance.loadTutorialPrefab("TutorialController");
				Instantiate(tutorialPrefab, transform);
			}

			if (MonoSingleton<TutorialController>.instance.initialize(currOrder, currCategory, true) == false)
			{
				stopTutorial(true);
			}
		}

		/// <summary>
		/// Resetting both fields to None makes isPlaying false; the controller is deinitialized
		/// only if one exists.
		/// </summary>
		private void clearInfo()
		{
			currOrder = TutorialOrderType.None;
			currCategory = TutorialCategory.None;
			if (MonoSingleton<TutorialController>.hasInstance())
			{
				MonoSingleton<TutorialController>.instance.deinitialize(false);
			}
		}

		/// <summary>
		/// Fails first on a disabled tutorial or a missing active avatar, then applies per-category
		/// rules; categories absent from the switch return false.
		/// </summary>
		private bool enablePlayInLobby(TutorialCategory category)
		{
			Account account = Singleton<Account>.instance;
			if (account.enableTutorial(category) == false)
			{
				return false;
			}

			Avatar currAvatar = account.activeAvatar;
			if (currAvatar == null)
			{
				return false;
			}

			switch (category)
			{
				case TutorialCategory.Basic:
					// Basic counts only in the tutorial scene while a PlayManager exists and
					// reports playing.
					if (MonoSingleton<SceneManager>.instance.currentSceneCode == PropertyTable.tutorialSceneCode &&
					    MonoSingleton<PlayManager>.hasInstance())
					{
						return MonoSingleton<PlayManager>.instance.isPlaying;
					}
					return false;
				case TutorialCategory.stageEnter:
					return true;
				case TutorialCategory.stageClear:
					return false;
				case TutorialCategory.equipEquipment:
				case TutorialCategory.equipEnchant:
					return true;
				case TutorialCategory.stageEnter_2:
					return currAvatar.isClearedStageBySceneCode((DataCode.Value) 838926609);
				case TutorialCategory.prefixComposite:
				case TutorialCategory.prefixAttach:
					return true;
				case TutorialCategory.normalSkill:
				case TutorialCategory.transformSkill:
					// Level threshold: an avatar at level 4 fails and one at level 5 passes.
					return currAvatar.currentLevel >= 5;
				case TutorialCategory.bonfire:
					return true;
				case TutorialCategory.hiddenStageAndParty:
					return false;
				case TutorialCategory.tower:
					return false;
				case TutorialCategory.arena:
					return false;
				case TutorialCategory.jobChangeQuest:
				{
					JobUnlockState lockState = currAvatar.getJobLockState();
					// Job unlock states are compared by order: at or past AcceptFirst blocks the
					// quest tutorial, and only states strictly past it allow jobChange.
					if (JobUnlockState.AcceptFirst <= lockState)
					{
						return false;
					}
					// With the job state still before AcceptFirst, level 20 or higher qualifies.
					return currAvatar.currentLevel >= 20;
				}
				case TutorialCategory.registerSupperters:
				{
					// Requires that neither a main nor a sub supporter is assigned and that at
					// least two supporters are owned.
					if (account.mainSupporter != null)
					{
						return false;
					}
					if (account.subSupporter != null)
					{
						return false;
					}
					return account.supporterCount >= 2;
				}
				case TutorialCategory.jobChange:
				{					
					// jobChangeQuest must have been played before jobChange can start.
					if (account.isPlayedTutorial(TutorialCategory.jobChangeQuest) == false)
					{
						return false;
					}
					
					JobUnlockState lockState = currAvatar.getJobLockState();
					return JobUnlockState.AcceptFirst < lockState;
				}
				case TutorialCategory.expedition:
					return false;
				case TutorialCategory.raid:
					return false;
				case TutorialCategory.supporterEvolve:
					return hasEvolvableSupporter();
			}

			return false;
		}

		/// <summary>
		/// Finds the open dialog matching the category by type and opens its help page; categories
		/// without a mapping, or with no such dialog found, show nothing.
		/// </summary>
		private void showHelpPage()
		{
			DialogBase rootDialog = null;
			if (currCategory == TutorialCategory.arena)
			{
				rootDialog = FindObjectOfType<DialogPVP>();
			}
			else if (currCategory == TutorialCategory.raid)
			{
				rootDialog = FindObjectOfType<DialogMultiPlayRaid>();
			}
			else if (currCategory == TutorialCategory.expedition)
			{
				// Expedition tries the register dialog first and falls back to the main expedition
				// dialog.
				rootDialog = FindObjectOfType<DialogExpeditionRegister>();
				if (null == rootDialog)
				{
					rootDialog = FindObjectOfType<DialogExpedition>();
				}
			}
			else if (currCategory == TutorialCategory.tower)
			{
				rootDialog = FindObjectOfType<DialogTowerMenu>();
			}
			else if (currCategory == TutorialCategory.jobChange)
			{
				rootDialog = FindObjectOfType<DialogJobChange>();
			}
			else if (currCategory == TutorialCategory.bonfire)
			{
				DialogPayBox dialogPayBox = FindObjectOfType<DialogPayBox>();
				// For bonfire a missing pay box is requested through purchaseCampfire and searched
				// for again; if it is still absent, no help page opens.
				if (null == dialogPayBox)
				{
					MonoSingleton<CommonPayBox>.instance.purchaseCampfire(null, null);
				}

				dialogPayBox = FindObjectOfType<DialogPayBox>();
				if (null != dialogPayBox)
				{
					dialogPayBox.openHelpPageByTutorial();
				}
				return;
			}
			else if (currCategory == TutorialCategory.hiddenStageAndParty)
			{
				rootDialog = FindObjectOfType<DialogExpeditionBattleInfo>();
			}
			
			if (null != rootDialog)
			{
				rootDialog.openHelpPage(currCategory);
			}
		}
		
		/// <summary>
		/// Completion, when requested, runs before clearInfo and the chain check runs after it, so
		/// checkTutorial_InLobby sees the category as played and may set a new currCategory.
		/// </summary>
		private void finishProcess(bool shouldComplete, TutorialCategory category)
		{
			if (shouldComplete)
			{
				Singleton<Account>.instance.completeTutorial(category);
			}

			clearInfo();
			checkStartNextTutorial(category);
		}
		
		/// <summary>
		/// Each preset supporter carries only its NPC code; other SupporterInfo fields keep their
		/// defaults.
		/// </summary>
		private void addToBasicTutorialSupporters(uint npcCode, BasicTutorialSupporterType supporterType)
		{
			SupporterInfo inputInfo = new SupporterInfo();
			inputInfo.npcCode = npcCode;
			tutorialSceneSupporterInfos.Add(inputInfo);
		}
		
		/// <summary>
		/// Copies a live supporter's state into a SupporterInfo, narrowing level and card count to
		/// ushort and turning each equipment into an ItemInfo tagged with its equip type.
		/// </summary>
		private SupporterInfo getSupporterInfo(DataCode.Value npcCode, Supporter supporter)
		{
			SupporterInfo info = new SupporterInfo();
			info.npcCode = (uint) npcCode;
			info.level		= (ushort) supporter.currentLevel;
			info.experience = supporter.currentExperience;
			info.cardCount	= (ushort) supporter.cardCount;
			info.state		= supporter.state;

			List<EquipmentItem> equipments = supporter.getEquipments();
			info.equipments = new List<ItemInfo>();
			for (int i = 0; i < equipments.Count; i++)
			{
				EquipmentItem equip = equipments[i];
				info.equipments.Add(new ItemInfo(equip, (int) equip.equipType));
			}
			
			return info;
		}

		/// <summary>
		/// Linear scan that stops at the first supporter reporting isEvolutionable; an account with
		/// no supporters gives false.
		/// </summary>
		private bool hasEvolvableSupporter()
		{
			Dictionary<DataCode.Value, Supporter>.Enumerator enumerator = Singleton<Account>.instance.supporters;
			while (enumerator.MoveNext())
			{
				KeyValuePair<DataCode.Value, Supporter> iter = enumerator.Current;
				if (iter.Value.isEvolutionable())
				{
					return true;
				}
			}

			return false;
		}
		
		private bool isClearedTargetStage(DataCode.Value stageCode)
		{
			// Reads the cleared-stage record of the active avatar for the given scene code.
			ClearedStagesManager clearedStagesManager = Singleton<Account>.instance.activeAvatar.clearedStagesManager;
			return clearedStagesManager.isClearedStageBySceneCode(stageCode);
		}

		/// <summary>
		/// equipEnchant first shows the enhance result on the open ItemEnhance; a reward reaches
		/// the inventory only when it is non-null with a nonzero data code.
		/// </summary>
		private void applyTutorialResult(TutorialCategory category, ItemInfo reward)
		{
			if (category == TutorialCategory.equipEnchant)
			{
				ItemEnhance itemEnhance = FindObjectOfType<ItemEnhance>();
				itemEnhance.tutorial_showEnhanceResult();
			}

			if (reward != null && reward.itemDataCode != 0)
			{
				addRewardToInventory(category, reward);
			}
		}

		private void addRewardToInventory(TutorialCategory category, ItemInfo itemInfo)
		{
			EquipmentItem equipment = null;
			
			// Builds equipment from the reward's template and fields, attaching prefixes to slots
			// 0 and 1 only for nonzero codes and applying options only when the first option code
			// is nonzero.
			EquipTemplate equipTemplate = EquipTable.instance.getTemplate(itemInfo.itemDataCode);
			equipment = new EquipmentItem(
				itemInfo.itemId,
				equipTemplate,
				itemInfo.level,
				itemInfo.lockState,
				itemInfo.getRarity(),
				itemInfo.revisionPoint);

			if (itemInfo.prefixCode1 != 0)
			{
				Prefix usePrefix_1 = new Prefix(itemInfo.prefixCode1, itemInfo.blessed1);
				equipment.prefixSlot.attachPrefix(0, usePrefix_1);
			}

			if (itemInfo.prefixCode2 != 0)
			{
				Prefix usePrefix_2 = new Prefix(itemInfo.prefixCode2, itemInfo.blessed2);
				equipment.prefixSlot.attachPrefix(1, usePrefix_2);
			}

			if (itemInfo.optionCode1 != 0)
			{
				equipment.setOptions(itemInfo);
			}

			InventoryItem item = equipment;
			Singleton<Account>.instance.inventory.addItem(item);

			// For prefixAttach the open tooltip is switched to the new item's id.
			if (category == TutorialCategory.prefixAttach)
			{
				ItemTooltip itemTooltip = FindObjectOfType<ItemTooltip>();
				itemTooltip.updateDisplayItemID(itemInfo.itemId);
			}
		}

		private void reqEndBasicTutorial()
		{
			Account account = Singleton<Account>.instance;
			// On success the server result drives the controller's next step; on failure the
			// session error action receives the retry callback.
			MonoSingleton<SessionManager>.instance.endTutorial(account.id, account.activeAvatar.id, (requestResultCode, result, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode) == false)
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);	
					return;
				}
				
				MonoSingleton<TutorialController>.instance.tryNextStep(result);
			});
		}
		
		private void reqRetireBasicTutorial()
		{
			Account account = Singleton<Account>.instance;
			MonoSingleton<SessionManager>.instance.skipTutorial(account.id, account.activeAvatar.id, (requestResultCode, result, retryCallback) =>
			{
				// Play resumes whatever the outcome; on success any open event dialog's reward is
				// closed, state cleared, Basic marked complete locally and the lobby loaded.
				MonoSingleton<PlayManager>.instance.continuePlay();

				if (SessionManager.isOK(requestResultCode))
				{
					DialogEventController dialog = FindObjectOfType<DialogEventController>();
					if (null != dialog)
					{
						dialog.gevRewardClose();
					}

					clearInfo();
					account.completeTutorial(TutorialCategory.Basic);
					MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby);
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}
		
		private void reqSaveTutorial(bool shouldFinishProcess)
		{
			Account account = Singleton<Account>.instance;
			// currCategory is captured before the request, so a change while waiting does not
			// alter which category the callback completes and rewards.
			TutorialCategory saveTargetCategory = currCategory;
			
			MonoSingleton<SessionManager>.instance.clearTutorial(account.id, saveTargetCategory, TutorialOrderType.Tutorial, 0, (requestResultCode, result, retryCallback) =>
			{
				if (SessionManager.isOK(requestResultCode) == false)
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
					return;
				}
				
				if (shouldFinishProcess)
				{
					finishProcess(true, saveTargetCategory);
				}
				else
				{
					account.completeTutorial(saveTargetCategory);
				}

				// Rewards are applied after completion, whichever of the two completion paths ran.
				applyTutorialResult(saveTargetCategory, result.rewards);
			});
		}
	}
}
