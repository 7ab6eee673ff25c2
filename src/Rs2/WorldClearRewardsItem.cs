/*
 * Fills one row of the world clear rewards list from a WorldRewardTemplate: setItem stores the
 * template and at once redraws the row's sprites and labels from it.
 */
using UnityEngine;


namespace Rs2
{
    public class WorldClearRewardsItem : MonoBehaviour
    {
        [System.Serializable]
        private struct GUIWorldClearRewardItem
        {
            public UISprite rewardType;
            public UILabel countLabel;
            public UISprite itemIcon;
            public UISprite itemBG;
            public UILabel itemNameAndAmount;
            
            public string clearStarIconName;
        }


        [SerializeField]
        private GUIWorldClearRewardItem guiLinker;
        private WorldRewardTemplate worldRewardTemplate;


        public void setItem(WorldRewardTemplate temp)
        {
            worldRewardTemplate = temp;

            updateContents();
        }


        /// <summary>
        /// The triple S grade reward type gets its own sprite, and every other type falls back to
        /// the star sprite. targetCount is shown as plain text. The reward's data code supplies the
        /// item icon, grade background and name, and the amount is appended, so an amount of 5
        /// reads "name X 5".
        /// </summary>
        private void updateContents()
        {
            string rewardTypeSpriteName = string.Empty;

            if(WorldRewardTable.RewardType.tripleSGrade == worldRewardTemplate.rewardType)
            {
                rewardTypeSpriteName = "Gold_Result_SSS";
            }
            else
            {
                rewardTypeSpriteName = "3Stars";
            }

            guiLinker.rewardType.spriteName = rewardTypeSpriteName;

            guiLinker.countLabel.text = worldRewardTemplate.targetCount.ToString();

            DataCode.Value dataCode = worldRewardTemplate.reward;

            guiLinker.itemIcon.spriteName = ContentHelper.Item.getIconName(dataCode);
            guiLinker.itemBG.spriteName = ContentHelper.Item.getGradeSpriteName(dataCode);
            guiLinker.itemNameAndAmount.text = string.Format("{0} X {1}", ContentHelper.Item.getItemName(dataCode), worldRewardTemplate.amount);
        }
    }
}
