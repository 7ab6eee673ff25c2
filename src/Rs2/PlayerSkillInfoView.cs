/*
 * Fills a row of skill icon slots for the active avatar and switches it between normal and
 * transformed skill sets. Icon arrays are sized to the slot stands on first use. openPlayerInfo
 * then places an icon under each stand, selects the first tab button and shows normal skills. Both
 * show methods read the avatar from Account.instance rather than the avatar passed to
 * openPlayerInfo. They fill the leading slots with active skills, put a combo skill in the last
 * slot and update the remaining point labels. setDialogEquipment should be called before
 * openPlayerInfo, since each icon receives the stored dialog at that point.
 */
using UnityEngine;
using Rs2;

namespace Rs2
{
	public class PlayerSkillInfoView : MonoBehaviour {

		#region UI References
		[SerializeField]
		private UIToggle[] skillTypeBtns;		//0:일반스킬, 1:변신스킬
		[SerializeField]
		private Transform[] skillIconStands;	//스킬 슬롯 자리	

		[SerializeField]
		private UILabel remainSkillPointText;
		[SerializeField]
		private UILabel remainSkillPointLabel;  			//보유 스킬 포인트
		[SerializeField]
		private GameObject skillNewIcon;
		#endregion

		[SerializeField]
		private GameObject prefabPlayerSkillIcon;

		/// <summary>
		/// Indexed by stand, in step with _playerSkillIcons; each entry is passed by ref to
		/// GUIObject.activate.
		/// </summary>
		private GameObject[] _playerSkillIconObjects;
		private PlayerSkillIcon[] _playerSkillIcons;

		private DialogEquipment _dialogEquipment;

		private void Awake()
		{
			createIcons ();
		}

		private void createIcons()
		{
			// The null check means calling this from both Awake and openPlayerInfo allocates only
			// once; openPlayerInfo may run before Awake if the object starts inactive.
			if (_playerSkillIconObjects != null)
				return;
			
			int count = skillIconStands.Length;
			
			_playerSkillIconObjects = new GameObject[count];
			_playerSkillIcons = new PlayerSkillIcon[count];
		}

		public void setDialogEquipment(DialogEquipment dialogEquipment)
		{
			_dialogEquipment = dialogEquipment;
		}

		public void openPlayerInfo(AvatarBase avatarBase)
		{
			createIcons ();

			int count = skillIconStands.Length;
			
			for (int index = 0; index < count; ++index)
			{
				_playerSkillIcons[index] = GUIObject.activate<PlayerSkillIcon>(ref _playerSkillIconObjects[index], prefabPlayerSkillIcon, skillIconStands[index]);			
				// Hands over the dialog stored by setDialogEquipment; if that has not been called
				// yet, the icons receive null.
				_playerSkillIcons[index].setDialogEquipment(_dialogEquipment);
			}

			skillTypeBtns [0].Set (true, true);

			gevShowNormalSkill ();

			// The cast requires avatarBase to be an Avatar; remainSkillPoint drives the new-skill
			// marker directly.
			skillNewIcon.SetActive((avatarBase as Avatar).remainSkillPoint);
		}

		#region 스킬 or 콤보
		private Skill getActiveSkill(int index)
		{
			return Account.instance.activeAvatar.activeSkills [index];
		}

		private Skill getTransformedActiveSkill(int index)
		{
			return Account.instance.activeAvatar.transformActiveSkills [index];
		}

