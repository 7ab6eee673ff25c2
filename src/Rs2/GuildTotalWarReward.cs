/*
 * Shows a popup listing reward items. open activates the object, passes each reward to
 * ContentHelper.Item.addItemInfo and starts a coroutine. The coroutine clears the grid, waits one
 * frame, adds one DialogPostRewardItem per reward and repositions the grid. close stops that
 * coroutine if it is still running and hides the object; Awake hooks close to the GUIDepthObject
 * close event, and gevClose calls close as well.
 */
using Rs2.Protocol;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class GuildTotalWarReward : MonoBehaviour
    {
        [SerializeField]
        private UIScrollView _scrollView;
        [SerializeField]
        private GridController _gridController;
        [SerializeField]
        private UILabel _emptyWindowLabel;     

        /// <summary>
        /// Kept so that close can stop a list build that has not finished.
        /// </summary>
        private Coroutine _updateRewardListCoroutine;

        private void Awake()
        {
            var guiDepthObject = GetComponent<GUIDepthObject>();
            guiDepthObject.closeEvent = close;
        }

        public void open(List<ItemInfo> rewards)
        {
            gameObject.SetActive(true);

            // A null list leaves the popup shown with the grid contents unchanged.
            if (null == rewards)
                return;

            int cnt = rewards.Count;
            for (int i = 0; i < cnt; ++i)
            {
                ContentHelper.Item.addItemInfo(rewards[i]);
            }
            _updateRewardListCoroutine = StartCoroutine(updateRewardList(rewards));
        }

        public void close()
        {
            if (null != _updateRewardListCoroutine)
            {
                StopCoroutine(_updateRewardListCoroutine);
                _updateRewardListCoroutine = null;
            }

            gameObject.SetActive(false);
        }

        private IEnumerator updateRewardList(List<ItemInfo> rewards)
        {
            _gridController.removeAllItem();

            yield return null;

            for (int i = 0, cnt = rewards.Count; i < cnt; ++i)
            {
                addItem(rewards[i].itemDataCode, rewards[i].itemCount);
            }

            _gridController.reposition();
        }

        private void addItem(DataCode.Value value, int count)
        {
            var item = _gridController.addItem(false);
            var rewardItem = item.GetComponent<DialogPostRewardItem>();
            rewardItem.setData(value, count, false);
        }

        public void gevClose()
        {
            close();
        }
    }
}
