/*
 * Popup listing one nation's clear rewards under two tabs, triple S grade and triple star.
 * setNation syncs the toggles to the current tab, stores the nation and rebuilds the grid. The tab
 * handlers change currTabType and rebuild only when the tab actually changes. Each rebuild clears
 * the grid, adds one WorldClearRewardsItem per template returned for the tab and nation, resets
 * the scroll, repositions the grid and sets the title to the nation's name.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Rs2
{
    public class WorldClearRewardsPopup : MonoBehaviour
    {
        [System.Serializable]
        private struct GUIWorldClearRewards
        {
            public UILabel title;
            public UIToggle[] toggles;
            public UIScrollView scrollView;
            public GridController gridCtrler;

            public UISprite tab2Icon;
            public string clearStarIconName;
            public UILabel[] clearStarTabButtonLabels;
        }


        [SerializeField]
        private GUIWorldClearRewards guiLinker;
        

        private StageNation _nation;


        /// <summary>
        /// Starts on the triple S grade tab and keeps the last chosen tab across setNation calls.
        /// </summary>
        private WorldRewardTable.RewardType currTabType = WorldRewardTable.RewardType.tripleSGrade;


        /// <summary>
        /// Sets the second tab's icon and gives every star tab label the same localized text.
        /// </summary>
        private void Start()
        {
            guiLinker.tab2Icon.spriteName = "3Stars";

            int size = guiLinker.clearStarTabButtonLabels.Length;

            for(int idx = 0; idx < size; idx++)
            {
                    guiLinker.clearStarTabButtonLabels[idx].text = L10n.getText("txt_clear_reward_reward_by_star_grade");
            }
        }

        public void setNation(StageNation nation)
        {
            UIToggle[] toggles = guiLinker.toggles;

            // The toggle whose index equals the tab type's int value minus one is turned on and
            // the rest off; a value of 1 turns on toggles[0].
            for(int index = 0; index < toggles.Length; index++)
            {
                toggles[index].Set(index == (int)currTabType - 1, true);
            }

            _nation = nation;

            updateContents();
        }


        private void updateContents()
        {
            guiLinker.gridCtrler.removeAllItem();

            List<WorldRewardTemplate> temps = BaseDataTable<WorldRewardTable, WorldRewardTemplate, DataCode.Value>.instance
                .getTemplates(currTabType, _nation);

            for(int index = 0; index < temps.Count; index++)
            {
                AddItem(temps[index]);
            }

            // Scroll position is reset after the items are added and before the grid is
            // repositioned.
            guiLinker.scrollView.ResetPosition();

            guiLinker.gridCtrler.reposition();

            guiLinker.title.text = ContentHelper.WorldMap.getNationName(_nation);
        }
 

        private GameObject AddItem(WorldRewardTemplate template) 
        {
            GameObject itemGO = guiLinker.gridCtrler.addItem(false);
            WorldClearRewardsItem item = itemGO.GetComponent<WorldClearRewardsItem>();
            item.setItem(template);
            return itemGO;
        }


        /// <summary>
        /// Reselecting the current tab is ignored, so its list is not rebuilt.
        /// </summary>
        private void setRewardTabType(WorldRewardTable.RewardType newTabType)
        {
            if(currTabType == newTabType)
                return;

            currTabType = newTabType;
            updateContents();
        }


        /// <summary>
        /// Closing only deactivates the object; _nation and currTabType stay for the next setNation
        /// call.
        /// </summary>
        public void gevClose()
        {
            this.gameObject.SetActive(false);
        }


        public void gevTripleSGrade()
        {
            setRewardTabType(WorldRewardTable.RewardType.tripleSGrade);
        }


        public void gevTripleStar()
        {
            setRewardTabType(WorldRewardTable.RewardType.tripleStar);
        }
    }
}
