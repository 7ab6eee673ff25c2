namespace Rs2
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Stage start panel opened from the world map and the daily dungeon map. It shows the chosen
    /// stage, its monsters, rewards and the current party, and starts the battle through
    /// GameManager. A scenario stage edits the world map's MapConfig itself, so a difficulty picked
    /// here stays selected on the map.
    /// </summary>
    public class StageInfoController : MonoBehaviour
    {
        [SerializeField]
        private GUIStageInfo guiLinker;
        [SerializeField]
        private PartySelectPopupList partySelectPopup;

        private MapConfig _mapConfig;
        private DataCode.Value _dailyDungeonCode = DataCode.Value.Invalid;
        private DataCode.Value _sceneCode = DataCode.Value.Invalid;
        private PartyType _currentParty;
        private MonsterInfoTooltip _monsterInfo;

        private bool isDailyDungeon
        {
            get { return _dailyDungeonCode != DataCode.Value.Invalid; }
        }

        private AutoValueType autoValueType
        {
            get { return isDailyDungeon ? AutoValueType.DailyDungeon : AutoValueType.Scenario; }
        }

        private void Awake()
        {
            // An unassigned array skips the pet content switch entirely.
            if (guiLinker.enablePetContent == null)
            {
                return;
            }
            for (int i = 0; i < guiLinker.enablePetContent.Length; i++)
            {
                guiLinker.enablePetContent[i].SetActive(PropertyTable.enablePetContent);
            }
        }

        /// <summary>
        /// Shows the scenario stage of mapConfig. The config is kept, not copied.
        /// </summary>
        public void showStageInfo(MapConfig mapConfig)
        {
            _mapConfig = mapConfig;
            _dailyDungeonCode = DataCode.Value.Invalid;
            _sceneCode = mapConfig.sceneCode;
            updateContents();
        }

        public void showStageInfo(DailyDungeonTemplate template)
        {
            _mapConfig = null;
            _dailyDungeonCode = template.dailyDungeonCode;
            _sceneCode = template.sceneCode;
            updateContents();
        }

        /// <summary>
        /// Reads the stage again, for when the world map comes back from another menu.
        /// </summary>
        public void updateConfig()
        {
            if (_mapConfig != null)
            {
                _sceneCode = _mapConfig.sceneCode;
            }
            if (_sceneCode == DataCode.Value.Invalid)
            {
                return;
            }
            updateContents();
        }

        public void enableStageInfoUIcamera(bool on)
        {
            if (guiLinker.stageInfoUICamera != null)
            {
                guiLinker.stageInfoUICamera.enabled = on;
            }
        }

        /// <summary>
        /// Goes back to the party selected on the account, dropping a choice made here that was
        /// not used to start a battle.
        /// </summary>
        public void resetParty()
        {
            _currentParty = Singleton<SupporterManager>.instance.selectedNormalPartyType;
            partySelectPopup.setPartyType(_currentParty);
            updateParty();
        }

        private void updateContents()
        {
            SceneTemplate sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(_sceneCode);
            if (sceneTemplate == null)
            {
                return;
            }

            guiLinker.name.text = L10n.getDataCodeName(isDailyDungeon ? _dailyDungeonCode : _sceneCode);
            guiLinker.recommendLevel.text = string.Format("Lv{0}", sceneTemplate.levelNormalMonster);
            guiLinker.difficulty.text = ContentHelper.WorldMap.getDifficultyName(SceneCode.getDifficulty(_sceneCode));
            guiLinker.recommendAttributionIcon.spriteName = Elements.getIconName(sceneTemplate.recommendAttribute);
            guiLinker.recommendAttribution.text = ContentHelper.Etc.getElementName(sceneTemplate.recommendAttribute);

            if (isDailyDungeon)
            {
                guiLinker.gainableGrade.text = L10n.getGainableEquipmentGradeDaily(sceneTemplate, ContentHelper.Etc.getDailyDungeonName(DailyDungeonCode.getType(_dailyDungeonCode)));
            }
            else
            {
                guiLinker.gainableGrade.text = L10n.getGainableEquipmentGrade(sceneTemplate);
            }
            guiLinker.gainableLevel.text = L10n.getGainableEquipmentLevel(sceneTemplate);
            guiLinker.gainableGold.text = L10n.getGainableGold(sceneTemplate);

            updateMonsters(sceneTemplate);
            updateDifficulties();

            // Auto skill starts on only when the stored preference is on and the gold covers the
            // cost, as in the other battle info screens.
            uint autoSkillCost = PropertyTable.autoSkillCost;
            guiLinker.autoSkillCost.text = autoSkillCost.ToString();
            bool useAutoSkill = Singleton<Account>.instance.isUseAutoSkill(autoValueType) && Singleton<Account>.instance.hasEnoughGold(autoSkillCost);
            guiLinker.autoSkillToggle.Set(useAutoSkill, true);

            if (guiLinker.dialogEventToggle != null)
            {
                guiLinker.dialogEventToggle.gameObject.SetActive(sceneTemplate.hasDialogEvent);
                guiLinker.dialogEventToggle.value = Singleton<AccountSettingManager>.instance.setting.showDialogEvent;
            }

            updatePetCautionAPFlag();
            resetParty();
        }

        /// <summary>
        /// One slot per appearing monster, then the boss marker when the stage has a boss.
        /// </summary>
        private void updateMonsters(SceneTemplate sceneTemplate)
        {
            GUIMonsterInfo[] spawnMonsters = guiLinker.spawnMonsters;
            for (int i = 0; i < spawnMonsters.Length; i++)
            {
                DataCode.Value npcCode = sceneTemplate.getAppereanceNpcCode(i);
                NpcTemplate npcTemplate = null;
                if (npcCode != DataCode.Value.Invalid)
                {
                    npcTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(npcCode);
                }

                spawnMonsters[i].rootObject.SetActive(npcTemplate != null);
                if (npcTemplate != null)
                {
                    spawnMonsters[i].setInfo(npcTemplate);
                }
            }

            if (guiLinker.bossSprite != null)
            {
                guiLinker.bossSprite.SetActive(sceneTemplate.bossNpcCode != DataCode.Value.Invalid);
            }
        }

        /// <summary>
        /// Difficulty buttons follow StageDifficulty from Normal; a scenario difficulty opens once
        /// the one below it is cleared on this stage. Daily dungeons have one difficulty.
        /// </summary>
        private void updateDifficulties()
        {
            GUIDifficultyInfo[] difficulties = guiLinker.difficulties;
            for (int i = 0; i < difficulties.Length; i++)
            {
                StageDifficulty difficulty = (StageDifficulty)(i + 1);
                bool isEnabled;
                if (isDailyDungeon || _mapConfig == null)
                {
                    isEnabled = difficulty == StageDifficulty.Normal;
                }
                else if (difficulty == StageDifficulty.Normal)
                {
                    isEnabled = true;
                }
                else
                {
                    DataCode.Value lowerCode = SceneCode.makeSceneCode(_mapConfig.nation, _mapConfig.region, _mapConfig.stage, (StageDifficulty)i);
                    isEnabled = Singleton<Account>.instance.activeAvatar.isClearedStageBySceneCode(lowerCode);
                }
                difficulties[i].enable(isEnabled);
            }
        }

        private void updateParty()
        {
            var account = Singleton<Account>.instance;
            NormalParty party = Singleton<SupporterManager>.instance.getNormalParty(_currentParty);
            Supporter main = null;
            Supporter sub = null;
            if (party != null)
            {
                Supporter[] members = party.getMembers();
                main = members.Length > 0 ? members[0] : null;
                sub = members.Length > 1 ? members[1] : null;
            }

            SceneTemplate sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(_sceneCode);
            int recommendCP = (sceneTemplate != null) ? (int)sceneTemplate.recommendCP : 0;
            guiLinker.partyInfo.setInfo(account.activeAvatar, main, sub, recommendCP);
        }

        private void selectParty(PartyType partyType)
        {
            _currentParty = partyType;
            updateParty();
        }

        private void updatePetCautionAPFlag()
        {
            if (guiLinker.petCautionAP == null)
            {
                return;
            }
            bool isPetActivePointLow = false;
            if (Singleton<Account>.instance.mainPet != null)
                isPetActivePointLow |= Singleton<Account>.instance.mainPet.activePoint <= 3;
            if (Singleton<Account>.instance.subPet != null)
                isPetActivePointLow |= Singleton<Account>.instance.subPet.activePoint <= 3;
            guiLinker.petCautionAP.SetActive(isPetActivePointLow);
        }

        private void selectDifficulty(StageDifficulty difficulty)
        {
            // Only a scenario stage has difficulties to pick; the map's config follows the choice.
            if (_mapConfig == null || isDailyDungeon)
            {
                return;
            }
            _mapConfig.difficulty = difficulty;
            _sceneCode = _mapConfig.sceneCode;
            updateContents();
        }

        private void startBattle()
        {
            SceneTemplate sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(_sceneCode);
            if (sceneTemplate == null)
            {
                return;
            }

            bool useAutoSkill = guiLinker.autoSkillToggle.value;
            Singleton<Account>.instance.saveAutoSkill(autoValueType, useAutoSkill);

            // The start requests read the party selected on the account, so the choice made here
            // is applied first.
            Singleton<SupporterManager>.instance.selectNormalParty(_currentParty, null, "StageInfo");

            ContinuousBattleOption option = new ContinuousBattleOption();
            option.activated = false;
            option.difficulty = (int)SceneCode.getDifficulty(_sceneCode);
            option.useAutoSkill = useAutoSkill;

            if (isDailyDungeon)
            {
                MonoSingleton<GameManager>.instance.reqGameStartDaily(_dailyDungeonCode, option);
            }
            else
            {
                MonoSingleton<GameManager>.instance.reqGameStartNormal(_mapConfig, option);
            }
        }

        public void gevStart()
        {
            // Property limits first, then the inventory, before any request is sent.
            Singleton<Account>.instance.checkMaxAmountAllProperties(() =>
            {
                MonoSingleton<GameManager>.instance.checkFullInvenAndRun(startBattle);
            });
        }

        public void gevClose()
        {
            base.gameObject.SetActive(false);
        }

        public void gevDifficultyNormal()
        {
            selectDifficulty(StageDifficulty.Normal);
        }

        public void gevDifficultyHard()
        {
            selectDifficulty(StageDifficulty.Hard);
        }

        public void gevDifficultyVeryHard()
        {
            selectDifficulty(StageDifficulty.VeryHard);
        }

        public void gevSelectParty()
        {
            partySelectPopup.setPartyType(_currentParty);
            partySelectPopup.setSelectParty(new PartySelectPopupList.dSelectParty(selectParty));
            partySelectPopup.gevOpenFilterPopup();
        }

        public void gevSetParty()
        {
            if (!MonoSingleton<DialogMenuManager>.hasInstance())
            {
                return;
            }
            MonoSingleton<DialogMenuManager>.instance.openSupporter(_currentParty);
        }

        public void gevUseAutoSkill()
        {
            // Only reacts when the toggle was just turned on. Turning it off never warns.
            if (!guiLinker.autoSkillToggle.value)
            {
                return;
            }
            if (Singleton<Account>.instance.hasEnoughGold(PropertyTable.autoSkillCost))
            {
                return;
            }
            MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), (action) => guiLinker.autoSkillToggle.Set(false, true));
        }

        public void gevDialogEventToggle()
        {
            Singleton<AccountSettingManager>.instance.setting.showDialogEvent = guiLinker.dialogEventToggle.value;
            Singleton<AccountSettingManager>.instance.save(false);
        }

        /// <summary>
        /// Shows the tooltip of the monster in the pressed slot; the slot's root carries the
        /// index through its position in spawnMonsters.
        /// </summary>
        public void gevShowMonsterInfo(GameObject slot)
        {
            SceneTemplate sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(_sceneCode);
            GUIMonsterInfo[] spawnMonsters = guiLinker.spawnMonsters;
            for (int i = 0; i < spawnMonsters.Length; i++)
            {
                if (spawnMonsters[i].rootObject != slot)
                {
                    continue;
                }
                if (_monsterInfo == null)
                {
                    _monsterInfo = NGUITools.AddChild(base.gameObject, guiLinker.infoTooltipPrefab).GetComponent<MonsterInfoTooltip>();
                }
                _monsterInfo.setAndShow(sceneTemplate, i, slot.transform, guiLinker.tooltipOffset);
                return;
            }
        }

        public void gevHideMonsterInfo()
        {
            if (_monsterInfo != null)
            {
                _monsterInfo.setShow(false);
            }
        }
    }
}
