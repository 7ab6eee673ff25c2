/*
 * Fills a skill tooltip panel, reached through guiLinker, for either a player skill or a supporter
 * skill. show builds the boosted player Skill and, if it is valid, activates the panel and calls
 * display; displaySupporterSkill does the same work directly from a supporter skill group. Both
 * paths write the name, category, icon, one joined description and the CP, cooldown, range and
 * role labels, using dashes for passive skills. They then reset the scroll view and reposition the
 * grid. The last shown skills stay readable through playerSkill and supporterSkill after close
 * hides the panel.
 */
using UnityEngine;

namespace Rs2
{
    public class DialogSkillTooltip : MonoBehaviour
    {
        /// <summary>
        /// Widget references for the panel; every display path and OnEnable dereference it, so it
        /// must be assigned.
        /// </summary>
        public SkillTooltipObject guiLinker;
        /// <summary>
        /// Set by show even when the built skill is not valid and nothing is displayed.
        /// </summary>
        private Skill _playerSkill = null;
        public Skill playerSkill
        {
            get { return _playerSkill; }
        }
        
        private Skill _supporterSkill = null;
        /// <summary>
        /// Entity level passed to the supporter description parse; set together with
        /// _supporterSkill.
        /// </summary>
        public int supporterLevel { get; private set; }
        public Skill supporterSkill
        {
            get
            {
                return _supporterSkill;
            }
        }
        
        /// <summary>
        /// Returns the scroll view to its start each time the panel is enabled, so a reopened
        /// tooltip does not keep the previous offset.
        /// </summary>
        void OnEnable()
        {
            if (null != guiLinker.scrollRoot)
            {
                guiLinker.scrollRoot.ResetPosition();
            }
        }

        /// <summary>
        /// Builds the skill at its level plus upPoint, so level 3 with upPoint 2 becomes a level 5
        /// skill. The panel is shown only when that skill is valid; otherwise its visibility and
        /// labels stay as they were.
        /// </summary>
        public void show(SkillCategory.Value categoryType, Skill skill, int upPoint, int entityLevel)
        {
            _playerSkill = new Skill(categoryType, skill.groupDataCode, (byte)(skill.level + upPoint));

            if (null != _playerSkill && _playerSkill.isValid())
            {
                gameObject.SetActive(true);

                // Passes the base level and upPoint separately so display can colour boosted
                // descriptions.
                display(_playerSkill, skill.level, upPoint, entityLevel);
            }
        }
		
		/// <summary>
		/// skill supplies the header level, while skillLevel + UpPoint gives the description level;
		/// with the values from show, both equal the boosted level.
		/// </summary>
		public void display(Skill skill, int skillLevel, int UpPoint, int entityLevel)
        {
			
			guiLinker.name.text = string.Format("Lv{0} {1}", skill.level, L10n.getDataCodeName(skill.groupDataCode));
			guiLinker.execution.text = ContentHelper.Skill.getCategoryName(skill.category);
			// Any positive UpPoint switches the description to the upgrade colour; zero or
			// negative keeps the normal colour.
			string description = L10n.parseSubDescText(skill.groupDataCode, skillLevel + UpPoint, UpPoint <= 0 ? Colors.normalColor : Colors.itemUpper, entityLevel, 4);
			
			KeyValue iconInfo = skill.skillGroupTemplate.getSkillIconInfo();
            Gui.setSprite(guiLinker.icon, iconInfo);
			
			// Only one entry is filled, so insertLabels shows just the first description label and
			// hides the rest.
			string[] descriptions = new string[1];
			
			string[] descriptionArray = ContentHelper.Etc.divideString(description,"\n");
			
			// Rejoins the split lines with newlines into descriptions[0]; if the split yields no
			// parts, that entry stays null.
			int i = 0;
			int max = descriptionArray.Length;
			for (; i < max; i++)
			{
				descriptions[0] += descriptionArray[i];
				
				if (i < max - 1)
				{
					descriptions[0] += "\n";
				}
			}
			
			
			// Passive skills show a dash in the CP, cooldown, range and role labels instead of
			// template values.
			if (skill.category != SkillCategory.Value.Passive) 
			{
				guiLinker.earnCP.text = skill.skillTemplate.entry.cp_get.ToString();
				guiLinker.consumptionCP.text = skill.skillTemplate.entry.cp_use.ToString();
				guiLinker.coolTime.text = skill.skillTemplate.entry.cooldown_time.ToString();
				guiLinker.effectiveRange.text = skill.skillTemplate.entry.effective_distance.ToString();
				guiLinker.type.text = ContentHelper.Skill.getRoleTypeName(skill.skillTemplate.skillRoleType);
			}
			else
			{
				guiLinker.earnCP.text = "-";
				guiLinker.consumptionCP.text = "-";
				guiLinker.coolTime.text = "-";
				guiLinker.effectiveRange.text = "-";
				guiLinker.type.text = "-";
			}
			
			insertLabels(guiLinker.descriptions, descriptions);
			
			if (null != guiLinker.scrollRoot)
            {
                guiLinker.scrollRoot.ResetPosition();
            }
			
            if (null != guiLinker.gridRoot)
            {
                guiLinker.gridRoot.Reposition();
            }
        }

