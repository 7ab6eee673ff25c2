/*
 * Shows one mailbox post (message, item icon, quantity, remaining time) and lets the player claim
 * it. A caller fills it through updateData, and the overload that takes a received flag also locks
 * the claim button through setBlock. Expiring posts run a coroutine that refreshes the countdown
 * until time runs out, then raise eventUpdatePosts. Claiming raises eventReward with this item for
 * a listener to handle, or raises eventUpdatePosts if the post has already expired.
 */
using System;
using System.Collections;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
	public class PostItem : MonoBehaviour
	{
		public GUIPostItem guiLinker;

		// Event /////////////////////////////////////
		public event Action<PostItem> eventReward;
		public event Action eventUpdatePosts;

		// Propertyies /////////////////////////////////////
		public PostData postData { get; set; }
		public bool isReceived { get; set; }

		private Coroutine _updateTimeCoroutine;

		// Functions ///////////////////////////////////////
		void OnEnable()
		{
			init();
		}

		/// <summary>
		/// Stops the countdown so a disabled item does not keep writing to its label, and clears
		/// the handle so a later updateContents can start a fresh one.
		/// </summary>
		void OnDisable()
		{
			if (null != _updateTimeCoroutine)
			{
				StopCoroutine(_updateTimeCoroutine);
				_updateTimeCoroutine = null;
			}
		}

        public void updateData(PostData data)
        {
			postData = data;

			updateContents();
        }

		public void updateData(PostData data, bool isReceived)
		{
			updateData(data);
			if (isReceived)
			{
				setBlock();
			}
		}

		/// <summary>
		/// Runs on every enable and blanks the icon and all three labels, so a reused item shows
		/// nothing stale until updateData fills it again.
		/// </summary>
		void init()
		{
			guiLinker.itemIcon.spriteName = "empty";
			guiLinker.remainTimeLabel.text = string.Empty;
			guiLinker.descLabel.text = string.Empty;
			guiLinker.quantityLabel.text = string.Empty;
		}

        /// <summary>
        /// Does nothing until postData is set. Each call with a finite expiry starts a new
        /// countdown coroutine.
        /// </summary>
        void updateContents()
        {
            if (null == postData)
            {
				return;
            }

            guiLinker.descLabel.text = postData.getMessage();

            if (DateTimeUtil.isInfinite(postData.expireTime))
            {
                guiLinker.remainTimeLabel.text = L10n.getText("txt_ui_Indefinite");
            }
            else
            {
                _updateTimeCoroutine = StartCoroutine(updateTime());
            }

            guiLinker.itemIcon.atlas = ContentHelper.Item.getAtlas(postData.itemCode);
            guiLinker.itemIcon.spriteName = ContentHelper.Item.getIconName(postData.itemCode);

            // Shoes always show "name x count". Other items show only the name when the count
            // string is empty, the localized data-code name for boosts, and "name x count"
            // otherwise.
            if ( ConsumableItemCode.getType( postData.itemCode ) == ConsumableItemType.Value.Shoes )
            {
                guiLinker.quantityLabel.text = string.Format("{0} x {1}", ContentHelper.Item.getItemName(postData.itemCode), ContentHelper.Item.getItemCount(postData.itemCode, postData.itemCount));
            }
            else
            {
                string itemCount = ContentHelper.Item.getItemCount(postData.itemCode, postData.itemCount);
                if ( string.IsNullOrEmpty( itemCount ) )
                {
                    guiLinker.quantityLabel.text = string.Format("{0}", ContentHelper.Item.getItemName(postData.itemCode));
                }
                else if ( ConsumableItemCode.getType( postData.itemCode ) == ConsumableItemType.Value.Boost )
                {
                    guiLinker.quantityLabel.text = L10n.getDataCodeName(postData.itemCode);
                }
                else
                {
                    guiLinker.quantityLabel.text = string.Format("{0} x {1}", ContentHelper.Item.getItemName(postData.itemCode), itemCount);
                }
            }
		}

		/// <summary>
		/// Shows the time left before checking it, so once the deadline passes the label displays a
		/// zero-or-negative value for half a second before the loop ends and the post list is asked
		/// to refresh.
		/// </summary>
		IEnumerator updateTime()
		{
			while (true)
			{
				long ticks = postData.expireTimeUTC.Subtract(TimeManager.serverTimeUTC).Ticks;
				guiLinker.remainTimeLabel.text = GUITime.tickToTimeStringForPost(ticks);
				yield return new WaitForSeconds(0.5f);

				if (ticks <= 0)
				{
					break;
				}
			}
            if (null != eventUpdatePosts)
			{
				this.eventUpdatePosts();
            }
		}

        /// <summary>
        /// Greys out and disables the claim button, then redraws the contents.
        /// </summary>
        public void setBlock()
        {
			guiLinker.buttonImage.color = Colors.dialogFxDark;
			guiLinker.buttonText.text = L10n.getText("txt_ui_get_success");
			guiLinker.acquireButton.isEnabled = false;
			updateContents();
		}

		/// <summary>
		/// An expired post shows a notice and requests a list refresh. Otherwise the reward event
		/// fires only while the game is online, and offline taps do nothing.
		/// </summary>
		public void gevAcquire()
		{
			if (DateTimeUtil.isExpired(postData.expireTime))
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expired_post"), null);
				this.eventUpdatePosts();
			}
			else if (MonoSingleton<GameManager>.instance.isOnline)
			{
				this.eventReward(this);
			}
		}
	}
}
