namespace Rs2
{
	using System.Collections.Generic;
	using UnityEngine;
	using Protocol;


	/// <summary>
	/// Skill Edit 팝업
	/// </summary>
	public class DialogSkillEdit : DialogBase
	{
		/// <summary>
		/// 스킬 툴팁
		/// </summary>
		[SerializeField]
		private DialogSkillTooltip skillTooltip = null;

		/// <summary>
		/// 적용 버튼 (이미지버튼)
		/// </summary>
		[SerializeField]
		private UIButton applyBtn = null;

		/// <summary>
		/// 확인 가능 버튼 스프라이트
		/// </summary>
		[SerializeField]
		private string enableButtonSprite = "btn_blue_m_normal";

		/// <summary>
		/// 확인 불가능 버튼 스프라이트
		/// </summary>
		[SerializeField]
		private string disableButtonSprite = "btn_gray_m_normal";

		/// <summary>
		/// 적용 버튼 라벨
		/// </summary>
		[SerializeField]
		private UILabel applyBtnLabel = null;

		/// <summary>
		/// 액티브 스킬
		/// </summary>
		[SerializeField]
		private GameObject normalSkillsView = null;

		/// <summary>
		/// 패시브 뷰
		/// </summary>
		[SerializeField]
		private GameObject passiveSkillsView = null;

		/// <summary>
		/// 변신 스킬 뷰
		/// </summary>
		[SerializeField]
		private GameObject transformedSkillsView = null;

		/// <summary>
		/// 스킬 스크롤 뷰
		/// </summary>
		[SerializeField]
		private UIScrollView skillsScrollView = null;

		/// <summary>
		/// 스킬 획득전 그리드
		/// </summary>
		[SerializeField]
		private Transform gridTransform = null;

		/// <summary>
		/// 스킬타입 탭 버튼
		/// </summary>
		[SerializeField]
		private UIToggle[] skillEditTabBtns = null;

		/// <summary>
		/// NEW 뱃지
		/// </summary>
		[SerializeField]
		private GameObject[] skillEditNewIcon = null;

		/// <summary>
		/// 스킬 포인트 (일반, 패시브)
		/// </summary>
		[SerializeField]
		private UILabel normalSkillPointLabel = null;

		/// <summary>
		/// 변신 스킬 포인트
		/// </summary>
		[SerializeField]
		private UILabel transformedSkillPointLabel = null;

		/// <summary>
		/// 액티브 스킬 배치 정보
		/// </summary>
		[SerializeField]
		private Transform[] activeSkillsTrans = null;

		/// <summary>
		/// 패시브 스킬 스킬 배치 정보
		/// </summary>
		[SerializeField]
		private Transform[] passiveSkillsTrans = null;

		/// <summary>
		/// 변신 스킬 배치 정보
		/// </summary>
		[SerializeField]
		private Transform[] transformedSkillsTrans = null;


		private GameObject[] _actviveSkills = null;

		private GameObject[] _passiveSkills = null;

		private GameObject[] _transformSkills = null;

		private SkillEditButton[] _activeSkillBtns = null;

		private SkillEditButton[] _passiveSkillBtns = null;

		private SkillEditButton[] _transformSkillBtns = null;

		/// <summary>
		/// 도움 버튼
		/// </summary>
		[SerializeField]
		private GameObject helpButton = null;

		/// <summary>
		/// 3채용시 숨길 배경
		/// </summary>
		[SerializeField]
		private GameObject[] hideThirdSkillObject;

		#region Logic member

		private Avatar _avatar = null;


		/// <summary>
		/// 열었을 당시 탭 상태
		/// </summary>
		private SkillEditTab _currSkillTab = SkillEditTab.Boundary;


		/// <summary>
		/// 보유한 스킬 포인트
		/// </summary>
		private int defaultSkillPoints = 0;

		/// <summary>
		/// 보유한 변신스킬 포인트
		/// </summary>
		private int defaultTransformSkillPoints = 0;

		/// <summary>
		/// 보여지는 남은 스킬 포인트
		/// </summary>
		private int remainSkillPoints = 0;

		/// <summary>
		/// 보여지는 남은 변신 스킬 포인트
		/// </summary>
		private int remainTransformPoints = 0;

		/// <summary>
		/// 각 스킬슬롯칸 추가된 스킬 포인트
		/// </summary>
		private int[] _usedActiveSkillPoints = null;

		/// <summary>
		/// 각 스킬슬롯칸 추가된 스킬 포인트
		/// </summary>
		private int[] _usedPassiveSkillPoints = null;

		/// <summary>
		/// 각 스킬슬롯칸 추가된 스킬 포인트
		/// </summary>
		private int[] _usedTransformSkillPoints = null;


		/// <summary>
		/// 스킬 툴팁으로 보여줄 스킬
		/// </summary>
		private Skill _currentSkill = null;