        /// <summary>
        /// Unlike show, takes a template directly and does nothing when it is null, leaving the
        /// earlier supporter state untouched. The name has no level prefix; the separate level
        /// label is filled instead.
        /// </summary>
        public void displaySupporterSkill(SkillCategory.Value categoryType, SkillGroupTemplate skillGroupTemplate, int supporterLevel, int skillLevel = 1)
        {
            if (null != skillGroupTemplate)
            {
                _supporterSkill = new Skill(categoryType, skillGroupTemplate.skillGroupCode, (byte)skillLevel);
                this.supporterLevel = supporterLevel;

                gameObject.SetActive(true);

				KeyValue iconInfo = skillGroupTemplate.getSkillIconInfo();
                Gui.setSprite(guiLinker.icon, iconInfo);

                guiLinker.name.text = L10n.getDataCodeName(skillGroupTemplate.skillGroupCode);
                guiLinker.execution.text = ContentHelper.Skill.getCategoryName(categoryType);
				string description = L10n.parseSubDescText(skillGroupTemplate.skillGroupCode, skillLevel, Colors.normalColor, supporterLevel, 4);

				string[] descriptions = new string[1];
				
				string[] descriptionArray = ContentHelper.Etc.divideString(description,"\n");

				int i = 0;
				int max = descriptionArray.Length;
				for (; i < max; i++)
				{
					descriptions[0] += descriptionArray[i];
					
					if (i < max - 1)
					{
						descriptions[0] += "\n";
					}
				}
				
				
				if (categoryType != SkillCategory.Value.Passive) 
				{
	                // Non-passive stats come from the table entry keyed by the group code and
	                // skillLevel, not from the Skill object built above.
	                SkillTemplate skillTemplate = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(SkillCode.make(skillGroupTemplate.skillGroupCode, skillLevel));
	                guiLinker.level.text = skillTemplate.skillLevel.ToString();

					guiLinker.earnCP.text = skillTemplate.entry.cp_get.ToString();
					guiLinker.consumptionCP.text = skillTemplate.entry.cp_use.ToString();
					guiLinker.coolTime.text = skillTemplate.entry.cooldown_time.ToString();
					guiLinker.effectiveRange.text = skillTemplate.entry.effective_distance.ToString();
					guiLinker.type.text = ContentHelper.Skill.getRoleTypeName(skillTemplate.skillRoleType);
				}
				else
				{
					guiLinker.level.text = "-";
					guiLinker.earnCP.text = "-";
					guiLinker.consumptionCP.text = "-";
					guiLinker.effectiveRange.text = "-";
					guiLinker.coolTime.text = "-";
					guiLinker.type.text = "-";
				}
				
				insertLabels(guiLinker.descriptions, descriptions);
				
                if (null != guiLinker.scrollRoot)
                {
                    guiLinker.scrollRoot.ResetPosition();
                }

                if (null != guiLinker.gridRoot)
                {
                    guiLinker.gridRoot.Reposition();
                }
            }
        }

        /// <summary>
        /// Activates one label per string and hides labels beyond the array's length, or hides all
        /// labels when strArray is null.
        /// </summary>
        private void insertLabels(UILabel[] targetLabels, string[] strArray)
        {
            for (int i = 0; i < targetLabels.Length; i++)
                if (strArray != null && strArray.Length > i)
                {
                    targetLabels[i].gameObject.SetActive(true);
                    targetLabels[i].text = strArray[i];
                }
                else
                {
                    targetLabels[i].gameObject.SetActive(false);
                }
        }

        /// <summary>
        /// Only hides the panel; the last player and supporter skills remain readable.
        /// </summary>
        public void close()
        {
            gameObject.SetActive(false);
        }
    }
}
