/*
 * Fills an account info popup with the active avatar's portrait, name, level, role type and base
 * battle power, plus the representative supporter's level, grade, bonus text and mini card. Two
 * tabs are driven by the first two toggles in _tabs and two matching tab objects. Enabling the
 * popup always resets it to the avatar tab, but it does not refresh the data. updateCurrentInfo
 * must be called to refill the fields. The other handlers hide the popup, go to character
 * selection or open the supporter dialog.
 */
namespace Rs2
{
	using UnityEngine;

	public class AccountInfoPopup : MonoBehaviour {

		[SerializeField] GUICurrentAvatarInfo guiLinks;
		[SerializeField] Transform _avatarCardTransform;

		[SerializeField] UIToggle[] _tabs;

		AvatarCard _avatarCard;
		GameObject _avatarCardObject;

		void OnEnable() {
			gevShowPlayerAvatar();
		}        

		public void updateCurrentInfo() {
			var avatar = Account.instance.activeAvatar;
			guiLinks.avatarIllust.mainTexture = ResourceManager.instance.loadTalkTexture(avatar.dialogPortraitName);
			guiLinks.avatarName.text = avatar.name;
			
			updateRepresentativeSupporterInfo();
			guiLinks.levelAndJob.text = string.Format("Lv{0} {1}", avatar.currentLevel, L10n.getDataCodeName(avatar.dataCode));
			var template = avatar.playerTemplate;
			guiLinks.typeName.text = string.Format("{0} {1}", ContentHelper.Npc.getSubRoleTypeName(template.subRoleType), ContentHelper.Npc.getRoleTypeName(template.roleType));
			guiLinks.typeIcon.spriteName = ContentHelper.Supporter.getMarkByType(template.roleType);
			guiLinks.combatPower.text = string.Format("{0} {1}", L10n.getText("txt_ui_battlepower"), L10n.toIntString(GameManager.instance.getAvatarBaseBattlePower(avatar)));
			avatar.updateStats(null, false, false);
		}

		void updateRepresentativeSupporterInfo() {
			var supporter = Account.instance.representativeSupporter;
			// With no representative supporter, the stars are set to group 0 and the level and
			// buff texts are emptied. The grade label and the mini card keep whatever they showed
			// before.
			if (supporter == null) {
				guiLinks.supporterGradeStar.setGrade(25, 0, false);
				guiLinks.supporterLevelName.text = string.Empty;
				guiLinks.representativeBuff.text = string.Empty;
				return;
			}
			guiLinks.supporterLevelName.text = string.Format("Lv{0} {1}", supporter.currentLevel, supporter.name);
			guiLinks.supporterGradeStar.setGrade(25, supporter.groupIndex, false);
			guiLinks.supporterGradeLabel.text = NpcCode.getGradeText(supporter.groupIndex);
			guiLinks.representativeBuff.text = string.Format(L10n.getText("txt_ui_buff_representative_supporter_1"), Account.instance.getRepresentativeSupporterBonus());

			// The card object field is passed by ref so activate can assign it, under
			// _avatarCardTransform.
			_avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", _avatarCardTransform);
			_avatarCard.setAvatarCard(supporter, false, PartyType.None, true);
		}

		public void gevShowPlayerAvatar() {
			// _tabs needs at least two entries. Null entries are skipped, but a shorter array
			// throws here.
			if (null != _tabs[0]) _tabs[0].Set(true, true);
			if (null != _tabs[1]) _tabs[1].Set(false, true);
			guiLinks.avatarTab.SetActive(true);
			guiLinks.supporterTab.SetActive(false);
		}

		public void gevShowRepresentativeSupporter() {
			if (null != _tabs[0]) _tabs[0].Set(false, true);
			if (null != _tabs[1]) _tabs[1].Set(true, true);
			guiLinks.avatarTab.SetActive(false);
			guiLinks.supporterTab.SetActive(true);
		}

		public void gevChangePlayAvatar() {
			SceneManager.instance.ChangeScene(SceneType.CharacterSelect);
		}

		public void gevChangeRepresentativeSupporter() {
			DialogMenuManager.instance.openSupporter(Singleton<SupporterManager>.instance.selectedNormalPartyType);
		}

		public void gevClose() {
			gameObject.SetActive(false);
		}
	}
}
