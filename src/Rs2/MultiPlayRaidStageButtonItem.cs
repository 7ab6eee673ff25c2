/*
 * Shows one raid choice as a button in a list. update stores the RaidTemplate and fills the label,
 * sprite, toggle, lock overlay and event marker from it and from the active avatar's level.
 * gevSelect later reads that stored template, so update must run before any click. gevSelect
 * checks the level again and raises raidButtonSelected with the raid code.
 */
namespace Rs2
{
    using System;

    using UnityEngine;
    using Value = Rs2.DataCode.Value;


    public class MultiPlayRaidStageButtonItem : MonoBehaviour
    {
        [SerializeField]
        private MultiPlayRaidStageButtonItem.GuiLinker guiLinker;

        private RaidTemplate _raidTemplate;

        /// <summary>
        /// Starting the event with an empty delegate lets gevSelect raise it without a null check,
        /// even when nothing has subscribed.
        /// </summary>
        public event Action<Value> raidButtonSelected = delegate { };

        public void update(int index, RaidTemplate template, bool selected)
        {
            this._raidTemplate = template;

            // The int avatar level and the unsigned level_min are compared as long, so a large
            // level_min keeps its full value. A level equal to level_min counts as unlocked.
            bool unlocked = Singleton<Account>.instance.activeAvatar.currentLevel >= this._raidTemplate.level_min;
            Value raidCode = this._raidTemplate.raidCode;

            // With a level_min of 30 the label reads the localized raid name followed by "
            // (Lv30)".
            this.guiLinker.raidName.text = string.Format("{0} (Lv{1})", L10n.getDataCodeName(raidCode), this._raidTemplate.level_min);
            this.guiLinker.raidSprite.spriteName = this._raidTemplate.button_sprite;
            this.guiLinker.toggle.value = selected;
            this.guiLinker.selectedImage.gameObject.SetActive(selected);
            this.guiLinker.locked.SetActive(!unlocked);
            // A locked raid shows its overlay and cannot be toggled, so a click cannot change the
            // selection.
            this.guiLinker.toggle.enabled = unlocked;
            // The event marker depends only on the item's position in the list, not on the
            // template.
            this.guiLinker.raidEvent.SetActive(this.isEventButtonItem(index));
        }

        public void setToggle(bool value)
        {
            this.guiLinker.toggle.value = value;
            this.guiLinker.selectedImage.gameObject.SetActive(value);
        }

        private bool isEventButtonItem(int index)
        {
            return ContentHelper.Etc.isRaidEventButtonItem(index);
        }

        public void gevSelect()
        {
            // This repeats the level check from update instead of relying on the disabled toggle,
            // so a locked raid never raises raidButtonSelected.
            if (Singleton<Account>.instance.activeAvatar.currentLevel >= this._raidTemplate.level_min)
            {
                // Passing the toggle's current value back in keeps selectedImage in step with the
                // toggle state after the click.
                this.setToggle(this.guiLinker.toggle.value);
                this.raidButtonSelected(this._raidTemplate.raidCode);
            }
        }

        [Serializable]
        public class GuiLinker
        {
            public UILabel raidName;

            public UISprite raidSprite;

            public GameObject locked;

            public UIToggle toggle;

            public UISprite selectedImage;

            public GameObject raidEvent;
        }
    }
}
