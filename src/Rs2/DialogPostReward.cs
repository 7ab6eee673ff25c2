/*
 * Shows the rewards a player collects from posts. One of three bulk receive methods, or the
 * single-post method, rebuilds the post and reward lists and then calls finished, which shows the
 * reward panel and fills the grid. Bulk receives skip expired or already-received posts and merge
 * rewards that share a code. Each collected post is marked received, blocked and removed from the
 * account's rewarded posts. Confirming or closing the dialog raises eventRewardOk, passes a copy
 * of the rewards to ContentManager and hides the dialog.
 */
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2 {
	public class DialogPostReward : MonoBehaviour
	{
        public enum ReceiveType
        {
            All,
            Each,
        }

		public GUIPostReward guiLinker;
		public GridController gridControll;
		public UIScrollView scrollView;

		/// <summary>
		/// Posts handled by the current receive; setRewardItemSingle puts exactly one post here, so
		/// receivePostItem can use index 0.
		/// </summary>
		private List<PostItem> _items = new List<PostItem>();
		/// <summary>
		/// One entry per reward shown in the grid; it is cleared at the start of every receive.
		/// </summary>
		private List<ItemData> rewardItems = new List<ItemData>();


	    public event System.Action eventRewardOk;


		void Awake()
		{
            // Routes the depth object's close action through onCloseDialog, so closing works the
            // same as pressing OK.
            GUIDepthObject dialog = gameObject.GetComponent<GUIDepthObject>();
			dialog.closeEvent = onCloseDialog;
		}
		
		void OnDisable()
		{
			// Hides the reward panel, so the next receive shows it again through finished.
			guiLinker.rewardObject.SetActive(false);
		}
		
		void OnEnable()
		{
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Benefit_001");
		}
		
		void updateContents()
		{
			// Adds one grid row per merged reward and then resets the scroll and grid layout, so
			// rows appear from the top.
			foreach (ItemData data in rewardItems)
				addItem(data.code, data.count);
			
			scrollView.ResetPosition();
			gridControll.reposition();
		}
		
		void addItem(DataCode.Value value , int count)
		{
			GameObject itemObject = gridControll.addItem();
			DialogPostRewardItem rewardItem = itemObject.GetComponent<DialogPostRewardItem>();
			rewardItem.setData(value, count);
		}
		
		void finished()
		{
			guiLinker.rewardObject.SetActive(true);	
			updateContents();
        }

        void updateRewardItemInfos()
        {
            // Merges rewards by code. For example, posts A×3, A×2 and B×1 give two entries, A:5
            // and B:1, and the A entry keeps the id of the first A post.
            for (int i = 0; i < _items.Count; i++)
            {
                PostData post = _items[i].postData;
                bool isMerged = false;

                for (int j = 0; j < rewardItems.Count; j++)
                {
                    if (rewardItems[j].code == post.itemCode)
                    {
                        rewardItems[j].count += post.itemCount;
                        isMerged = true;
                        break;
                    }
                }

                if (isMerged == false)
                {
                    rewardItems.Add(new ItemData
                    {
                        itemId = post.id,
                        code = post.itemCode,
                        count = post.itemCount,
                    });
                }

                // Every post in _items counts as collected whether or not it was merged, so each
                // one is removed, flagged and blocked.
                Account.instance.removeRewardedPostItem(post.postId);

                _items[i].isReceived = true;

                _items[i].setBlock();
            }

            finished();
        }

        /// <summary>
        /// The shoes variant also passes the server result, so its uid replaces each eligible
        /// post's id.
        /// </summary>
        public void recieveShoesPosts(List<PostItem> items, ReceiveShoesPosts value) // 신발 조각
        {
            setRewardItemsAll(items, value);
            updateRewardItemInfos();
        }

        public void recieveGoldPosts(List<PostItem> items, ReceiveGoldPosts value) // 골드
        {
            setRewardItemsAll(items);
            updateRewardItemInfos();
        }

        public void recieveCashPosts(List<PostItem> items, ReceiveCashPosts value) // 캐쉬
        {
            setRewardItemsAll(items);
            updateRewardItemInfos();
        }

        void setRewardItemsAll(List<PostItem> items, ReceiveShoesPosts value = null)
        {
            _items.Clear();
            rewardItems.Clear();

            for (int i = 0; i < items.Count; i++)
            {
                PostItem item = items[i];

                // Only posts that are unexpired and not yet received are kept. If none remain,
                // updateRewardItemInfos shows an empty panel.
                if (items[i].postData.expireTime.isExpired() == false && items[i].isReceived == false)
                {
                    if( value != null)
                        item.postData.id = value.uid;

                    _items.Add(item);
                }
            }
        }

        void receivePostItem(ReceivedPostItem value)
        {
            // Builds the reward from the item the server returned rather than from the post, and
            // adds that item to the inventory.
            ItemInfo itemInfo = value.item;

            ItemData data = new ItemData();
            data.itemId = value.item.itemId;
            data.code = value.item.itemDataCode;
            data.count = value.item.itemCount;

            rewardItems.Add(data);

            Account.instance.inventory.createItem(itemInfo, false);
         
            _items[0].isReceived = true;
            
            _items[0].setBlock();

            Account.instance.removeRewardedPostItem(_items[0].postData.postId);

            finished();
        }

        public void setRewardItemSingle(PostItem item, ReceivedPostItem value)
        {
            // Both lists must be reset before receivePostItem, because it reads _items[0] and
            // appends to rewardItems.
            _items.Clear();
            _items.Add(item);
            rewardItems.Clear();
            receivePostItem(value);
        }

		
		public void gevFinishedTween()
		{
		    guiLinker.scaleTw.enabled = false;
		    guiLinker.receiveItemLabel.text = string.Empty;
		}
		
		public void gevRewardOK()
		{
			// Subscribers are notified before the reward list is handed on and the dialog is
			// deactivated.
			eventRewardOk();

			// Hands ContentManager a separate list, so later clears of this.rewardItems leave it
			// unchanged.
			List<ItemData> rewardItems = new List<ItemData>(this.rewardItems.Count);

			foreach(var rewardItem in this.rewardItems)
				rewardItems.Add(rewardItem);

			MonoSingleton<ContentManager>.instance.pushGameConfig(rewardItems);
			
			gameObject.SetActive(false);
		}
		
		void onCloseDialog()
		{
			gevRewardOK();
		}
	}
}
