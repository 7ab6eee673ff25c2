/*
 * Shows one PvP reward tier: a title from the reward code and four reward slots filled from the
 * template. It forwards hold and release events from each slot to the delegates set by the owner.
 */
using System;
using UnityEngine;
using Rs2;

namespace Rs2
{
    public class DialogPvPRewardItem : MonoBehaviour
    {
        [Serializable]
        private struct GUIPvPRewardItem
        {
            public UILabel rankTermLabel;
            /// <summary>
            /// setData fills indexes 0 to 3, so this array needs at least four slots.
            /// </summary>
            public PvPRewardItem[] items;
        }

        [SerializeField]
        private GUIPvPRewardItem guiLinker = new GUIPvPRewardItem();

        private DataCode.Value _pvpRewardCode;

        public delegate void OnHoldRewardItem(GameObject target, DataCode.Value rewardCode);
        public delegate void OnReleaseRewardItem();

        public OnHoldRewardItem onHoldRewardItem = null;
        public OnReleaseRewardItem onReleaseRewardItem = null;


        /// <summary>
        /// The template's four code/count pairs map in order onto slots 0 to 3.
        /// </summary>
        public void setData(PvPRewardTemplate template)
        {
            _pvpRewardCode = template.pvpRewardCode;

            // 보상 정보 갱신
            setRewardItem(0, template.itemCode_1, template.itemCount_1);
            setRewardItem(1, template.itemCode_2, template.itemCount_2);
            setRewardItem(2, template.itemCode_3, template.itemCount_3);
            setRewardItem(3, template.itemCode_4, template.itemCount_4);

            // 보상 내역 타이틀
            guiLinker.rankTermLabel.text = L10n.getDataCodeSubDesc(_pvpRewardCode);
        }

        private void setRewardItem(int rewardIndex, DataCode.Value itemCode, uint itemCount)
        {
            PvPRewardItem reward = guiLinker.items[rewardIndex];

            // Rewired on every setData, so each slot always reports to this instance's forwarders.
            reward.onHoldReward = onHoldReward;
            reward.onReleaseReward = onReleaseReward;

            reward.setData(rewardIndex, itemCode, itemCount);
        }

        private void onHoldReward(GameObject target, DataCode.Value rewardCode)
        {
            // The owner must assign onHoldRewardItem before a slot is held, because it is invoked
            // without a null check.
            this.onHoldRewardItem(target, rewardCode);
        }

        private void onReleaseReward()
        {
            Debug.Log("<color=yellow>DialogPvPRewardItem : onReleaseReward</color>");
            // Same as above: onReleaseRewardItem is called without a null check.
            this.onReleaseRewardItem();
        }
    }
}