		/// <summary>
		/// 스킬 초기화에서 캐시로 했을때 true
		/// </summary>
		private bool _useCash = false;



		#endregion

		#region Unity event

		private void Awake()
		{
			// init skill slot array
			_actviveSkills = new GameObject[activeSkillsTrans.Length];

			_passiveSkills = new GameObject[passiveSkillsTrans.Length];
			_transformSkills = new GameObject[transformedSkillsTrans.Length];

			_activeSkillBtns = new SkillEditButton[activeSkillsTrans.Length];
			_passiveSkillBtns = new SkillEditButton[passiveSkillsTrans.Length];
			_transformSkillBtns = new SkillEditButton[transformedSkillsTrans.Length];

			_usedActiveSkillPoints = new int[activeSkillsTrans.Length];
			_usedPassiveSkillPoints = new int[passiveSkillsTrans.Length];
			_usedTransformSkillPoints = new int[transformedSkillsTrans.Length];
		}


		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			init(L10n.getText("txt_ui_title_skill"), gameObject);

			MonoSingleton<AudioManager>.instance.stopVoices();
			MonoSingleton<AudioManager>.instance.stopAndPlayEffectSound("Voice_Skill");
		}

		public override void onDeactivateDialogMenu()
		{
			base.onDeactivateDialogMenu();

			// tab 달았다 떼었다함
			_currSkillTab = SkillEditTab.Boundary;

			// Pending points are dropped on close. Reopening therefore starts from the avatar's
			// saved levels.
			resetPoints(_usedActiveSkillPoints);
			resetPoints(_usedPassiveSkillPoints);
			resetPoints(_usedTransformSkillPoints);
		}

		#endregion

		#region Local function

		/// <summary>
		/// 오픈
		/// </summary>
		public void open(SkillEditTab skillEditTab = SkillEditTab.Normal, int focusedButtonIndex = 0)
		{
			// The avatar has to be set before changeTab, because the slot setters read skills from
			// it.
			_avatar = Singleton<Account>.instance.activeAvatar;

			changeTab(skillEditTab, focusedButtonIndex);

			// This runs after changeTab so the buttons created for the opening tab get their point
			// state and locks.
			resetEditPoint();
		}

		private void resetPoints(int[] skillPoints)
		{
			int count = skillPoints.Length;

			for (int index = 0; index < count; index++)
			{
				skillPoints[index] = 0;
			}
		}

		private void resetSkillButtons(SkillEditButton[] skillButtons, int points)
		{
			int cnt = skillButtons.Length;

			for (int i = 0; i < cnt; i++)
			{
				// Buttons are created only when their tab is first shown, so slots of unvisited
				// tabs are still null.
				if (skillButtons[i] == null)
				{
					continue;
				}

				skillButtons[i].resetPoint(points);
			}
		}

		#region Bottom UI

		/// <summary>
		/// 남은 포인트를 업데이트한다.
		/// </summary>
		private void updatePoint()
		{
			// 적용 버튼 락
			calculateUsedPoint();
			normalSkillPointLabel.text = remainSkillPoints.ToString();
			transformedSkillPointLabel.text = remainTransformPoints.ToString();
		}

		private void updateNewFlags()
		{
			// The tab badges light only with more than 1 point left, but the main-menu badge
			// (index 2) lights with any point left. So 1 point shows the menu badge without a tab
			// badge.
			skillEditNewIcon[0].SetActive(1 < remainSkillPoints); // skill edit 팝업 탭 버튼.
			skillEditNewIcon[1].SetActive(1 < remainTransformPoints);
			skillEditNewIcon[2].SetActive(0 < remainSkillPoints); // main bottom menu. 
		}

		#endregion

		/// <summary>
		/// 스킬 편집 팝업화면에 사용되는 ui의 정보(포인트, 락상태 등) 을 초기화 한다.
		/// </summary>
		private void resetEditPoint()
		{
			defaultSkillPoints = _avatar.skillPoint;
			defaultTransformSkillPoints = _avatar.transSkillPoint;

			resetPoints(_usedActiveSkillPoints);
			resetPoints(_usedPassiveSkillPoints);
			resetPoints(_usedTransformSkillPoints);

			// Active and passive skills share one point pool, and transform skills use their own
			// pool.
			resetSkillButtons(_activeSkillBtns, defaultSkillPoints);
			resetSkillButtons(_passiveSkillBtns, defaultSkillPoints);
			resetSkillButtons(_transformSkillBtns, defaultTransformSkillPoints);

			updatePoint();
			updateNewFlags();
		}

