/*
 * Runs the world map dialog. It picks the stage the map opens on, builds the per-nation map, stage
 * buttons and info panels only when first needed, and decides which nations, difficulties and
 * stages can be opened by checking the avatar's cleared-stage list. setStageType is the entry
 * point. For scenario maps it calls initialize, which sorts the cleared list, computes the next
 * playable stage code and chooses _mapConfig; updateContents then redraws the nation, region,
 * difficulty and reward widgets. Every button handler edits the shared _mapConfig and calls
 * updateContents again. On deactivation only the selected scene code is saved, and
 * backFromOtherDialogMenu restores it before rebuilding.
 */
namespace Rs2
{
    using Rs2.Protocol;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class DialogWorldMap : DialogBase
    {
        /// <summary>
        /// FirstStageTutorial and SecondStageTutorial choose the starting stage in
        /// updateEnableTimeContents when there is no selection yet. WorldMapTutorial is moved one
        /// step forward in initialize once the map has been built.
        /// </summary>
        private const TutorialCategory FirstStageTutorial = (TutorialCategory)3;
        private const TutorialCategory SecondStageTutorial = (TutorialCategory)7;
        private const TutorialCategory WorldMapTutorial = (TutorialCategory)13;
        /// <summary>
        /// Fallback scene for an avatar with no cleared stages. getFirstScenarioSceneCode returns
        /// it, and getLastPlayedSceneInfo takes its nation and region.
        /// </summary>
        private const DataCode.Value DefaultFirstSceneCode = (DataCode.Value)838926609;
        /// <summary>
        /// Stages per region as this code treats them. The last stage of a region is built as stage
        /// 7, and showBossTooltip uses this value to turn region and stage into one button key.
        /// </summary>
        private const int StagesPerRegion = 7;

        /// <summary>
        /// Inspector-wired references to the widgets and prefab names this dialog drives. Some
        /// members are null-checked before use; others, such as addRootParent,
        /// nationButtonList.nationButtons and rewardInfo, are used directly.
        /// </summary>
        [SerializeField]
        private GUIWorldMap guiLinker;
        /// <summary>
        /// The current selection of nation, region, stage, difficulty and scene code. It is null
        /// after onDeactivateDialogMenu until restoreMapConfig or updateEnableTimeContents fills
        /// it. A null value is what makes updateEnableTimeContents choose a fresh starting stage.
        /// </summary>
        private MapConfig _mapConfig;
        /// <summary>
        /// Set when the starting stage came from a retry or next-stage request.
        /// updateEnableTimeContents then opens that stage's info panel right away instead of only
        /// showing the map.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Nation map controllers, created the first time each nation is shown and kept afterwards.
        /// updateContents keeps only the one matching _mapConfig.nation active.
        /// </summary>
        private Dictionary<StageNation, WorldmapNationController> worldMapNations = new Dictionary<StageNation, WorldmapNationController>();
        /// <summary>
        /// The frontier stage: the stage after the highest cleared entry, at its first uncleared
        /// difficulty. canPlaySelectedStage, isEnableNation, updateNationToggleButtons and
        /// gevNextNation all measure against it.
        /// </summary>
        private DataCode.Value _nextStageCode;
        /// <summary>
        /// The avatar's cleared stages, sorted by nation, region, stage and difficulty. Index 0 is
        /// the lowest entry and the last index the highest, which getFirstScenarioSceneCode and
        /// getLastPlayedSceneInfo rely on.
        /// </summary>
        private List<ClearedStageInfo> _avatarClearedStageList;
        /// <summary>
        /// Cleared stages of the current nation only, with one entry per region and stage at the
        /// highest difficulty seen. makeClearedStageInfosByNation rebuilds it on every
        /// updateContents, and updateRewardInfo counts from it.
        /// </summary>
        private List<ClearedStageInfo> _clearedStageInfos = new List<ClearedStageInfo>();
        /// <summary>
        /// Stage buttons cached by the index their caller passes to getStageButton. showBossTooltip
        /// finds them again by (region - 1) * StagesPerRegion + (stage - 1).
        /// </summary>
        private Dictionary<int, WorldMapStageButton> _stageButtons = new Dictionary<int, WorldMapStageButton>();
        /// <summary>
        /// Hidden stage buttons, cached by hidden stage index in their own dictionary so their keys
        /// never mix with the main stage button keys.
        /// </summary>
        private Dictionary<int, WorldMapStageButton> _hiddenStageButtons = new Dictionary<int, WorldMapStageButton>();
        /// <summary>
        /// The single tutorial stage button. getTutorialStageButton creates it on first request and
        /// returns the same instance after that.
        /// </summary>
        private WorldMapStageButton tutorialStageButton;
        /// <summary>
        /// Boss tooltip, created on the first boss hover and then reused, shown and hidden.
        /// </summary>
        private MonsterInfoTooltip monsterInfo;
        /// <summary>
        /// The map mode on screen. Only Mission shows the nation maps and lets the nation list and
        /// the previous or next nation arrows appear.
        /// </summary>
        private StageType.Value currStageType;
        private DailyDungeonMapPopup dailyDungeonMapPopup;
        private StageInfoController normalStageInfo;
        /// <summary>
        /// True while the nation list popup is open. gevToggleNationButtons flips it. Deactivation
        /// and gevHelpReward force it false and hide the popup to match.
        /// </summary>
        private bool onNationButtons;
        private WorldClearRewardsPopup clearRewardsPopup;
        /// <summary>
        /// Handle of the running updateUiForHiddenStage loop. It lets setStageType and
        /// onDeactivateDialogMenu stop the loop before it is replaced or the dialog goes away.
        /// </summary>
        private Coroutine _updateUiForHiddenStageCoroutine;
        /// <summary>
        /// Holds only the scene code saved by storeMapConfig. Null means there was no selection to
        /// bring back.
        /// </summary>
        private MapConfig _mapConfigForRestore;

        public MapConfig mapConfig
        {
            get
            {
                return _mapConfig;
            }
        }

        public List<ClearedStageInfo> clearedStageInfos
        {
            get
            {
                return _clearedStageInfos;
            }
        }

        public DataCode.Value nextStageCode
        {
            get
            {
                return _nextStageCode;
            }
        }

        public Dictionary<int, WorldMapStageButton> stageButtons
        {
            get
            {
                return _stageButtons;
            }
        }

        /// <summary>
        /// Restores the saved selection before setStageType runs. updateEnableTimeContents then
        /// finds a non-null _mapConfig and keeps it instead of choosing a new starting stage.
        /// </summary>
        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();
            restoreMapConfig();
            setStageType(currStageType);
        }

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            base.uiUpdate();
            // Info panels opened earlier may still be up behind the menu that was on top. They
            // re-read their configuration now that this dialog is active again.
            if (normalStageInfo != null && normalStageInfo.gameObject.activeInHierarchy)
            {
                normalStageInfo.updateConfig();
                // Turns back on the stage info UI camera that onDeactivateDialogMenu switched off.
                normalStageInfo.enableStageInfoUIcamera(true);
            }
            if (dailyDungeonMapPopup != null && dailyDungeonMapPopup.dailyStageInfo != null && dailyDungeonMapPopup.dailyStageInfo.gameObject.activeInHierarchy)
            {
                dailyDungeonMapPopup.dailyStageInfo.updateConfig();
            }
        }

        public override void onDeactivateDialogMenu()
        {
            // The scene code is saved before _mapConfig is cleared. restoreMapConfig needs it to
            // rebuild the selection on the way back.
            storeMapConfig();
            _mapConfig = null;
            guiLinker.hiddenStageList.SetActive(false);
            // The nation list always ends closed here. The flip only changes the flag when the
            // list was open.
            if (onNationButtons)
            {
                onNationButtons = !onNationButtons;
            }
            if (guiLinker.nationButtonList.listPopup != null)
            {
                guiLinker.nationButtonList.listPopup.SetActive(onNationButtons);
            }
            if (normalStageInfo != null && normalStageInfo.gameObject.activeInHierarchy)
            {
                normalStageInfo.enableStageInfoUIcamera(false);
            }
            // setStageType subscribes hiddenStageChangeCenter each time it builds a scenario map,
            // so the handler is removed here to keep the pair balanced.
            HiddenStageListPopup hiddenStageListPopup = guiLinker.hiddenStageList.GetComponent<HiddenStageListPopup>();
            if (hiddenStageListPopup != null)
            {
                hiddenStageListPopup.changeCenter -= hiddenStageChangeCenter;
            }
            // Destroys the UIPanel component on the lobby buff icon list's parent object, not the
            // object itself. Unity carries out Destroy at the end of the frame.
            if (MonoSingleton<BuffIconListInLobby>.hasInstance())
            {
                UIPanel panel = MonoSingleton<BuffIconListInLobby>.instance.getParentObject().GetComponent<UIPanel>();
                UnityEngine.Object.Destroy(panel);
            }
            // Stops the half-second hidden stage polling so it does not keep writing to widgets
            // while the dialog is inactive.
            if (_updateUiForHiddenStageCoroutine != null)
            {
                base.StopCoroutine(_updateUiForHiddenStageCoroutine);
                _updateUiForHiddenStageCoroutine = null;
            }
            base.onDeactivateDialogMenu();
        }

        public override void revertPartyInfo()
        {
            // After the base reset, the party is also reset in whichever stage info panel is open,
            // normal or daily.
            base.revertPartyInfo();
            if (normalStageInfo != null && normalStageInfo.gameObject.activeInHierarchy)
            {
                normalStageInfo.resetParty();
            }
            if (dailyDungeonMapPopup != null && dailyDungeonMapPopup.dailyStageInfo != null && dailyDungeonMapPopup.dailyStageInfo.gameObject.activeInHierarchy)
            {
                dailyDungeonMapPopup.dailyStageInfo.resetParty();
            }
        }

        /// <summary>
        /// Tutorial hook. It opens stage 1 of region 1 of the first nation on Normal through
        /// showStageUI, the same path a stage button press takes. _mapConfig must already exist,
        /// because the Mission branch writes into it.
        /// </summary>
        public void tutorial_Select_Stage_1()
        {
            DataCode.Value sceneCode = SceneCode.makeSceneCode(StageNation.First, 1, 1, StageDifficulty.Normal);
            showStageUI(sceneCode);
        }

        /// <summary>
        /// Tutorial hook for stage 2 of region 1 of the first nation on Normal, with the same
        /// precondition that _mapConfig exists.
        /// </summary>
        public void tutorial_Select_Stage_2()
        {
            DataCode.Value sceneCode = SceneCode.makeSceneCode(StageNation.First, 1, 2, StageDifficulty.Normal);
            showStageUI(sceneCode);
        }

        /// <summary>
        /// Rebuilds the dialog for the daily dungeon or the scenario mode. Both paths refresh
        /// fatigue and reset the continuous battle count. Only the scenario path refreshes the
        /// hidden stage list, starts the hidden stage poller, subscribes to the hidden stage popup
        /// and calls initialize.
        /// </summary>
        public void setStageType(StageType.Value targetStageType)
        {
            currStageType = targetStageType;
            // Nation maps are shown or hidden before either branch, so the daily dungeon mode
            // never leaves a nation map visible.
            setNations();
            if (currStageType == StageType.Value.DailyDungeon)
            {
                init(L10n.getText("txt_ui_daily_dungeon"), base.gameObject);
                // The daily dungeon popup is created once under addRootParent and then only
                // toggled on and off.
                if (dailyDungeonMapPopup == null)
                {
                    GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(guiLinker.prefabNameDailyDungeonMap);
                    Transform parent = guiLinker.addRootParent.transform;
                    GameObject popupObject = Unity.instantiate(prefab, parent);
                    dailyDungeonMapPopup = popupObject.GetComponent<DailyDungeonMapPopup>();
                }
                dailyDungeonMapPopup.gameObject.SetActive(true);
                MonoSingleton<GameManager>.instance.updateFatigue();
                MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleCount();
                initializeDailyDungeon();
                // The daily mode has no hidden stages, reward progress or nation arrows, so those
                // widgets are hidden before the early return.
                guiLinker.hiddenStageListButton.SetActive(false);
                guiLinker.rewardInfo.infoRoot.SetActive(false);
                guiLinker.nationButtonList.prevNationButton.SetActive(false);
                guiLinker.nationButtonList.nextNationButton.SetActive(false);
                return;
            }

            init(L10n.getText("txt_ui_scenario"), base.gameObject);
            // Switching back to scenario mode hides the daily popup but keeps it for reuse.
            if (dailyDungeonMapPopup != null)
            {
                dailyDungeonMapPopup.gameObject.SetActive(false);
            }
            if (guiLinker.nationButtonList.root != null)
            {
                guiLinker.nationButtonList.root.SetActive(true);
            }
            MonoSingleton<GameManager>.instance.updateFatigue();
            MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleCount();
            Account account = Singleton<Account>.instance;
            account.activeAvatar.updateHiddenStageList();
            // Any earlier poller is stopped first, so exactly one updateUiForHiddenStage loop runs
            // after this point.
            if (_updateUiForHiddenStageCoroutine != null)
            {
                base.StopCoroutine(_updateUiForHiddenStageCoroutine);
                _updateUiForHiddenStageCoroutine = null;
            }
            _updateUiForHiddenStageCoroutine = base.StartCoroutine(updateUiForHiddenStage());
            HiddenStageListPopup hiddenStageListPopup = guiLinker.hiddenStageList.GetComponent<HiddenStageListPopup>();
            if (hiddenStageListPopup != null)
            {
                hiddenStageListPopup.changeCenter += hiddenStageChangeCenter;
            }
            // Passing null keeps the avatar's current cleared list instead of replacing it.
            initialize(null);
        }

        /// <summary>
        /// Gives the daily popup the shared stage info root and its info prefab name. It shows the
        /// name for the current daily element and hides the nation, region, difficulty and reward
        /// widgets. dailyDungeonMapPopup must already exist, which setStageType makes sure of.
        /// </summary>
        public void initializeDailyDungeon()
        {
            if (guiLinker.nationButtonList.root != null)
            {
                guiLinker.nationButtonList.root.SetActive(false);
            }
            dailyDungeonMapPopup.setStageInfoPopup(guiLinker.stageInfoRoot, guiLinker.prefabDailyStageInfo);
            guiLinker.dailyDungeonNationName.text = ContentHelper.Etc.getDailyDungeonName(Singleton<Account>.instance.dailyDungeonData.elementType);
            if (guiLinker.regionName != null)
            {
                checkAndActive(guiLinker.regionName.gameObject, false);
            }
            checkAndActive(guiLinker.ex.nationRoot, false);
            checkAndActive(guiLinker.ex.difficultyButton, false);
            checkAndActive(guiLinker.ex.rewardButton, false);
        }

        /// <summary>
        /// SetActive that does nothing on a null target, for optional widgets that may be left
        /// unwired in the inspector.
        /// </summary>
        private void checkAndActive(GameObject targetObject, bool value)
        {
            if (targetObject == null)
            {
                return;
            }
            targetObject.SetActive(value);
        }

        /// <summary>
        /// Returns the cached button for index, or creates one. A new button is initialised with
        /// region and stage and has its select and boss hover events wired to this dialog. A later
        /// call with the same index returns the first button and ignores the new region and stage.
        /// </summary>
        public WorldMapStageButton getStageButton(int region, int stage, int index)
        {
            if (_stageButtons.ContainsKey(index))
            {
                return _stageButtons[index];
            }
            WorldMapStageButton stageButton = instantiateStageButton();
            stageButton.initialize(region, stage);
            stageButton.eventSelectStage += showStageUI;
            stageButton.eventSelectBoss += showBossTooltip;
            stageButton.eventReleaseBoss += hideBossTooltip;
            _stageButtons.Add(index, stageButton);
            return _stageButtons[index];
        }

        /// <summary>
        /// Same caching as getStageButton, but keyed by hidden stage index. A new hidden button
        /// starts inactive, so the caller must activate it.
        /// </summary>
        public WorldMapStageButton getHiddenStageButton(int region, int stage, int hiddenStageIndex)
        {
            if (_hiddenStageButtons.ContainsKey(hiddenStageIndex))
            {
                return _hiddenStageButtons[hiddenStageIndex];
            }
            WorldMapStageButton stageButton = instantiateStageButton();
            stageButton.initialize(region, stage);
            stageButton.eventSelectStage += showStageUI;
            stageButton.eventSelectBoss += showBossTooltip;
            stageButton.eventReleaseBoss += hideBossTooltip;
            _hiddenStageButtons.Add(hiddenStageIndex, stageButton);
            stageButton.gameObject.SetActive(false);
            return _hiddenStageButtons[hiddenStageIndex];
        }

        /// <summary>
        /// Creates the tutorial button once, wires the same three events, shows it and fills in its
        /// tutorial contents. Later calls return it unchanged.
        /// </summary>
        public WorldMapStageButton getTutorialStageButton()
        {
            if (tutorialStageButton != null)
            {
                return tutorialStageButton;
            }
            tutorialStageButton = instantiateStageButton();
            tutorialStageButton.initialize_Tutorial();
            tutorialStageButton.eventSelectStage += showStageUI;
            tutorialStageButton.eventSelectBoss += showBossTooltip;
            tutorialStageButton.eventReleaseBoss += hideBossTooltip;
            tutorialStageButton.gameObject.SetActive(true);
            tutorialStageButton.updateContents_Tutorial();
            return tutorialStageButton;
        }

        /// <summary>
        /// Shows the region name and decides which nation arrows appear. Both arrows start hidden,
        /// and only Mission mode can show them. Region 1 of any nation after the first shows the
        /// previous arrow. The last region shows the next arrow only when the nation is below
        /// maxNationCount and stage 7 of that region on Normal is cleared. Example: nation 2 with 4
        /// regions, at region 4, checks scene (2, 4, 7, Normal).
        /// </summary>
        public void updateRegionState(byte region)
        {
            if (_mapConfig == null)
            {
                return;
            }
            setRegionName(ContentHelper.WorldMap.getRegionName(_mapConfig.nation, region));
            guiLinker.nationButtonList.prevNationButton.SetActive(false);
            guiLinker.nationButtonList.nextNationButton.SetActive(false);
            if (currStageType != StageType.Value.Mission)
            {
                return;
            }
            StageNation nation = _mapConfig.nation;
            if (region == 1)
            {
                if (nation != StageNation.First)
                {
                    guiLinker.nationButtonList.prevNationButton.SetActive(true);
                }
                return;
            }
            // The highest unlocked nation never offers a next arrow.
            if (PropertyTable.maxNationCount == (byte)nation)
            {
                return;
            }
            short regionCount = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(nation);
            // Only the final region of a nation can lead to the next one.
            if (regionCount != region)
            {
                return;
            }
            DataCode.Value lastStageCode = SceneCode.makeSceneCode(_mapConfig.nation, (byte)regionCount, StagesPerRegion, StageDifficulty.Normal);
            if (Singleton<Account>.instance.activeAvatar.isClearedStageBySceneCode(lastStageCode))
            {
                guiLinker.nationButtonList.nextNationButton.SetActive(true);
            }
        }

        /// <summary>
        /// When clearList is given it replaces the avatar's cleared list before the map is rebuilt,
        /// so everything below reads the new list.
        /// </summary>
        private void initialize(List<ClearedStageInfo> clearList = null)
        {
            if (clearList != null)
            {
                Singleton<Account>.instance.activeAvatar.setClearedStageList(clearList);
            }
            updateEnableTimeContents();
            // The world map tutorial moves forward only after the map contents exist, so its next
            // step can point at built widgets.
            if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(WorldMapTutorial))
            {
                MonoSingleton<TutorialManager>.instance.tryNextStep();
            }
        }

        /// <summary>
        /// Sorts the cleared list, derives _nextStageCode and, when there is no selection, chooses
        /// one. The choice checks in order: first or second stage tutorial, retry, next stage, then
        /// the last played mission. It then redraws the map and may open the chosen stage's info
        /// panel.
        /// </summary>
        private void updateEnableTimeContents()
        {
            _avatarClearedStageList = Singleton<Account>.instance.activeAvatar.stageClearList;
            // Sorts the list in place. getFirstScenarioSceneCode and getLastPlayedSceneInfo read
            // its first and last entries as lowest and highest.
            if (_avatarClearedStageList.Count > 0)
            {
                _avatarClearedStageList.Sort(compareStages);
            }
            // Must come after the sort, because getNextStageCode takes the last sorted entry as
            // the highest clear.
            _nextStageCode = getNextStageCode();
            // An existing selection, for example one restored by restoreMapConfig, is kept and
            // none of the start rules run.
            if (_mapConfig == null)
            {
                _mapConfig = new MapConfig();
                _isSelected = false;
                if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(FirstStageTutorial))
                {
                    _mapConfig.sceneCode = SceneCode.makeSceneCode(StageNation.First, 1, 1, StageDifficulty.Normal);
                }
                else if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(SecondStageTutorial))
                {
                    _mapConfig.sceneCode = SceneCode.makeSceneCode(StageNation.First, 1, 2, StageDifficulty.Normal);
                }
                else if (MonoSingleton<GameManager>.instance.playTryType == PlayTryType.RetryStage)
                {
                    // Retry reopens the scene that was just played and marks it selected so its
                    // info panel opens.
                    _mapConfig.sceneCode = MonoSingleton<SceneManager>.instance.currentSceneCode;
                    _isSelected = true;
                }
                else if (MonoSingleton<GameManager>.instance.playTryType == PlayTryType.NextStage)
                {
                    // Next stage moves forward from the scene just played, then takes the first
                    // uncleared difficulty of that stage. Example: if Normal and Hard are cleared,
                    // the Hard-then-VeryHard walk lands on VeryHard.
                    _mapConfig.sceneCode = MonoSingleton<SceneManager>.instance.currentSceneCode;
                    _mapConfig.nextStage();
                    DataCode.Value nextDifficultyCode = getNextEnableDifficulty(_mapConfig.nation, _mapConfig.region, _mapConfig.stage);
                    if (nextDifficultyCode != DataCode.Value.Invalid)
                    {
                        _mapConfig.sceneCode = nextDifficultyCode;
                    }
                    _isSelected = true;
                }
                else
                {
                    setMapConfigForNormalMission();
                }
            }
            updateContents();
            updateNationToggleButtons();
            // Expedition battle scenes are not opened automatically here, even when selected.
            if (!MapConfig.isInSceneTable(_mapConfig.sceneCode, StageType.Value.ExpeditionBattle) && _isSelected)
            {
                showStageUI(_mapConfig.sceneCode);
            }
            // The play request is cleared so a retry or next-stage choice applies only to this one
            // rebuild.
            MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
        }

        private void setNations()
        {
            // Only Mission mode shows the nation maps. Every other mode hides all of them.
            bool isMission = StageType.Value.Mission == currStageType;
            foreach (KeyValuePair<StageNation, WorldmapNationController> pair in worldMapNations)
            {
                pair.Value.gameObject.SetActive(isMission);
            }
        }

        /// <summary>
        /// Lowest cleared scene, because the list is sorted, or DefaultFirstSceneCode when nothing
        /// is cleared.
        /// </summary>
        private DataCode.Value getFirstScenarioSceneCode()
        {
            if (_avatarClearedStageList.Count > 0)
            {
                return _avatarClearedStageList[0].sceneCode;
            }
            return DefaultFirstSceneCode;
        }

        /// <summary>
        /// Walks difficulties upward from Normal and returns the first one of this stage the avatar
        /// has not cleared. If the walk reaches VeryHard, VeryHard's code is returned whether or
        /// not it is cleared. Example: Normal cleared and Hard not cleared returns the Hard scene
        /// code.
        /// </summary>
        private DataCode.Value getNextEnableDifficulty(StageNation nation, byte region, byte stage)
        {
            var avatar = Singleton<Account>.instance.activeAvatar;
            StageDifficulty difficulty = StageDifficulty.Normal;
            while ((byte)difficulty < 4)
            {
                DataCode.Value sceneCode = SceneCode.makeSceneCode(nation, region, stage, difficulty);
                if (!avatar.isClearedStageBySceneCode(sceneCode))
                {
                    return sceneCode;
                }
                if (difficulty == StageDifficulty.VeryHard)
                {
                    return sceneCode;
                }
                difficulty = (StageDifficulty)((byte)difficulty + 1);
            }
            return DataCode.Value.Invalid;
        }

        /// <summary>
        /// Starts from the avatar's last played scene. A scene whose template is not a Mission is
        /// dropped. A code that fails SceneCode.isValid falls back to the lowest cleared scene,
        /// which is also written back as lastPlayScene. A valid code with no template is kept as it
        /// is.
        /// </summary>
        private void setMapConfigForNormalMission()
        {
            var avatar = Singleton<Account>.instance.activeAvatar;
            DataCode.Value sceneCode = avatar.lastPlayScene;
            SceneTemplate template = null;
            if (sceneCode != DataCode.Value.Invalid)
            {
                template = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(sceneCode);
            }
            if (template != null && template.stageType != StageType.Value.Mission)
            {
                sceneCode = DataCode.Value.Invalid;
            }
            if (!SceneCode.isValid(sceneCode))
            {
                sceneCode = getFirstScenarioSceneCode();
                avatar.lastPlayScene = sceneCode;
            }
            _mapConfig.sceneCode = sceneCode;
        }

        private void updateContents()
        {
            // Must run first: the nation controller and updateRewardInfo both read the rebuilt
            // _clearedStageInfos.
            makeClearedStageInfosByNation();
            StageNation nation = _mapConfig.nation;
            if (!worldMapNations.ContainsKey(nation))
            {
                // Nation prefabs are indexed by nation value minus one. Example: a nation with
                // value 3 loads prefabNationNames[2].
                int nationIndex = (byte)nation - 1;
                string prefabName = guiLinker.prefabNationNames[nationIndex];
                GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(prefabName);
                GameObject nationObject = NGUITools.AddChild(guiLinker.addRootParent, prefab);
                WorldmapNationController nationController = nationObject.GetComponent<WorldmapNationController>();
                worldMapNations.Add(nation, nationController);
            }
            WorldmapNationController currentNation = null;
            // Exactly the current nation map is left active. All other created maps are hidden but
            // kept.
            foreach (KeyValuePair<StageNation, WorldmapNationController> pair in worldMapNations)
            {
                if (pair.Key != nation)
                {
                    pair.Value.gameObject.SetActive(false);
                }
                else
                {
                    pair.Value.gameObject.SetActive(true);
                    currentNation = pair.Value;
                }
            }
            // currentNation cannot be null here, because the nation was added above when it was
            // missing.
            currentNation.setInfomations(this);
            // Runs after the nation controller is filled, so region, arrows, nation buttons and
            // difficulty labels match the new selection.
            updateNationRegionDifficultyAndRewards();
            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                MonoSingleton<ContinuousBattleManager>.instance.showStopReason();
            }
            updateRewardInfo();
        }

        /// <summary>
        /// True for the first nation, whose previous value falls below First. Otherwise it checks
        /// that stage 7 of the last region of the previous nation is cleared on VeryHard. Example:
        /// for nation 3 with nation 2 having 5 regions, it checks (2, 5, 7, VeryHard).
        /// </summary>
        private bool clearAllPreviousStage(StageNation currNationValue)
        {
            StageNation previousNation = (StageNation)((byte)currNationValue - 1);
            if (previousNation < StageNation.First)
            {
                return true;
            }
            int regionCount = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(previousNation);
            DataCode.Value lastStageCode = SceneCode.makeSceneCode(previousNation, (byte)regionCount, StagesPerRegion, StageDifficulty.VeryHard);
            return Singleton<Account>.instance.activeAvatar.isClearedStageBySceneCode(lastStageCode);
        }

        private bool isEnableNation(StageNation targetNation)
        {
            // A nation is open once the previous nation is fully cleared on VeryHard, or when the
            // next playable stage already lies in it.
            return clearAllPreviousStage(targetNation) || targetNation == SceneCode.getNation(nextStageCode);
        }

        private void setNationButton(GUINationButtonEx nationButtonEx, StageNation nationValue)
        {
            UISprite icon = nationButtonEx.icon;
            // Neighbours outside First to Eript, such as the one before First or after Eript, have
            // their icon hidden and nothing else changed.
            if (nationValue < StageNation.First || nationValue > StageNation.Eript)
            {
                icon.gameObject.SetActive(false);
                return;
            }
            icon.gameObject.SetActive(true);
            // Enabled only when the nation is within maxNationCount and also open by
            // isEnableNation.
            bool isEnabled = PropertyTable.maxNationCount >= (byte)nationValue && isEnableNation(nationValue);
            string iconName = ContentHelper.WorldMap.getNationIconName(nationValue, isEnabled);
            icon.spriteName = iconName;
            UIButton button = icon.GetComponent<UIButton>();
            // Every button state gets the same sprite, so pressing or disabling the button never
            // swaps the image. The lock icon alone shows the locked state.
            if (button != null)
            {
                button.isEnabled = isEnabled;
                button.normalSprite = iconName;
                button.hoverSprite = iconName;
                button.pressedSprite = iconName;
                button.disabledSprite = iconName;
            }
            if (nationButtonEx.lockIcon != null)
            {
                nationButtonEx.lockIcon.SetActive(!isEnabled);
            }
        }

        private void updateNationRegionDifficultyAndRewards()
        {
            updateRegionState(_mapConfig.region);
            StageNation nation = _mapConfig.nation;
            if (guiLinker.ex.nationName != null)
            {
                guiLinker.ex.nationName.text = ContentHelper.WorldMap.getNationName(nation);
            }
            if (guiLinker.ex.nationRoot != null)
            {
                guiLinker.ex.nationRoot.SetActive(true);
                // Fills the three neighbour slots in NationButtonExType order: previous, current,
                // next.
                for (int i = 0; i < 3; i++)
                {
                    // Eript is only a default; each of the three slot indexes matches one branch
                    // below.
                    StageNation targetNation = StageNation.Eript;
                    NationButtonExType buttonType = (NationButtonExType)i;
                    if (buttonType == NationButtonExType.Previous)
                    {
                        targetNation = (StageNation)((byte)nation - 1);
                    }
                    else if (buttonType == NationButtonExType.Current)
                    {
                        targetNation = nation;
                    }
                    else if (buttonType == NationButtonExType.Next)
                    {
                        targetNation = (StageNation)((byte)nation + 1);
                    }
                    setNationButton(guiLinker.ex.nationButtons[i], targetNation);
                }
            }
            if (guiLinker.ex.difficultyButton != null)
            {
                guiLinker.ex.difficultyButton.gameObject.SetActive(true);
            }
            StageDifficulty difficulty = _mapConfig.difficulty;
            if (guiLinker.ex.difficultyName != null)
            {
                guiLinker.ex.difficultyName.text = ContentHelper.WorldMap.getDifficultyName(difficulty);
            }
            int iconCount = guiLinker.ex.difficultyButtonIcons.Length;
            // The icon is copied from difficultyButtonIcons[difficulty - 1]. The guard skips this
            // when the difficulty value is larger than the number of icons.
            if (iconCount > 0 && (byte)difficulty <= iconCount)
            {
                guiLinker.ex.difficultyIcon.spriteName = guiLinker.ex.difficultyButtonIcons[(byte)difficulty - 1].spriteName;
            }
            if (guiLinker.ex.rewardButton != null)
            {
                guiLinker.ex.rewardButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Keeps cleared entries of the current nation only, with one entry per region and stage. A
        /// later entry with a higher difficulty replaces the stored one. An entry with equal or
        /// lower difficulty is appended as a separate entry. Because the source list is sorted
        /// ascending, later entries for the same stage are never lower.
        /// </summary>
        private void makeClearedStageInfosByNation()
        {
            _clearedStageInfos.Clear();
            int count = _avatarClearedStageList.Count;
            for (int i = 0; i < count; i++)
            {
                ClearedStageInfo info = _avatarClearedStageList[i];
                DataCode.Value sceneCode = info.sceneCode;
                if (_mapConfig.nation != SceneCode.getNation(sceneCode))
                {
                    continue;
                }
                bool isNew = true;
                byte region = SceneCode.getRegion(sceneCode);
                byte index = SceneCode.getIndex(sceneCode);
                StageDifficulty difficulty = SceneCode.getDifficulty(sceneCode);
                int infoCount = _clearedStageInfos.Count;
                for (int j = 0; j < infoCount; j++)
                {
                    DataCode.Value storedCode = _clearedStageInfos[j].sceneCode;
                    if (region == SceneCode.getRegion(storedCode) && index == SceneCode.getIndex(storedCode) && difficulty > SceneCode.getDifficulty(storedCode))
                    {
                        _clearedStageInfos[j] = info;
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                {
                    _clearedStageInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// Orders by nation, then region, then stage index, then difficulty. It returns the first
        /// non-zero difference. Example: codes for (1, 2, 3, Hard) and (1, 2, 5, Normal) give a
        /// negative result from the index difference 3 - 5.
        /// </summary>
        private int compareStages(ClearedStageInfo lhs, ClearedStageInfo rhs)
        {
            DataCode.Value lhsCode = lhs.sceneCode;
            DataCode.Value rhsCode = rhs.sceneCode;
            int result = (byte)SceneCode.getNation(lhsCode) - (byte)SceneCode.getNation(rhsCode);
            if (result != 0)
            {
                return result;
            }
            result = SceneCode.getRegion(lhsCode) - SceneCode.getRegion(rhsCode);
            if (result != 0)
            {
                return result;
            }
            result = SceneCode.getIndex(lhsCode) - SceneCode.getIndex(rhsCode);
            if (result != 0)
            {
                return result;
            }
            return (byte)SceneCode.getDifficulty(lhsCode) - (byte)SceneCode.getDifficulty(rhsCode);
        }

        /// <summary>
        /// Reads the highest cleared entry, the last one after sorting. With no clears it reports
        /// DefaultFirstSceneCode's nation and region, stage 0 and Normal.
        /// </summary>
        private void getLastPlayedSceneInfo(out StageNation lastNation, out byte lastRegion, out byte lastStage, out StageDifficulty lastDifficulty)
        {
            DataCode.Value defaultCode = DefaultFirstSceneCode;
            lastNation = SceneCode.getNation(defaultCode);
            lastRegion = SceneCode.getRegion(defaultCode);
            lastStage = 0;
            lastDifficulty = StageDifficulty.Normal;
            if (_avatarClearedStageList == null || _avatarClearedStageList.Count <= 0)
            {
                return;
            }
            ClearedStageInfo lastInfo = _avatarClearedStageList[_avatarClearedStageList.Count - 1];
            lastNation = lastInfo.getNation();
            lastRegion = lastInfo.getRegion();
            lastStage = lastInfo.getStage();
            lastDifficulty = lastInfo.getDifficulty();
        }

        /// <summary>
        /// Moves the given position forward with MapConfig.nextStage, then uses the first uncleared
        /// difficulty of the resulting stage when one is found.
        /// </summary>
        private DataCode.Value getNextStageCode(StageNation vNation, byte vRegion, byte vStage, StageDifficulty vDiff)
        {
            MapConfig config = new MapConfig(vNation, vRegion, vStage, vDiff);
            config.nextStage();
            DataCode.Value nextDifficultyCode = getNextEnableDifficulty(config.nation, config.region, config.stage);
            if (nextDifficultyCode != DataCode.Value.Invalid)
            {
                config.sceneCode = nextDifficultyCode;
            }
            return config.sceneCode;
        }

        /// <summary>
        /// The frontier is computed from the highest cleared entry, so it depends on
        /// updateEnableTimeContents having sorted the list first.
        /// </summary>
        private DataCode.Value getNextStageCode()
        {
            StageNation nation;
            byte region;
            byte stage;
            StageDifficulty difficulty;
            getLastPlayedSceneInfo(out nation, out region, out stage, out difficulty);
            return getNextStageCode(nation, region, stage, difficulty);
        }

        /// <summary>
        /// Allows the tutorial scene and any cleared scene. Otherwise the selection is compared
        /// field by field with _nextStageCode: an earlier nation, region or stage is allowed, a
        /// later one is refused, and the same stage is allowed only at or below the frontier's
        /// difficulty. Example: with the frontier at (1, 2, 3), selecting (1, 1, 6) is allowed and
        /// (1, 2, 4) is refused.
        /// </summary>
        private bool canPlaySelectedStage()
        {
            if (PropertyTable.tutorialSceneCode == _mapConfig.sceneCode)
            {
                return true;
            }
            var avatar = Singleton<Account>.instance.activeAvatar;
            if (avatar.isClearedStageBySceneCode(_mapConfig.sceneCode))
            {
                return true;
            }
            StageNation nextNation = SceneCode.getNation(_nextStageCode);
            byte nextRegion = SceneCode.getRegion(_nextStageCode);
            byte nextStage = SceneCode.getIndex(_nextStageCode);
            StageDifficulty nextDifficulty = SceneCode.getDifficulty(_nextStageCode);
            if (_mapConfig.nation > nextNation)
            {
                return false;
            }
            if (_mapConfig.nation != nextNation)
            {
                return true;
            }
            if (_mapConfig.region > nextRegion)
            {
                return false;
            }
            if (_mapConfig.region != nextRegion)
            {
                return true;
            }
            if (_mapConfig.stage > nextStage)
            {
                return false;
            }
            if (_mapConfig.stage != nextStage)
            {
                return true;
            }
            return _mapConfig.difficulty <= nextDifficulty;
        }

        private WorldMapStageButton instantiateStageButton()
        {
            // Every stage button is created under addRootParent from one shared prefab. A null
            // result from AddChild gives a null button.
            GameObject buttonObject = NGUITools.AddChild(guiLinker.addRootParent, guiLinker.stageButtonPrefab);
            if (buttonObject == null)
            {
                return null;
            }
            return buttonObject.GetComponent<WorldMapStageButton>();
        }

        /// <summary>
        /// Sends a scene code to its handler by scene table type. A Mission opens the normal info
        /// panel. An ExpeditionBattle opens the expedition dialog. A Tutorial asks whether to
        /// replay. Any other code does nothing. Only the first two write the code into _mapConfig.
        /// </summary>
        private void showStageUI(DataCode.Value sceneCode)
        {
            if (MapConfig.isInSceneTable(sceneCode, StageType.Value.Mission))
            {
                _mapConfig.sceneCode = sceneCode;
                showNormalStageUi();
                return;
            }
            if (MapConfig.isInSceneTable(sceneCode, StageType.Value.ExpeditionBattle))
            {
                _mapConfig.sceneCode = sceneCode;
                showHiddenStageUi();
                return;
            }
            if (MapConfig.isInSceneTable(sceneCode, StageType.Value.Tutorial))
            {
                // On Yes, any running tutorial controller is torn down before the tutorial scene
                // starts, so the replay begins from a fresh state.
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_ui_tutorial_retry"), value =>
                {
                    if (value == MessageBoxAction.Yes)
                    {
                        if (MonoSingleton<TutorialController>.hasInstance())
                        {
                            MonoSingleton<TutorialController>.instance.deinitialize(true);
                        }
                        MonoSingleton<GameManager>.instance.playGame(sceneCode, false, TeamType.none);
                    }
                });
            }
        }

        private void showNormalStageUi()
        {
            // Progress is enforced only online. Offline, any Mission stage can be opened.
            if (MonoSingleton<GameManager>.instance.isOnline && !canPlaySelectedStage())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_clear_previous_stage"), null);
                return;
            }
            // The normal info panel is created once under stageInfoRoot and then reused.
            // showStageInfo receives the shared _mapConfig.
            if (normalStageInfo == null)
            {
                GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(guiLinker.prefabNormalStageInfo);
                GameObject stageInfoObject = NGUITools.AddChild(guiLinker.stageInfoRoot, prefab);
                normalStageInfo = stageInfoObject.GetComponent<StageInfoController>();
            }
            normalStageInfo.gameObject.SetActive(true);
            normalStageInfo.showStageInfo(_mapConfig);
        }

        private void showHiddenStageUi()
        {
            MonoSingleton<DialogMenuManager>.instance.openExpeditionBattleInfo(_mapConfig.sceneCode);
        }

        /// <summary>
        /// Shows the boss tooltip over the main stage button for this scene. The button key is
        /// (region - 1) * StagesPerRegion + (stage - 1); region 2, stage 3 gives 7 + 2 = 9. It does
        /// nothing if the template is missing, no main button has that key, or the stage has no
        /// boss.
        /// </summary>
        private void showBossTooltip(DataCode.Value sceneCode)
        {
            int region = SceneCode.getRegion(sceneCode);
            int stage = SceneCode.getIndex(sceneCode);
            int buttonIndex = (region - 1) * StagesPerRegion + (stage - 1);
            SceneTemplate template = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(sceneCode);
            if (template == null)
            {
                return;
            }
            if (!_stageButtons.ContainsKey(buttonIndex))
            {
                return;
            }
            if (template.bossNpcCode == DataCode.Value.Invalid)
            {
                return;
            }
            if (monsterInfo == null)
            {
                // The tooltip is created as a child of this dialog once and then reused.
                monsterInfo = NGUITools.AddChild(base.gameObject, guiLinker.infoTooltipPrefab).GetComponent<MonsterInfoTooltip>();
            }
            monsterInfo.setAndShow(template.bossNpcCode, template.levelBossMonster, _stageButtons[buttonIndex].gameObject.transform, guiLinker.tooltipOffset);
        }

        private void hideBossTooltip()
        {
            if (monsterInfo == null)
            {
                return;
            }
            monsterInfo.setShow(false);
        }

        /// <summary>
        /// Moves to another nation at region 1, stage 1, Normal. Choosing the current nation does
        /// nothing.
        /// </summary>
        private void updateNation(StageNation selectedNation)
        {
            if (_mapConfig.nation == selectedNation)
            {
                return;
            }
            // Hides the regions of the nation being left. It must run before the nation changes,
            // because setActivePreviousRegions reads _mapConfig.nation.
            setActivePreviousRegions(false);
            _mapConfig.nation = selectedNation;
            _mapConfig.region = 1;
            _mapConfig.stage = 1;
            _mapConfig.difficulty = StageDifficulty.Normal;
            updateContents();
        }

        /// <summary>
        /// Sets the whole scene code, so nation, region, stage and difficulty all come from that
        /// code. Choosing the current code does nothing.
        /// </summary>
        private void updateNation(DataCode.Value selectedSceneCode)
        {
            if (_mapConfig.sceneCode == selectedSceneCode)
            {
                return;
            }
            _mapConfig.sceneCode = selectedSceneCode;
            updateContents();
        }

        /// <summary>
        /// Refreshes the lock, enabled state and selected mark of every nation list entry, then the
        /// current nation's icon and name. Offline, every entry is enabled. Online, entries past
        /// the frontier's nation are locked, and so are entries above maxNationCount. Example:
        /// frontier in nation 2 leaves entries 1 and 2 enabled and the rest locked.
        /// </summary>
        private void updateNationToggleButtons()
        {
            if (_mapConfig == null)
            {
                return;
            }
            byte currentNation = (byte)_mapConfig.nation;
            byte nextNation = (byte)SceneCode.getNation(_nextStageCode);
            bool checkLock = MonoSingleton<GameManager>.instance.isOnline;
            GUINationButtonList buttonList = guiLinker.nationButtonList;
            GUINationButton[] nationButtons = buttonList.nationButtons;
            for (int i = 0; i < nationButtons.Length; i++)
            {
                GUINationButton nationButton = nationButtons[i];
                // List entry i stands for nation value i + 1.
                int nationIndex = i + 1;
                bool isEnabled;
                if (!checkLock)
                {
                    isEnabled = true;
                }
                else if (nationIndex > nextNation)
                {
                    isEnabled = false;
                }
                else
                {
                    isEnabled = PropertyTable.maxNationCount >= nationIndex;
                }
                nationButton.lockIcon.SetActive(!isEnabled);
                nationButton.button.enabled = isEnabled;
                nationButton.selected.SetActive(nationIndex == currentNation);
            }
            // The header icon is copied from the current nation's list entry at index nation - 1.
            buttonList.currIcon.spriteName = nationButtons[currentNation - 1].icon.spriteName;
            buttonList.currName.text = ContentHelper.WorldMap.getNationName(_mapConfig.nation);
            buttonList.currNationButton.isEnabled = true;
        }

        /// <summary>
        /// Called when the hidden stage list centres on a stage. It switches the map to that code
        /// and then opens that stage's UI.
        /// </summary>
        private void hiddenStageChangeCenter(DataCode.Value hiddenStageCode)
        {
            updateNation(hiddenStageCode);
            showStageUI(_mapConfig.sceneCode);
        }

        /// <summary>
        /// Polls forever, every half second, whether the hidden stage button and the
        /// new-hidden-stage flag should be shown. The loop ends only when StopCoroutine is called
        /// in setStageType or onDeactivateDialogMenu. One WaitForSeconds is reused for every wait.
        /// </summary>
        private IEnumerator updateUiForHiddenStage()
        {
            var avatar = Singleton<Account>.instance.activeAvatar;
            WaitForSeconds wait = new WaitForSeconds(0.5f);
            while (true)
            {
                guiLinker.hiddenStageListButton.SetActive(avatar.hasActiveHiddenStage);
                guiLinker.newHiddenStageFlag.SetActive(avatar.newHiddenList.Count > 0);
                yield return wait;
            }
        }

        /// <summary>
        /// Counts the current nation's stages cleared on VeryHard, and among them those whose
        /// clearRank equals 6. It then refreshes both reward bars and shows the reward panel. It
        /// reads _clearedStageInfos, so makeClearedStageInfosByNation must have run for this
        /// nation.
        /// </summary>
        private void updateRewardInfo()
        {
            StageNation nation = _mapConfig.nation;
            int veryHardCount = 0;
            int sssRankCount = 0;
            List<ClearedStageInfo> infos = _clearedStageInfos;
            int count = infos.Count;
            for (int i = 0; i < count; i++)
            {
                ClearedStageInfo info = infos[i];
                if (info.getNation() != nation)
                {
                    continue;
                }
                if (info.getDifficulty() != StageDifficulty.VeryHard)
                {
                    continue;
                }
                veryHardCount++;
                if (info.clearRank == 6)
                {
                    sssRankCount++;
                }
            }
            updateTripleStarRewardInfo(nation, veryHardCount);
            updateTripleSGradeRewardInfo(nation, sssRankCount);
            guiLinker.rewardInfo.infoRoot.SetActive(true);
        }

        /// <summary>
        /// Shows the next unclaimed triple-star reward, which is the template one past the last
        /// claimed index. When that index runs past the list, the last template is shown and marked
        /// as complete. Example: 3 templates with index 2 claimed gives index 3, clamped to 2. The
        /// template list must not be empty, or the clamped index becomes -1.
        /// </summary>
        private bool updateTripleStarRewardInfo(StageNation currNation, int veryHardCount)
        {
            List<WorldRewardTemplate> templates = BaseDataTable<WorldRewardTable, WorldRewardTemplate, DataCode.Value>.instance.getTemplates(WorldRewardTable.RewardType.tripleStar, currNation);
            bool rewardedAll = false;
            int index = Singleton<Account>.instance.activeAvatar.getWorldClearRewardedIndex(WorldRewardTable.RewardType.tripleStar, currNation) + 1;
            if (index >= templates.Count)
            {
                index = templates.Count - 1;
                rewardedAll = true;
            }
            return updateRewardInfo(templates[index], veryHardCount, rewardedAll, guiLinker.rewardInfo.tripleStar);
        }

        /// <summary>
        /// Same rule as updateTripleStarRewardInfo, for the triple S grade reward and the
        /// sssRankCount progress.
        /// </summary>
        private bool updateTripleSGradeRewardInfo(StageNation currNation, int sssRankCount)
        {
            List<WorldRewardTemplate> templates = BaseDataTable<WorldRewardTable, WorldRewardTemplate, DataCode.Value>.instance.getTemplates(WorldRewardTable.RewardType.tripleSGrade, currNation);
            bool rewardedAll = false;
            int index = Singleton<Account>.instance.activeAvatar.getWorldClearRewardedIndex(WorldRewardTable.RewardType.tripleSGrade, currNation) + 1;
            if (index >= templates.Count)
            {
                index = templates.Count - 1;
                rewardedAll = true;
            }
            return updateRewardInfo(templates[index], sssRankCount, rewardedAll, guiLinker.rewardInfo.tripleSGrade);
        }

        /// <summary>
        /// Fills one reward bar and returns whether the reward can be claimed now. Example:
        /// currCount 5 and target 20 give progress 0.25 and the label "5 / 20". The claim button
        /// appears only when not everything is claimed and currCount has reached the target. A bar
        /// that is all claimed shows "Complete" in its own colour.
        /// </summary>
        private bool updateRewardInfo(WorldRewardTemplate wrt, int currCount, bool rewardedAll, GUIClearReward rewardLinker)
        {
            rewardLinker.rewardIcon.spriteName = ContentHelper.Item.getIconName(wrt.reward);
            uint targetCount = wrt.targetCount;
            // The cast to float keeps the fraction; plain integer division would give 0 until the
            // target is reached.
            rewardLinker.starProgress.value = currCount / (float)targetCount;
            if (!rewardedAll)
            {
                rewardLinker.starCountLabel.text = string.Format("{0} / {1}", currCount, targetCount);
                rewardLinker.starCountLabel.color = Color.white;
            }
            else
            {
                rewardLinker.starCountLabel.text = "Complete";
                rewardLinker.starCountLabel.color = new Color(1f, 0.8980392f, 0.101960786f);
            }
            bool gainable = !rewardedAll && currCount >= targetCount;
            rewardLinker.rewardBtn.SetActive(gainable);
            return gainable;
        }

        /// <summary>
        /// Same next-index rule as the update methods, but without clamping. It returns null once
        /// every reward of this type is claimed, which makes the receive handlers do nothing.
        /// </summary>
        private WorldRewardTemplate getRewardInfo(WorldRewardTable.RewardType rewardType)
        {
            StageNation nation = _mapConfig.nation;
            List<WorldRewardTemplate> templates = BaseDataTable<WorldRewardTable, WorldRewardTemplate, DataCode.Value>.instance.getTemplates(rewardType, nation);
            int index = Singleton<Account>.instance.activeAvatar.getWorldClearRewardedIndex(rewardType, nation) + 1;
            if (index < templates.Count)
            {
                return templates[index];
            }
            return null;
        }

        /// <summary>
        /// Loads the rewards popup once, parents it under the reward root with zero local position
        /// and unit scale, then shows it for the current nation.
        /// </summary>
        private void showClearRewardsPopup()
        {
            if (clearRewardsPopup == null)
            {
                GameObject popupObject = MonoSingleton<ResourceManager>.instance.loadGui(guiLinker.rewardInfo.rewardPopupName);
                Transform popupTransform = popupObject.transform;
                popupTransform.parent = guiLinker.rewardInfo.addRoot.transform;
                popupTransform.localPosition = Vector.zero3;
                popupTransform.localScale = Vector.one3;
                clearRewardsPopup = popupObject.GetComponent<WorldClearRewardsPopup>();
            }
            clearRewardsPopup.gameObject.SetActive(true);
            clearRewardsPopup.setNation(_mapConfig.nation);
        }

        /// <summary>
        /// Shows the lock of a difficulty unless every stage 1 to 7 of every region of the current
        /// nation is cleared on the difficulty below it. Normal has no lower difficulty and so is
        /// never locked. The lock object is difficultyButtonLocks[difficulty - 1].
        /// </summary>
        private void setDifficultyButtonLock(StageDifficulty difficulty)
        {
            StageDifficulty previousDifficulty = (StageDifficulty)((byte)difficulty - 1);
            if (previousDifficulty < StageDifficulty.Normal)
            {
                return;
            }
            StageNation nation = _mapConfig.nation;
            ClearedStagesManager clearedStagesManager = Singleton<Account>.instance.activeAvatar.clearedStagesManager;
            bool clearedAll = true;
            short regionCount = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(nation);
            for (byte region = 1; region <= regionCount; region++)
            {
                for (byte stage = 1; stage <= StagesPerRegion; stage++)
                {
                    DataCode.Value sceneCode = SceneCode.makeSceneCode(nation, region, stage, previousDifficulty);
                    if (!clearedStagesManager.isClearedStageBySceneCode(sceneCode))
                    {
                        clearedAll = false;
                        break;
                    }
                }
            }
            guiLinker.ex.difficultyButtonLocks[(byte)difficulty - 1].SetActive(!clearedAll);
        }

        /// <summary>
        /// Reads the lock object's activeSelf. It reflects the last setDifficultyButtonLock run,
        /// which happens when the difficulty popup opens. A difficulty with no lock entry counts as
        /// locked.
        /// </summary>
        private bool isLockedDifficulty(StageDifficulty difficulty)
        {
            if (difficulty == StageDifficulty.Normal)
            {
                return false;
            }
            int index = (byte)difficulty - 1;
            if (guiLinker.ex.difficultyButtonLocks.Length <= index)
            {
                return true;
            }
            return guiLinker.ex.difficultyButtonLocks[index].activeSelf;
        }

        private void setDifficulty(StageDifficulty targetDifficulty)
        {
            // Toggles the difficulty popup first, closing it when it is open, before any check can
            // return early.
            gevToggleDifficultyButtons();
            if (_mapConfig.difficulty == targetDifficulty)
            {
                return;
            }
            if (isLockedDifficulty(targetDifficulty))
            {
                // The message names the current nation and the difficulty one below the target,
                // which must be fully cleared first.
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_difficulty_opening_condition"), ContentHelper.WorldMap.getNationName(_mapConfig.nation), ContentHelper.WorldMap.getDifficultyName((StageDifficulty)((byte)targetDifficulty - 1))), null);
                return;
            }
            // Hides the current regions and resets to region 1, stage 1 before switching
            // difficulty and redrawing.
            setActivePreviousRegions(false);
            _mapConfig.region = 1;
            _mapConfig.stage = 1;
            _mapConfig.difficulty = targetDifficulty;
            updateContents();
        }

        private void setGainableReward(bool hasReward)
        {
            guiLinker.ex.rewardGainable.SetActive(hasReward);
            guiLinker.ex.rewardGainableFx.enabled = hasReward;
        }

        private void setRegionName(string regionName)
        {
            if (guiLinker.regionName == null)
            {
                return;
            }
            guiLinker.regionName.gameObject.SetActive(true);
            guiLinker.regionName.text = regionName;
        }

        /// <summary>
        /// Acts on whatever nation _mapConfig holds at the moment of the call. Nations with no
        /// created map are skipped.
        /// </summary>
        private void setActivePreviousRegions(bool value)
        {
            StageNation nation = _mapConfig.nation;
            if (worldMapNations.ContainsKey(nation))
            {
                worldMapNations[nation].setActiveAllRegion(value);
            }
        }

        private void activateDifficultyButtons(bool value)
        {
            if (guiLinker.ex.difficultyPopupRoot == null)
            {
                return;
            }
            // Returns early when the popup is already in the requested state. This keeps each
            // 180-degree arrow turn matched by the opposite turn.
            if (value == guiLinker.ex.difficultyPopupRoot.activeSelf)
            {
                return;
            }
            if (value)
            {
                // Lock states are recomputed each time the popup opens, so isLockedDifficulty
                // reads fresh values.
                setDifficultyButtonLock(StageDifficulty.Hard);
                setDifficultyButtonLock(StageDifficulty.VeryHard);
                guiLinker.ex.difficultyBtnArrow.transform.Rotate(Vector.forward3, 180f);
            }
            else
            {
                guiLinker.ex.difficultyBtnArrow.transform.Rotate(Vector.forward3, -180f);
            }
            guiLinker.ex.difficultyPopupRoot.SetActive(value);
        }

        private void activateRewardInfo(bool value)
        {
            guiLinker.rewardInfo.infoRoot.SetActive(value);
        }

        /// <summary>
        /// Switches the nation, then toggles the nation list, which closes it again after a nation
        /// is picked from it.
        /// </summary>
        private void guiChangeNation(StageNation targetnation)
        {
            updateNation(targetnation);
            gevToggleNationButtons();
        }

        /// <summary>
        /// Saves only the scene code. A null _mapConfig clears the saved value so nothing stale is
        /// restored later.
        /// </summary>
        private void storeMapConfig()
        {
            if (_mapConfig == null)
            {
                _mapConfigForRestore = null;
                return;
            }
            if (_mapConfigForRestore == null)
            {
                _mapConfigForRestore = new MapConfig();
            }
            _mapConfigForRestore.sceneCode = _mapConfig.sceneCode;
        }

        /// <summary>
        /// Rebuilds _mapConfig from the saved scene code. With nothing saved, _mapConfig stays as
        /// it is, possibly null.
        /// </summary>
        private void restoreMapConfig()
        {
            if (_mapConfigForRestore == null)
            {
                return;
            }
            if (_mapConfig == null)
            {
                _mapConfig = new MapConfig();
            }
            _mapConfig.sceneCode = _mapConfigForRestore.sceneCode;
        }

        /// <summary>
        /// Asks the server for a world clear reward. On success the reward is recorded on the
        /// avatar and a message is shown; the reward bars are redrawn only if that message returns
        /// Yes. Any failure goes to the session manager's error handling together with its retry
        /// callback.
        /// </summary>
        private void reqReceiveTripleClearReward(DataCode.Value rewardTargetCode)
        {
            Account account = Singleton<Account>.instance;
            MonoSingleton<SessionManager>.instance.recvWorldClearReward(account.id, account.activeAvatar.id, (int)rewardTargetCode, (RequestResultCode result, PostRewardResult value, Action retryCallback) =>
            {
                if (SessionManager.isOK(result))
                {
                    Singleton<Account>.instance.activeAvatar.addWorldClearRewarded(rewardTargetCode);
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_post_send_reward"), actionType =>
                    {
                        if (actionType == MessageBoxAction.Yes)
                        {
                            updateRewardInfo();
                        }
                    });
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback, null);
                }
            });
        }

        /// <summary>
        /// Opens the inventory on the info tab for the active avatar with the selected normal
        /// party.
        /// </summary>
        public void gevInfo()
        {
            Account account = Singleton<Account>.instance;
            MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.InfoTab);
        }

        /// <summary>
        /// Same call as gevInfo, but opens the bag tab.
        /// </summary>
        public void gevInventory()
        {
            Account account = Singleton<Account>.instance;
            MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
        }

        public void gevSupporter()
        {
            MonoSingleton<DialogMenuManager>.instance.openSupporter(Singleton<SupporterManager>.instance.selectedNormalPartyType);
        }

        public void gevPressedWorldMap()
        {
        }

        /// <summary>
        /// Nation list entries: each handler switches the map to its nation and closes the list
        /// through guiChangeNation.
        /// </summary>
        public void gevPressedDamel()
        {
            guiChangeNation(StageNation.First);
        }

        public void gevPressedNakriema()
        {
            guiChangeNation(StageNation.Nacriema);
        }

        public void gevPressedGodom()
        {
            guiChangeNation(StageNation.Godome);
        }

        public void gevPressedSorund()
        {
            guiChangeNation(StageNation.Sorund);
        }

        public void gevPressedSorund2()
        {
            guiChangeNation(StageNation.Sorund_2);
        }

        public void gevPressedRerinope()
        {
            guiChangeNation(StageNation.Rerinope);
        }

        public void gevPressedAugusta()
        {
            guiChangeNation(StageNation.Augusta);
        }

        public void gevPressedEript()
        {
            guiChangeNation(StageNation.Eript);
        }

        public void gevShowHiddenStageList()
        {
            guiLinker.hiddenStageList.SetActive(true);
        }

        public void gevHelpTutorial_StageEnter()
        {
            openHelpPage(TutorialCategory.stageEnter, 0);
        }

        /// <summary>
        /// Opens or closes the nation list, in Mission mode only. Opening refreshes every entry.
        /// Closing only refreshes the header icon and name.
        /// </summary>
        public void gevToggleNationButtons()
        {
            if (currStageType != StageType.Value.Mission)
            {
                return;
            }
            onNationButtons = !onNationButtons;
            GUINationButtonList buttonList = guiLinker.nationButtonList;
            buttonList.listPopup.SetActive(onNationButtons);
            if (onNationButtons)
            {
                updateNationToggleButtons();
            }
            else if (_mapConfig != null)
            {
                buttonList.currIcon.spriteName = buttonList.nationButtons[(byte)_mapConfig.nation - 1].icon.spriteName;
                buttonList.currName.text = ContentHelper.WorldMap.getNationName(_mapConfig.nation);
            }
            // The arrow is flipped vertically while the list is open.
            buttonList.arrow.flip = onNationButtons ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
        }

        public void gevHelpReward()
        {
            // Opens the rewards popup and then closes the nation list so the two do not overlap.
            showClearRewardsPopup();
            if (onNationButtons)
            {
                onNationButtons = !onNationButtons;
            }
            if (guiLinker.nationButtonList.listPopup != null)
            {
                guiLinker.nationButtonList.listPopup.SetActive(onNationButtons);
            }
        }

        /// <summary>
        /// Claims the next unclaimed triple-star reward. Nothing is sent once all of them are
        /// claimed.
        /// </summary>
        public void gevReceiveTripleStarReward()
        {
            WorldRewardTemplate rewardTemplate = getRewardInfo(WorldRewardTable.RewardType.tripleStar);
            if (rewardTemplate != null)
            {
                reqReceiveTripleClearReward(rewardTemplate.worldRewardCode);
            }
        }

        public void gevReceiveTripleSGradeReward()
        {
            WorldRewardTemplate rewardTemplate = getRewardInfo(WorldRewardTable.RewardType.tripleSGrade);
            if (rewardTemplate != null)
            {
                reqReceiveTripleClearReward(rewardTemplate.worldRewardCode);
            }
        }

        /// <summary>
        /// Closes both popups and hides the current regions. It then builds a config at the last
        /// region, stage 7, Normal of the current nation and asks MapConfig.prevNation to step
        /// back. When that fails nothing moves, but the popups and regions stay hidden. On success
        /// the whole _mapConfig is replaced.
        /// </summary>
        public void gevPrevNation()
        {
            activateDifficultyButtons(false);
            activateRewardInfo(false);
            setActivePreviousRegions(false);
            StageNation nation = _mapConfig.nation;
            MapConfig config = new MapConfig(nation, (byte)BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getAllRegionCount(nation), StagesPerRegion, StageDifficulty.Normal);
            if (!config.prevNation())
            {
                return;
            }
            _mapConfig = config;
            updateContents();
            updateNationToggleButtons();
        }

        /// <summary>
        /// Steps forward only when MapConfig.nextNation succeeds and the scene code it leaves in
        /// config is cleared or is the frontier itself. The move goes through updateNation, which
        /// resets to region 1, stage 1, Normal.
        /// </summary>
        public void gevNextNation()
        {
            activateDifficultyButtons(false);
            activateRewardInfo(false);
            setActivePreviousRegions(false);
            MapConfig config = new MapConfig(_mapConfig.nation);
            if (!config.nextNation())
            {
                return;
            }
            if (!Singleton<Account>.instance.activeAvatar.isClearedStageBySceneCode(config.sceneCode) && config.sceneCode != _nextStageCode)
            {
                return;
            }
            updateNation(config.nation);
            updateNationToggleButtons();
        }

        /// <summary>
        /// Closes the reward panel first, so it and the difficulty popup are not open together.
        /// </summary>
        public void gevToggleDifficultyButtons()
        {
            activateRewardInfo(false);
            if (guiLinker.ex.difficultyPopupRoot == null)
            {
                return;
            }
            activateDifficultyButtons(!guiLinker.ex.difficultyPopupRoot.activeSelf);
        }

        public void gevSelectDifficultyNormal()
        {
            setDifficulty(StageDifficulty.Normal);
        }

        public void gevSelectDifficultyHard()
        {
            setDifficulty(StageDifficulty.Hard);
        }

        public void gevSelectDifficultyVeryHard()
        {
            setDifficulty(StageDifficulty.VeryHard);
        }

        /// <summary>
        /// Closes the difficulty popup first, then flips the reward panel.
        /// </summary>
        public void gevToggleRewardInfo()
        {
            activateDifficultyButtons(false);
            activateRewardInfo(!guiLinker.rewardInfo.infoRoot.activeSelf);
        }

        /// <summary>
        /// Steps back one nation with no unlock check and resets to region 1, stage 1, Normal.
        /// Nothing happens at the first nation.
        /// </summary>
        public void gevSelectPrevNation()
        {
            activateDifficultyButtons(false);
            activateRewardInfo(false);
            if (StageNation.First == _mapConfig.nation)
            {
                return;
            }
            _mapConfig.nation = (StageNation)((byte)_mapConfig.nation - 1);
            _mapConfig.region = 1;
            _mapConfig.stage = 1;
            _mapConfig.difficulty = StageDifficulty.Normal;
            updateContents();
        }

        /// <summary>
        /// Steps forward one nation only if isEnableNation allows it. Otherwise the message names
        /// the current nation and VeryHard, the difficulty that must be fully cleared.
        /// </summary>
        public void gevSelectNextNation()
        {
            activateDifficultyButtons(false);
            activateRewardInfo(false);
            if (StageNation.Eript == _mapConfig.nation)
            {
                return;
            }
            StageNation currentNation = _mapConfig.nation;
            StageNation targetNation = (StageNation)((byte)currentNation + 1);
            if (!isEnableNation(targetNation))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_difficulty_opening_condition"), ContentHelper.WorldMap.getNationName(currentNation), ContentHelper.WorldMap.getDifficultyName(StageDifficulty.VeryHard)), null);
                return;
            }
            _mapConfig.nation = (StageNation)((byte)currentNation + 1);
            _mapConfig.region = 1;
            _mapConfig.stage = 1;
            _mapConfig.difficulty = StageDifficulty.Normal;
            updateContents();
        }

        /// <summary>
        /// Widgets for the nation neighbour strip, the difficulty picker and the reward button.
        /// </summary>
        [Serializable]
        private class GUIWorldMap_EX
        {
            public GameObject nationRoot;
            /// <summary>
            /// Three slots indexed by NationButtonExType: previous, current and next nation.
            /// </summary>
            public DialogWorldMap.GUINationButtonEx[] nationButtons;
            public UILabel nationName;
            public UILabel difficultyName;
            public GameObject difficultyButton;
            public GameObject difficultyPopupRoot;
            /// <summary>
            /// Indexed by difficulty value minus one, as are difficultyButtonLocks.
            /// </summary>
            public UISprite[] difficultyButtonIcons;
            public UISprite difficultyIcon;
            public GameObject difficultyBtnArrow;
            public GameObject[] difficultyButtonLocks;
            public GameObject rewardButton;
            public GameObject rewardGainable;
            public Animation rewardGainableFx;
        }

        /// <summary>
        /// Root of all the inspector references held in guiLinker.
        /// </summary>
        [Serializable]
        private class GUIWorldMap
        {
            public GameObject addRootParent;
            /// <summary>
            /// Prefab names indexed by nation value minus one. It needs an entry for every nation
            /// that can be shown.
            /// </summary>
            public string[] prefabNationNames;
            public GameObject stageInfoRoot;
            public string prefabNormalStageInfo;
            public string prefabDailyStageInfo;
            public string prefabNameDailyDungeonMap;
            public GameObject stageButtonPrefab;
            public GameObject infoTooltipPrefab;
            public Vector3 tooltipOffset;
            public GameObject hiddenStageList;
            public GameObject hiddenStageListButton;
            public GameObject newHiddenStageFlag;
            public DialogWorldMap.GUINationButtonList nationButtonList;
            /// <summary>
            /// Reward bars, the rewards popup name and where it is attached, and the reward panel
            /// root.
            /// </summary>
            public DialogWorldMap.GUIRewardInfo rewardInfo;
            public UILabel dailyDungeonNationName;
            public UILabel regionName;
            public DialogWorldMap.GUIWorldMap_EX ex;
        }

        [Serializable]
        private struct GUIClearReward
        {
            public GameObject infoRoot;
            public UISprite rewardIcon;
            public UIProgressBar starProgress;
            public UILabel starCountLabel;
            public GameObject rewardBtn;
        }

        /// <summary>
        /// One nation list entry: selected mark, icon, lock icon and the button that is enabled or
        /// disabled.
        /// </summary>
        [Serializable]
        private struct GUINationButton
        {
            public GameObject selected;
            public UISprite icon;
            public GameObject lockIcon;
            public UIButton button;
        }

        [Serializable]
        private struct GUINationButtonEx
        {
            public UISprite icon;
            public GameObject lockIcon;
        }

        [Serializable]
        private struct GUINationButtonList
        {
            public GameObject root;
            public UISprite currIcon;
            public UILabel currName;
            public UISprite arrow;
            public GameObject listPopup;
            public UIButton currNationButton;
            /// <summary>
            /// Indexed by nation value minus one. The header icon is copied from here.
            /// </summary>
            public DialogWorldMap.GUINationButton[] nationButtons;
            public GameObject prevNationButton;
            public GameObject nextNationButton;
        }

        [Serializable]
        private struct GUIRewardInfo
        {
            public DialogWorldMap.GUIClearReward tripleStar;
            public DialogWorldMap.GUIClearReward tripleSGrade;
            public string rewardPopupName;
            public GameObject addRoot;
            public GameObject infoRoot;
        }

        /// <summary>
        /// The values 0, 1 and 2 match the slot indexes of GUIWorldMap_EX.nationButtons used in
        /// updateNationRegionDifficultyAndRewards.
        /// </summary>
        private enum NationButtonExType
        {
            Previous,
            Current,
            Next
        }
    }
}
