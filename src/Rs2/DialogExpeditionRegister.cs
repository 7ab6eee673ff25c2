/*
 * Builds the quick-registration dialog, where the player picks an expedition region and a set of
 * characters or supporters and then sends them out. Region and character grids are rebuilt from
 * account and table data and sorted with comparers that read state cached on the templates and
 * characters. Picking a card adds it to _selectCharacter and to the selected grid, which stay in
 * step by index, and also refreshes a panel of projected time, rates and rewards for the current
 * region. Sending runs a coroutine that registers each picked character with the server, one
 * request at a time, then closes the dialog and opens the expedition list. Changing the region
 * clears the picks because every projection depends on _curSelectRegion.
 */
using UnityEngine;

namespace Rs2
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System;

	// 탐험등록.(빠른 편성)
	public class DialogExpeditionRegister : DialogBase
	{
		#region SerializeField
		
		[SerializeField]
		GUIExpeditionRegister guiExpedition;

		[SerializeField]
		GUISelectAvatarInfo guiSelectInfo;

		[SerializeField]
		GUIExpeditionRegionInfo guiRegionInfo;
		
		[SerializeField]
		GridController regionGridController;
		
		[SerializeField]
		UIScrollView regionScrollView;

		[SerializeField]
		GridController characterGridController;

		[SerializeField]
		UIScrollView characterScrollView;		

		[SerializeField]
		GridController selectedGridController;

		[SerializeField]
		UIScrollView selectedScrollView;

		[SerializeField]
		GameObject regionInfoPopup;

		[SerializeField]
		GameObject regionSelectAvatarInfo;

		#endregion

		//내가 클리어한 탐험구역.
		DataCode.Value clearedExpeditionCode = default;

		/// <summary>
		/// Picked characters, in the same order as the rows in selectedGridController, so that one
		/// index removes from both.
		/// </summary>
		List<AvatarBase> _selectCharacter = new List<AvatarBase>();
		List<ExpeditionRegionItem> _regionList = new List<ExpeditionRegionItem>();
		/// <summary>
		/// Region that selection, projections and registration requests all use; set on first draw
		/// by updateRegion(true).
		/// </summary>
		ExpeditionTemplate _curSelectRegion;

		/// <summary>
		/// Starts false, so regions are first listed by level in descending order.
		/// </summary>
		bool _isAscending;

		/// <summary>
		/// Defaults to the first enum member, Supporters, so the supporter list is drawn on
		/// opening.
		/// </summary>
		TabType _currentTabType;

		/// <summary>
		/// Running expeditions plus pending picks; selectCharacter and setExpeditionCount both
		/// measure it against a cap of 10.
		/// </summary>
		private int expeditionCount
		{
			get { return _selectCharacter.Count + Account.instance.expeditions.Count; }
		}

		//init.
		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			init(L10n.getText(L10n.Key.txt_ui_title_reg_expedition), gameObject);

			// Runs before the grids are rebuilt so no selection from an earlier opening is carried
			// into the new cards.
			resetExpeditionRegister();
			updateContent();
			setExpeditionCount();
		}

		//컨텐츠를 초기화 합니다.
		void updateContent()
		{
			// Passing true makes the first sorted region the current one.
			updateRegion(true);
			updateCharacter();
		}

		//탐험할 지역을 그립니다.
		void updateRegion(bool isFirstSelect = false)
		{
			List<ExpeditionTemplate> regionTable = new List<ExpeditionTemplate>();

			int index;
			// True only for the first pass of the loop: the first sorted row is forced selected
			// and becomes _curSelectRegion, after which later rows are matched against it.
			bool update_selected = isFirstSelect;

			ExpeditionTemplate expeditionTemplate;
			bool isOpened;
			bool isSelected;

			regionGridController.removeAllItem();
			_regionList.Clear();

			// The arrow is flipped vertically while the order is descending and left as is when
			// ascending.
			guiRegionInfo.sortArrow.flip = (_isAscending == false ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing);

			regionTable.AddRange(BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.templates);

			#region Sorting
			
			// Open regions come before locked ones, and each group is ordered by level in the
			// current direction.
			regionTable.Sort(sortRegion);
			#endregion

			for(index = 0; index < regionTable.Count; index++)
			{
				expeditionTemplate = regionTable[index];

				isOpened = isOpenedRegion(expeditionTemplate);
				isSelected = (_curSelectRegion == expeditionTemplate);

				addRegion(expeditionTemplate, isOpened, (update_selected ? true : isSelected));

				if(update_selected)
				{
					_curSelectRegion = expeditionTemplate;
					update_selected = false;
				}
			}

			regionGridController.reposition();
		}

		bool isOpenedRegion(ExpeditionTemplate template)
		{
			// A zero code is taken as not yet computed, so the cleared code is built from the
			// account once and then reused on later calls.
			if (clearedExpeditionCode == 0)
			{
				clearedExpeditionCode = ExpeditionCode.makeExpeditionCode(Account.instance.clearedRegion);
			}

			if (DataCode.isValid(clearedExpeditionCode) == false)
				return false;

			// A region counts as open when its code does not exceed the highest cleared code.
			return template.expeditionCode <= clearedExpeditionCode;
        }

		//지역 리스트 정렬.
		int sortRegion(ExpeditionTemplate lhs, ExpeditionTemplate rhs)
		{
			bool lhsOpened = isOpenedRegion(lhs);
			bool rhsOpened = isOpenedRegion(rhs);

			if (lhsOpened == rhsOpened)
			{
				return _isAscending? ascendingSort(lhs, rhs): descendingSort(lhs, rhs);
			}
			else
			{
				// A mixed pair puts the open template first: lhs open and rhs locked returns -1,
				// the reverse returns 1.
				if (rhsOpened == true)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
		}

		//오름차순 정렬.
		int ascendingSort(ExpeditionTemplate lhs, ExpeditionTemplate rhs)
		{
			if (lhs.entry.level < rhs.entry.level)
			{
				return -1;
			}
			else if (lhs.entry.level > rhs.entry.level)
			{
				return 1;
			}

			return 0;
		}

		//내림차순 정렬.
		int descendingSort(ExpeditionTemplate lhs, ExpeditionTemplate rhs)
		{
			if (lhs.entry.level > rhs.entry.level)
			{
				return -1;
			}
			else if (lhs.entry.level < rhs.entry.level)
			{
				return 1;
			}

			return 0;
		}

		//지역 리스트에 아이템을 추가합니다.
		void addRegion(ExpeditionTemplate expeditionTemplate, bool isOpened, bool select)
		{
			// Each row subscribes to selectRegion and helpClick, and the grid is emptied on every
			// rebuild.
			GameObject go = regionGridController.addItem();
			ExpeditionRegionItem script = go.GetComponent<ExpeditionRegionItem>();

			script.set(expeditionTemplate, isOpened, select);
			_regionList.Add(script);

			script.eventSelected += selectRegion;
			script.eventHelpClicked += helpClick;
		}

		//탭을 선택합니다.
		void selectTab(TabType type)
		{
			// Choosing the active tab again does nothing, so the list is not redrawn.
			if(_currentTabType == type)
			{
				return;
			}

			_currentTabType = type;

			updateCharacter();
		}

		//캐릭터, 추모용병 리스트를 초기화 합니다.
		void updateCharacter()
		{
			// Only the displayed grid is rebuilt; _selectCharacter is kept, and addCharacterItem
			// marks the picked cards again.
			characterGridController.removeAllItem();

			switch(_currentTabType)
			{
				case TabType.Supporters:
				updateSupporter();
				break;

				case TabType.Avatars:
				updateAvatar();
				break;
			}
		}

		//캐릭터 정렬 & 갱신.
		void updateAvatar()
		{
			Account account = Account.instance;
			List<Avatar> avatars;
			int index;
			int count;

			Avatar avatar;
			avatars = account.avatars;

			count = avatars.Count;
			// isInExpedition is called here for its side effect of storing the flag on each
			// avatar, which sortAvatars reads; the result is discarded.
			for(index = 0; index < count; index++)
			{
				isInExpedition(avatars[index]);
			}

			#region Sorting

			// Sorts the list returned by account.avatars in place.
			avatars.Sort(sortAvatars);
			#endregion

			for(index = 0; index < avatars.Count; index++)
			{
				avatar = avatars[index];

				addCharacterItem(avatar);
			}

			characterGridController.reposition();
			characterScrollView.ResetPosition();
		}

		//캐릭터 정렬 알고리즘.
		int sortAvatars(Avatar lhs, Avatar rhs)
		{
			int lhsLevel, rhsLevel;

			// Avatars not on an expedition come first; after that a higher currentLevel comes
			// first and name breaks ties.
			if (lhs.isInExpedition == true && rhs.isInExpedition == false)
			{
				return 1;
			}
			else
			{
				lhsLevel = lhs.currentLevel;
			}

			if (rhs.isInExpedition == true && lhs.isInExpedition == false)
			{
				return -1;
			}
			else
			{
				rhsLevel = rhs.currentLevel;
			}

			if (lhsLevel > rhsLevel)
			{
				return -1;
			}
			else if (lhsLevel < rhsLevel)
			{
				return 1;
			}
			else
			{
				return lhs.name.CompareTo(rhs.name);
			}
		} 

		//서포터 리스트를 정렬 & 갱신 합니다.
		void updateSupporter()
		{
			Account account = Account.instance;
			List<Supporter> supporters;
			int index;
			int count;

			Supporter supporter;
			supporters = account.supporterValues;

			count = supporters.Count;
			// Caches each supporter's expedition flag before sorting, in the same way as
			// updateAvatar.
			for (index = 0; index < count; index++)
			{
				isInExpedition(supporters[index]);
			}

			#region Sorting

			supporters.Sort(sortSupporters);
			#endregion

			for (index = 0; index < supporters.Count; index++)
			{
				supporter = supporters[index];

				addCharacterItem(supporter);
			}

			characterGridController.reposition();
			characterScrollView.ResetPosition();
		}

		//캐릭터 아이템을 추가합니다.
		void addCharacterItem(AvatarBase avatarBase)
		{
			GameObject go;
			ExpeditionSelectCardGridItem script;
			int index;

			go = characterGridController.addItem();
			script = go.GetComponent<ExpeditionSelectCardGridItem>();
			script.setAvatarCard(avatarBase);
			// Cards of characters already on an expedition are shown blocked.
			script.setBlock(isInExpedition(avatarBase));

			script.eventClicked += selectCharacter;

			// Picks are matched by dataCode, so a card rebuilt after a tab switch or list refresh
			// is shown selected again.
			for (index = 0; index < _selectCharacter.Count; index++)
			{
				if (_selectCharacter[index].dataCode == avatarBase.dataCode)
				{
					script.setSelect(true);
				}
			}
		}

		//이미 탐험에 등록된 캐릭터인지 확인.
		bool isInExpedition(AvatarBase avatarBase)
		{
			// A character is busy when an expedition record carries its nonzero avatar id, or an
			// NPC code whose group code matches its own dataCode's group code.
			List<Rs2.Protocol.ExpeditionInfo> infoList = Account.instance.expeditions;
			int index;
			int count;

			Rs2.Protocol.ExpeditionInfo info;

			count = infoList.Count;
			for (index = 0; index < count; index++)
			{
				info = infoList[index];

				if (info.avatarId != 0 && avatarBase.id == info.avatarId)
				{
					// The flag is stored on the character as well as returned, so the sort
					// comparers can read it without searching again.
					avatarBase.isInExpedition = true;
					return true;
				}

				if (DataCode.isValid(info.npcDataCode))
				{
					if (NpcCode.getNpcGroupCode(avatarBase.dataCode) == NpcCode.getNpcGroupCode(info.npcDataCode))
					{
						avatarBase.isInExpedition = true;
						return true;
					}
				}
			}

			avatarBase.isInExpedition = false;
			return false;
		}

		//서포터 정렬 알고리즘.
		int sortSupporters(Supporter lhs, Supporter rhs)
		{
			int lhsLevel, rhsLevel;
			int lhsIndex, rhsIndex;

			MonsterGrade.Value lhsGrade;
			MonsterGrade.Value rhsGrade;

			// Order is: free before busy, then higher level, higher groupIndex, higher monster
			// grade, and finally name.
			if (lhs.isInExpedition == false && rhs.isInExpedition == true)
			{
				return -1;
			}
			else if (lhs.isInExpedition == true && rhs.isInExpedition == false)
			{
				return 1;
			}

			lhsLevel = lhs.currentLevel;
			rhsLevel = rhs.currentLevel;

			if (lhsLevel > rhsLevel)
			{
				return -1;
			}
			else if (lhsLevel < rhsLevel)
			{
				return 1;
			}

			lhsIndex = lhs.groupIndex;
			rhsIndex = rhs.groupIndex;

			if (lhsIndex > rhsIndex)
			{
				return -1;
			}
			else if (lhsIndex < rhsIndex)
			{
				return 1;
			}

			lhsGrade = lhs.npcTemplate.monsterGrade;
			rhsGrade = rhs.npcTemplate.monsterGrade;

			if (lhsGrade > rhsGrade)
			{
				return -1;
			}
			else if (lhsGrade < rhsGrade)
			{
				return 1;
			}

			return lhs.name.CompareTo(rhs.name);
		}

		//선택된 캐릭터 리스트에 추가합니다.
		void addSelectCharacter(AvatarBase avatarBase)
		{
			GameObject go;
			ExpeditionSelectListGridItem script;
			ExpeditionEffectStats stat;
			float successRate;

			// Appends a row whose index matches the character's position in _selectCharacter.
			go = selectedGridController.addItem(true);
			script = go.GetComponent<ExpeditionSelectListGridItem>();

			script.setAvatarCard(avatarBase);

			stat = analyzeExpeditionEffectStats(avatarBase);

			// The row shows the rate for the current region, including the bonus from the
			// character's expedition passives.
			successRate = getExpeditionSuccessRate(avatarBase.currentLevel, stat.successRate);
			script.setSuccessRate(successRate);
		}

		//탐험 등록창을 초기화 합니다.
		void resetExpeditionRegister()
		{
			int index;
			ExpeditionSelectCardGridItem script;

			// Clears the picks, empties the selected grid, unmarks every character card and hides
			// the detail panel; selectRegion calls it because all projections depend on the
			// region.
			_selectCharacter.Clear();
			selectedScrollView.ResetPosition();
			selectedGridController.removeAllItem();

			for (index = 0; index < characterGridController.getItemCount(); index++)
			{
				script = characterGridController.getItemObject(index).GetComponent<ExpeditionSelectCardGridItem>();

				// Grid entries without the card component are skipped.
				if(script == null)
				{	
					continue;
				}

				script.setSelect(false);
			}

			regionSelectAvatarInfo.SetActive(false);
		}

		//탐험 등록수 texts.
		void setExpeditionCount()
		{
			// The cap of 10 matches the check in selectCharacter.
			guiExpedition.expeditionCount.text = string.Format("{0} / {1}", expeditionCount, 10);
		}

		//탐험 진행에 대한 정보를 불러옵니다.
		void setExpeditionSelectInfo(AvatarBase avatarBase)
		{
			ExpeditionEffectStats stat;
			StringBuilder bonusInfo;

			Schemas.expedition_t value;
			long time;
			uint hour, min;
			string timeInfo = string.Empty;
			float successRate, eventRate;
			long expGain;
			uint gainGoldValue;

			guiSelectInfo.characterLevel.text = string.Format("Lv{0}", avatarBase.currentLevel);
			guiSelectInfo.characterName.text = avatarBase.name;
			guiSelectInfo.characterCard.setAvatarCard(avatarBase, false, PartyType.None, true);
			guiSelectInfo.characterCard.enableLevelLabel(false);
			guiSelectInfo.expBar.initialize(avatarBase);

			stat = analyzeExpeditionEffectStats(avatarBase);

			guiSelectInfo.regionName.text = L10n.getDataCodeName(_curSelectRegion.expeditionCode);

			bonusInfo = new StringBuilder();

			value = _curSelectRegion.entry;

			time = value.time;

			// Time is shortened by the reduction rate; for example 5400 s with a rate of 0.1 loses
			// 540 s and becomes 4860 s.
			if (stat.timeDownRate != 0)
			{
				time -= Stats.toInteger(value.time * stat.timeDownRate);
			}

			// Whole hours plus rounded leftover minutes: 4860 s gives 1 h and round(1260/60) = 21
			// min.
			hour = (uint)time / 3600;			
			min = (uint)Mathf.RoundToInt((time % 3600) / 60f);

			timeInfo = string.Format(L10n.getText(L10n.Key.txt_ui_time_type_01), hour, min);
			// Because decreaseIsBetter is set, a positive time reduction is shown with a down
			// arrow.
			bonusInfo.Append(getBonusRate(L10n.getText(L10n.Key.txt_ui_expedition_expedition_time), timeInfo, stat.timeDownRate, decreaseIsBetter: true));
			bonusInfo.AppendLine();

			successRate = getExpeditionSuccessRate(avatarBase.currentLevel, stat.successRate);

			timeInfo = string.Format("{0:F2}%", successRate);
			bonusInfo.Append(getBonusRate(L10n.getText(L10n.Key.txt_ui_expedition_success_rate), timeInfo, stat.successRate));
			bonusInfo.AppendLine();

			eventRate = getExpeditionEventSuccessRate(avatarBase.currentLevel, stat.eventRate);

			timeInfo = string.Format("{0:F2}%", eventRate);
			bonusInfo.Append(getBonusRate(L10n.getText(L10n.Key.txt_ui_expedition_event_rate), timeInfo, stat.eventRate));
			bonusInfo.AppendLine();

			expGain = value.clear_exp;

			// Only positive exp or gold bonus rates are added to the base reward, for example 1000
			// exp at a rate of 0.2 adds 200.
			if (stat.completeExpRate > 0)
			{
				expGain += Stats.toInteger(expGain * stat.completeExpRate);
			}

			timeInfo = string.Format("{0:N0}", L10n.toIntString(expGain));
			bonusInfo.Append(getBonusRate(L10n.getText(L10n.Key.txt_ui_exp_gain), timeInfo, stat.completeExpRate));
			bonusInfo.AppendLine();

			gainGoldValue = value.clear_gold;

			if (stat.getGoldRate > 0)
			{
				gainGoldValue += (uint) Stats.toInteger(gainGoldValue * stat.getGoldRate);
			}

			timeInfo = string.Format("{0:N0}", L10n.toIntString(gainGoldValue));
			bonusInfo.Append(getBonusRate(L10n.getText(L10n.Key.txt_ui_gold_gain), timeInfo, stat.getGoldRate));

			guiSelectInfo.characterBonusInfo.text = bonusInfo.ToString();
			regionSelectAvatarInfo.SetActive(true);
		}

		//탐험 진행 시 적용될 효과를 분석합니다.
		private ExpeditionEffectStats analyzeExpeditionEffectStats(AvatarBase avatarBase)
		{
			// Adds up the buff effects of the character's passive skills into one stats object,
			// used for both the panel and the row success rate.
			ExpeditionEffectStats stats = new ExpeditionEffectStats();

			Skill[] skills = avatarBase.passiveSkills;

			int index;
			Skill skill;
			bool effectIsPositive;
			BuffTemplate template;

			for(index = 0; index < skills.Length; index++)
			{
				skill = skills[index];

				// Only passive slots 10 through 14 are counted; all other slots and empty slots
				// are skipped.
				if(index < 10 || index >= 15)
				{
					continue;
				}

				if(skill == null)
				{
					continue;
				}

				effectIsPositive = true;
				template = skill.passiveSkillTemplate.buffTemplate;

				EffectScriptManager.instance.analyzeBuffEffects(stats, template, skill.level, effectIsPositive);
			}

			return stats;
		}

		//지역에 대한 탐험 성공률을 계산합니다.
		private float getExpeditionSuccessRate(int avatarLevel, float extraOffset)
		{
			// Each level that the region is above the character costs 3 points, and extraOffset
			// adds directly: region 30, avatar 25 and offset 0 gives (1 - 0.15) * 100 = 85.
			float calculatedRate = (1f - ((_curSelectRegion.entry.level - avatarLevel) * 0.03f) + extraOffset) * 100f;

			// The result is kept within 5 to 100; avatar 40 in a level-30 region gives 130, which
			// is cut to 100.
			if(calculatedRate < 5f)
			{
				calculatedRate = 5f;
			}

			if(100f < calculatedRate)
			{
				calculatedRate = 100f;
			}

			return calculatedRate;
		}

		//지역에 대한 특수 이벤트 성공률을 계산합니다.
		private float getExpeditionEventSuccessRate(int avatarLevel, float extraOffset)
		{
			// Same formula and 5 to 100 limits as getExpeditionSuccessRate, checking the upper
			// bound first.
			float calculatedRate = (1f - ((_curSelectRegion.entry.level - avatarLevel) * 0.03f) + extraOffset) * 100f;

			if(100f < calculatedRate)
			{
				calculatedRate = 100f;
			}
			else if(calculatedRate < 5f)
			{
				calculatedRate = 5f;
			}

			return calculatedRate;
		}

		//보너스 수치를 표시할 문자열을 만듭니다.
		private string getBonusRate(string infoTitle, string infoText, float rate, bool decreaseIsBetter = false)
		{
			float percent;
			bool isIncrease;
			string arrow;

			// A zero rate gives plain "title : text"; otherwise the absolute percent and an arrow
			// are appended, for example 0.1 gives "text ▲10%".
			if (rate != 0f)
			{
				percent = rate * 100f;
				isIncrease = percent > 0f;

				if (percent <= 0f)
				{
					percent = -percent;
				}

				// Colour follows the sign of the rate and the arrow direction follows
				// decreaseIsBetter, so a positive time reduction shows ▼ in the upper colour.
				if (isIncrease)
				{
					arrow = (decreaseIsBetter ? "▼" : "▲");
					infoText = Colors.makeColorNGUIText(string.Format("{0} {1}{2}%", infoText, arrow, percent), Colors.itemUpper);
				}
				else
				{
					arrow = (decreaseIsBetter ? "▲" : "▼");
					infoText = Colors.makeColorNGUIText(string.Format("{0} {1}{2}%", infoText, arrow, percent), Colors.itemLower);
				}
			}

			return string.Format("{0} : {1}", infoTitle, infoText);
		}

		//지역을 선택합니다.
		void selectRegion(ExpeditionTemplate expeditionTemplate)
		{
			int index;

			// Clicking the current region keeps the picks; any other region clears them through
			// resetExpeditionRegister.
			if(_curSelectRegion == expeditionTemplate)
			{
				return;
			}

			for(index = 0; index < _regionList.Count; index++)
			{
				// Focus is cleared on every row; this method does not set focus on the new region.
				_regionList[index].setFocus(false);
			}

			_curSelectRegion = expeditionTemplate;

			resetExpeditionRegister();
		}
		
		//지역 helper 버튼 클릭.
		void helpClick(ExpeditionTemplate expeditionTemplate)
		{
			Schemas.expedition_t value;
			StringBuilder builder;

			uint hour;
			uint min;

			string timeInfo;

			if (expeditionTemplate == null)
				return;

			value = expeditionTemplate.entry;

			guiRegionInfo.regionImage.mainTexture = ResourceManager.instance.loadExpeditionTexture(value.icon);

			guiRegionInfo.regionName.text = L10n.getDataCodeName(expeditionTemplate.expeditionCode);
			guiRegionInfo.regionDesc.text = L10n.getDataCodeDesc(expeditionTemplate.expeditionCode);

			builder = new StringBuilder();

			builder.AppendFormat("{0} : Lv{1}", L10n.getText(L10n.Key.txt_ui_title_recommend_level), value.level);
			builder.AppendLine();
			builder.AppendFormat("{0} : {1:N0}", L10n.getText(L10n.Key.txt_ui_exp), value.clear_exp);

			builder.AppendLine();
			builder.AppendFormat("{0} : {1:N0}", L10n.getText(L10n.Key.txt_ui_gold), value.clear_gold);

			guiRegionInfo.leftInfo.text = builder.ToString();

			builder.Length = 0;

			hour = (uint)value.time / 3600;
			// Minutes here are truncated, not rounded: 5430 s gives 1 h 30 min.
			min = (uint)value.time / 60 % 60;

			// The time format string is built first, and its placeholders are then filled with
			// hour and minute.
			timeInfo = string.Format("{0}: {1}", L10n.getText(L10n.Key.txt_ui_expedition_expedition_time), L10n.getText(L10n.Key.txt_ui_time_type_01));
			builder.AppendFormat(timeInfo, hour, min);
			builder.AppendLine();
			// event_ratio is shown multiplied by 100 as a percent.
			builder.AppendFormat("{0} : {1}%", L10n.getText(L10n.Key.txt_ui_expedition_event_rate), value.event_ratio * 100);
			guiRegionInfo.rightInfo.text = builder.ToString();

			regionInfoPopup.SetActive(true);
		}

		//캐릭터를 선택합니다.
		void selectCharacter(ExpeditionSelectCardGridItem item)
		{
			int selectIndex;
			int index;

			// The cap is checked only when adding a pick; removing a pick is always allowed.
			if (expeditionCount >= 10 && item.isSelected == false)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText(L10n.Key.txt_ui_expedition_maxregist), null);
				return;
			}

			// The card's selection flips before the list changes; the list decides whether this is
			// an add or a removal.
			item.setSelect(!item.isSelected);

			if(_selectCharacter.Contains(item.avatarBase) == true)
			{
				selectIndex = -1;

				for(index = 0; index < _selectCharacter.Count; index++)
				{
					if(_selectCharacter[index] == item.avatarBase)
					{
						selectIndex = index;
						break;
					}
				}

				if(0 <= selectIndex && selectIndex < _selectCharacter.Count)
				{
					// Removing at the same index from both the grid and the list keeps the row
					// order in step with _selectCharacter.
					selectedGridController.removeAt(selectIndex);
					_selectCharacter.RemoveAt(selectIndex);
				}
			}
			else
			{
				_selectCharacter.Add(item.avatarBase);

				addSelectCharacter(item.avatarBase);
			}

			setExpeditionCount();
			// The detail panel shows the character just clicked, whether it was picked or
			// unpicked.
			setExpeditionSelectInfo(item.avatarBase);
		}

		//탐험 등록 요청.
		IEnumerator reqExpedition()
		{
			Account account = Account.instance;
			string waitFormat = L10n.getText(L10n.Key.txt_msg_waiting_expedition);
			string waitMessage;

			bool receive = false;

			//추모용병/캐릭터 등록 순서.
			for(int i = 0; i < _selectCharacter.Count; i++)
			{
				receive = false;
				waitMessage = string.Format(waitFormat, i, _selectCharacter.Count);

				// Characters with an NPC data code are sent as supporters by dataCode; all others
				// are sent as avatars by id.
				if(DataCode.getCodeType(_selectCharacter[i].dataCode) == CodeType.Value.Npc)
				{
					MonoSingleton<SessionManager>.instance.startExpeditionSupporter(account.id
						, _curSelectRegion.expeditionCode, _selectCharacter[i].dataCode, waitMessage, (requestResultCode, value, retryCallback) =>
						{
							if (!SessionManager.isOK(requestResultCode))
							{
								// On failure the error action gets the retry callback and receive
								// stays false, so the loop keeps waiting until a retry succeeds.
								MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
								return;
							}

							// The lambda captures i, which stays the same during the wait because
							// the loop only moves on after receive is set.
							setNotification(value, _selectCharacter[i]);
							receive = true;
						});
				}
				else
				{
					MonoSingleton<SessionManager>.instance.startExpeditionAvatar(account.id
						, _curSelectRegion.expeditionCode, _selectCharacter[i].id, waitMessage, (requestResultCode, value, retryCallback) =>
						{
							if (!SessionManager.isOK(requestResultCode))
							{
								MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
								return;
							}

							setNotification(value, _selectCharacter[i]);
							receive = true;
						});
				}				

				// Yields one frame at a time until the current request's callback sets receive.
				while (!receive)
					yield return null;
			}

			// Reached only after every pick has been registered.
			doRegistComplete();
		}

		//탐험 완료 알림을 예약합니다.
		void setNotification(Rs2.Protocol.ExpeditionStartInfo value, AvatarBase avatarBase)
		{
			// Marks the character as on expedition, then gives the region and character to the
			// notification service before scheduling a notice keyed by the expedition key.
			avatarBase.setState(AvatarBase.State.Expedition);
			MonoSingleton<NotificationService>.instance.setExpeditionTemplate(_curSelectRegion);
			MonoSingleton<NotificationService>.instance.setAvatarBase(avatarBase);
			MonoSingleton<NotificationService>.instance.scheduleLocalNotification(NotificationType.Expansion, value.expedition.expeditionKey.ToString());
		}

		//탐험 완료.
		void doRegistComplete()
		{
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
			closeDialogMenu();

			MonoSingleton<DialogMenuManager>.instance.openExpeditionList();
		}

		#region OnClickEvent
	
		//탭 토글을 선택합니다.
		public void gevSupporterTab()
		{
			selectTab(TabType.Supporters);
		}

		//탭 토글을 선택합니다.
		public void gevAvatarTab()
		{
			selectTab(TabType.Avatars);
		}

		//탐험 등록 버튼 클릭.
		public void gevSendExpedition()
		{
			// Does nothing when no character is picked.
			if(_selectCharacter.Count > 0)
				StartCoroutine(reqExpedition());
		}

		//정렬 토글을 선택합니다.
		public void gevRegionSortToggle()
		{
			// Flips the order and rebuilds the region grid while keeping the current region
			// selected.
			_isAscending = !_isAscending;
			updateRegion();
		}

		//튜토리얼 인포.
		public void gevHelpTutorial_Expedition()
		{
			openHelpPage(Rs2.Protocol.TutorialCategory.expedition);
		}
		#endregion

		#region GUIStructs
	
		/// <summary>
		/// Label that shows the "current / 10" expedition count.
		/// </summary>
		[System.Serializable]
		public struct GUIExpeditionRegister
		{
			public UILabel expeditionCount;
		}

		/// <summary>
		/// Widgets of the region help popup, plus the sort direction arrow.
		/// </summary>
		[System.Serializable]
		public struct GUIExpeditionRegionInfo
		{
			public UILabel regionName;
			public UILabel regionDesc;

			public UILabel leftInfo;
			public UILabel rightInfo;

			public UITexture regionImage;

			public UISprite sortArrow;
		}
		#endregion

		/// <summary>
		/// Tabs of the character grid; Supporters, the first member, is the default.
		/// </summary>
		public enum TabType
		{
			Supporters,
			Avatars
		}
	}
}
