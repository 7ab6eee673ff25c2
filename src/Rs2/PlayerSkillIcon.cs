/*
 * Drives one skill slot icon. initSlot shows a locked placeholder that cannot be clicked. setSlot
 * fills in the skill's sprite, its level against the maximum, and the slot index, then makes the
 * icon clickable. A click asks the stored DialogEquipment to open the skill menu on the stored
 * SkillEditTab at that index, and both targets come from the two setters.
 */
using UnityEngine;

namespace Rs2
{
    public class PlayerSkillIcon : MonoBehaviour
    {
        [SerializeField]
        private SkillIconUI skillIconUI;

        private DialogEquipment _dialogEquipment;
        private SkillEditTab _skillEditTab;
        private int _index;

        public
        void setDialogEquipment(DialogEquipment dialogEquipment)
        {
            _dialogEquipment = dialogEquipment;
        }

        public
        void setSkillEditTab(SkillEditTab skillEditTab)
        {
            _skillEditTab = skillEditTab;
        }

        public
        void initSlot()
        {
            skillIconUI.skillIcon.atlas               = MonoSingleton<ResourceManager>.instance.loadAtlas("Skillicon_Common");
            skillIconUI.skillBtn.normalSprite         = "SKL_Lock";
            skillIconUI.skillPointLabel.text          = "- / -";
            skillIconUI.skillBtn.enabled              = false;

            // Both the button component and its collider are switched off; setSlot turns both back
            // on.
            skillIconUI.skillBtn.GetComponent<Collider>().enabled = false;
        }

        public
        void setSlot(KeyValue skillIconInfo, int level, int maxLevel, int index)
        {
            skillIconUI.skillBtn.normalSprite         = skillIconInfo.value;
            Rs2.Gui.setSprite(skillIconUI.skillIcon, skillIconInfo);
            // For example, level 3 of 5 shows "3 / 5".
            skillIconUI.skillPointLabel.text          = string.Format("{0} / {1}", level, maxLevel);
            skillIconUI.skillBtn.enabled              = true;

            // The index is only assigned here, and the click handler passes it on to
            // goToSkillMenu.
            _index                                    = index;

            skillIconUI.skillBtn.GetComponent<Collider>().enabled = true;
        }

        public
        void gevGotoSkillMenu()
        {
            _dialogEquipment.goToSkillMenu(_skillEditTab, _index);
        }
    }
}
