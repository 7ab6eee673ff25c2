/*
 * Shows one companion's detail view (3D model, stats, skills, role and grade status, and the
 * catalog reward) and lets the player preview other levels and grades. There are two ways in. open
 * shows an existing Supporter with browsing off. openInCatalog builds a preview Supporter from a
 * group code and grade, plus a filtered, sorted list that the prev/next buttons walk. Both end in
 * update, which refreshes every panel from _focusSupporter, and both load the model first because
 * update reads showWindow.loadedCharacter. The slider and the level buttons both go through
 * setCatalogLevel, and the grade buttons and back navigation re-enter openInCatalog with the
 * stored filter arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rs2
{
	public class DialogSupporterDetail : DialogBase
	{
		/// <summary>
		/// Serializable so the inspector can fill rewardLink; updateRewardContents drives all of
		/// these widgets together.
		/// </summary>
		[System.Serializable]
		struct GUICatalogReward
		{
			public UISprite itemIcon; 
			public UISprite itemBG;
			public UILabel rewardAmount;
			public UnityEngine.GameObject newFlag;
			public UnityEngine.GameObject receivableFx;
			public UnityEngine.GameObject complete;
			public UIButton rewardButton;
		}

		[UnityEngine.SerializeField] SupporterDetail guiLinker;
		[UnityEngine.SerializeField] GUICatalogReward rewardLink;
		/// <summary>
		/// 3D preview; its loadedCharacter feeds Supporter.updateStats, so a model must be loaded
		/// before update runs.
		/// </summary>
		[UnityEngine.SerializeField] ShowWindowAvatar showWindow;
		[UnityEngine.SerializeField] DialogSkillTooltip dialogSkillTooltip;

		/// <summary>
		/// Cached by setSupporterSkillInfo for the tooltip handlers; each is null when the
		/// supporter has no valid skill of that kind or the table lookup fails.
		/// </summary>
		SkillGroupTemplate comboTemplate;
		SkillGroupTemplate activeTemplate;
		SkillGroupTemplate passiveTempate;

		Supporter _focusSupporter;
		/// <summary>
		/// Set after a level button writes the slider value, so the next gevSetLevel call consumes
		/// the flag and returns instead of deriving the level again from the slider.
		/// </summary>
		bool setLevelByBtn = false;
		/// <summary>
		/// Last level passed to setCatalogLevel; openInCatalog reapplies it to each new preview
		/// supporter.
		/// </summary>
		int catalogLevel = 1;

		/// <summary>
		/// These five fields remember the last openInCatalog arguments so back navigation, grade
		/// changes and prev/next keep the same group, grade and filters. Invalid and Boundary mean
		/// "no filter".
		/// </summary>
		int _currentGroupCode;
		int _currentGrade;
		bool _forCatalog;
		ItemGrade.Value _filterGrade;
		RoleType.Value _filterRoleType;

		/// <summary>
		/// One NpcTemplate per owned supporter, always at its group's minimum grade, filtered and
		/// sorted; only prev/next navigation reads it.
		/// </summary>
		List<NpcTemplate> _supporters = new List<NpcTemplate>();

		/// <summary>
		/// Runs when gevClose hides the view, so a dialog that shows it over its own contents can
		/// restore them.
		/// </summary>
		public event Action closeEvent;

		public Supporter supporter { get { return _focusSupporter; } }
		/// <summary>
		/// Maps the slider's 0..1 onto levels 1..maxAvatarLevel. Example with maxAvatarLevel 60:
		/// value 0.5 gives (int)(0.5 * 59) + 1 = 30, and value 1 gives 60.
		/// </summary>
		public int supporterTempLevel { get { return (int)(guiLinker.levelSlider.value * (PropertyTable.maxAvatarLevel - 1)) + 1; } }

		#region UI 갱신
		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();
			// Initialises with the localized title before uiUpdate, both from DialogBase.
			init(L10n.getText("txt_ui_supporter_info"), gameObject);
			uiUpdate();
		}

		public override void onDeactivateDialogMenu ()
		{
			// Unloads the model, closes any tooltip and collapses the description panel so the
			// next activation starts clean.
			showWindow.unLoad();
			dialogSkillTooltip.close();
			gevCloseDescription();

			base.onDeactivateDialogMenu ();
		}

		public override void backFromOtherDialogMenu()
		{
			// Rebuilds from the stored catalog arguments, not from _focusSupporter, so returning
			// produces a fresh preview supporter with catalogLevel reapplied.
			openInCatalog(_currentGroupCode, _currentGrade, _forCatalog, _filterGrade, _filterRoleType);
			base.backFromOtherDialogMenu();
		}

		public void refresh()
		{ update(_focusSupporter); }

		#endregion

		#region 초기화
		/// <summary>
		/// Shows a given supporter with catalog mode off, which hides prev/next; filters reset and
		/// _supporters is left as it was. With null the field is still stored but nothing loads and
		/// the dialog stays inactive.
		/// </summary>
		public void open(Supporter supporter)
		{
			_focusSupporter = supporter;
			_forCatalog		= false;
			_filterGrade 	= ItemGrade.Value.Invalid;
			_filterRoleType = RoleType.Value.Boundary;

			if(_focusSupporter == null) return;

			showWindow.loadNpc(_focusSupporter.npcTemplate.npcCode, true, AllowEventType.AllRotation);

			update(_focusSupporter);

			gameObject.SetActive(true);
		}
		#endregion

		#region 도감
		/// <summary>
		/// Rebuilds the navigation list first, then records the arguments. minGrade -1 means "use
		/// the group's lowest grade". The preview Supporter comes from a protocol SupporterInfo
		/// carrying only npcCode, so any owned progress plays no part.
		/// </summary>
		public void openInCatalog(int characterGroupCode, int minGrade = -1, bool forCatalog = false, ItemGrade.Value filterGrade = ItemGrade.Value.Invalid, RoleType.Value filterRoleType = RoleType.Value.Boundary)
		{
			makeSupporterList(filterGrade, filterRoleType);

			_forCatalog 		= forCatalog;
			_filterGrade 		= filterGrade;
			_filterRoleType 	= filterRoleType;

			if(minGrade == -1)
				minGrade = ContentHelper.Supporter.getMinGrade(characterGroupCode);

			Rs2.Protocol.SupporterInfo supporterNet = new Protocol.SupporterInfo();
			// NpcCode.getDataCode combines group code and grade into the npc data code.
			supporterNet.npcCode = (uint)NpcCode.getDataCode(characterGroupCode, minGrade);

			_currentGroupCode 	= characterGroupCode;
			_currentGrade 		= minGrade;

			_focusSupporter = new Supporter(supporterNet);

			showWindow.loadNpc(_focusSupporter.npcTemplate.npcCode, true, AllowEventType.AllRotation);

			update(_focusSupporter);			
			// Reapplies the level last previewed, so changing grade or moving to another companion
			// keeps the previewed level; the first preview is at level 1.
			setCatalogLevel(catalogLevel);

			gameObject.SetActive(true);
		}
		#endregion

		void update(Supporter supporter)
		{
			// Stats are recomputed first because every label below reads avatarStats;
			// increasedStats is computed once and shared by the four text helpers.
			supporter.updateStats(showWindow.loadedCharacter, true, false);
			// NGUI colour markup: [F9D44F] colours the level prefix and [-] ends the colour.
			guiLinker.name.text = string.Format("[F9D44F]Lv{0}[-] {1}", supporter.currentLevel, supporter.name);
			guiLinker.descriptionLabel.text = L10n.getDataCodeDesc(supporter.dataCode);

			var increasedStats = supporter.avatarStats.increasedStats();

			ContentHelper.Avatar.getTextBasicAbility(supporter.avatarStats, increasedStats, guiLinker.characterBasicAbility);
			ContentHelper.Avatar.getTextAttackAbility(supporter.avatarStats, increasedStats, guiLinker.characterAttackAbility);
			ContentHelper.Avatar.getTextDefenceAbility(supporter.avatarStats, increasedStats, guiLinker.characterDefenceAbility);
			guiLinker.characterEtcAbility.text = ContentHelper.Avatar.getTextEtcAbility(supporter.avatarStats, increasedStats);

			// Reward, skills, status and navigation each depend only on the supporter and the
			// fields above, so their order does not matter among themselves.
			updateRewardContents(supporter);
			setSupporterSkillInfo(supporter);
			setSupporterStatusCatalog(supporter);
			updatePrevNextSupporterBtns(supporter);
		}

		void setSupporterStatusCatalog(Supporter supporter)
		{
			NpcTemplate npcTemplate = supporter.npcTemplate;

			guiLinker.statusController.SetActive(true);
			// groupIndex serves as the grade for both the grade text and the stars.
			guiLinker.roleSprite.spriteName  = ContentHelper.Supporter.getMarkByType(npcTemplate.roleType);
			guiLinker.roleLabel.text = string.Format("{0} {1}",SubRoleType.getString(npcTemplate.subRoleType),RoleType.getString(npcTemplate.roleType));
			guiLinker.gradeLabel.text = NpcCode.getGradeText(supporter.groupIndex);
			guiLinker.gradeStar.setGrade(25, supporter.groupIndex, false);
			guiLinker.elementLabel.text = ContentHelper.Etc.getElementName(npcTemplate.elementType, true);
			guiLinker.elementSprite.spriteName = Elements.getIconName(npcTemplate.elementType);
			guiLinker.mainWeapon.text = EquipType.getString(npcTemplate.mainWeaponUseType);
			guiLinker.subWeapon.text = EquipType.getString(npcTemplate.subWeaponUseType);
			guiLinker.supporterType.text = Colors.makeColorNGUIText(ContentHelper.Supporter.getTextByType(supporter.npcTemplate.roleType),ContentHelper.Supporter.getColorByType(supporter.npcTemplate.roleType));
		}

		/// <summary>
		/// All three skill slots follow one pattern: clear the icon and name and the cached
		/// template, then fill them only when the npc template has a valid skill code and the skill
		/// table finds it.
		/// </summary>
		void setSupporterSkillInfo(Supporter supporter)
		{
			// 액티브 스킬.
			activeTemplate = null;
			guiLinker.activeSkill.spriteName = string.Empty;
			guiLinker.activeName.text = string.Empty;

			if(DataCode.isValid(supporter.npcTemplate.getSupportersActiveSkill()))
			{
				activeTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(supporter.npcTemplate.getSupportersActiveSkill());

				if(activeTemplate != null)
				{
					KeyValue iconInfoActive = activeTemplate.getSkillIconInfo();
					Gui.setSprite(guiLinker.activeSkill, iconInfoActive);
					guiLinker.activeName.text = L10n.getDataCodeName(activeTemplate.skillGroupCode);
				}
			}

			// 콤보 스킬.
			comboTemplate = null;
			guiLinker.comboSkill.spriteName = string.Empty;
			guiLinker.comboName.text = string.Empty;

			if(DataCode.isValid(supporter.npcTemplate.getSupportersComboSkill()))
			{
				comboTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(supporter.npcTemplate.getSupportersComboSkill());

				if(comboTemplate != null)
				{
					KeyValue iconCombo = comboTemplate.getSkillIconInfo();
					Gui.setSprite(guiLinker.comboSkill, iconCombo);
					guiLinker.comboName.text = L10n.getDataCodeName(comboTemplate.skillGroupCode);
				}
			}

			// 패시브 스킬.
			passiveTempate = null;
			guiLinker.passiveSkill.spriteName = string.Empty;
			guiLinker.passiveName.text = string.Empty;

			if(DataCode.isValid(supporter.npcTemplate.getSupportersPassiveSkill()))
			{
				passiveTempate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(supporter.npcTemplate.getSupportersPassiveSkill());

				if(passiveTempate != null)
				{
					KeyValue iconInfoPassive = passiveTempate.getSkillIconInfo();

					Gui.setSprite(guiLinker.passiveSkill, iconInfoPassive);
					guiLinker.passiveName.text = L10n.getDataCodeName(passiveTempate.skillGroupCode);
				}
			}
		}

		/// <summary>
		/// Maps the npc's item grade to the catalog reward's item code and count from
		/// PropertyTable; any other grade yields Invalid and 0.
		/// </summary>
		void getRewardByGrade(DataCode.Value npcCode, out DataCode.Value rewardCode, out int rewardAmount)
		{
			ItemGrade.Value grade = NpcCode.getNpcGrade(npcCode);

			switch(grade)
			{
				case ItemGrade.Value.Normal:		rewardCode = PropertyTable.getDataCode("code.catalog.supporter.reward.normal"); 	 rewardAmount = (int)PropertyTable.getUint32("count.catalog.supporter.reward.normal"); break;
				case ItemGrade.Value.Legend: 		rewardCode = PropertyTable.getDataCode("code.catalog.supporter.reward.legend"); 	 rewardAmount = (int)PropertyTable.getUint32("count.catalog.supporter.reward.legend"); break;
				case ItemGrade.Value.Masterpiece: 	rewardCode = PropertyTable.getDataCode("code.catalog.supporter.reward.masterpiece"); rewardAmount = (int)PropertyTable.getUint32("count.catalog.supporter.reward.masterpiece"); break;
				case ItemGrade.Value.Artifact: 		rewardCode = PropertyTable.getDataCode("code.catalog.supporter.reward.artifact"); 	 rewardAmount = (int)PropertyTable.getUint32("count.catalog.supporter.reward.artifact"); break;
				case ItemGrade.Value.Mythic: 		rewardCode = PropertyTable.getDataCode("code.catalog.supporter.reward.mythic"); 	 rewardAmount = (int)PropertyTable.getUint32("count.catalog.supporter.reward.mythic"); break;
				default: 							rewardCode = DataCode.Value.Invalid; rewardAmount = 0; break; 
			}
		}

		/// <summary>
		/// Null blanks every reward widget and disables the button. Otherwise the reward is looked
		/// up on the group's minimum-grade template, so every grade of one group shows the same
		/// reward.
		/// </summary>
		void updateRewardContents(Supporter supporter)
		{
			if(supporter == null)
			{
				rewardLink.itemBG.spriteName = string.Empty;
				rewardLink.itemIcon.spriteName = string.Empty;
				rewardLink.rewardAmount.text = string.Empty;
				rewardLink.newFlag.SetActive(false);
				rewardLink.receivableFx.SetActive(false);
				rewardLink.complete.SetActive(false);
				rewardLink.rewardButton.isEnabled = false;
			}
			else
			{
				NpcTemplate npcTemp = supporter.npcTemplate;
				NpcTemplate convertedNpc = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(NpcCode.getDataCode(npcTemp.npcGroupCode, npcTemp.npcMinIndex));

				DataCode.Value rewardCode;
				int rewardAmount;
				getRewardByGrade(convertedNpc.npcCode, out rewardCode, out rewardAmount);
				ConsumableItemTemplate rewardItem = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(rewardCode);
				
				rewardLink.itemBG.spriteName = ContentHelper.Item.getGradeSpriteName(rewardCode);
				rewardLink.itemIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(rewardItem.entry.atlas_name);
				rewardLink.itemIcon.spriteName = rewardItem.entry.icon_name;
				rewardLink.rewardAmount.text = string.Format("X {0}",rewardAmount);

				// Keyed by group code, the same key gevReceiveCatalogReward claims with.
				Protocol.CatalogData cData = Singleton<Account>.instance.getSupporterCatalogData(convertedNpc.npcGroupCode);

				// With a catalog entry, a nonzero hasReward means claimable (flag, effect and
				// button on) and zero means already received (complete mark). With no entry, both
				// are false and only the reward icon shows.
				bool hasReward = cData == null ? false : 0 != cData.hasReward;
				bool received = cData == null ? false : 0 == cData.hasReward;
				rewardLink.newFlag.SetActive(hasReward);
				rewardLink.receivableFx.SetActive(hasReward);
				rewardLink.complete.SetActive(received);

				rewardLink.rewardButton.isEnabled = hasReward;
			}
		}

		/// <summary>
		/// Builds _supporters from Account.supporterValues; owned supporters sharing a group are
		/// not merged, and getIndex then finds the first of them.
		/// </summary>
		void makeSupporterList(ItemGrade.Value filterGrade, RoleType.Value filterRoleType)
		{
			_supporters.Clear();

			//보유 용병
			List<Supporter> supporters = Account.instance.supporterValues;

			int supporterCount = supporters.Count;

			for(int index = 0; index < supporterCount; ++index)
			{
				//`컨버팅
				NpcTemplate npcTemp = supporters[index].npcTemplate;
				int convertedNpcGroupCode = npcTemp.npcGroupCode;
				// Each owned supporter is replaced by its group's minimum grade, so the list and
				// navigation ignore the owned grade.
				int convertedNpcMinCode = ContentHelper.Supporter.getMinGrade(convertedNpcGroupCode);

				//`필터 
				if(filterGrade != 0)
				{ if (NpcCode.getNpcGrade(convertedNpcMinCode) != filterGrade) continue; }
				// The role filter reads the owned supporter's template, not the minimum-grade one.
				if(filterRoleType != RoleType.Value.Boundary)
				{ if (filterRoleType != npcTemp.roleType) continue; }

				DataCode.Value convertedNpcCode = NpcCode.getDataCode(convertedNpcGroupCode, convertedNpcMinCode);
				_supporters.Add(BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(convertedNpcCode));
			}

			_supporters.Sort(sortSupporters);
		}

		/// <summary>
		/// Returns 0 when the account has no catalog entry for the group, which sorts it with the
		/// already-received ones.
		/// </summary>
		byte hasSupporterCatalogReward(int supporterId)
		{
			Protocol.CatalogData catalogData = Account.instance.getSupporterCatalogData(supporterId);

			if(catalogData == null) return 0;

			return catalogData.hasReward;
		}

		/// <summary>
		/// Comparison for List.Sort: claimable first, then roleType ascending, then npcGroupIndex
		/// descending, then npcGroupCode descending. Example: lhs hasReward 0 and rhs 1 gives 1 - 0
		/// = 1, so rhs sorts ahead.
		/// </summary>
		int sortSupporters(NpcTemplate lhs, NpcTemplate rhs)
		{
			//`보상 받을 수 있는 얘들을 앞으로.
			int hasLhs = hasSupporterCatalogReward(lhs.npcGroupCode);
			int hasRhs = hasSupporterCatalogReward(rhs.npcGroupCode);
			int result = hasRhs - hasLhs;

			//`보상을 받을 수 없는 경우. (뉴뱃지 안붙은 아이들도 같은)
			if(result == 0)
			{
				//`soldier / magician
				result = (int)lhs.roleType - (int)rhs.roleType;
				
				if(result == 0)
				{
					//등급 순
					result = rhs.npcGroupIndex - lhs.npcGroupIndex;

					if(result == 0)
					{
						return rhs.npcGroupCode - lhs.npcGroupCode;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Linear search by group code, not by npc code, so a preview at any grade matches its
		/// minimum-grade entry. Returns -1 for null or no match.
		/// </summary>
		int getIndex(NpcTemplate supporter)
		{
			if(supporter == null) return -1;

			int index = 0;
			int listCount = _supporters.Count;

			while(index < listCount)
			{
				if(_supporters[index].npcGroupCode == supporter.npcGroupCode) return index;

				++index;
			}

			return -1;
		}

		/// <summary>
		/// The bounds check returns null for index ± 1 at either end, so callers can probe
		/// neighbours without checking first.
		/// </summary>
		NpcTemplate getSupporterTemplate(int index)
		{
			if(0 > index || index >= _supporters.Count) return null;

			return _supporters[index];
		}

		/// <summary>
		/// Buttons show only in catalog mode. If the current supporter is not in the list, the
		/// index is -1: prev tests -2 and stays disabled, while next tests 0 and is enabled
		/// whenever the list is non-empty.
		/// </summary>
		void updatePrevNextSupporterBtns(Supporter supporter)
		{
			if(!_forCatalog || supporter == null)
			{
				guiLinker.prevSupporterBtn.gameObject.SetActive(false);
				guiLinker.prevSupporterBtn.isEnabled = false;
				guiLinker.nextSupporterBtn.gameObject.SetActive(false);
				guiLinker.nextSupporterBtn.isEnabled = false;
				return;
			}

			int index = getIndex(supporter.npcTemplate);

			guiLinker.prevSupporterBtn.gameObject.SetActive(true);
			guiLinker.prevSupporterBtn.isEnabled = !(null == getSupporterTemplate(index - 1));
			guiLinker.nextSupporterBtn.gameObject.SetActive(true);
			guiLinker.nextSupporterBtn.isEnabled = !(null == getSupporterTemplate(index + 1));
		}

		/// <summary>
		/// Moves one step back in _supporters and reopens in catalog mode at that group's minimum
		/// grade with the same filters; openInCatalog rebuilds and re-sorts the list first.
		/// </summary>
		void updatePrevSupporter()
		{
			dialogSkillTooltip.close();

			NpcTemplate npcTemplate = getSupporterTemplate(getIndex(_focusSupporter.npcTemplate) - 1);

			if(npcTemplate == null) return;

			openInCatalog(NpcCode.getNpcGroupCode(npcTemplate.npcCode), -1, true, _filterGrade, _filterRoleType);
		}

		/// <summary>
		/// Same as updatePrevSupporter but one step forward.
		/// </summary>
		void updateNextSupporter()
		{
			dialogSkillTooltip.close();

			NpcTemplate npcTemplate = getSupporterTemplate(getIndex(_focusSupporter.npcTemplate) + 1);

			if(npcTemplate == null) return;

			openInCatalog(NpcCode.getNpcGroupCode(npcTemplate.npcCode), -1, true, _filterGrade, _filterRoleType);
		}
		
		#region Events

		/// <summary>
		/// Hides the view before raising closeEvent, so handlers see it already inactive.
		/// </summary>
		public void gevClose()
		{
			gameObject.SetActive(false);
			if (closeEvent != null)
				closeEvent();
		}
		
		/// <summary>
		/// The description button and window toggle as opposites; gevCloseDescription restores the
		/// default.
		/// </summary>
		public void gevOpenDescription()
		{
			guiLinker.descriptionBtn.SetActive(false);
			guiLinker.descriptionWindow.SetActive(true);
		}
		public void gevCloseDescription()
		{
			guiLinker.descriptionBtn.SetActive(true);
			guiLinker.descriptionWindow.SetActive(false);
		}
		/// <summary>
		/// The combo tooltip always shows supporter level 1 and skill level 1.
		/// </summary>
		public void gevOpenComboSkillTooltip()
		{ dialogSkillTooltip.displaySupporterSkill(SkillCategory.Value.Combo, comboTemplate, 1, 1); }
		/// <summary>
		/// Uses the focused supporter's own active skill level when it has an active skill,
		/// otherwise 1.
		/// </summary>
		public void gevOpenActiveSkillTooltip()
		{
			int skillLevel = 1;

			if(_focusSupporter != null)
				skillLevel = _focusSupporter.activeSkill == null ? 1 : _focusSupporter.activeSkill.level;

			int supporterLevel = _focusSupporter == null ? 1 : _focusSupporter.currentLevel;

			dialogSkillTooltip.displaySupporterSkill(SkillCategory.Value.Active, activeTemplate, supporterLevel, skillLevel);
		}
		public void gevOpenPassiveSkillTooltip()
		{
			int supporterLevel = _focusSupporter == null ? 1 : _focusSupporter.currentLevel;

			dialogSkillTooltip.displaySupporterSkill(SkillCategory.Value.Passive, passiveTempate, supporterLevel, 1);
		}
		/// <summary>
		/// Skips exactly once after a button-driven slider change; otherwise it applies the same
		/// slider-to-level mapping as supporterTempLevel.
		/// </summary>
		public void gevSetLevel()
		{
			if(setLevelByBtn == true)
			{
				setLevelByBtn = false;
				return;
			}

			int curLevel = (int)(guiLinker.levelSlider.value * (PropertyTable.maxAvatarLevel - 1)) + 1;

			setCatalogLevel(curLevel);
		}
		public void gevLevelUp()
		{
			// Stops at maxAvatarLevel. The slider is written after the level changes, e.g. level
			// 30 of 60 gives 29 / 59 ≈ 0.49.
			if(_focusSupporter.currentLevel >= PropertyTable.maxAvatarLevel) return;

			setCatalogLevel(_focusSupporter.currentLevel + 1);

			setLevelByBtn = true;

			guiLinker.levelSlider.value = (_focusSupporter.currentLevel - 1)/(PropertyTable.maxAvatarLevel - 1.0f);
		}
		public void gevLevelDown()
		{
			// Stops at level 1 and mirrors gevLevelUp, including setting setLevelByBtn before
			// writing the slider.
			if(_focusSupporter.currentLevel <= 1) return;

			setCatalogLevel(_focusSupporter.currentLevel - 1);

			setLevelByBtn = true;

			guiLinker.levelSlider.value = (_focusSupporter.currentLevel - 1)/(PropertyTable.maxAvatarLevel - 1.0f);
		}
		/// <summary>
		/// Stores the level, then sets the supporter's experience to one below maxExp of that
		/// level's ExpTable row, and re-renders everything through update.
		/// </summary>
		void setCatalogLevel(int level)
		{
			catalogLevel = level;

			ExpTemplate expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplate(catalogLevel);

			_focusSupporter.initExp(expTemplate.maxExp - 1);

			update(_focusSupporter);
		}
		public void gevGradeUp()
		{
			// Grade changes stay within the group's minimum and maximum grades from
			// ContentHelper.Supporter.
			if(_focusSupporter.groupIndex >= ContentHelper.Supporter.getMaxGrade(NpcCode.getNpcGroupCode(_focusSupporter.dataCode))) return;

			setCatalogGrade(_focusSupporter.groupIndex + 1);
		}
		public void gevGradeDown()
		{
			if(_focusSupporter.groupIndex <= ContentHelper.Supporter.getMinGrade(NpcCode.getNpcGroupCode(_focusSupporter.dataCode))) return;

			setCatalogGrade(_focusSupporter.groupIndex - 1);
		}
		/// <summary>
		/// Ignores the current grade. Otherwise it reopens the same group at the new grade, which
		/// creates a new preview supporter and reapplies catalogLevel.
		/// </summary>
		void setCatalogGrade(int grade)
		{
			if(_focusSupporter.groupIndex == grade) return;
			openInCatalog(NpcCode.getNpcGroupCode(_focusSupporter.dataCode), grade, _forCatalog, _filterGrade, _filterRoleType);
		}
		/// <summary>
		/// Passes the npc code of the grade currently shown.
		/// </summary>
		public void gevOpenUnitforum()
		{ MonoSingleton<Four33UnitForum>.instance.open(_focusSupporter.npcTemplate.npcCode, UnitforumType.Supporter); }
		/// <summary>
		/// Claims the catalog reward for the focused group on the server. On failure the session's
		/// error action gets the retry callback. On success it shows a message, marks the reward
		/// received on the account, refreshes the reward widgets so the button turns off, and calls
		/// updateGameInfoPost.
		/// </summary>
		public void gevReceiveCatalogReward()
		{
			NpcTemplate npcTemp = _focusSupporter.npcTemplate;
			int supporterId = npcTemp.npcGroupCode;

			MonoSingleton<SessionManager>.instance.getSupporterCatalogReward(Account.instance.id, supporterId, (requestResultCode, result, retryCallback) =>
			{
				if(! SessionManager.isOK(requestResultCode))
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
					return;
				}

				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_received_catalog_reward"),ContentHelper.Item.getItemName(npcTemp.npcCode)), null);
				Account.instance.updateReceivedCatalogRewerd(supporterId);
				updateRewardContents(_focusSupporter);
				updateGameInfoPost();
			});
		}
		/// <summary>
		/// Event-bound wrappers for the prev/next buttons.
		/// </summary>
		public void gevPrevSupporter()
		{ updatePrevSupporter(); }
		public void gevNextSupporter()
		{ updateNextSupporter(); }
		#endregion
	}
}