		/// <summary>
		/// 스킬 탭 버튼 업데이트
		/// </summary>
		/// <param name="selectedTabType"></param>
		private void updateTabButtons(SkillEditTab selectedTabType)
		{
			skillEditTabBtns[0].Set(SkillEditTab.Normal == selectedTabType);
			skillEditTabBtns[1].Set(SkillEditTab.Transform == selectedTabType);
			skillEditTabBtns[2].Set(SkillEditTab.Passive == selectedTabType);
		}

		/// <summary>
		/// 탭을 바꾼다. 일반 탭, 패시브 탭..
		/// 버튼을 탭 종류에 맞게 토글 해준다.
		/// </summary>
		/// <param name="selectedTab"></param>
		private void changeTab(SkillEditTab selectedTab, int focusedButtonIndex)
		{
			// Returning early keeps pending edits on screen when the same tab is chosen again.
			// onDeactivateDialogMenu sets the tab to Boundary so that the next open always
			// redraws.
			if (_currSkillTab == selectedTab) //이미 같은 탭을 선택한게 요청됐다면 우측 영역을 다시 그릴 필요 없다.
			{
				return;
			}

			updateTabButtons(selectedTab);

			normalSkillsView.SetActive(false);
			passiveSkillsView.SetActive(false);
			transformedSkillsView.SetActive(false);
			normalSkillPointLabel.transform.parent.gameObject.SetActive(false);
			transformedSkillPointLabel.transform.parent.gameObject.SetActive(false);

			if (SkillEditTab.Normal == selectedTab)
			{
				normalSkillsView.SetActive(true);
				normalSkillPointLabel.transform.parent.gameObject.SetActive(true);
				helpButton.SetActive(true);
				createActiveSkillButtons();
				setNormalSkills(focusedButtonIndex);
			}
			else if (selectedTab == SkillEditTab.Passive)
			{
				passiveSkillsView.SetActive(true);
				normalSkillPointLabel.transform.parent.gameObject.SetActive(true);
				helpButton.SetActive(false);
				createPassiveSkillButtons();
				setPassiveSkills();
			}
			else if (selectedTab == SkillEditTab.Transform)
			{
				transformedSkillsView.SetActive(true);
				transformedSkillPointLabel.transform.parent.gameObject.SetActive(true);
				helpButton.SetActive(true);
				createTransformSkillButtons();
				setTransformSkillSlots(focusedButtonIndex);
			}

			// The tab is stored before the tutorial check, because checkSkillTutorial and
			// gevHelpTutorial_Skill branch on it.
			_currSkillTab = selectedTab;

			checkSkillTutorial();
		}

		#region set skill information

		/// <summary>
		/// 일반스킬 탭 : 콤보스킬 슬롯에 데이터를 뿌려준다.
		/// </summary>
		private void setNormalComboSkillSlot()
		{
			DataCode.Value comboSkillGroup = (DataCode.Value)_avatar.playerTemplate.entry.combo_skill_group;

			// Avatars with no combo group leave slot 0 as it is.
			if (comboSkillGroup == DataCode.NONE)
			{
				return;
			}

			var groupTemp = SkillGroupTable.instance.getTemplate(comboSkillGroup);

			var comboSkill = new Skill(SkillCategory.Value.Combo, groupTemp.skillGroupCode, 1);

			if (comboSkill != null)
			{
				_activeSkillBtns[0].setSkillButton(0, comboSkill, showSkillTooltip, getRemainPoint);
			}
		}

		private void setTransformComboSkillSlot()
		{
			DataCode.Value comboSkillGroup = (DataCode.Value)_avatar.playerTemplate.entry.transform_combo_skill_group;

			if (comboSkillGroup == DataCode.NONE)
			{
				return;
			}

			var groupTemp = SkillGroupTable.instance.getTemplate(comboSkillGroup);

			Skill comboSkill = new Skill(SkillCategory.Value.Combo, groupTemp.skillGroupCode, 1);

			if (comboSkill != null)
			{
				_transformSkillBtns[0].setSkillButton(0, comboSkill, showSkillTooltip, getRemainPoint);
			}
		}


		/// <summary>
		/// 액티브 스킬을 스킬 슬롯에 세팅한다.
		/// </summary>
		/// <param name="indices"></param>
		/// <param name="startCount"></param>
		/// <param name="maxCount"></param>
		private void setActiveSkillSlot(List<int> indices, int startCount, int maxCount)
		{
			for (int order = startCount, index = 0; order < maxCount; order++, index++) //index는 인벤토리의 인덱스를 받기 위해 배치
			{
				// Slots past the end of the job's skill list are cleared, so leftover data from an
				// earlier draw does not remain.
				if (indices.Count <= index) // 인벤토리 index 범위 보다 넘어선 경우
				{
					_activeSkillBtns[order].initSlot();
					continue;
				}

				var skillData = _avatar.activeSkills[indices[index]];
				if (skillData == null) //불필요한 데이터이긴 하나 서버 점검.
				{
					_activeSkillBtns[order].initSlot();
					continue;
				}

				_activeSkillBtns[order].setSkillButton(order, skillData, showSkillTooltip, getRemainPoint, _usedActiveSkillPoints[order]);
			}
		}

