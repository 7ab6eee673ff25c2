/*
 * Drives the popup where the player picks a friend as supporter. open shows a notice or requests
 * the supporter list, and its callback rebuilds the grid with one item per entry still in the
 * friends map. Item clicks and the auto-use toggle change _selectedSupporterData, and
 * gevClosePopup saves the auto-use setting and hands the choice to the account.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
    public class FriendSupporterPopup : MonoBehaviour
    {
        [SerializeField]
        private UIScrollView _scrollView;
        [SerializeField]
        private GridController _gridController;
        [SerializeField]
        private GameObject _needFriendNotice;
        [SerializeField]
        private GameObject _noSupporterNotice;
        [SerializeField]
        private GameObject _autoUseToggleObject;
        [SerializeField]
        private UIToggle _autoUseToggle;
        private Account _account;
        /// <summary>
        /// Items built by the last updateContents, in list order; index 0 is the one auto-use
        /// selects.
        /// </summary>
        private List<FriendSupporterItem> _items = new List<FriendSupporterItem>();
        /// <summary>
        /// Current choice; null means no supporter, and that null is also pushed to the account on
        /// close.
        /// </summary>
        private FriendSupporterData _selectedSupporterData;
        private Action _closeAction;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            this._account = Singleton<Account>.instance;
            // Routes the depth object's close event into gevClosePopup, so that close also saves
            // settings and commits the selection.
            this.GetComponent<GUIDepthObject>().closeEvent = (Action) (() => this.gevClosePopup());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void open()
        {
            this._needFriendNotice.SetActive(false);
            this._noSupporterNotice.SetActive(false);
            this._autoUseToggleObject.SetActive(true);
            this._autoUseToggle.Set(Singleton<AccountSettingManager>.instance.setting.useFriendSupporter, true);
            // Activating before _account is read lets Unity run Awake on a popup that was never
            // active, and Awake is what sets _account.
            this.gameObject.SetActive(true);
            if (this._account.friends.Count <= 0)
            {
                this._needFriendNotice.SetActive(true);
                this._autoUseToggleObject.SetActive(false);
            }
            else
            {
                // Every friend id is requested; setFriendSupporterList is the callback and reads
                // the account's friendSupporterList rather than taking an argument.
                List<UInt64> accountIds = new List<UInt64>();
                foreach (KeyValuePair<UInt64, FriendAccountInfo> friend in this._account.friends)
                    accountIds.Add(friend.Key);
                this._account.getFriendSupporterList(accountIds, new Action(this.setFriendSupporterList));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCloseAction(Action callback)
        {
            this._closeAction = callback;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setFriendSupporterList()
        {
            // An empty reply leaves the grid untouched and hides the auto-use toggle.
            if (this._account.friendSupporterList.Count <= 0)
            {
                this._noSupporterNotice.SetActive(true);
                this._autoUseToggleObject.SetActive(false);
            }
            else
                this.updateContents(this._account.friendSupporterList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateContents(List<FriendSupporterData> list)
        {
            this._gridController.removeAllItem();
            this._items.Clear();
            int index = 0;
            for (int count = list.Count; index < count; ++index)
            {
                FriendSupporterData data = list[index];
                this.addItem(data);
            }
            // Takes the supporter already held by the account as the current choice; otherwise the
            // previous choice stays.
            if (this._account.hasFriendSupporterData())
                this._selectedSupporterData = this._account.friendSupporterData;
            this._gridController.reposition();
            this._scrollView.ResetPosition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addItem(FriendSupporterData data)
        {
            FriendSupporterItem component;
            // Entries whose friend is no longer in the friends map get no item, so _items can be
            // shorter than the list.
            if (this._account.friends.ContainsKey(data.info.accountId))
            {
                component = this._gridController.addItem(false).GetComponent<FriendSupporterItem>();
            }
            else
            {
                return;
            }
            component.setFriendSupporterData(data);
            component.setClickAction(new Action<FriendSupporterItem>(this.selectSupporter));
            this._items.Add(component);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void selectSupporter(FriendSupporterItem item)
        {
            // The clicked item's state decides: selected keeps its data, any other state clears
            // the choice. Every other item is then reset to ready, leaving the clicked one as it
            // is.
            if (item.state == FriendSupporterItemState.selected)
            {
                this._selectedSupporterData = item.supporterData;
            }
            else
            {
                this._selectedSupporterData = null;
            }
            for (int index = 0; index < this._items.Count; ++index)
            {
                FriendSupporterItem friendSupporterItem = this._items[index];
                if (!((UnityEngine.Object) friendSupporterItem == (UnityEngine.Object) item))
                    friendSupporterItem.setReady();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setFriendSupporter()
        {
            this._account.setFriendSupporterData(this._selectedSupporterData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevGoToFriendMenu()
        {
            MonoSingleton<DialogMenuManager>.instance.openFriends();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevSetFriendSupporterWhenAutoUse()
        {
            // Toggle off: clear the local and the account's supporter and reset every item. Toggle
            // on with nothing chosen: select item 0 through its own select action. Example: toggle
            // on, three items, no choice gives item 0; toggle on with a choice made changes
            // nothing.
            if (!this._autoUseToggle.value && this._items.Count > 0)
            {
                this._selectedSupporterData = null;
                this._account.setFriendSupporterData(null);
                for (int index = 0; index < this._items.Count; ++index)
                    this._items[index].setReady();
            }
            if (!this._autoUseToggle.value || this._items.Count <= 0 || this._selectedSupporterData != null)
                return;
            this._items[0].gevSelectFriendSupporter();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevSetAutoUseToggle()
        {
            // Reapplies the toggle's current value before copying it into the saved account
            // setting.
            this._autoUseToggle.Set(this._autoUseToggle.value, true);
            Singleton<AccountSettingManager>.instance.setting.useFriendSupporter = this._autoUseToggle.value;
            Singleton<AccountSettingManager>.instance.save(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevClosePopup()
        {
            Singleton<AccountSettingManager>.instance.save(false);
            // Commits the selection before the items are removed; the close callback runs last,
            // after the popup is hidden.
            this.setFriendSupporter();
            this._gridController.removeAllItem();
            this._items.Clear();
            this.gameObject.SetActive(false);
            if (this._closeAction != null)
                this._closeAction();
        }
    }
}
