/*
 * Shows one skill entry of a summonable NPC. setSkill looks up the skill group template for a code
 * and fills the type label, icon and name from it. It also keeps the template, so that
 * gevItemPressed can raise itemPressed with it. If no template is found, the button is hidden and
 * pressing does nothing.
 */
using System;
using UnityEngine;
using Rs2;

namespace Rs2
{
	public class SummonableNpcSkillItem : MonoBehaviour
	{
		public delegate void ItemPressedDelegate (SkillGroupTemplate template);
		public enum SkillType
		{
			Combo,
			Active,
			Passive,
		}

		[Serializable]
		private struct GUISummonableNpcSkillItem
		{
			public UILabel skillType;
			public UISprite skillSprite;
			public UIButton skillBtn;
			public UILabel skillName;
			public UILabel skillLevel;
		}

		[SerializeField]
		private GUISummonableNpcSkillItem guiLinker;

		SkillGroupTemplate skillGroupTemplate;

		public event ItemPressedDelegate itemPressed;

		public void setSkill(DataCode.Value skillGroupCode, int index, SkillType skillType)
		{
			skillGroupTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(skillGroupCode);
			guiLinker.skillBtn.gameObject.SetActive (null != skillGroupTemplate);

			if (skillGroupTemplate == null) {
				guiLinker.skillName.text = string.Empty;
				return;
			}

			if (skillType == SkillType.Combo) {
				// Index 0 adds no number, so the text ends in a trailing space. Index 2 gives the
				// localized combo text followed by " 2".
				guiLinker.skillType.text = string.Format("{0} {1}", L10n.getText ("txt_ui_combo_skill"), (index == 0 ? string.Empty : index.ToString ()));
			} else if (skillType == SkillType.Active) {
				guiLinker.skillType.text = string.Format ("{0} {1}", L10n.getText ("txt_ui_skill_active"), (index == 0 ? string.Empty : index.ToString ()));
			} else if (skillType == SkillType.Passive){
				guiLinker.skillType.text = string.Format ("{0} {1}", L10n.getText ("txt_ui_skill_passive"), (index == 0 ? string.Empty : index.ToString ()));
			}

			var iconInfo = skillGroupTemplate.getSkillIconInfo();
			Gui.setSprite(guiLinker.skillSprite, iconInfo);

			guiLinker.skillName.text = L10n.getDataCodeName(skillGroupTemplate.skillGroupCode);
			guiLinker.skillBtn.gameObject.SetActive (true);

			bool isEmptyOfSkillString = string.IsNullOrEmpty(guiLinker.skillName.text);
			// An entry whose localized name is empty stays visible but can't be pressed, because
			// both the button and its collider are turned off.
			guiLinker.skillBtn.enabled = !isEmptyOfSkillString;
			guiLinker.skillBtn.GetComponent<Collider>().enabled = !isEmptyOfSkillString;

			guiLinker.skillLevel.text = string.Empty;
		}

		public void gevItemPressed()
		{
			// Returns silently if setSkill found no template or if no listener is subscribed.
			if (skillGroupTemplate == null)
			{
				return;
			}

			if (itemPressed == null)
			{
				return;
			}

			itemPressed(skillGroupTemplate);
		}
	}
}