		/// <summary>
		/// 패시브 스킬을 스킬 슬롯에 세팅한다.
		/// </summary>
		/// <param name="indices"></param>
		/// <param name="startCount"></param>
		/// <param name="maxCount"></param>
		private void setPassiveSkillSlot(List<int> indices, int startCount, int maxCount)
		{
			for (int order = startCount, index = 0; order < maxCount; order++, index++) //index는 인벤토리의 인덱스를 받기 위해 배치
			{
				if (indices.Count <= index)
				{
					_passiveSkillBtns[order].initSlot();
					continue;
				}

				var skillData = _avatar.passiveSkills[indices[index]];
				if (skillData == null) // 서버 점검
				{
					_passiveSkillBtns[order].initSlot();
				}
				else
				{
					_passiveSkillBtns[order].setSkillButton(order, skillData, showSkillTooltip, getRemainPoint, _usedPassiveSkillPoints[order]);
				}

				if (order == 0)
				{
					// The base passive slot's focus follows whether a skill exists there.
					_passiveSkillBtns[order].setFocus(skillData != null); // 기초패시브 있으면 포커스 활성화.
				}
			}
		}

		/// <summary>
		/// 일반스킬 탭 : 세팅한다.
		/// </summary>
		private void setNormalSkills(int selectedIndex)
		{
			int index = 0;

			setNormalComboSkillSlot();

			// Active slot layout: 0 is combo, 1-2 are base job, 3-4 are first job, 5 is second
			// job, and 6 is third job. In total that is 7 slots.
			index = 1;

			//기본채
			setActiveSkillSlot(_avatar.baseJobActiveSkillsIndices, index, index + 2);
			// A job with fewer skills than its block leaves the rest of the block as empty slots;
			// it does not shift later jobs.
			index += 2; //인덱스는 2칸 올라가있음.

			//1채
			setActiveSkillSlot(_avatar.firstJobActiveSkillsIndices, index, index + 2);
			index += 2; //인덱스는 2칸 올라가있음.

			//2채
			setActiveSkillSlot(_avatar.secondJobActiveSkillsIndices, index, index + 1);
			index += 1;

			//3채
			setActiveSkillSlot(_avatar.thirdJobActiveSkillsIndices, index, index + 1);

			// selectedIndex must be within the active slot count. Tab entry passes 1, the first
			// non-combo slot.
			_activeSkillBtns[selectedIndex].setFocus(true);

			if (selectedIndex == 0)
			{
				skillsScrollView.ResetPosition(); // 상단 포커스
			}
			else
			{
				focusScroll(_activeSkillBtns[selectedIndex].transform);
			}
		}

		/// <summary>
		/// 패시브 스킬 탭 : 세팅한다.
		/// </summary>
		private void setPassiveSkills()
		{
			int index = 0;

			//기초채
			setPassiveSkillSlot(_avatar.baseJobPassiveSkillsIndices, index, 6);
			// Passive slot layout: 0-5 are base job, 6-11 are first job, 12-14 are second job, and
			// 15 is third job. In total that is 16 slots.
			index += 6;

			//1채
			setPassiveSkillSlot(_avatar.firstJobPassiveSkillsIndices, index, index + 6);
			index += 6;

			//2채
			setPassiveSkillSlot(_avatar.secondJobPassiveSkillsIndices, index, index + 3);
			index += 3;

			//3채
			setPassiveSkillSlot(_avatar.thirdJobPassiveSkillsIndices, index, index + 1);

			_passiveSkillBtns[0].setFocus(true);
			skillsScrollView.ResetPosition(); // 상단 포커스
		}

		/// <summary>
		/// 변신스킬 칸에 표시해준다.
		/// </summary>
		/// <param name="selectedIndex"></param>
		public void setTransformSkillSlots(int selectedIndex)
		{
			setTransformComboSkillSlot();

			var transformSkillIndices = _avatar.transformActiveSkills;

			int index;
			// Slot 0 is the transform combo, so array entry i is drawn in slot i + 1.
			int slotIndex = 1;

			// 변신 스킬 데이터는 리스트가 아닌 배열이기 때문에 null로 order 지정.
			for (index = 0; index < transformSkillIndices.Length; index++, slotIndex++)
			{
				var skillData = transformSkillIndices[index];

				// skillData : null. UI 초기화. 활성화 된 inActive 포인트 버튼/ null 이면 +,-  비활성화
				if (skillData == null)
				{
					_transformSkillBtns[slotIndex].initSlot();
					continue;
				}

				//skillData : Not null. UI 초기화. skillbutton 의 detail 데이터 바인딩 레벨 size pos rotate color seteting.
				_transformSkillBtns[slotIndex].setSkillButton(slotIndex, skillData, showSkillTooltip, getRemainPoint, _usedTransformSkillPoints[slotIndex]);
			}

			_transformSkillBtns[selectedIndex].setFocus(true);

			if (selectedIndex == 0)
			{
				skillsScrollView.ResetPosition();
			}
			else
			{
				focusScroll(_transformSkillBtns[selectedIndex].transform);
			}
		}

