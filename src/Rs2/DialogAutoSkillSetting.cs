/*
 * Drives a dialog where the player chooses which auto skills are locked on the Normal, Transform
 * and Pet tabs. Player skill lock state lives in a list held by AutoSkillSettingController, which
 * this dialog reads and changes in place. Pet lock state is read from and written to Settings
 * under pet slot keys 1 and 2. Awake wires the close event, shows the Normal tab and subscribes
 * the lock buttons; openAutoSkillSetting then fills the player slots, and the tab events switch
 * views and refill them. Closing saves through the controller, then refreshes the local player's
 * cached auto skill setting and the HUD numbers.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Rs2 {
	public class DialogAutoSkillSetting : MonoBehaviour {
		public GUIAutoSkill[] _guilinker; // 스킬 목록 GUI, 경험치 GUI
		public GUIPetSkill[]  _guiPetSkills;
		public AutoSkillTab _currentTab = AutoSkillTab.Normal;

		/// <summary>
		/// Fetched from the controller singleton on every access; entry i is drawn into
		/// _guilinker[i], so the list must not be longer than _guilinker.
		/// </summary>
		List<AutoSkillinfo> curAutoSkillInfo { get { return MonoSingleton<AutoSkillSettingController>.instance.curAutoSkillInfo; } }

		[SerializeField] GameObject playerSkills;
		[SerializeField] GameObject petSkills;

		InventoryItemIcon[] _petIcon = null;
		GameObject[] _petIconObject;

		public bool _isSetting = false;

		void Awake() {
			GUIDepthObject depthObject = gameObject.GetComponent<GUIDepthObject>();
			// Closing through the depth object also goes through gevClose, so it saves and
			// refreshes the player the same way.
			depthObject.closeEvent = () => { gevClose(); };

            setTab(AutoSkillTab.Normal); // 자동 스킬 셋팅 Dialog를 처음 딜레이 로드 할 때, 보여줄 스킬 설정을 Normal로 초기화함.

			initialize();
        }

		/// <summary>
		/// Only the pet tab is refreshed on re-enable; player slots are refilled by
		/// openAutoSkillSetting or the tab events.
		/// </summary>
		void OnEnable() {
			if (_currentTab == AutoSkillTab.Pet)
				settingPetSkill();
		}

		void initialize() {
			for (int i = 0; i < _guilinker.Length; i++)
			{
				// ButtonIndexer passes its button's index as the index argument of gevSkillLock.
				ButtonIndexer btnIdx = _guilinker[i].skillLock.GetComponent<ButtonIndexer>();
				btnIdx.eventClicked += gevSkillLock;
			}
			for (int i = 0; i < _guiPetSkills.Length; i++)
			{
				ButtonIndexer btnIdx = _guiPetSkills[i].skillLock.GetComponent<ButtonIndexer>();
				btnIdx.eventClicked += gevPetSkillLock;
			}
		}

		public void openAutoSkillSetting() {
			_isSetting = true;
			settingSkill();
			NGUITools.SetLayer(gameObject, 30);
		}

		void settingSkill() {
			Avatar avatar = Singleton<Account>.instance.activeAvatar;
			Skill[] activeSkills;
			// Any tab other than Normal reads transformActiveSkills, including Pet.
			if (_currentTab == AutoSkillTab.Normal)
				activeSkills = avatar.activeSkills;
			else
				activeSkills = avatar.transformActiveSkills;
			// Assumes activeSkills has no more entries than _guilinker; null or invalid skills
			// turn the slot into its empty placeholder.
			for (int i = 0; i < activeSkills.Length; i++) {
				Skill skill = activeSkills[i];
				if (skill != null && skill.isValid())
					setSkill(i, skill);
				else
					setSkill(i, null);
			}
			// Numbers are written first, then toggles, and hideNumber last so locked entries lose
			// their number.
			setSkillNumber();
            setSkillLock();
			hideNumber();
		}

		void settingPetSkill()
		{
			// Only a layout of exactly two pet slots is handled, matching mainPet and subPet; any
			// other count leaves the tab untouched.
			if(_guiPetSkills.Length != 2) {
				return;
			}
			// The icon arrays are created once and reused, so later refreshes reactivate the same
			// icon objects.
			if (_petIconObject == null) {
				_petIconObject = new GameObject[2];
				_petIcon = new InventoryItemIcon[2];
			}
			PetData[] petSkills = new PetData[2];
			Account account = Singleton<Account>.instance;
			petSkills[0] = account.mainPet;
			petSkills[1] = account.subPet;
			for (int i = 0; i < _guiPetSkills.Length; i++)
			{
				GUIPetSkill guiPetSkill = _guiPetSkills[i];
				if (petSkills[i]!=null)
					ActivateIcon(i, petSkills[i].getDataCode(), guiPetSkill.iconStand);
				else
					HideIcon(i);
				// Covers slot i when petSlot is not above i, e.g. petSlot 1 covers slot 1 but
				// leaves slot 0 open.
				guiPetSkill.hidePet.SetActive((account.petSlot <= i));
			}
			setPetSkillLock();
		}

		void ActivateIcon(int index, DataCode.Value petCode, Transform iconStand)
		{
			// The stored object is passed by ref so activate can create it or reuse it under
			// iconStand.
			_petIcon[index] = GUIObject.activate<InventoryItemIcon>(ref _petIconObject[index], "InventoryItemIcon", iconStand);
			_petIcon[index].setItemInfo(petCode);
		}

		void HideIcon(int index)
		{
			// Does nothing if no icon was ever created for this slot.
			if(null != _petIconObject[index])
				_petIconObject[index].SetActive(false);
		}

		void setSkill(int index, Skill skill) {
			GUIAutoSkill guiSkill = _guilinker[index];
			// A real skill shows its icon, number and lock toggle; an empty slot shows the hide
			// and level objects instead.
			if (skill != null) {
				objectActive(guiSkill.skillSprite.gameObject, true);
				objectActive(guiSkill.skillIndex, true);
				objectActive(guiSkill.skillLock, true);
				objectActive(guiSkill.skillHide, false);
				objectActive(guiSkill.skillLevel, false);
				KeyValue key_value = skill.skillGroupTemplate.getSkillIconInfo();
				Gui.setSprite(guiSkill.skillSprite, key_value);
			} else {
				objectActive(guiSkill.skillSprite.gameObject, false);
				objectActive(guiSkill.skillIndex, false);
				objectActive(guiSkill.skillLock, false);
				objectActive(guiSkill.skillHide, true);
				objectActive(guiSkill.skillLevel, true);
			} 
		}

		void objectActive(GameObject go, bool active) {
			if (go == null)
				return;

			go.SetActive(active);
		}

		public void setSkillNumber() {//현재 활성화되어있는 스킬들의 번호를 입력한다. 
			for (int i = 0; i < curAutoSkillInfo.Count; i++) {
				// skillIndex is the order number held by the controller, not the slot position.
				_guilinker[i].skillIndex.GetComponentInChildren<UILabel>().text = curAutoSkillInfo[i].skillIndex.ToString();
			}
		}

		void setSkillLock() {
			for (int i = 0; i < curAutoSkillInfo.Count; i++) {
				bool isLock = curAutoSkillInfo[i].isLock;
				_guilinker[i].skillLock.GetComponent<UIToggle>().value = isLock;
			}
		}
		void setPetSkillLock()
		{
			// With pet content disabled, toggles and icon lock marks are left as they are.
			if (!PropertyTable.enablePetContent) return;

			if (_petIcon == null)
				return;

			for (int i = 0; i < _guiPetSkills.Length; i++)
			{
				// Settings keys are 1-based, so slot 0 reads key 1 and slot 1 reads key 2.
				bool isLock = Settings.getPetAutoSkillIsLocked((sbyte)(i + 1));
				_guiPetSkills[i].skillLock.GetComponent<UIToggle>().value = isLock;
				if (null != _petIcon[i])
					_petIcon[i].setItemLockState((byte)(isLock ? 1 : 0));
			}
		}

		void skillInitialze()//전부 0으로 초기화하고 다시 설정한다.
		{
			// The controller resets the list; toggles and numbers are then redrawn from it.
			MonoSingleton<AutoSkillSettingController>.instance.skillInitialze(false);
			setSkillLock();
			hideNumber();
		}

		void petSkillInitialize()
		{
			for (int i = 0; i < _guiPetSkills.Length; i++)
			{
				Settings.setPetAutoSkillIsLocked((sbyte)(i + 1), false);
			}
			setPetSkillLock();
		}

		int activeCount() {//잠금되지 않은 스킬들의 개수를 센다.
			int count = 0;
			for (int i = 0; i < curAutoSkillInfo.Count; i++) {
			    if(!curAutoSkillInfo[i].isLock) {
					count++;
				}
			}
			return count;
		}

		void hideNumber() {//잠금된 스킬의 번호를 없앤다.
			for (int i = 0; i < curAutoSkillInfo.Count; i++) {
				bool show = !curAutoSkillInfo[i].isLock;
				objectActive(_guilinker[i].skillIndex, show);
			}
		}

		void setTab(AutoSkillTab tab) {
			_currentTab = tab;

			playerSkills.SetActive(!(_currentTab == AutoSkillTab.Pet));
			petSkills.SetActive(_currentTab == AutoSkillTab.Pet);
		}

		// event

		public void gevSkillLock(int index) {
			if(curAutoSkillInfo[index] == null) return;
			bool isLock;
			// Taps made with more than one finger are ignored, with no redraw.
			if (Input.touchCount > 1) {
				return;
			} else {
				isLock = !curAutoSkillInfo[index].isLock;
				// At least one skill must stay unlocked; e.g. three entries with two locked give
				// activeCount 1, so locking the last one shows a message and changes nothing,
				// while unlocking is always allowed.
				if (activeCount() == 1 && isLock) {
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_autoskill_cant_lock"), null);
				} else {
					curAutoSkillInfo[index].isLock = isLock;
				}
			}
			// Renumbering and redrawing run even when the lock was refused.
			MonoSingleton<AutoSkillSettingController>.instance.resetActiveNumber(curAutoSkillInfo);
			setSkillNumber();
			hideNumber();
		}

		public void gevPetSkillLock(int index) {
			bool isLock;
			if (Input.touchCount > 1)
				return;
			else
			{
				isLock = Settings.getPetAutoSkillIsLocked((sbyte)(index + 1));
			}
			// Only the stored value flips here; setPetSkillLock is what redraws the toggle and
			// icon lock mark.
			Settings.setPetAutoSkillIsLocked((sbyte)(index+1), !isLock);
		}

		public void gevInitialization() {
			MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_autoskill_init"), (action) => {
				// Any answer other than No resets both player and pet locks.
				if (action != MessageBoxAction.No)
				{
					skillInitialze();
					petSkillInitialize();
				}
			});
		}

		public void gevSettingLock() {
			setSkillLock();
		}

		public void gevPetSettingLock() {
			setPetSkillLock();
		}

		public void gevJobSkillTab() {
			setTab(AutoSkillTab.Normal);
			settingSkill();
		}

		public void gevTransformSkillTab() {
			setTab(AutoSkillTab.Transform);
			settingSkill();
		}
		public void gevPetSkillTab()
		{
			setTab(AutoSkillTab.Pet);
			settingPetSkill();
		}
		 
		public void gevClose() {//닫기 버튼 눌렀을 때, 현재 Dialog를 비활성화 시키고 isSetting을 false로 만듦(닫기를 누르면 전투옵션설정메세지창으로 다시 돌아감)
			// Saves before the dialog is deactivated.
			MonoSingleton<AutoSkillSettingController>.instance.saveSkill();
			_isSetting = false;
			gameObject.SetActive(false);

			// 오토스킬 설정 변경 후 서버로 전송했기 때문에 타인 오토스킬 데이터도 다시 가져와 캐싱할 수 있도록 리셋해줌
			Player player = null;
			// Without a PlayManager or local player, only the save and hide take place.
			if (MonoSingleton<PlayManager>.hasInstance())
			{
				player = PlayManager.instance.localPlayer;
				if (player != null)
				{
					player.cachedPlayerSkill.updateAutoSkillSetting();
					// HUD numbering follows whether the player is currently transformed.
					MonoSingleton<HudController>.instance.setSkillNumber(player.isTransformed);
				}
			}
		}
	}
}
