/*
 * Lists the distinct item types a roulette can give in a grid. update keeps each data code once,
 * in first-seen order, then rebuilds the grid from scratch and repositions it. Awake sends the
 * depth object's close event to gevClose, which only hides the dialog, and each enable replays the
 * scale tween.
 */
namespace Rs2
{
    using System;
    using System.Collections.Generic;
    using Rs2.Protocol;
    using UnityEngine;

    public class DialogRouletteRewardList : MonoBehaviour
    {
        [SerializeField]
        private GUIDialogRouletteRewardList guiLinker;
        [SerializeField]
        private UIScrollView scrollRewards;
        [SerializeField]
        private GridController rewardGridController;
        /// <summary>
        /// Reused across updates; holds each data code once, so item counts and repeated entries
        /// are dropped.
        /// </summary>
        private List<DataCode.Value> rewardList = new List<DataCode.Value>();

        private void addReward(DataCode.Value itemDataCode)
        {
            // The new cell receives only the data code, not the item count.
            RouletteRewardGridItem component = this.rewardGridController.addItem(false).GetComponent<RouletteRewardGridItem>();
            component.update(itemDataCode);
        }

        private void Awake()
        {
            GUIDepthObject component = base.gameObject.GetComponent<GUIDepthObject>();
            component.closeEvent = new Action(this.OnClickCloseButton);
        }

        public void gevClose()
        {
            base.gameObject.SetActive(false);
        }

        private void OnClickCloseButton()
        {
            this.gevClose();
        }

        private void OnEnable()
        {
            // Reset before Play so every opening scales in from the start.
            this.guiLinker.tweenScale.ResetToBeginning();
            this.guiLinker.tweenScale.Play(true);
        }

        public void update(List<ItemInfo> rewards)
        {
            this.updateItems(rewards);
        }

        private void updateItems(List<ItemInfo> rewards)
        {
            // Clearing first keeps codes from an earlier update out of the new list.
            this.rewardList.Clear();
            int i = 0;
            int count = rewards.Count;
            while (i < count)
            {
                DataCode.Value itemDataCode = rewards[i].itemDataCode;
                // Contains is a linear search; input A, B, A, C gives A, B, C and three grid
                // cells.
                if (!this.rewardList.Contains(itemDataCode))
                {
                    this.rewardList.Add(itemDataCode);
                }
                i++;
            }
            // Old cells are removed so the grid matches the list exactly, and reposition runs once
            // after every cell is added.
            this.rewardGridController.removeAllItem();
            int j = 0;
            int rewardCount = this.rewardList.Count;
            while (j < rewardCount)
            {
                this.addReward(this.rewardList[j]);
                j++;
            }
            this.rewardGridController.reposition();
        }
    }
}