		#endregion

		#region Create HUD skill button

		/// <summary>
		/// 액티브 스킬 버튼을 최대 개수 만큼 생성한다.
		/// </summary>
		private void createActiveSkillButtons()
		{
			for (int index = 0; index < activeSkillsTrans.Length; index++)
			{
				_activeSkillBtns[index] = GUIObject.activate<SkillEditButton>(ref _actviveSkills[index], "SkillEditButton", activeSkillsTrans[index]);
				_activeSkillBtns[index].setFocus(false);
			}
		}

		/// <summary>
		/// 패시브 스킬 버튼을 최대 개수 만큼 생성한다.
		/// </summary>
		private void createPassiveSkillButtons()
		{
			for (int index = 0; index < passiveSkillsTrans.Length; index++)
			{
				_passiveSkillBtns[index] = GUIObject.activate<SkillEditButton>(ref _passiveSkills[index], "SkillEditButton", passiveSkillsTrans[index]);
				_passiveSkillBtns[index].setFocus(false);
			}
		}

		/// <summary>
		/// 변신스킬 버튼을 최대 개수 만큼 생성한다.
		/// </summary>
		private void createTransformSkillButtons()
		{
			for (int index = 0; index < transformedSkillsTrans.Length; index++)
			{
				_transformSkillBtns[index] = GUIObject.activate<SkillEditButton>(ref _transformSkills[index], "SkillEditButton", transformedSkillsTrans[index]);
				_transformSkillBtns[index].setFocus(false);
			}
		}

		#endregion


		private void showSkillTooltip(Skill skill, int addedLevel)
		{
			_currentSkill = skill;

			// The tooltip doubles as the selection. The skill it shows becomes the target of
			// gevOpenUnitforum, and the points are recalculated on each tap.
			skillTooltip.show(skill.category, skill, addedLevel, _avatar.currentLevel);

			updatePoint();
		}

		/// <summary>
		/// 선택한 버튼을 Y축 정중앙으로 스크롤 시킨다.
		/// </summary>
		/// <param name="buttonTransform"></param>
		private void focusScroll(Transform buttonTransform)
		{
			// The button position is taken in grid space, and the content is moved by the negated
			// y. For example, a button at y = -300 moves the view up by 300. RestrictWithinBounds
			// then pulls it back if that overshoots the content.
			var localPos = gridTransform.InverseTransformPoint(buttonTransform.position);
			localPos = new Vector3(0, -localPos.y, 0);
			skillsScrollView.ResetPosition();
			skillsScrollView.MoveRelative(localPos);
			skillsScrollView.RestrictWithinBounds(true); // preventing from being out of range of scroll view.
		}

		#region able to added point check

		private int getRemainPoint()
		{
			// Passive and active tabs both draw from remainSkillPoints.
			return _currSkillTab != SkillEditTab.Transform ? remainSkillPoints : remainTransformPoints;
		}



		private void calculateUsedPoint()
		{
			// This call also copies each button's addedPoint into the _used arrays. Those arrays
			// are handed back to setSkillButton when a tab is redrawn, so points added on one tab
			// survive switching away and back.
			int usedSkillPoint = getUsedSkillPoints();
			int usedTransSkillPoint = getUsedTransformSkillPoints();

			// Remaining points are shown, not saved. They are the avatar's total minus the pending
			// additions; for example, 10 owned with 3 pending shows 7.
			remainSkillPoints = defaultSkillPoints - usedSkillPoint;
			remainTransformPoints = defaultTransformSkillPoints - usedTransSkillPoint;

			// Only the visible tab's buttons are re-locked, because getRemainPoint also answers
			// for the visible tab. The tab-switch handlers call updatePoint again after changeTab
			// so the newly shown buttons get locked.
			if (_currSkillTab == SkillEditTab.Transform)
			{
				lockUseTransformedPoint(remainTransformPoints);
			}
			else
			{
				lockUseNormalPoint(remainSkillPoints);
				lockUsePassivePoint(remainSkillPoints);
			}

			// The apply button stays locked until at least one point is pending in either pool.
			lockApplyBtn(usedSkillPoint <= 0 && usedTransSkillPoint <= 0);
		}