		// 스킬 보여주기.
		public void gevShowNormalSkill()
		{
			Avatar activeAvatar = Account.instance.activeAvatar;

			int size = activeAvatar.activeSkills.Length;

			// Slot i shows active skill i, so the skill array must not be longer than the stand
			// array; the slot numbers passed on are 1-based.
			for( int i = 0; i < size; i++)
			{
				Skill skill = getActiveSkill(i);

				if( skill != null && skill.isValid() )
				{
					_playerSkillIcons [i].setSlot ( skill.skillGroupTemplate.getSkillIconInfo(), skill.level, 20, i + 1 );
					_playerSkillIcons [i].setSkillEditTab(SkillEditTab.Normal);
				}
				else
					_playerSkillIcons [i].initSlot ();					
			}

			DataCode.Value comboSkillCode = (DataCode.Value)Account.instance.activeAvatar.playerTemplate.entry.combo_skill_group;

			// With no combo group this returns before the combo slot and point labels are touched,
			// so those keep their previous content.
			if (comboSkillCode == DataCode.Value.none) 
				return;

			SkillGroupTemplate comboSkillDateInfo = BaseDataTable<SkillGroupTable, SkillGroupTemplate , DataCode.Value>.instance.getTemplate (comboSkillCode);

			// The combo is built at level 1 from the group code, not read from the avatar's
			// skills.
			Skill comboSkill = new Skill (SkillCategory.Value.Combo, comboSkillDateInfo.skillGroupCode, 1);

			//Combo Skill 세팅
			PlayerSkillIcon comboIcon = _playerSkillIcons [skillIconStands.Length - 1]; 

			// The last stand holds the combo: with 6 stands it is index 5, overwriting whatever
			// the loop set there if the skill array is as long as the stand array.
			comboIcon.setSlot (comboSkill.skillGroupTemplate.getSkillIconInfo (), comboSkill.level, 1, 0);

			comboIcon.setSkillEditTab(SkillEditTab.Normal);	

			remainSkillPointText.text = string.Format (Colors.skillPointColor, L10n.getText ("txt_ui_remain_sp"));
			remainSkillPointLabel.text = string.Format (Colors.skillPointColor, Account.instance.activeAvatar.skillPoint.ToString());
		}

		// 변신 스킬 보여주기.
		public void gevShowTransformedSkill()
		{
			Avatar activeAvatar = Account.instance.activeAvatar;

			int size = activeAvatar.transformActiveSkills.Length;

			for( int i = 0; i < size; i++)
			{
				Skill skill = getTransformedActiveSkill(i);

				if( skill != null && skill.isValid() )
				{
					_playerSkillIcons [i].setSlot ( skill.skillGroupTemplate.getSkillIconInfo(), skill.level, 20, i + 1 );
					_playerSkillIcons [i].setSkillEditTab(SkillEditTab.Transform);
				}
				else
					_playerSkillIcons [i].initSlot ();
			}
						
			// Mirrors the normal view, using the transform combo group, the Transform edit tab,
			// and the transform point color and count.
			DataCode.Value comboSkillCode = (DataCode.Value)Account.instance.activeAvatar.playerTemplate.entry.transform_combo_skill_group;
			
			if (comboSkillCode == DataCode.Value.none)
				return;

			SkillGroupTemplate comboSkillDateInfo = BaseDataTable<SkillGroupTable, SkillGroupTemplate , DataCode.Value>.instance.getTemplate (comboSkillCode);

			Skill comboSkill = new Skill (SkillCategory.Value.Combo, comboSkillDateInfo.skillGroupCode, 1);

			_playerSkillIcons [skillIconStands.Length - 1].setSlot (comboSkill.skillGroupTemplate.getSkillIconInfo (), comboSkill.level, 1, 0);

			_playerSkillIcons [skillIconStands.Length - 1].setSkillEditTab(SkillEditTab.Transform);

			remainSkillPointText.text = string.Format (Colors.transSkillPointColor, L10n.getText ("txt_ui_remain_tsp"));
			remainSkillPointLabel.text = string.Format(Colors.transSkillPointColor, Account.instance.activeAvatar.transSkillPoint.ToString());
		} 
		#endregion

		public void gevGotoSkillMenu()
		{			
			// Always opens the skill menu on the Normal tab, whichever tab is shown here.
			_dialogEquipment.goToSkillMenu (SkillEditTab.Normal, 1);
		}		

		public void gevGotoChangeJobMenu()
		{
			_dialogEquipment.goToJobChange ();
		}
	}
}
