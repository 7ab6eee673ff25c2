/*
 * Builds one text block that lists each level's description for a guild hall item type's template
 * group, and shows it in a single label.
 */
using UnityEngine;
using System.Collections.Generic;

using Rs2.Protocol;
using Rs2;

namespace Rs2
{
    public class GuildHallDetailInfoPopup : MonoBehaviour 
    {
        [SerializeField] UIScrollView _scrollView;
        [SerializeField] UILabel _descLabel;

        void Awake()
        {
            base.gameObject.GetComponent<GUIDepthObject>().closeEvent = () => gevClose();
        }

        public void openDetailInfoPopup(GuildHallItemType itemType)
        {
            System.Text.StringBuilder sb;
            List<GuildHallTemplate> groups;
            int i, count;
            GuildHallTemplate template;

            sb = new System.Text.StringBuilder(1024);
            groups = GuildHallTable.instance.getGroup(itemType);

            count = groups.Count;
            for (i = 0; i < count; i++)
            {
                template = groups[i];
                // Level 0 entries are skipped. A line break goes before every entry except level
                // 1, so levels 1 and 2 give "Lv1 : ..." then "Lv2 : ..." with no leading blank
                // line.
                if (template.level == 0)
                    continue;

                if (template.level != 1)
                    sb.AppendLine();

                sb.AppendFormat("Lv{0} : {1}" , template.level , L10n.getDataCodeDesc(template.guildHallCode));
            }

            _descLabel.text = sb.ToString();
        }

        public void gevClose()
        {
            base.gameObject.SetActive(false);
        }
    }
}