		private int getUsedSkillPoints()
		{
			int usedSkillPoints = 0;

			for (int actives = 0; actives < _activeSkillBtns.Length; actives++)
			{
				if (null == _activeSkillBtns[actives])
				{
					continue;
				}
				int usedPoint = _activeSkillBtns[actives].addedPoint;

				_usedActiveSkillPoints[actives] = usedPoint;
				usedSkillPoints += usedPoint;
			}


			for (int passives = 0; passives < _passiveSkillBtns.Length; passives++)
			{
				if (_passiveSkillBtns[passives] == null)
				{
					continue;
				}

				int usedPoint = _passiveSkillBtns[passives].addedPoint;

				_usedPassiveSkillPoints[passives] = usedPoint;
				usedSkillPoints += usedPoint;
			}

			return usedSkillPoints;
		}

		private int getUsedTransformSkillPoints()
		{
			int usedSkillPoints = 0;

			for (int transform = 0; transform < _transformSkillBtns.Length; transform++)
			{
				if (null == _transformSkillBtns[transform])
				{
					continue;
				}

				int usedPoint = _transformSkillBtns[transform].addedPoint;

				_usedTransformSkillPoints[transform] = usedPoint;
				usedSkillPoints += usedPoint;
			}

			return usedSkillPoints;
		}

		/// <summary>
		/// check remain point and available maximum point in skill level
		/// </summary>
		/// <param name="remainPoint"></param>
		private void lockUseNormalPoint(int remainPoint)
		{
			// Active skills stay lockable while at least 2 points remain. With 1 point left every
			// add button is locked, and with 2 or more they are open.
			bool isImposible = remainPoint < 2;

			for (int actives = 0; actives < _activeSkillBtns.Length; actives++)
			{
				if (_activeSkillBtns[actives] == null)
				{
					continue;
				}

				_activeSkillBtns[actives].lockAddPoint(isImposible);
			}

		}

		/// <summary>
		/// check remain point and available maximum point in skill level
		/// </summary>
		/// <param name="remainPoint"></param>
		private void lockUsePassivePoint(int remainPoint)
		{
			// Passive skills need only 1 remaining point, so this threshold is lower than the
			// active and transform ones.
			bool isImposible = remainPoint < 1;

			for (int passives = 0; passives < _passiveSkillBtns.Length; passives++)
			{
				if (_passiveSkillBtns[passives] == null)
				{
					continue;
				}

				_passiveSkillBtns[passives].lockAddPoint(isImposible);
			}

		}

		/// <summary>
		/// check remain point and available maximum point in skill level
		/// </summary>
		/// <param name="remainPoint"></param>
		private void lockUseTransformedPoint(int remainPoint)
		{
			// Transform skills use the same threshold of 2 as actives, but count against the
			// separate transform point pool.
			bool isImposible = remainPoint < 2;

			for (int transform = 0; transform < _transformSkillBtns.Length; transform++)
			{
				if (_transformSkillBtns[transform] == null)
				{
					continue;
				}

				_transformSkillBtns[transform].lockAddPoint(isImposible);
			}
		}

		/// <summary>
		/// 적용 버튼 락
		/// </summary>
		/// <param name="btnLock"></param>
		private void lockApplyBtn(bool btnLock)
		{
			if (btnLock) //버튼 락
			{
				applyBtn.normalSprite = disableButtonSprite;
				applyBtnLabel.color = Color.gray;
			}
			else
			{
				applyBtn.normalSprite = enableButtonSprite;
				applyBtnLabel.color = Color.white;
			}

			applyBtn.enabled = !btnLock;
			// The collider is disabled as well, so the locked button receives no clicks at all,
			// not just a greyed look.
			applyBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;
		}

		#endregion

		#region req & ack

		/// <summary>
		/// 변화된 모든 스킬슬롯 포인트를 요청한다.
		/// </summary>
		private void trySkillLevelUp()
		{
			var list = new List<SkillInfo>();

			// 유저가 스킬 포인트를 사용한 스킬슬롯을 리스트에 담는다
			for (int actives = 1; actives < _activeSkillBtns.Length; actives++)
			{
				if (null == _activeSkillBtns[actives])
				{
					continue;
				}
				int addedPoint = _activeSkillBtns[actives].addedPoint;

				if (addedPoint > 0)
				{
					list.Add(new SkillInfo(SkillCategory.Value.Active, (short)(_activeSkillBtns[actives].slotIndex - 1), _activeSkillBtns[actives].destLevel));
				}
			}

			List<int> indices = new List<int>();
			// The passive indices are joined in the same job order that setPassiveSkills fills
			// them: base, first, second, then third. A button's position in this loop is then read
			// as a position in this joined list.
			addPassiveBlock(indices, _avatar.baseJobPassiveSkillsIndices, 6);
			addPassiveBlock(indices, _avatar.firstJobPassiveSkillsIndices, 6);
			addPassiveBlock(indices, _avatar.secondJobPassiveSkillsIndices, 3);
			addPassiveBlock(indices, _avatar.thirdJobPassiveSkillsIndices, 1);

			for (int passives = 0; passives < _passiveSkillBtns.Length; passives++)
			{
				if (_passiveSkillBtns[passives] == null)
				{
					continue;
				}
				int addedPoint = _passiveSkillBtns[passives].addedPoint;

				if (addedPoint > 0)
				{
					list.Add(new SkillInfo(SkillCategory.Value.Passive, (short)indices[passives], _passiveSkillBtns[passives].destLevel));
				}
			}

			// As with actives, slot 0 is the transform combo slot and is skipped. slotIndex - 1
			// maps the slot back to its transformActiveSkills index.
			for (int transform = 1; transform < _transformSkillBtns.Length; transform++)
			{
				if (_transformSkillBtns[transform] == null)
				{
					continue;
				}
				int addedPoint = _transformSkillBtns[transform].addedPoint;

				if (addedPoint > 0) // 해당 슬롯 포인트를 투자했을 경우
				{
					list.Add(new SkillInfo(SkillCategory.Value.Transform, (short)(_transformSkillBtns[transform].slotIndex - 1), _transformSkillBtns[transform].destLevel));
				}
			}

			// Req 업데이트 서버통신.
			reqSkillLevelUp(list);
		}

		private void addPassiveBlock(List<int> indices, List<int> jobIndices, int blockSize)
		{
			for (int i = 0; i < blockSize; i++)
			{
				indices.Add(i < jobIndices.Count ? jobIndices[i] : -1);
			}
		}
		#endregion

		#region tutorial

		private void checkSkillTutorial()
		{
			if (!MonoSingleton<TutorialManager>.hasInstance())
			{
				return;
			}

			if (_currSkillTab == SkillEditTab.Normal
				&& MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.normalSkill))
			{
				gevHelpTutorial_Skill();
			}
			else if (_currSkillTab == SkillEditTab.Transform
				&& MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.transformSkill))
			{
				gevHelpTutorial_Skill();
			}
		}
		#endregion

		#region server call

		/// <summary>
		/// 스킬 레벨업. 스킬 포인트 추가 요청.
		/// </summary>
		/// <param name="targetList"></param>
		private void reqSkillLevelUp(List<SkillInfo> targetList)
		{
			var account = Singleton<Account>.instance;


			MonoSingleton<SessionManager>.instance.skillLevelUp(account.id, account.activeAvatar.id, targetList, ackSkillLevelUp); //Req
		}

		/// <summary>
		/// 선택요청한 스킬의 사용된 모든 스킬포인트들을 리셋한다. 캐시혹은 무료 아이템을 차감요청함.
		/// </summary>
		private void reqResetSkillPoints()
		{
			MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.SubCash, PropertyTable.skillResetSubCashCost,
																		  PaymentMethod.Cash, PropertyTable.skillResetCashCost,
																		  L10n.getText("txt_ui_purchase_reset_skill"),
																		  L10n.getText("txt_msg_reset_skill"), onResetSkillPayment, null, string.Empty);

		}

		/// <summary>
		/// 스킬 초기화 요청을 보낸 후 받는 ACK
		/// </summary>
		/// <param name="requestResultCode"></param>
		/// <param name="retryCallback"></param>
		private void ackResetSkillPoints(RequestResultCode requestResultCode, System.Action retryCallback)
		{
			// 스킬을 성공적으로 리셋한 상태
			if (SessionManager.isOK(requestResultCode))
			{
				// Local skill data is reset before redrawing, so the slots show the cleared
				// levels.
				_avatar.resetSkillPoints(); // Revert to initial state of skill point
				_avatar.renewSkills(true); // Reset skill (including combo skill) and skill level

				// Redraw the slots of the current skill tab.
				if (_currSkillTab == SkillEditTab.Normal)
				{
					setNormalSkills(1);
				}
				else if (_currSkillTab == SkillEditTab.Passive)
				{
					setPassiveSkills();
				}
				else if (_currSkillTab == SkillEditTab.Transform)
				{
					setTransformSkillSlots(1);
				}

				// resetEditPoint runs after the redraw and rereads point totals from the avatar,
				// clearing any pending additions.
				resetEditPoint();

				if (_useCash)
				{
					MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, PropertyTable.skillResetCashCost); //Cash reset request success dialog
				}
				else
				{
					MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.SubCash, PropertyTable.skillResetSubCashCost); // Paid item reset request success dialog
				}

				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_finish_reset_skill"));
				return;
			}

			MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
		}

		#endregion

		#endregion
		// skill edit UI에서 generic event sender로 연결.

		#region generic Event

		/// <summary>
		/// 액티브 스킬 탭 버튼으로 진입
		/// generic event sender
		/// </summary>
		public void gevOpenActiveSkills()
		{
			changeTab(SkillEditTab.Normal, 1);
			// updatePoint runs after changeTab so the add-point locks apply to the buttons of the
			// tab just shown.
			updatePoint();
		}

		/// <summary>
		/// 패시브 스킬 탭 버튼으로 진입
		/// generic event sender
		/// </summary>
		public void gevOpenPassiveSkills()
		{
			changeTab(SkillEditTab.Passive, 0);
			updatePoint();
		}

		/// <summary>
		/// 변신스킬 탭 버튼으로 진입
		/// generic event sender
		/// </summary>
		public void gevOpenTransformSkills()
		{
			changeTab(SkillEditTab.Transform, 1);
			updatePoint();
		}

		/// <summary>
		/// 스킬 초기화
		/// generic event sender
		/// </summary>
		public void gevResetSkillPoint()
		{
			// Reset and learn both need the server, so offline play stops here with a message.
			if (!MonoSingleton<GameManager>.instance.isOnline)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"));
				return;
			}

			reqResetSkillPoints();
		}

		/// <summary>
		/// 스킬 학습하기
		/// generic event sender
		/// </summary>
		public void gevLearnSkill()
		{
			if (!MonoSingleton<GameManager>.instance.isOnline)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"));
				return;
			}

			// 스킬 포인트 사용하기
			trySkillLevelUp();
		}


		/// <summary>
		/// 스킬 도움
		/// generic event sender
		/// </summary>
		public void gevHelpTutorial_Skill()
		{
			// The passive tab has no help page, which matches its help button being hidden.
			switch (_currSkillTab)
			{
				case SkillEditTab.Normal:
					openHelpPage(TutorialCategory.normalSkill, 0);
					break;

				case SkillEditTab.Transform:
					openHelpPage(TutorialCategory.transformSkill, 0);
					break;
			}
		}

		/// <summary>
		/// 스킬 도감 열기 
		/// generic event sender
		/// </summary>
		public void gevOpenUnitforum()
		{
			DataCode.Value skillCode;

			UnitforumType type;

			// This relies on a tooltip having been shown first, since _currentSkill starts as
			// null. Passive skills read their code from a different template than active and combo
			// skills.
			switch (_currentSkill.category)
			{
				case SkillCategory.Value.Passive:

					skillCode = _currentSkill.passiveSkillTemplate.skillCode;
					type = UnitforumType.PassiveSkill;
					break;
				default:

					skillCode = _currentSkill.skillTemplate.skillCode;
					type = UnitforumType.ActiveSkill;
					break;
			}

			MonoSingleton<Four33UnitForum>.instance.open(skillCode, type);
		}

		#endregion


		#region protocol

		/// <summary>
		/// skill level up.
		/// </summary>
		/// <param name="requestResultCode"></param>
		/// <param name="skillLevelupResult"></param>
		/// <param name="retryCallback"></param>
		private void ackSkillLevelUp(RequestResultCode requestResultCode, SkillLevelupResult skillLevelupResult, System.Action retryCallback)
		{
			if (SessionManager.isOK(requestResultCode))
			{
				// Server results are applied locally first, so resetEditPoint then reloads the new
				// point totals and clears pending additions.
				_avatar.updateSkill(skillLevelupResult.list); //update local info

				resetEditPoint();
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_finish_learn_skill"));
				return;
			}

			MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
		}

		#endregion
		// payment UI의 action에 연결.

		#region payment actions

		/// <summary>
		/// try 스킬 리셋
		/// </summary>
		/// <param name="clicked"></param>
		private void onResetSkillPayment(PaymentMessageBoxAction clicked)
		{
			if (clicked == PaymentMessageBoxAction.UsePaymentType2)
			{
				// PaymentType2 is cash and PaymentType1 is the sub-currency. The flag chooses
				// which cost the success notice reports in ackResetSkillPoints.
				_useCash = true;
			}
			else if (clicked == PaymentMessageBoxAction.UsePaymentType1)
			{
				_useCash = false;
			}
			else if (clicked == PaymentMessageBoxAction.Exit)
			{
				// Closing the payment box sends no reset request.
				return;
			}

			var account = Singleton<Account>.instance;

			MonoSingleton<SessionManager>.instance.skillReset(account.id, account.activeAvatar.id, _useCash, ackResetSkillPoints);
		}

		#endregion

		/// <summary>
		/// This delegate lets a button ask for the remaining points of the visible tab's pool
		/// before adding.
		/// </summary>
		public delegate int dGetRemainPoint();

		/// <summary>
		/// This is the callback a button uses to report selection and its pending added level.
		/// </summary>
		public delegate void dShowSkillTooltip(Skill skill, int addedPoint);
	}
}
